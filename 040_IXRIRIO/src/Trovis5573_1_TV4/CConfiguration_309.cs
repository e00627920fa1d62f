/*
 * Maps a device's parameter tree to and from a byte image of the controller memory, and holds the
 * edit, read, convert and download callbacks for that tree. Most callbacks wrap their item list in
 * a CDataManager cursor and read or write items at fixed offsets, so every offset depends on the
 * order of the items the host passes in. The heavier callbacks follow one pattern:
 * ReglerAbbildGenerieren turns the tree into a Reglerabbild, a RENVOTIX_309 routine works on it,
 * and ReglerdatenImportieren writes the result back into the tree. All of them look up SPP entries
 * in m_dbSPPTabelle, which is loaded from XML on the first UpdateAfterUpload_200 or
 * GetDefaultValue call. Flags such as m_bVerriegelungenBerechnen and m_bEventVorLadenAbgeschlossen
 * pass decisions from one callback to the next. m_dKonvertierungen is saved to and loaded from a
 * file between the image comparison and later online conversion.
 */
using Microsoft.Win32;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.RENVOTIXAnbindung_309;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.Trovis55xxGUIs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.XPath;
using static IXRIRIO.Trovis55xx.Globals;

namespace IXRIRIO.Trovis5573_1_TV4
{
    /// <summary>
    /// Every member is static, so the fields at the end of the class keep their values from one
    /// host callback to the next for the life of the process. Nothing here guards concurrent calls.
    /// </summary>
    public static class CConfiguration_309
	{
		#region low level functions
		// Creating Dictionary out of KTSSP data
		static void SPPDictionaryErzeugen(string sPath)
		{
			// The XML file is looked up one directory above sPath; with sPath "C:\mod" the
			// document opened is "C:\mod\..\KTSPP5573_1.xml", which resolves to the parent
			// directory of the module directory.
			XPathDocument doc = new XPathDocument(sPath + "\\.." + "\\" + m_strDataBase);
			// Each SSP_SPP_5573_1_309 element directly under the _KTSPP5573_1 root becomes one
			// DB_ENTRY, built from its child elements.
			XPathNodeIterator DataNodes = doc.CreateNavigator().Select("/" + "_KTSPP5573_1" + "/" + "SSP_SPP_5573_1_309");
			// Both dictionaries are replaced, not cleared, so calling this again discards every
			// earlier entry and rebuilds from the file.
			m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
			m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
			while (DataNodes.MoveNext())
			{
				// Any field with no matching child element keeps the default value of DB_ENTRY.
				// Child elements whose names are not listed below are ignored.
				DB_ENTRY tEntry = new DB_ENTRY();
				XPathNodeIterator children = DataNodes.Current.SelectChildren(XPathNodeType.Element);
				while (children.MoveNext())
				{
					// Names are compared case-sensitively, so an element spelled "position" would
					// not be recognised.
					if (String.Compare(children.Current.Name, "Position") == 0)
					{
						// Convert.ToInt32 throws FormatException on non-numeric text, and the
						// exception ends the whole load.
						tEntry.nPos = Convert.ToInt32(children.Current.Value);
					}
					else
						if (String.Compare(children.Current.Name, "Typ_SPP") == 0)
					{
						tEntry.strType = children.Current.Value;
					}
					else
							if (String.Compare(children.Current.Name, "Online-Read") == 0)
					{
						// The four permission flags and the reset flag are parsed with
						// Convert.ToBoolean, which accepts "True" or "False" in any letter case
						// and throws on anything else.
						tEntry.bOnlineRead = Convert.ToBoolean(children.Current.Value);
					}
					else
								if (String.Compare(children.Current.Name, "Offline-Read") == 0)
					{
						tEntry.bOfflineRead = Convert.ToBoolean(children.Current.Value);
					}
					else
									if (String.Compare(children.Current.Name, "Online-Write") == 0)
					{
						tEntry.bOnlineWrite = Convert.ToBoolean(children.Current.Value);
					}
					else
										if (String.Compare(children.Current.Name, "Offline-Write") == 0)
					{
						tEntry.bOfflineWrite = Convert.ToBoolean(children.Current.Value);
					}
					else
											if (String.Compare(children.Current.Name, "Online-Reset") == 0)
					{
						tEntry.bOnlineReset = Convert.ToBoolean(children.Current.Value);
					}
					else
												if (String.Compare(children.Current.Name, "SPP_ID") == 0)
					{
						tEntry.strSPP_ID = children.Current.Value;
					}
					else
													if (String.Compare(children.Current.Name, "ID") == 0)
					{
						tEntry.strID = children.Current.Value;
					}
				}
				// Typ_SPP may carry a subtype after the first colon: "A:B" leaves strType "A" and
				// strSubType "B", and a value without a colon leaves strSubType empty. A record
				// without Typ_SPP leaves strType null, and IndexOf then throws.
				int nPos = tEntry.strType.IndexOf(':');
				if (nPos == -1)
				{
					tEntry.strSubType = "";
				}
				else
				{
					tEntry.strSubType = tEntry.strType.Substring(nPos + 1);
					tEntry.strType = tEntry.strType.Substring(0, nPos);
				}
				// SPP_ID is the integer key, so two records with the same SPP_ID make
				// Dictionary.Add throw ArgumentException, and the tables stay filled only up to
				// that record.
				m_dbSPPTabelle.Add(Convert.ToInt32(tEntry.strSPP_ID), tEntry);
				// m_dbEEAdrSPPIds groups SPP IDs by Position in file order; two records at
				// Position 12 with SPP_IDs 40 and 41 give the entry 12 → [40, 41].
				if (m_dbEEAdrSPPIds.ContainsKey(tEntry.nPos))
				{
					m_dbEEAdrSPPIds[tEntry.nPos].Add(Int32.Parse(tEntry.strSPP_ID));
				}
				else
				{
					List<int> list = new List<int>();
					list.Add(Int32.Parse(tEntry.strSPP_ID));
					m_dbEEAdrSPPIds.Add(tEntry.nPos, list);
				}
			}
		}

		// Creating Dictionary out of KTSSP data, only for converting values from device
		static Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
		{
			// Unlike SPPDictionaryErzeugen, sPath here is the full path of the XML file itself,
			// and the result is returned instead of being stored in a static field.
			XPathDocument doc = new XPathDocument(sPath);
			// The root and record names differ from the current table, so the same parsing reads
			// the older layout.
			XPathNodeIterator DataNodes = doc.CreateNavigator().Select("/" + "_KTSPP5573" + "/" + "SSP_SPP_5573_309");
			// The table is keyed by the SPP_ID text, not its integer value, so "12" and "012"
			// would count as different keys. No position index is built.
			Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> MemoryModuleSPPTabelle = new Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY>();
			while (DataNodes.MoveNext())
			{
				DB_ENTRY tEntry = new DB_ENTRY();
				XPathNodeIterator children = DataNodes.Current.SelectChildren(XPathNodeType.Element);
				while (children.MoveNext())
				{
					if (String.Compare(children.Current.Name, "Position") == 0)
					{
						tEntry.nPos = Convert.ToInt32(children.Current.Value);
					}
					else
						if (String.Compare(children.Current.Name, "Typ_SPP") == 0)
					{
						tEntry.strType = children.Current.Value;
					}
					else
							if (String.Compare(children.Current.Name, "Online-Read") == 0)
					{
						tEntry.bOnlineRead = Convert.ToBoolean(children.Current.Value);
					}
					else
								if (String.Compare(children.Current.Name, "Offline-Read") == 0)
					{
						tEntry.bOfflineRead = Convert.ToBoolean(children.Current.Value);
					}
					else
									if (String.Compare(children.Current.Name, "Online-Write") == 0)
					{
						tEntry.bOnlineWrite = Convert.ToBoolean(children.Current.Value);
					}
					else
										if (String.Compare(children.Current.Name, "Offline-Write") == 0)
					{
						tEntry.bOfflineWrite = Convert.ToBoolean(children.Current.Value);
					}
					else
											if (String.Compare(children.Current.Name, "Online-Reset") == 0)
					{
						tEntry.bOnlineReset = Convert.ToBoolean(children.Current.Value);
					}
					else
												if (String.Compare(children.Current.Name, "SPP_ID") == 0)
					{
						tEntry.strSPP_ID = children.Current.Value;
					}
					else
													if (String.Compare(children.Current.Name, "ID") == 0)
					{
						tEntry.strID = children.Current.Value;
					}
				}
				int nPos = tEntry.strType.IndexOf(':');
				if (nPos == -1)
				{
					tEntry.strSubType = "";
				}
				else
				{
					tEntry.strSubType = tEntry.strType.Substring(nPos + 1);
					tEntry.strType = tEntry.strType.Substring(0, nPos);
				}
				// A duplicate SPP_ID text makes Add throw ArgumentException, which reaches the
				// caller.
				MemoryModuleSPPTabelle.Add(tEntry.strSPP_ID, tEntry);
			}
			return MemoryModuleSPPTabelle;
		}
		#endregion

		/*---------------------------------------------------------------------------
		FUNCTION: Set_Anlage_200

		DESCRIPTION: sets plant data for default values for a plant. 
		Should be called after uploading or if user changes something in the plant.
		---------------------------------------------------------------------------*/
		public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo, IList< IDelayedOperation> a_delayedOperation)
		{
			// Every exception below is caught and only its message is traced, and the method then
			// returns true, so the caller cannot tell a failed update from a good one.
			try
			{						
				// The CDataManager walks a_data with a cursor; each extract or add call below
				// moves it on, so every call in this method depends on the steps before it.
				CDataManager dataManager = new CDataManager( a_data  );

				string CommonEEprom = string.Format("{0:d}", CGlobals.g_iUserLevel );

				// oConfig gathers the common data, applies the preset for the chosen plant and
				// writes the derived data back through the same cursor.
				CObject5573_1_210 oConfig = new CObject5573_1_210();
				// Collecting common data
				oConfig.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
				// ExtractCommonData reads the shared items from the start of the list and leaves
				// the cursor after them.
				oConfig.ExtractCommonData(ref (dataManager));
				// Presets run only when the internal plant number differs from the previous one,
				// so running the method again for the same plant keeps the values the user edited.
				if (oConfig.conf.anlagen_nummer_intern != oConfig.conf.anlagen_nummer_vorherige)
				{
					// Each case calls the preset method with the same number; for example, a value
					// of 23 calls anlagen_vorgabe_23.
					switch (oConfig.conf.anlagen_nummer_intern)
					{
						case 10: oConfig.anlagen_vorgabe_10(); break;
						case 11: oConfig.anlagen_vorgabe_11(); break;
						case 12: oConfig.anlagen_vorgabe_12(); break;
						case 13: oConfig.anlagen_vorgabe_13(); break;
						case 15: oConfig.anlagen_vorgabe_15(); break;
						case 16: oConfig.anlagen_vorgabe_16(); break;
						case 19: oConfig.anlagen_vorgabe_19(); break;
						case 20: oConfig.anlagen_vorgabe_20(); break;
						case 21: oConfig.anlagen_vorgabe_21(); break;
						case 22: oConfig.anlagen_vorgabe_22(); break;
						case 23: oConfig.anlagen_vorgabe_23(); break;
						case 30: oConfig.anlagen_vorgabe_30(); break;
						case 31: oConfig.anlagen_vorgabe_31(); break;
						case 32: oConfig.anlagen_vorgabe_32(); break;
						case 33: oConfig.anlagen_vorgabe_33(); break;
						case 35: oConfig.anlagen_vorgabe_35(); break;
						case 40: oConfig.anlagen_vorgabe_40(); break;
						case 41: oConfig.anlagen_vorgabe_41(); break;
						case 45: oConfig.anlagen_vorgabe_45(); break;
						case 100: oConfig.anlagen_vorgabe_100(); break;
						case 101: oConfig.anlagen_vorgabe_101(); break;
						case 110: oConfig.anlagen_vorgabe_110(); break;
						case 111: oConfig.anlagen_vorgabe_111(); break;
						case 112: oConfig.anlagen_vorgabe_112(); break;
						case 116: oConfig.anlagen_vorgabe_116(); break;
						case 119: oConfig.anlagen_vorgabe_119(); break;
						// An unknown number is traced divided by ten with the F format, so 24 is
						// logged as 2.40 (the decimal separator depends on the culture), and no
						// preset is applied.
						default: Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", oConfig.conf.anlagen_nummer_intern / 10d));
							break;
					}
				}
				// These run after any preset so the function mode, CO data and PA data are derived
				// from the values the preset has just set.
				oConfig.SetzeAnlagenFunktionsweise();
				oConfig.setup_co_daten();
				oConfig.setup_pa_daten();
				oConfig.UpdateCommonData(ref (dataManager));
				// Each pass reads the item at the cursor, jumps 165 further, writes the text there
				// and steps back 166. Because each extract and add moves the cursor by one item,
				// pass n copies item p+n to item p+n+166 and ends one item further on. After 166
				// passes the block p..p+165 has been copied over p+166..p+331, and the cursor
				// rests at p+166.
				for (int i = 0; i < 166; ++i)
				{
					string tmp = dataManager.ExtractString();
					dataManager.MoveIterator(165);
					dataManager.AddString(tmp, 0, 2);
					dataManager.MoveIterator(-166);
				}
				oConfig.UpdateConfData(ref (dataManager));
				// The same copy scheme as above with a width of 90: the 90 items at the cursor are
				// copied over the next 90, and the cursor ends 90 items on.
				for (int i = 0; i < 90; ++i)
				{
					string tmp = dataManager.ExtractString();
					dataManager.MoveIterator(89);
					dataManager.AddString(tmp, 0, 2);
					dataManager.MoveIterator(-90);
				}
				oConfig.UpdatePA1Data(ref (dataManager));
				oConfig.UpdatePA2Data(ref (dataManager));
				oConfig.UpdatePA4Data(ref (dataManager));
				oConfig.UpdatePA5Data(ref (dataManager));
				oConfig.UpdateFuehlerData(ref (dataManager));
				// The user level is read again from the item after the Fuehler data. This replaces
				// the database value set earlier, before UpdateTreeItems runs.
				oConfig.m_iUserLevel = dataManager.ExtractInt();
				oConfig.UpdateTreeItems(ref (dataManager));
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.Message);
			}

			// The bool converts to CSimpleActionResult, so this callback always reports success.
			return true;
		}

		/// <summary>
		/// Handles language change event from Trovis View 4.
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">Event data</param>
		static public void languageChangedEventHandler(object sender, EventArgs e)
		{
			// The sender must be the database that raised languageChangedEvent; any other sender
			// makes the cast throw InvalidCastException.
			IBaseDatabase database = ((IBaseDatabase)sender);

			// The language file is reloaded from the module directory in the database's new
			// language. The handler is attached in UpdateAfterUpload_200.
			CMain.setLanguageFile(database.getAdditionalValue("ModuleDirectory").ToString(), database.language);
		}

		static public void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
		{
			// The tree is turned into an image, RENVOTIXGetVerriegelungen works on it, and the
			// results are written back into the tree before the image is packed.
			var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, oRegler, m_dbSPPTabelle);

			RENVOTIX_309.RENVOTIXGetVerriegelungen( ref oRegler );

			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);

			// The header has the fixed type 5573. The firmware and low serial fields come from
			// parameters 2 and 3, cut to ushort, so a value of 70000 would be stored as 4464. The
			// hardware version and high serial field are always zero.
			var headerData = new AppDatenaustausch.CompleteAbbildHeader() { type = 5573, fwVersion = (ushort)(a_data[0].database.currentParameterTable.parameters[2] as ITreeItem).intValue, hwVersion = 0, serialLo = (ushort)(a_data[0].database.currentParameterTable.parameters[3] as ITreeItem).intValue, serialHi = 0 };

			(a_data[0].database.currentParameterTable.parameters[9999] as ITreeItem).Value = AppDatenaustausch.GetCompressedStringForAbbild(oRegler.aDatentraegerabbild, headerData);
		}

		/// <summary>
		/// This runs after the host has filled the tree. It chooses a path by the operating-mode
		/// action, then rebuilds the packed image for parameter 9999, loads language support the
		/// first time, and clears a modified flag that only this call set.
		/// </summary>
		static public CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// The modified state is captured before any work so that the end of the method can
			// tell whether this call alone made the document dirty.
			var isModified = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isModified();

			if (!System.IO.Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
			{
				System.IO.Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
			}

			// The SPP table is loaded lazily, once per process; later callbacks that pass
			// m_dbSPPTabelle rely on this having run first.
			if (m_dbSPPTabelle == null)
			{
				SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
			}

			try
			{
				Trace.WriteLine(">>>>>> UpdateAfterUpload_200 <<<<<<\n");

				var pOperatingMode = a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode;
				pOperatingMode.getUserLevel();
				// The action decides which branch below runs. NEW is handled by its own if and
				// then falls through the else-if chain to the final else, so in offline mode it
				// also recalculates the Verriegelungen.
				TTV4Action uiAction = pOperatingMode.getAction();

				Trace.WriteLine($"ccccc {uiAction}");

				var bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;

				// A new document forgets earlier conversions and stores a cold-start image through
				// KaltstartabbildAustausch.
				if (uiAction == TTV4Action.TV4_ACTION_NEW)
				{
					m_dKonvertierungen = null;

					var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

					RENVOTIX_309.RENVOTIXReglerKaltstart(ref oRegler);
					ModulDatenaustausch.KaltstartabbildAustausch.Speichern(oRegler.aDatentraegerabbild);
				}

				// Start attaches the file-load, read and write handlers to the remote control.
				// They are added with +=, so each Start pass adds them once more.
				if (uiAction == TTV4Action.Start)
				{
					(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).startLoadingFileEvent += TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent;
					(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).readParametersEvent += CMain.OnReadParams;
					(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).writeParametersEvent += CMain.OnWriteParams;
					// If the first item is missing or has no readable communication item, the
					// method returns at once. That skips the packed image, language setup and the
					// modified-flag handling at the end.
					try
					{
						var item = a_data[0].communicationItem;
					}
					catch (Exception ex)
					{
						return true;
					}
					// When offline, a cold-start image is imported into the tree and its AA input
					// list is kept for GetAAFunctionRange. The shadow plant is then set from
					// parameters 2, 8, 6 and 5.
					if (!bOnlineMode)
					{
						RENVOTIXAnbindung.Reglerabbild oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

						RENVOTIX_309.RENVOTIXReglerKaltstart(ref oRegler);
						RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);

						// CopyTo at index 0 needs the source list to be no longer than the 17
						// bytes of m_anAAInputList.
						oRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
					
						var pParmTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable;
						int nAnlage = (pParmTable.parameters[2] as ITreeItem).intValue;
						int nSonderFlags = (pParmTable.parameters[8] as ITreeItem).intValue;
						int nFbGruppe1 = (pParmTable.parameters[6] as ITreeItem).intValue;
						int nFbGruppe2 = (pParmTable.parameters[5] as ITreeItem).intValue;

						Utility.SetShadowAnlage(pParmTable.parameters[9], nAnlage, nSonderFlags, nFbGruppe1, nFbGruppe2);
					}
				}
				else
				if ((uiAction == TTV4Action.Read || uiAction == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
				{
					// The flag is cleared at once, so only the first Read or All after a
					// whole-device command takes this path.
					CMain.m_readWholeDeviceCommand = false;

					var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

					// Prüfung Speicherabbilddaten
					SpeicherabbildRegler rSpeicherabbild = DatenabbildVonDateiAuslesen();
					// When a file image exists and the module's parameter 2 is below 132, byte
					// 1578 is set to 131. Byte 1578 is the low byte of the 16-bit version that is
					// read back later in this branch.
					if (rSpeicherabbild.anSpeicherabbild != null && (a_data[0].database.currentParameterTable.parameters[2] as ITreeItem).intValue < 132)
					{
						rSpeicherabbild.anSpeicherabbild[1578] = 131;
					}
					// The image array may be null here when the file could not be read; the else
					// branch below then replaces the whole Reglerabbild.
					oRegler.aDatentraegerabbild = rSpeicherabbild.anSpeicherabbild;

					if (rSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
					{
						RENVOTIXAnbindung.Reglerabbild oReglerVorher = new RENVOTIXAnbindung.Reglerabbild(1);
						// A memory-module image is merged with a cold-start image before import.
						// Bytes 512..749 are taken from the cold start except for the listed
						// addresses, the program table is taken as well for a small module, and
						// bytes 2200..4095 are taken from the cold start.
						if (rSpeicherabbild.nAbbildTyp != TypDatenabbild.Direktverbindung)
						{
							RENVOTIXAnbindung.Reglerabbild oReglerKS = new RENVOTIXAnbindung.Reglerabbild(1);

							RENVOTIX_309.RENVOTIXReglerKaltstart(ref oReglerKS);

							// These addresses keep the bytes read from the module; every other
							// byte in 512..749 is overwritten.
							List<int> madrList = new List<int>() { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };

							// i runs from 0 to 237, so the loop covers offsets 512..749, the same
							// window that AbbilderVergleichen leaves out of its comparison.
							for (int i = 0; i < 238; i++)
							{
								int madrOffset = 512;
								if (!(madrList.Contains(i + madrOffset)))
								{
									oRegler.aDatentraegerabbild[i + madrOffset] = oReglerKS.aDatentraegerabbild[i + madrOffset];
								}
							}

							// Programmtabelle der SSP-7 übernehmen
							switch (rSpeicherabbild.nAbbildTyp)
							{
								case TypDatenabbild.SpeichermodulKlein:
									{
										// 152 bytes starting at 2048, that is offsets 2048..2199,
										// come from the cold-start image, only for the small
										// module type.
										System.Buffer.BlockCopy(oReglerKS.aDatentraegerabbild, 2048, oRegler.aDatentraegerabbild, 2048, 152);
									}
									break;
							}

							// Übrige Daten übernehmen
							System.Buffer.BlockCopy(oReglerKS.aDatentraegerabbild, 2200, oRegler.aDatentraegerabbild, 2200, 1896);

							RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
						}

						// This assigns the array reference, not a copy of its bytes.
						oReglerVorher.aDatentraegerabbild = oRegler.aDatentraegerabbild;

						RENVOTIX_309.RENVOTIXVersionskonvertierung(ref oReglerVorher);

						// Ggf. Überprüfung auf Versionskompatibilität und Anzeige User Message Box
						if (!AbbilderVergleichen(oRegler.aDatentraegerabbild, oReglerVorher.aDatentraegerabbild))
						{
							var pFw = a_data[0].database.currentParameterTable.parameters[2] as ITreeItem;
							// The module version is taken from the default value of parameter 2
							// and must be an integer string, or Int32.Parse throws.
							string m_strVersionStringModul = CMain.GetVersionString(Int32.Parse(pFw.defaultValue));
							string sTitle = "";
							string sInstructions = "";
							string tstrVersionConvertButton = "";
							string tstrCancelButton = "";

							CWPFLanguageResourceManager rm_language = new CWPFLanguageResourceManager("TrovisView4Language.xml");
							sTitle = rm_language.getString("strVersionConversionCompatible");
							sInstructions = rm_language.getString("strVersionConversionCompatibleDesc");
							tstrVersionConvertButton = rm_language.getString("strVersionConvertButton");
							tstrCancelButton = rm_language.getString("strCancelButton");

							// The device version is the 16-bit value at offsets 1578..1579 of the
							// loaded image.
							string m_strVersionStringLoaded = CMain.GetVersionString(BitConverter.ToUInt16(oRegler.aDatentraegerabbild, 1578));
							bool bStatus = false;
							// The user is asked only when the two versions are not in the same
							// decade. When they are, bStatus stays false and the converted image
							// is discarded.
							if (!CMain.SameDecade(BitConverter.ToUInt16(oRegler.aDatentraegerabbild, 1578), Int32.Parse(pFw.defaultValue)))
							{
								bStatus = true;
								if (CMessageBox.Show(sTitle, sInstructions.Replace("$DEVICEVERSION$", m_strVersionStringLoaded).Replace("$MODULVERSION$", m_strVersionStringModul), a_applicationInfo.applicationTitle, new string[] { tstrVersionConvertButton, tstrCancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
								{
									bStatus = false;
								}
							}

							if (bStatus)
							{
								// Accepting takes the converted image, recalculates the
								// Verriegelungen and imports it. Clearing
								// m_bVerriegelungenBerechnen makes the general recalculation below
								// skip once and set the flag back to true.
								oRegler.aDatentraegerabbild = oReglerVorher.aDatentraegerabbild;

								RENVOTIX_309.RENVOTIXGetVerriegelungen( ref oRegler );

								RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
								m_bVerriegelungenBerechnen = false;
							}
						}
					}
					else
					{
						// A missing, stale or unreadable file image leaves an empty Reglerabbild.
						// The user is told the consistency check cannot be done, and online
						// conversion is turned off.
						oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

						CWPFLanguageResourceManager rm_language = new CWPFLanguageResourceManager("TrovisView4Language.xml");
						string res = "";
						string tstrVersionConvertButton = rm_language.getString("strVersionConvertButton");
						g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref res);
						CMessageBox.Show(res, tstrVersionConvertButton, MessageBoxButtons.OK);
						m_bConversionOnline = false;
					}

					// While the flag is set, the image is rebuilt from the tree, replacing any
					// file image, and recalculated. Otherwise the flag is only reset so that the
					// next callback recalculates again.
					if (m_bVerriegelungenBerechnen)
					{
						RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, oRegler, m_dbSPPTabelle);

						RENVOTIX_309.RENVOTIXGetVerriegelungen( ref oRegler );

						RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
					}
					else
					{
						m_bVerriegelungenBerechnen = true;
					}

					SanityCheckGeraetAusgelesen(a_data);
				}
				else
				if (uiAction == TTV4Action.ReadMemoryModule)
				{
					// When a memory module is read, the six listed communication items are changed
					// from "0" to "2". An exception on one item is ignored and the loop moves on
					// to the next.
					foreach (var oDaten in a_data)
					{
						try
						{
							if (oDaten is IBaseParameter)
							{
								var it = oDaten.communicationItem;
								if (it == "178" || it == "181" || it == "184" || it == "361" || it == "364" || it == "367")
								{
									if (oDaten.Value == "0")
									{
										oDaten.Value = "2";
									}
								}
							}
						}
						catch (Exception ex)
						{

						}
					}
					SanityCheckGeraetAusgelesen(a_data);
				}
				else
                    // Coil
				if (uiAction == TTV4Action.LoadFile)
				{
					// Calls alternate between the two branches by toggling
					// m_bEventVorLadenAbgeschlossen. The branch taken while the flag is false
					// writes the marker "10" to NEUEVERSION432INDIKATOR and blocks the
					// recalculation. The next call reads that marker back.
					if (!m_bEventVorLadenAbgeschlossen) // Zweiter Durchlauf am Anfang des Lesevorgangs von RAMEEAdress
					{
						m_bGeladeneDateiFormat422 = false;
						foreach (var dTreeItem in a_data)
						{
							if (dTreeItem.name == "NEUEVERSION432INDIKATOR")
							{
								dTreeItem.Value = "10";
								break;
							}
						}
						m_bEventVorLadenAbgeschlossen = true;
						m_bVerriegelungenBerechnen = false;
					}
					else // Erster Durchlauf am Anfang des Lesevorgangs von RAMEEAdress
					{
						m_bEventVorLadenAbgeschlossen = false;
						m_bVerriegelungenBerechnen = true;

						// Prüfen, welche Einträge mit dem neuen Downloadprogramm bereits geladen wurden
						// und diese nicht mit der Defaultbelegung überschreiben
						var oProzessierteDateiDaten = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
						// The IDs present in the processed load file decide the path: only 9999
						// means a packed image, anything else means single parameters.
						List<string> liVorhandeneIds = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(oProzessierteDateiDaten);

						// Falls nur ID 9999 geladen wurde => kompletter Vorgang mit geladener Datei
						if ((liVorhandeneIds[0] == "9999") && (liVorhandeneIds.Count == 1))
						{
							// The packed string in parameter 9999 is unpacked and copied over the
							// start of a fresh image; an array longer than the image makes
							// BlockCopy throw ArgumentException.
							if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
							{
								// Bildet aus komprimierten String das Zwischenabbild
								byte[] arrAbbild9999 = AppDatenaustausch.GetAbbildFromCompressedString((a_data[0].database.currentParameterTable.parameters[9999] as ITreeItem).Value);

								var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

								// Inhalt Zwischenabbild in das Reglerabbild kopieren.
								System.Buffer.BlockCopy(arrAbbild9999, 0, oRegler.aDatentraegerabbild, 0, arrAbbild9999.Length);
								RENVOTIX_309.RENVOTIXGetVerriegelungen(ref oRegler);
								RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
								// The Verriegelungen have just been calculated from the loaded
								// image, so the general recalculation below is skipped.
								m_bVerriegelungenBerechnen = false;

								var pParmTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable;
								int nAnlage = (pParmTable.parameters[2] as ITreeItem).intValue;
								int nSonderFlags = (pParmTable.parameters[8] as ITreeItem).intValue;
								int nFbGruppe1 = (pParmTable.parameters[6] as ITreeItem).intValue;
								int nFbGruppe2 = (pParmTable.parameters[5] as ITreeItem).intValue;

								Utility.SetShadowAnlage(pParmTable.parameters[9], nAnlage, nSonderFlags, nFbGruppe1, nFbGruppe2);
							}
						}
						else // kein Speicherabbild, kompletter Vorgang mit einzelnen geladenen Parametern
						{
							// If the marker still reads "10", the load file did not overwrite it,
							// and the load is treated as the 422 format. Either way the marker is
							// then reset to its default.
							foreach (var dTreeItem in a_data) // prüfen, welche Downloadversion verwendet wurde
							{
								if (dTreeItem.name == "NEUEVERSION432INDIKATOR")
								{
									if (dTreeItem.Value == "10")
										m_bGeladeneDateiFormat422 = true;
									dTreeItem.Value = dTreeItem.defaultValue;
									break;
								}
							}

							if (m_bGeladeneDateiFormat422)
							{

								// The header row gives the column indexes of "StateEx" and "Item";
								// a missing column leaves its index at 0.
								List<string> liListeID = new List<string>();
								int m_nIntDbItemID = 0;
								int m_nIntDbItemState = 0;
								for (int i = 0; i < oProzessierteDateiDaten.lilisParameterItems[0].Count; i++)
								{
									if (oProzessierteDateiDaten.lilisParameterItems[0][i] == "StateEx") m_nIntDbItemState = i;
									else
											if (oProzessierteDateiDaten.lilisParameterItems[0][i] == "Item") m_nIntDbItemID = i;
								}

								// Every row whose state is "edit" adds its item ID. The header row
								// passes through too, but its state cell holds "StateEx", so it is
								// never added.
								foreach (var proFileItem in oProzessierteDateiDaten.lilisParameterItems)
								{
									if (proFileItem[m_nIntDbItemState] == "edit") liListeID.Add(proFileItem[m_nIntDbItemID]);
								}

								var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

								// The older SPP table and the older parameter list are read from
								// files in the module directory to rebuild the image in the old
								// layout.
								var tSPP_OldDB_old = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + @"\OldKTSPP422.xml");
								var liParmeterEntries = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + @"\Old422.xml");

								List<string> liIdFlag = new List<string>();
								Dictionary<string, List<int>> diIdFlag = new Dictionary<string, List<int>>();
								// Entries whose communication item contains '&' are grouped by
								// that item with every '&' removed. For example, "&120" at indexes
								// 3 and 7 gives the group "120" → [3, 7].
								for (int i = 0; i < liParmeterEntries.Count; i++)
								{
									if (liParmeterEntries[i].communicationItem.Contains('&'))
									{
										string temp = liParmeterEntries[i].communicationItem.Replace("&", "");
										if (!liIdFlag.Contains(temp))
										{
											List<int> li_temp = new List<int>();
											li_temp.Add(i);
											liIdFlag.Add(temp);
											diIdFlag.Add(temp, li_temp);
										}
										else
										{
											diIdFlag[temp].Add(i);
										}
									}
								}

								// Miss-Konsistenz auflösen - sofern der Param geladen wurde aber die zugehörigen flags nicht
								foreach (var dicFlag in diIdFlag)
								{
									// Groups whose key appears in either flag list of
									// RENVOTIXAnbindung are left alone.
									if (!(RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(dicFlag.Key) || RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(dicFlag.Key)))
									{
										// falls Paramter geladen wurden
										bool bParamGeladen = false;
										// If the load file edited any parameter of the group, the
										// group is skipped so that loaded values are not
										// overwritten.
										for (int i = 0; i < dicFlag.Value.Count; i++)
										{
											if (liListeID.Contains(liParmeterEntries[dicFlag.Value[i]].Id))
											{
												bParamGeladen = true;
												break;
											}
										}
										// Falls schon einmal geladen, dann soll nichts überschrieben werden, bzw. wenn alle beteiligen flags gleichgestellt sind, dann soll diese dem Flag Param gleichgestellt werden
										if (!bParamGeladen)
										{
											bool bAllInKons = true;
											// The values of neighbouring members are compared. A
											// group with one member skips the loop and counts as
											// consistent.
											for (int i = 0; i < dicFlag.Value.Count - 1; i++)
											{
												if ((a_data[0].database.currentParameterTable.parameters[Int32.Parse(liParmeterEntries[dicFlag.Value[i]].Id)] as ITreeItem).Value != (a_data[0].database.currentParameterTable.parameters[Int32.Parse(liParmeterEntries[dicFlag.Value[i + 1]].Id)] as ITreeItem).Value)
												{
													bAllInKons = false;
													break;
												}
											}

											if (bAllInKons)
											{
												// When all members agree, the parameter whose ID is
												// the group key takes their value; for example,
												// members "1", "1", "1" set the key parameter to
												// "1".
												if ((a_data[0].database.currentParameterTable.parameters[Int32.Parse(dicFlag.Key)] as ITreeItem).Value != (a_data[0].database.currentParameterTable.parameters[Int32.Parse(liParmeterEntries[dicFlag.Value[0]].Id)] as ITreeItem).Value)
												{
													(a_data[0].database.currentParameterTable.parameters[Int32.Parse(dicFlag.Key)] as ITreeItem).Value = (a_data[0].database.currentParameterTable.parameters[Int32.Parse(liParmeterEntries[dicFlag.Value[0]].Id)] as ITreeItem).Value;
												}
											}
										}
									}
								}

								// The image is built from the old parameter layout and the edited
								// IDs, then recalculated and imported like the other paths.
								RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, liParmeterEntries, liListeID, oRegler, tSPP_OldDB_old);

								RENVOTIX_309.RENVOTIXGetVerriegelungen(ref oRegler);

								RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
								m_bVerriegelungenBerechnen = false;
							}
						}
						// This runs when neither the 9999 path nor the 422 path has cleared the
						// flag, and builds the image from the tree as it stands after the load.
						if (m_bVerriegelungenBerechnen)
						{
							var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

							RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, oRegler, m_dbSPPTabelle);

							RENVOTIX_309.RENVOTIXGetVerriegelungen( ref oRegler );

							RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
						
							oRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
						
							var pParmTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable;

							// When the file did not contain ID 8, the "6" item of the TroFile in
							// the AppDomain is split into bytes: 0x1203 (4611) puts 3 into
							// parameter 6 and 18 into parameter 8.
							if (!liVorhandeneIds.Contains("8"))
							{
								// The AppDomain entry "TroFile" must hold a CTroFile, or the
								// as-cast yields null and the access throws. Convert.ToUInt16
								// throws when the value is above 65535 or negative.
								var nLuKoInputLo = Convert.ToUInt16((System.AppDomain.CurrentDomain.GetData("TroFile") as TroFileManager.CTroFile).parameterData.getByTroItem("6").Value);
								ushort nFbLo = (ushort)((nLuKoInputLo & 255));
								ushort nFbHi = (ushort)(((nLuKoInputLo & 0xff00) >> 8));
								(pParmTable.parameters[6] as ITreeItem).intValue = nFbLo;
								(pParmTable.parameters[8] as ITreeItem).intValue = nFbHi;
								pParmTable.parameters[9].postRead(a_delayedOperation);
							}

							IBaseParameter pSchleichmenge = pParmTable.parameters[9];
							int nAnlage = (pParmTable.parameters[2] as ITreeItem).intValue;
							int nSonderFlags = (pParmTable.parameters[8] as ITreeItem).intValue;
							int nFbGruppe1 = (pParmTable.parameters[6] as ITreeItem).intValue;
							// Parameter 4 is set to 1 when the plant value is 304 or more and to 0
							// otherwise, the same rule that PostReadVersion uses.
							int nFbGruppe2 = (pParmTable.parameters[5] as ITreeItem).intValue;
							(pParmTable.parameters[4] as ITreeItem).intValue = (nAnlage >= 304) ? 1 : 0;

							Utility.SetShadowAnlage(pSchleichmenge, nAnlage, nSonderFlags, nFbGruppe1, nFbGruppe2);

							var pUlBarbItem = pParmTable.parameters[5] as ITreeItem;
							var pLuKoBarbItem = pParmTable.parameters[6] as ITreeItem;
							// Parameter 5 takes parameter 6's value when ID 8 was not loaded or
							// parameter 5 holds "0" or "65535". Otherwise parameter 6 takes
							// parameter 5's value.
							if (!liVorhandeneIds.Contains("8") || (pUlBarbItem.Value == "0") || (pUlBarbItem.Value == "65535")) // Prüfung noch nicht geladener Parameter
							{
								pUlBarbItem.Value = pLuKoBarbItem.Value;
							}
							else
							{
								pLuKoBarbItem.Value = pUlBarbItem.Value;
							}
						}

						SanityCheckGeraetAusgelesen(a_data);
					}
				}
				else
					if (uiAction == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
				{
					// Auto-default returns early, so it skips the packed image, language setup,
					// g_bUpdatingAfterUploading and the modified-flag handling.
					SanityCheckGeraetAusgelesen(a_data);
					return true;
				}
				else
				{
					// Any other action recalculates only offline, and only when no earlier
					// callback has already done so.
					if (!bOnlineMode)
					{
						if(m_bVerriegelungenBerechnen)
						{
							var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

							RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, oRegler, m_dbSPPTabelle);

							RENVOTIX_309.RENVOTIXGetVerriegelungen( ref oRegler );

							RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
						}
						else
						{
							m_bVerriegelungenBerechnen = true;
						}
					}
				}

				// The packed image of parameter 9999 is rebuilt from the final tree on every path
				// that reaches this point.
				ErzeugeKomplettesAbbildFuerID9999( a_data );

				// language files
				if (g_strLangCode == string.Empty)
				{
					// The application info is stored globally before the language file is set and
					// the handler attached.
					g_applicationInfo = a_applicationInfo;
					string path = a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
					CMain.setLanguageFile(path, a_applicationInfo.language);
					try
					{
						// A failure to attach the language handler is shown in a message box and
						// does not stop the update.
						a_applicationInfo.getDatabase().languageChangedEvent += languageChangedEventHandler;
					}
					catch(Exception ex)
					{
						System.Windows.MessageBox.Show( ex.Message + ":\r\n" + ex.StackTrace );
					}
				}

				CGlobals.g_bUpdatingAfterUploading = true;
			}
			catch (Exception ex)
			{
				throw ex;
			}

			// If the document was clean before this call and is dirty now, the flag is cleared, so
			// the upload itself never marks the document modified.
			if (!isModified && (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isModified())
				(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).clearModified();

			return true;
		}

		/// <summary>
		/// Every parameter flagged FlagHide is reset to its default, whatever value was read. Items
		/// that are not IBaseParameter are skipped.
		/// </summary>
		public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
		{
			foreach (var oDaten in a_data)
			{
				if (oDaten is IBaseParameter)
				{
					if ((oDaten.parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide)
					{
						oDaten.Value = oDaten.defaultValue;
					}
				}
			}
		}

		/// <summary>
		/// Asks the user to confirm the download and returns false on anything but OK, which keeps
		/// the download from running. It then rewrites items in place so the download carries the
		/// packed function-block bytes and copied parameter blocks.
		/// </summary>
		static public CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{

			string tstr0 = "";
			g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref tstr0);
			// The default button is Button2, so pressing Enter alone cancels.
			if (IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get( a_applicationInfo ).Show(tstr0, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2) != ProviderMessageBoxResultEx.OK)
			{
                return false;
			}

            bool bCo4Active = true;

			float[] afVars_190 = new float[128];
			CDataManager dm = new CDataManager(a_data);
			CObject5573_1_210 objConfig = new CObject5573_1_210();
			objConfig.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			objConfig.ExtractCommonData(ref (dm));
			objConfig.setup_co_daten();

			string tstr;
			// The jagged array has 8 rows of 3 bytes and holds the info bytes of eight CO groups
			// in the order below.
			byte[][] coinfo_temp = Utility.CreateJaggedArray<byte[][]>(8, 3);

			// This order matches the decoding in PostEditFBArray_210, so a packed string produced
			// here unpacks to the same groups.
			int[] an_CO_sequenz = {CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3};


		    for (int k = 0; k < 8; ++k)
			{
				Array.Copy(objConfig.conf.info[an_CO_sequenz[k]], coinfo_temp[k], 3);
			}
			tstr = string.Empty;
			// The 24 bytes become 48 hex characters, row by row; a first row {0x1F, 0x00, 0xA2}
			// starts the string with "1F00A2".
			for (int i = 0; i < 24; ++i)
			{
				var tstr2 = string.Empty;
				tstr2 = string.Format("{0:X2}", coinfo_temp[i / 3][i % 3]);
				tstr += tstr2;
			}

			// The cursor goes back three items from where ExtractCommonData left it, and the CO
			// string is written there.
			dm.MoveIterator(-3);
			dm.AddString(tstr, 2, 0);
			tstr = string.Empty;
			// CO9 is written into row 0. i/3 is always 0 in the loop below, so only that row is
			// read, giving six hex characters.
			Array.Copy(objConfig.conf.info[CGlobals.CO9], coinfo_temp[0], 3);
			{
				for (int i = 0; i < 3; ++i)
				{
					var tstr2 = string.Empty;
					tstr2 = string.Format("{0:X2}", coinfo_temp[i / 3][i % 3]);
					tstr += tstr2;
				}
			}
			dm.AddString(tstr, 2, 0); // co9 FB1-3

            dm.MoveIterator(1);

            // After skipping one item, the next item is set to 1.
            dm.AddString(1, 2, 0); // co9 FB4
			{
				int i;
				// WWmitMischer picks which of two nine-item blocks is copied to the front: the
				// block at offset 18 when true, the block at offset 9 when false.
				bCo4Active = objConfig.WWmitMischer();
				Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCo4Active.ToString());
				int pos_of_M2ParamData = 0;
				if (bCo4Active)
				{
					dm.MoveIterator(18);
					pos_of_M2ParamData = 18;
				}
				else
				{
					dm.MoveIterator(9);
					pos_of_M2ParamData = 9;
				}
				// Either way the cursor ends 27 items past the block start. With offset 18: move
				// to s+18, read to s+27, back to s, write to s+9, then forward 18 to s+27.
				for (i = 0; i < 9; ++i)
				{
					afVars_190[i] = (float)dm.ExtractFloat();
				}
				dm.MoveIterator(-pos_of_M2ParamData - 9);
				for (i = 0; i < 9; ++i)
				{
					dm.AddString(afVars_190[i], 2, 0);
				}
				dm.MoveIterator(18);
			}
			var bCO5FB10 = false;
			var bCO5FB11 = false;
			var bCO5FB13 = false;
			var bCO6FB11 = false;
			var bCO6FB12 = false;
			bCO5FB10 = objConfig.GetInfo(CGlobals.CO5, 10);
			bCO5FB11 = objConfig.GetInfo(CGlobals.CO5, 11);
			bCO5FB13 = objConfig.GetInfo(CGlobals.CO5, 13);
			bCO6FB11 = objConfig.GetInfo(CGlobals.CO6, 11);
			bCO6FB12 = objConfig.GetInfo(CGlobals.CO6, 12);

			// Let b be the cursor here. FB10 of CO5 reads b..b+3, or failing that FB12 of CO6
			// reads b+16..b+19, into slots 0..3, and the cursor returns to b.
			if (bCO5FB10)
			{
				for (int i = 0; i < 4; ++i)
				{
					afVars_190[i] = (float)dm.ExtractFloat();
				}
				dm.MoveIterator(-4);
			}
			else
				if (bCO6FB12)
			{
				dm.MoveIterator(16);
				for (int i = 0; i < 4; ++i)
				{
					afVars_190[i] = (float)dm.ExtractFloat();
				}
				dm.MoveIterator(-20);
			}

			// FB11 of CO5 reads b+4..b+7 into slots 4..7, and with FB13 also set, b+8..b+11
			// replaces slots 0..3. Failing FB11 of CO5, FB11 of CO6 reads b+12..b+15 into slots
			// 4..7.
			if (bCO5FB11)
			{
				dm.MoveIterator(4);
				for (int i = 0; i < 4; ++i)
				{
					afVars_190[i + 4] = (float)dm.ExtractFloat();
				}
				dm.MoveIterator(-8);
				if (bCO5FB13)
				{
					dm.MoveIterator(8);
					for (int i = 0; i < 4; ++i)
					{
						afVars_190[i] = (float)dm.ExtractFloat();
					}
					dm.MoveIterator(-12);
				}
			}
			else
					if (bCO6FB11)
			{
				dm.MoveIterator(12);
				for (int i = 0; i < 4; ++i)
				{
					afVars_190[i + 4] = (float)dm.ExtractFloat();
				}
				dm.MoveIterator(-16);
			}
			// Slots 0..3 are written to b+20..b+23, and slots 4..7 to b+24..b+27. Each write block
			// returns the cursor to b.
			if (bCO5FB10 || bCO6FB12 || bCO5FB13)
			{
				dm.MoveIterator(20);
				for (int i = 0; i < 4; ++i)
				{
					dm.AddString(afVars_190[i], 2, 0);
					Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", i, afVars_190[i]));
				}
				dm.MoveIterator(-24);
			}
			if (bCO5FB11 || bCO6FB11)
			{
				dm.MoveIterator(24);
				for (int i = 0; i < 4; ++i)
				{
					dm.AddString(afVars_190[i + 4], 2, 0);
					Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", i, afVars_190[i + 4]));
				}
				dm.MoveIterator(-28);
			}

			// PostEditNumber
			dm.MoveIterator(28);
			// Each of the three items is uppercased and every 'P' becomes a comma, so "1p5"
			// becomes "1,5". Reading, stepping back one and writing moves the cursor on by one
			// item per pass.
			for (int i = 0; i < 3; ++i)
			{
				tstr = dm.ExtractString();
				tstr = tstr.ToUpper();
				tstr = tstr.Replace('P', ',');
				dm.MoveIterator(-1);
				dm.AddString(tstr, 2, 0);
				Trace.WriteLine(string.Format("PostEditNumber  {0}", tstr));
			}

			// PostEditAnaBin_200
			var tInt = dm.ExtractInt();
			// After two reads the cursor steps back two and the first item is replaced by its low
			// byte, so 0x1234 becomes 0x34 (52).
			var tInt2 = dm.ExtractInt();
			int _byte = (byte)tInt;
			dm.MoveIterator(-2);
			dm.AddString(_byte, 2, 0);

			return true;
		}

		/// <summary>
		/// Item 0 holds the numeric version and item 1 its text. Values below 300 replace the text
		/// with the plain number, so 250 becomes "250".
		/// </summary>
		static public CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			int nValue = dm.ExtractInt();
			var sValuePoint = dm.ExtractString();
			var action = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
			Trace.WriteLine("PostReadVersion: action " + action);

			var pParmTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable;
			IBaseParameter pAnlageItem = pParmTable.parameters[4];
			// Only a Read sets parameter 4, to 1 for a value of 304 or more and to 0 otherwise.
			if (action == TTV4Action.Read)
			{
				(pAnlageItem as ITreeItem).intValue = (nValue >= 304) ? 1 : 0;
			}

			if (nValue < 300)
			{
				sValuePoint = nValue.ToString();
			}
			dm.ExtractInt();
			dm.ExtractInt();
			dm.ExtractInt();
			// The cursor is reset and moved to item 1, so the text is written back to the item it
			// was read from.
			dm.InitIterator();
			dm.MoveIterator(1);
			dm.AddString(sValuePoint, 2, 0);

			return true;
		}

		/// <summary>
		/// Unpacks the hex string at item 334 into CO9 only, recalculates the CO data and writes
		/// each function-block value back in order, CO1 through CO9. The configuration data is
		/// written only online.
		/// </summary>
		static public CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int i;
			byte[][] an_TempInfoArray = Utility.CreateJaggedArray<byte[][]>(5, 3);
			char[] szTempByteArray = new char[3];

			CDataManager dm = new CDataManager(a_data);
			CObject5573_1_210 cfg = new CObject5573_1_210();
			cfg.ExtractCommonData(ref (dm));
			dm.InitIterator();
			dm.MoveIterator(334);
			string bitarray = dm.ExtractString();
			var bForceWrite = (dm.ExtractInt() != 0);
			bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;

			Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", bitarray));
			int nColSize = an_TempInfoArray.Length;
			int nRowSize = an_TempInfoArray[0].Length;
			Utility.FillArray2<byte>(an_TempInfoArray, 0, 5, 3);
			// Every two hex characters make one byte, filled row by row: "0A1F" gives [0][0] =
			// 0x0A and [0][1] = 0x1F. An odd last character is ignored. More than 15 bytes
			// overflow the five rows and throw IndexOutOfRangeException, and non-hex text makes
			// Convert.ToByte throw.
			int nLength = bitarray.Length / 2;
			Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));
			for (i = 0; i < nLength; ++i)
			{
				string bitb = bitarray.Substring(i * 2, 2);
				an_TempInfoArray[i / 3][i % 3] = Convert.ToByte(bitb, 16);
			}

			// 190er und 210er Daten
			Array.Copy(an_TempInfoArray[0], cfg.conf.info[CGlobals.CO9], 3);

			cfg.setup_co_daten();
			dm.InitIterator();

			// Each item's lock is set from GetState just before its value is written: the item is
			// locked when GetState returns false. The item count per group comes from the F
			// constants in each loop.
			for (i = CGlobals.F01; i <= CGlobals.F20; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO1, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO1, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F17; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO2, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO2, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F21; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO4, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO4, i), 2, 0);
			}
			for (i = CGlobals.F00; i <= CGlobals.F23; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO5, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO5, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F12; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO6, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO6, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", i, cfg.GetInfoInt(CGlobals.CO7, i)));
				dm.EnableLock(!(cfg.GetState(CGlobals.CO7, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO7, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", i, cfg.GetInfoInt(CGlobals.CO9, i)));
				dm.EnableLock(!(cfg.GetState(CGlobals.CO9, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO9, i), 2, 0);
			}
			// Five items are skipped before the Fuehler data is written.
			dm.MoveIterator(5);
			cfg.UpdateFuehlerData(ref (dm));

			if (bOnlineMode)
			{
				cfg.UpdateConfData(ref (dm));
			}

			return true;
		}

		/// <summary>
		/// The same as PostEditFBArrayEx_210, but all eight rows of 3 bytes (48 hex characters) are
		/// unpacked into the CO groups, and the configuration data is written when the force flag
		/// is set instead of when online.
		/// </summary>
		static public CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int i;
			byte[][] an_TempInfoArray = Utility.CreateJaggedArray<byte[][]>(8, 3);
			char[] szTempByteArray = new char[3];

			CDataManager dm = new CDataManager(a_data);
			CObject5573_1_210 cfg = new CObject5573_1_210();
			cfg.ExtractCommonData(ref (dm));
			dm.InitIterator();
			dm.MoveIterator(334);
			string bitarray = dm.ExtractString();
			var bForceWrite = (dm.ExtractInt() != 0);
			Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", bitarray));
			int nColSize = an_TempInfoArray.Length;
			int nRowSize = an_TempInfoArray[0].Length;
			Utility.FillArray2<byte>(an_TempInfoArray, 0, 8, 3);
			int nLength = bitarray.Length / 2;
			Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));
			for (i = 0; i < nLength; ++i)
			{
				string bitb = bitarray.Substring(i * 2, 2);
				an_TempInfoArray[i / 3][i % 3] = Convert.ToByte(bitb, 16);
			}
			// This order must stay the same as in CheckBeforeDownload_190, which packs the same
			// groups.
			int[] an_CO_sequenz = {CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3};
			for (i = 0; i < 8; ++i)
			{
				Array.Copy(an_TempInfoArray[i], cfg.conf.info[an_CO_sequenz[i]], 3);
			}
			cfg.setup_co_daten();
			dm.InitIterator();

			for (i = CGlobals.F01; i <= CGlobals.F20; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO1, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO1, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F17; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO2, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO2, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F21; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO4, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO4, i), 2, 0);
			}
			for (i = CGlobals.F00; i <= CGlobals.F23; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO5, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO5, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F12; ++i)
			{
				dm.EnableLock(!(cfg.GetState(CGlobals.CO6, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO6, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, cfg.GetInfoInt(CGlobals.CO7, i)));
				dm.EnableLock(!(cfg.GetState(CGlobals.CO7, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO7, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", i, cfg.GetInfoInt(CGlobals.CO9, i)));
				dm.EnableLock(!(cfg.GetState(CGlobals.CO9, i)));
				dm.AddString(cfg.GetInfoInt(CGlobals.CO9, i), 2, 0);
			}
			dm.MoveIterator(5);
			cfg.UpdateFuehlerData(ref (dm));
			if (bForceWrite)
			{
				cfg.UpdateConfData(ref (dm));
			}
			return true;
		}

		/// <summary>
		/// Item 0 is a choice and item 1 the flags. A choice of 0 clears bit 0x20 if it is set and
		/// otherwise leaves the flags as they are; any other choice is ORed in. For example, 0 with
		/// 0x25 gives 0x05, and 0x20 with 0x05 gives 0x25.
		/// </summary>
		static public CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);

			dm.InitIterator();
			int wahl = dm.ExtractInt();
			int nFlags = dm.ExtractInt();

			if (wahl == 0)
			{
				if ((nFlags & 0x20) == 0)
				{
					nFlags |= wahl;
				}
				else
				{
					nFlags &= ~0x20;
				}
			}
			else
			{
				nFlags |= wahl;
			}
			string tstr = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", wahl, nFlags);
			// After the two reads the cursor is at item 2, so stepping back one writes the result
			// into the flags item.
			dm.MoveIterator(-1);
			dm.AddString(nFlags, 2, 0);
			CGlobals.g_intSonderFlags_200 = nFlags;
			return true;
		}

		static public CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// The table maps positions to bit numbers; index 9 is bit 8, index 16 bit 14 and index
			// 10 bit 9.
			int[] nBitPos = {0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14};
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			int nFlags = dm.ExtractInt();

			string tstr = string.Format("{0:X2}", nFlags);

			// Items 1, 2 and 3 get bits 8, 14 and 9, item 4 is skipped, item 5 gets bit 8 again,
			// and items 6 and 7 get bits 12 and 13. Flags 0x1100 give 1, 0, 0, 1, 1, 0.
			dm.AddString((nFlags & (1 << nBitPos[9])) != 0 ? 1 : 0); // B1
			dm.AddString((nFlags & (1 << nBitPos[16])) != 0 ? 1 : 0); // B2
			dm.AddString((nFlags & (1 << nBitPos[10])) != 0 ? 1 : 0); // B3
			dm.MoveIterator(1);
			dm.AddString((nFlags & (1 << nBitPos[9])) != 0 ? 1 : 0); // B5
			dm.AddString((nFlags & 0x1000) != 0 ? 1 : 0); // FB20
			dm.AddString((nFlags & 0x2000) != 0 ? 1 : 0); // FB21
			return true;
		}

		/// <summary>
		/// The item layout is: 0 the current choice, 2 the title, 3 the bit number, 4 the flags, 6
		/// the second special-flag word, then value/label pairs. The choice and that word are
		/// written back at the end.
		/// </summary>
		static public CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			string temp_str = string.Format("{0}", dm.GetCount());
			CComboEditDlg dlg = new CComboEditDlg();
			string ComboItem = dm.ExtractString();
			dm.ExtractString();
			string _temp = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
			string sTitle = dm.ExtractString();
			int nBitNum = dm.ExtractInt();
			int nFlags = dm.ExtractInt();
			dm.ExtractInt();
			temp_str = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
			// The global second special-flag word is replaced by item 6 before either dialog
			// opens.
			CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();
			temp_str = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
			int i = 0;
			string strSelect = string.Empty;
			string strValue = string.Empty;
			bool boInList = false;

			//Version Check
			if (Int32.Parse(_temp) < 200)
			{
				// For version numbers below 200, four items are skipped and two pairs are read,
				// since i steps from 4 down to 0 by 2.
				dm.MoveIterator(4);
                i = 4;

				while (i != 0)
                {
                        strValue = dm.ExtractString();
					strSelect = dm.ExtractString();
					try
					{
						// A duplicate value makes Add throw ArgumentException, which this older
						// branch ignores, keeping the first label.
						dlg.m_dataMap.Add(strValue, strSelect);
						if (String.Compare(strSelect, ComboItem) == 0)
						{
							boInList = true;
						}
					}
					catch (System.ArgumentException)
					{
						// nothing special
					}
                    i = i - 2;
				}
					if (!boInList)
					{
						// The parse has no effect except to throw FormatException when a choice
						// that is not listed is not a number.
						int temp = Int32.Parse(ComboItem);
					}
				dlg.m_strChoice = string.Format("{0}", ComboItem);
				dlg.m_strText = string.Format("{0}", sTitle);
				dlg.ShowDialog();
				if (dlg.DialogResult == true)
				{
					ComboItem = string.Format("{0}", dlg.m_strChoice);
				}
			}
			else
			{
				i = 4;
                while (i != 0)
                {
                    strValue = dm.ExtractString();
					strSelect = dm.ExtractString();
					try
					{
						dlg.m_dataMap.Add(strValue, strSelect);
						if (String.Compare(strSelect, ComboItem) == 0)
						{
							boInList = true;
						}
					}
					catch (System.ArgumentException ex)
					{
						System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace);
					}
                    i = i - 2;
				}
				dlg.m_strChoice = string.Format("{0}", ComboItem);
				dlg.m_strText = string.Format("{0}", sTitle);
				dlg.ShowDialog();
				if (dlg.DialogResult == true)
				{
					ComboItem = string.Format("{0}", dlg.m_strChoice);
					// In the newer branch, a nonzero choice clears bit 0 of the second
					// special-flag word. A choice of 0 sets that bit and opens a second dialog for
					// bit nBitNum of nFlags, using the next two pairs.
					if (Int32.Parse(ComboItem) != 0)
					{
						CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 & ~0x01;
					}
					else
					{
						CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 | 0x01;
						// The bit is shown as "1" or "0"; with nBitNum 3 and nFlags 0x08 the
						// dialog opens on "1".
						string ComboItem2 = string.Format("{0}", (nFlags & (1 << nBitNum)) != 0 ? 1 : 0);
						temp_str = string.Format("{0}  {1:X4}", ComboItem2, nFlags);
						i = 4;
                        boInList = false;
						dlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
						dlg.m_dataMap.Clear();
						while (i != 0)
                        {
                                strValue = dm.ExtractString();
							strSelect = dm.ExtractString();
							try
							{
								dlg.m_dataMap.Add(strValue, strSelect);
								if (String.Compare(strSelect, ComboItem2) == 0)
								{
									boInList = true;
								}
							}
							catch (System.ArgumentException ex)
							{
								System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace);
							}
                            i = i - 2;
					}
						dlg.m_strChoice = string.Format("{0}", ComboItem2);
						dlg.m_strText = string.Format("{0}", sTitle);
						dlg.ShowDialog();
						if (dlg.DialogResult == true)
						{
							ComboItem2 = string.Format("{0}", dlg.m_strChoice);
							temp_str = string.Format("user choice={0}", ComboItem2);
							if (Int32.Parse(ComboItem2) == 0)
							{
								nFlags = nFlags & ~(1 << nBitNum);
							}
							else
							{
								nFlags = nFlags | (1 << nBitNum);
							}
							// The edited flags go back to item 4, the same item they were read
							// from.
							dm.InitIterator();
							dm.MoveIterator(4);
							dm.AddString(nFlags);
						}
					}
				}
			}

			// Item 0 gets the final choice. The add moves the cursor to item 1, and five more
			// steps reach item 6 for the special-flag word.
			dm.InitIterator();
			dm.AddString(ComboItem);
			dm.MoveIterator(5);
			dm.AddString(CGlobals.g_intSonderFlags2_200);
			temp_str = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
			return true;
		}

		/// <summary>
		/// Turns a raw value into its display form: the raw text in item 0 is compared with the
		/// second element of each pair, and on a match the first element is returned. With no match
		/// the raw text is returned unchanged.
		/// </summary>
		static public TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			CDataManager dm = new CDataManager(a_data);
			TConvertInResult result = new TConvertInResult();
			result.iconIndex = -1;
			dm.InitIterator(); // important
			string ConvertValue = dm.ExtractString();
			dm.ExtractString();
			string _temp = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
			string tstr = string.Format("Value To Convert({0}", ConvertValue);
			int i = dm.GetCount();
			dm.MoveIterator(1);
			// The pairs start at item 3, or at item 7 for version numbers below 200. Two pairs are
			// read either way.
			if (Int32.Parse(_temp) < 200)
			{
				dm.MoveIterator(4);
				i = 4;
			}
			else
			{
				i = 4;
			}
			string strValue = "";
			string strSelect = "";
			bool boInList = false;
			while (i != 0)
            {
                    strValue = dm.ExtractString();
				strSelect = dm.ExtractString();
				if (strSelect.CompareTo(ConvertValue) == 0)
				{
					boInList = true;
					break;
				}
                i = i - 2;
			}
			if (boInList)
			{
				tstr = string.Format("Value({0})   {1} --> {2}", ConvertValue, strValue, strSelect);
				ConvertValue = strValue;
			}
			result.Value = ConvertValue;
			return result;
		}

		/// <summary>
		/// The reverse of ConvertSchleichMengBegrToProcessed: the value is compared with the first
		/// element of each pair, and the second element is returned on a match.
		/// </summary>
		static public string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator(); // important
			string ConvertValue = dm.ExtractString();
			dm.ExtractString(); // dont need
			string _temp = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
			string tstr = string.Format("Value To Convert({0}", ConvertValue);
			int i = dm.GetCount();
			dm.MoveIterator(1);
			if (Int32.Parse(_temp) < 200)
			{
				dm.MoveIterator(4);
				i = 4;
			}
			else
			{
				i = 4;
			}
			string strValue = "";
			string strSelect = "";
			bool boInList = false;
			while (i != 0)
            {
                    strValue = dm.ExtractString();
				strSelect = dm.ExtractString();
				if (strValue.CompareTo(ConvertValue) == 0)
				{
					boInList = true;
					break;
				}
                i = i - 2;
			}
			tstr = string.Format(" Reverse Value({0})  {1} --> {2}", ConvertValue, strValue, strSelect);
			if (boInList)
			{
				ConvertValue = strSelect;
			}
			return ConvertValue;
		}

		/// <summary>
		/// A nonzero choice clears bit 1 (value 2) and a zero choice sets it, so choice 1 with 0x07
		/// gives 0x05, and choice 0 with 0x05 gives 0x07. The result is also stored in
		/// g_intSonderFlags_200.
		/// </summary>
		static public CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			CObject5573_1_210 cfg = new CObject5573_1_210();
			cfg.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			cfg.ExtractCommonData(ref (dm));
			int nChoice = dm.ExtractInt();
			int nFlags = dm.ExtractInt();
			if (nChoice != 0)
			{
				if ((nFlags & 2) == 0)
				{
					nFlags |= 0;
				}
				else
				{
					nFlags &= ~2;
				}
			}
			else
			{
				nFlags |= 2;
			}
			CGlobals.g_intSonderFlags_200 = nFlags;
			cfg.setup_co_daten();
			cfg.UpdateCommonData(ref (dm));
		    dm.MoveIterator(1);
		    dm.AddString(nFlags);

			return true;
		}

		/// <summary>
		/// Item 0 is read as a float but replaced by the database version number. A zero choice on
		/// version 200 or later returns without changes.
		/// </summary>
		static public CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			float fVersion = (float)dm.ExtractFloat();
			fVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
			int nChoice = dm.ExtractInt();
			if (nChoice == 0 && fVersion >= 200)
			{
				return true;
			}
		    dm.MoveIterator(1);

		    // Items 3 to 6 are the bit number, flags, limit and the number of following items.
		    // From version 200 on, the choice is taken from the flag bit instead of item 1.
		    int nBitNum = dm.ExtractInt();
			int nFlags = dm.ExtractInt();
			int nBegrenzung = dm.ExtractInt();
			int nItemCount = dm.ExtractInt();
			if (fVersion >= 200)
			{
				nChoice = ((nFlags & (1 << nBitNum)) != 0) ? 1 : 0;
			}
			if (nItemCount != 0)
			{
				string result = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nChoice);
			}
			for (int i = 0; i < nItemCount; i++)
			{
				dm.AddString(nChoice);
			}
			// The bit is set or cleared to match the choice, so bit 2 on flags 0x01 with choice 1
			// gives 0x05. Item 2 then gets the bit and item 4 the new flags.
			if (nChoice == 0)
			{
				nFlags = nFlags & ~(1 << nBitNum);
			}
			else
			{
				nFlags = nFlags | (1 << nBitNum);
			}
			dm.InitIterator();
			dm.MoveIterator(2);
			dm.AddString((nFlags & (1 << nBitNum)) != 0 ? 1 : 0);
			dm.MoveIterator(1);
			dm.AddString(nFlags);
			dm.MoveIterator(2);
			string msg = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nFlags, nChoice);
			return true;
		}

		/// <summary>
		/// Item 0 holds the current special flags. Item 2 gets only bit 0x20 of them, and item 0
		/// gets the flags with bit 0 added for user levels 1 and 3. Flags 0x24 at level 3 give 0x20
		/// and 0x25.
		/// </summary>
		static public CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();


			int nCurrentSonderFlags= dm.ExtractInt();
			var dummy_Pos = dm.ExtractInt();
            var tmpUserLevel = a_applicationInfo.getDatabase().userLevel;

			int nb5flagonly = (nCurrentSonderFlags & 0x20) != 0 ? 0x20 : 0;
            switch (tmpUserLevel)
			{
				case 1:
				case 3:
					CGlobals.g_intExtKurzAdap_200 = 1;
					break;
				default:
					CGlobals.g_intExtKurzAdap_200 = 0;
					break;
			}
			// For user levels 1 and 3, g_intExtKurzAdap_200 is 1, so this ORs bit 0 into the
			// flags; other levels leave them unchanged.
			if (CGlobals.g_intExtKurzAdap_200 != 0)
				nCurrentSonderFlags |= CGlobals.g_intExtKurzAdap_200;

			dm.AddString(nb5flagonly);
			dm.InitIterator();
			dm.AddString(nCurrentSonderFlags);
			return true;
		}

		/// <summary>
		/// Normalises the tariff switch value: 129 and 130 become 128, 1 and 2 become 0, and other
		/// values stay as read. Item 0 and the global are updated together.
		/// </summary>
		static public CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			CGlobals.g_intTarifUmSchaltung_200 = dm.ExtractInt();
			if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
			{
				CGlobals.g_intTarifUmSchaltung_200 = 128;
				dm.MoveIterator(-1);
				dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
			}
			else
				if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
			{
				CGlobals.g_intTarifUmSchaltung_200 = 0;
				dm.MoveIterator(-1);
				dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
			}
			return true;
		}

		static public CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			var dm = new CDataManager(a_data);
			dm.InitIterator();
			var bitarray = dm.ExtractString();
			return true;
		}

		/// <summary>
		/// The whole word is kept globally, and only its bit 0 goes to item 1, so 0x0B writes 1.
		/// </summary>
		static public CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			var dm = new CDataManager(a_data);
			dm.InitIterator();
			CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();
			dm.AddString(CGlobals.g_intSonderFlags2_200 & 0x01);
			return true;
		}

		static public CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			CGlobals.g_intStartZeit_200 = dm.ExtractInt();
			CGlobals.g_intStopZeit_200 = dm.ExtractInt();
		    // The lock is on whenever the start and stop times differ, for example 6 and 8, and
		    // off when they are equal.
		    dm.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));
			return true;
		}

		static public CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			int nleistung = dm.ExtractInt();
			var fgwert = dm.ExtractFloat();
			// A nonzero item 0 stores the float as the flow limit, otherwise as the power limit.
			// The cast drops the fraction, so 12.9 becomes 12.
			if (nleistung != 0)
			{
				CGlobals.g_intDurchflussGrenzWertHk_200 = (int)(fgwert);
			}
			else
			{
				CGlobals.g_intLeistungGrenzWertHk_200 = (int)(fgwert);
			}
			return true;
		}

		/// <summary>
		/// Mirrors PostEditSchleichMengBegr but returns early on a nonzero choice, keeps the
		/// version read from item 0, and also writes the limit back to item 5 unchanged.
		/// </summary>
		static public CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			float fVersion = (float)dm.ExtractFloat();
			int nChoice = dm.ExtractInt();
			if (nChoice != 0 && fVersion >= 200)
			{
				return true;
			}
		    dm.MoveIterator(1);

		    int nBitNum = dm.ExtractInt();
			int nFlags = dm.ExtractInt();
			int nBegrenzung = dm.ExtractInt();
			int nItemCount = dm.ExtractInt();
			if (fVersion >= 200)
			{
				nChoice = ((nFlags & (1 << nBitNum)) != 0) ? 1 : 0;
			}
			if (nItemCount != 0)
			{
				string result = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nChoice);
			}
			for (int i = 0; i < nItemCount; i++)
			{
				dm.AddString(nChoice);
			}
			if (nChoice == 0)
			{
				nFlags = nFlags & ~(1 << nBitNum);
			}
			else
			{
				nFlags = nFlags | (1 << nBitNum);
			}
			dm.InitIterator();
			dm.MoveIterator(2);
			dm.AddString((nFlags & (1 << nBitNum)) != 0 ? 1 : 0);
		    dm.MoveIterator(1);

			dm.AddString(nFlags);
			dm.AddString(nBegrenzung);
			string msg = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nFlags, nChoice);
			return true;
		}
		// Functions for WMZ1
		#region WMZ1

		static public CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			try
			{
				Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");

				CDataManager dm = new CDataManager(a_data);
				CObject5573_1_210 cfg = new CObject5573_1_210();
				cfg.ExtractCommonData(ref (dm));
				cfg.setup_co_daten();
				cfg.UpdateCommonData(ref (dm));

				int nmodelcode = dm.ExtractInt();
				int nReadingMode = dm.ExtractInt();
				nReadingMode &= 0x000f;
				dm.MoveIterator(-1);
				dm.AddString(nReadingMode, 0, 0x4004);
				// The item stays locked unless the model code is 2, the reading mode is 1 and CO6
				// has function block F10 set.
				dm.EnableLock(nmodelcode != 2 || nReadingMode != 1 || !cfg.GetInfo(CGlobals.CO6, CGlobals.F10));

				return true;
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show("PostEditWMZ1ReadingMode_190: " + ex.Message);
				return false;
			}
		}

		static public CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			try
			{
				CDataManager dm = new CDataManager(a_data);
				dm.InitIterator();
				bool isImport = dm.ExtractInt() != 0;
				int tUTC_Diff = dm.ExtractInt();
				int nTarifUmschaltung = dm.ExtractInt();

				CGlobals.g_intTarifUmSchaltung_200 = nTarifUmschaltung;
				if (isImport)
				{
					// On import, the low bytes of the UTC difference and the tariff value are ORed
					// together; 0x02 and 0x80 give 0x82 (130). Otherwise the value is normalised
					// as in PostWriteWMZ1TarUmSchaltung_200.
					nTarifUmschaltung = ((byte)tUTC_Diff) | (byte)CGlobals.g_intTarifUmSchaltung_200;
					dm.MoveIterator(-1);
					dm.AddString(nTarifUmschaltung, 2, 0);
				}
				else
					if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
				{
					CGlobals.g_intTarifUmSchaltung_200 = 128;
					dm.MoveIterator(-1);
					dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
				}
				else
						if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
				{
					CGlobals.g_intTarifUmSchaltung_200 = 0;
					dm.MoveIterator(-1);
					dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
				}
				return true;
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Let b be the cursor after the import flag. The eight floats at b+20..b+27 are copied
		/// back into the slots they were taken from when downloading, and the power and flow limits
		/// come from slots 1 and 5. This runs only online or when not importing.
		/// </summary>
		static public CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			bool bCO5FB10 = false;
			bool bCO5FB11 = false;
			bool bCO5FB13 = false;
			bool bCO6FB11 = false;
			bool bCO6FB12 = false;
			int i;
			double[] afVars = new double[8];
			CDataManager dm = new CDataManager(a_data);
			CObject5573_1_210 cfg = new CObject5573_1_210();

			cfg.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			cfg.ExtractCommonData(ref (dm));
			cfg.setup_co_daten();

			bCO5FB10 = cfg.GetInfo(CGlobals.CO5, 10);
			bCO5FB11 = cfg.GetInfo(CGlobals.CO5, 11);
			bCO5FB13 = cfg.GetInfo(CGlobals.CO5, 13);
			bCO6FB11 = cfg.GetInfo(CGlobals.CO6, 11);
			bCO6FB12 = cfg.GetInfo(CGlobals.CO6, 12);
			dm.ExtractInt();
			bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
			var bImport = dm.ExtractInt() != 0;
			if ((bOnlineMode || !bImport))
			{
				dm.MoveIterator(20);
				for (i = 0; i < 8; ++i)
				{
					// Each value passes through float, so double precision beyond single precision
					// is lost.
					afVars[i] = (float)dm.ExtractFloat();
					Trace.WriteLine(String.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", i, afVars[i]));
				}
				CGlobals.g_intLeistungGrenzWertHk_200 = (int)(afVars[1]);
				CGlobals.g_intDurchflussGrenzWertHk_200 = (int)(afVars[5]);
				dm.MoveIterator(-28);
				// Slots 0..3 go to b..b+3 for FB10 of CO5. Slots 4..7 go to b+4..b+7 for FB11 of
				// CO5, and with FB13 slots 0..3 also go to b+8..b+11. Failing FB11 of CO5, slots
				// 4..7 go to b+12..b+15 for FB11 of CO6.
				if (bCO5FB10)
				{
					for (i = 0; i < 4; ++i)
					{
						dm.AddString(afVars[i], 2, 0);
					}
					dm.MoveIterator(-4);
				}
				if (bCO5FB11)
				{
					dm.MoveIterator(4);
					for (i = 0; i < 4; ++i)
					{
						dm.AddString(afVars[i + 4], 2, 0);
					}
					dm.MoveIterator(-8);
					if (bCO5FB13)
					{
						dm.MoveIterator(8);
						for (i = 0; i < 4; ++i)
						{
							dm.AddString(afVars[i], 2, 0);
						}
						dm.MoveIterator(-12);
					}
				}
				else
						if (bCO6FB11)
				{
					dm.MoveIterator(12);
					for (i = 0; i < 4; ++i)
					{
						dm.AddString(afVars[i + 4], 2, 0);
					}
					dm.MoveIterator(-16);
				}
				return true;
			}
			else
			{
				Trace.WriteLine(string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", bCO5FB10, bCO5FB11, bCO6FB11, bCO6FB12, bImport));
			}
			return true;
		}

		static public CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			try
			{
				Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");

				CDataManager dm = new CDataManager(a_data);
				CObject5573_1_210 cfg = new CObject5573_1_210();
				cfg.ExtractCommonData(ref (dm));
				cfg.setup_co_daten();
				cfg.UpdateCommonData(ref (dm));

				int nViewmodelcode = dm.ExtractInt();
				int nParmodelcode = dm.ExtractInt();

				// A view model code outside 2..5 is replaced by the parameter's model code, which
				// is also written to item 142.
				if (nViewmodelcode < 2 || nViewmodelcode > 5)
				{
					dm.InitIterator();
					dm.MoveIterator(142);
					dm.AddString(nParmodelcode, 2, 1);
					nViewmodelcode = nParmodelcode;
				}
				dm.InitIterator();
				// Moving 143 and then 2 places the cursor at item 145, where the reading mode is
				// read for the lock rule shared with PostEditWMZ1ReadingMode_210.
				dm.MoveIterator(143);    // FB126 & FB 129
				dm.MoveIterator(2);
				int nreadingmode = dm.ExtractInt();
				dm.EnableLock(nViewmodelcode != 2 || nreadingmode != 1 || !cfg.GetInfo(CGlobals.CO6, CGlobals.F10));

				return true;
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show("PostEditWMZ1ModelCode_190: " + ex.Message);
				return false;
			}
		}
		/// <summary>
		/// Copies nine floats between the front block and a second block, chosen by WWmitMischer.
		/// On import, the block at offset 18 (with mixer) or 9 (without) is copied to the front, as
		/// in CheckBeforeDownload_190. Otherwise the front nine are copied to offset 18 or 9.
		/// </summary>
		static public CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			bool bCo4Active = true;
			int i;
			float[] afVars = new float[9];
			CDataManager dm = new CDataManager(a_data);
			CObject5573_1_210 cfg = new CObject5573_1_210();
			cfg.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			cfg.ExtractCommonData(ref (dm));
			cfg.setup_co_daten();

			var bMidcomm = cfg.GetInfo(CGlobals.CO9, CGlobals.F08);
			bCo4Active = cfg.WWmitMischer();
			bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
			var bImport = dm.ExtractInt() != 0;

			Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bCo4Active.ToString());
			int pos_of_M2ParamData = 0;
			if (bImport)
			{
				if (bCo4Active)
				{
					dm.MoveIterator(18);
					pos_of_M2ParamData = 18;
				}
				else
				{
					dm.MoveIterator(9);
					pos_of_M2ParamData = 9;
				}
				for (i = 0; i < 9; ++i)
				{
					afVars[i] = (float)dm.ExtractFloat();
				}

				dm.MoveIterator(-pos_of_M2ParamData - 9);
				for (i = 0; i < 9; ++i)
				{
					dm.AddString(afVars[i], 2, 0);
				}

			}
			else
			{
				// After reading nine the cursor is at s+9; moving 9 more writes the copy to
				// s+18..s+26, and moving 0 writes it to s+9..s+17.
				for (i = 0; i < 9; ++i)
				{
					afVars[i] = (float)dm.ExtractFloat();
				}
				if (bCo4Active)
				{
					dm.MoveIterator(9);
				}
				else
				{
					dm.MoveIterator(0);
				}
				for (i = 0; i < 9; ++i)
				{
					dm.AddString(afVars[i], 2, 0);
				}
			}

			return true;
		}

		static public CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			return true;
		}

		static public CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Combobox befüllen
			var dictAllRkHk = new Dictionary<string, string>() { { "1", "RK1" }, { "2", "RK2" }, { "3", "RK1 + RK2" }, { "4", "RK3" }, { "5", "RK1 + RK3" }, { "6", "RK2 + RK3" }, { "7", "RK1 + RK2 + RK3" }, { "8", "TWW" }, { "9", "RK1 + TWW" }, { "10", "RK2 + TWW" }, { "11", "RK1 + RK2 + TWW" }, { "12", "RK3 + TWW" }, { "13", "RK1 + RK3 + TWW" }, { "14", "RK2 + RK3 + TWW" }, { "15", "RK1 + RK2 + RK3 + TWW" } };

			// The dictionary above maps each combination as a 4-bit mask, from 1 to 15, to its
			// label.
			CDataManager dm = new CDataManager(a_data);

			dm.InitIterator();
			string vorrangValue = dm.ExtractString();


			int mnFunctionBits = 0;
			var regler = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
			// The routine returns in mnFunctionBits the bits of the control circuits that are
			// allowed to have priority.
			RENVOTIX_309.RENVOTIXRangeVorrangRegelkreisBestimmen( ref regler, ref mnFunctionBits );

			CComboEditDlg dlg = new CComboEditDlg();

			// Every nonzero i whose bits all lie within the mask is offered. With mnFunctionBits 5
			// the entries are 1, 4 and 5, labelled "RK1", "RK3" and "RK1 + RK3". A mask above 15
			// makes the dictionary lookup throw for i = 16.
			for (int i = 0; i <= mnFunctionBits; ++i)
			{
				if ((i & mnFunctionBits) > 0 && ((i & ~mnFunctionBits) == 0))
				{
					dlg.m_dataMap.Add(dictAllRkHk[i.ToString()], i.ToString());
				}
			}

			dlg.m_strChoice = string.Format("{0}", vorrangValue);
			dlg.m_strText = string.Format("{0}", a_data[0].name);
			if (dlg.ShowDialog() == true)
			{
				vorrangValue = string.Format("{0}", dlg.m_strChoice);
			}

			// After reading item 0 the cursor is at item 1, so stepping back one writes the choice
			// into item 0.
			dm.MoveIterator(-1);
			dm.AddString(vorrangValue, 2, 0);
			return true;
		}

		static public TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			CDataManager dm = new CDataManager(a_data);
			TConvertInResult result = new TConvertInResult();
			// The icon is taken from item 1, so the list needs at least two items.
			result.iconIndex = a_data[1].iconIndex;

			try
			{
				dm.InitIterator(); // important
				string ConvertValue = dm.ExtractString();


				var temp = dm.ExtractString();
				string tstr = ConvertValue + ", " + temp;
				int i = dm.GetCount();
				tstr = tstr + i + ", ";
				// Pairs follow the first two items; with 8 items, i starts at 6 and three pairs
				// are read. An unmatched value is shown as "Rk1".
				i = i - 2;
                string strValue = string.Empty;
                string strSelect = string.Empty;
                bool boInList = false;
				while (i >= 2)
                {
                    strValue = dm.ExtractString();
					strSelect = dm.ExtractString();

					tstr = tstr + "(" + strValue + ", " + strSelect + "), ";

                if (String.Compare(strSelect, ConvertValue) == 0)
                {
						boInList = true;
						break;
					}
                    i = i - 2;
					}

				if (boInList)
				{
					result.Value = strValue;
				}
				else
				{
				result.Value = String.Format("{0}", "Rk1");
				}

			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
			}
			return result;
		}


		/// <summary>
		/// The reverse lookup on value/label pairs after item 0. It needs an odd item count, so
		/// that i reaches exactly 0: with 7 items, i runs 6, 4, 2 and three pairs are read.
		/// </summary>
		static public string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator(); // important
			string ConvertValue = dm.ExtractString();
			int i = dm.GetCount();
			i = i - 1;
            string strValue = string.Empty;
            string strSelect = string.Empty;
			bool boInList = false;
			while (i != 0)
            {
                    strValue = dm.ExtractString();
				strSelect = dm.ExtractString();
				if (String.Compare(strValue, ConvertValue) == 0)
				{
					boInList = true;
					break;
				}
				i = i - 2;
			}
			if (boInList)
			{
				ConvertValue = strSelect;
			}
			return ConvertValue;
		}

		static public CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			// Item 0 is read as an integer and written into item 1.
			int vorrangValue = dm.ExtractInt();
			dm.AddString(vorrangValue, 2, 0);

			return true;
		}

		/// <summary>
		/// Ändert die FB-Nummer des ersten Listeneintrages auf die gerade angegebene.
		/// </summary>
		/// <param name="a_data">Daten des Parameter-Baumes</param>
		/// <param name="a_applicationInfo">Applikationsinformationen</param>
		/// <param name="a_delayedOperation">Liste in die verzögert auszuführende Funktionsaufrufe eingetragen werden können</param>
		/// <returns>Rückgabewert der Funktion</returns>
		static public CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int neueFBNummer = 0;
			int alteFBNummer = 0;
			int anzahlFBliste = 0;
			int i = 0;

			ITreeItem dummyItem = a_data[0];

			// The changed parameter is removed from the caller's list and then looked up by ID
			// after the STARTREGLERABBILD marker.
			a_data.RemoveAt(0);

			IBaseParameter item = (IBaseParameter)dummyItem;
			while (a_data[anzahlFBliste++].name != "STARTREGLERABBILD") ;
			// The marker loop has no bound, so a list without STARTREGLERABBILD throws
			// ArgumentOutOfRangeException. On exit the index points just past the marker.
			i = anzahlFBliste;
			for (; i < a_data.Count; i++)
			{
				// Directory tables are recognised by their type name. Items that are not
				// IBaseParameter make the as-cast null, and the exception this causes is ignored.
				if (!((a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")))
				{
					try
					{
						if (item.id == (a_data[i] as IBaseParameter).id)
						{
							break;
						}
					}
					catch (Exception ex) // ev. null object
					{
					}
				}
			}

			if (i == a_data.Count)
			{
				return true;
			}
			// Walking backward to the nearest directory table counts FBPARAMETERANFANG markers.
			// The item just after that table names the new FB number, so directory "7" followed by
			// two markers above the match gives new 7 and old 2.
			while (true)
			{
				--i;
				if ((a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					break;
				}
				if (a_data[i].name == "FBPARAMETERANFANG")
				{
					alteFBNummer++;
				}
			}
			// The name must be an integer string, or Convert.ToInt32 throws.
			neueFBNummer = Convert.ToInt32(a_data[i + 1].name);

			var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, oRegler, m_dbSPPTabelle);

			RENVOTIX_309.QCAFBAendern(ref oRegler, neueFBNummer, alteFBNummer);

			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
			m_bVerriegelungenBerechnen = false;

			oRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
			
			return true;
		}

		static public CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// The cold start comes first, so the image holds cold-start content before the tree
			// values are generated into it and RENVOTIXAnlageAendern runs.
			var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIX_309.RENVOTIXReglerKaltstart(ref oRegler);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, oRegler, m_dbSPPTabelle);

			RENVOTIX_309.RENVOTIXAnlageAendern( ref oRegler );

			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
			m_bVerriegelungenBerechnen = false;

			oRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

			return true;
		}

		static public CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int neueFBNummer = 0;
			int alteFBNummer = 0;
			int anzahlFBliste = 0;
			int i = 0;
			int temp = 0;

			ITreeItem _treeItem = a_data[0];
			// Moving the changed item to the end keeps it in the list, so the search by ID below
			// always finds a match, at the latest the moved item itself.
			a_data.RemoveAt(0);
			a_data.Add(_treeItem);

			IBaseParameter a_item = (IBaseParameter)_treeItem;
			// A parameter whose only tree node is in the hidden version-issue directory returns
			// without changes.
			var parent = a_data[0].database.currentTreeTable.getParameterTreeNodes(a_item);

			// Hidden Directories hervorholen
			if ((parent.Count == 1) && ((parent[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO.")))
			{
				return true;
			}
			while (a_data[anzahlFBliste++].name != "STARTREGLERABBILD") ;
			i = anzahlFBliste;
			for (; i < a_data.Count; i++)
			{
				if (!((a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")))
				{
					try
					{
						if (a_item.id == (a_data[i] as IBaseParameter).id)
						{
							break;
						}
					}
					catch (Exception ex) // ev. null object
					{
					}
				}
			}

			while (a_data[i - temp - 1].name != "FBPARAMETERANFANG") ++temp;

			// temp is the parameter's place after its block marker: a match at 50 with the marker
			// at 47 gives 2. Places above 20 return without changes.
			if (temp > 20)
				return true;

			// The backward walk starts two places before the block marker, so that marker is not
			// counted; with markers at 47 and 40, alteFBNummer is 1.
			i = i - temp - 2;

			while (true)
			{
				--i;
				if ((a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					break;
				}
				if (a_data[i].name == "FBPARAMETERANFANG")
				{
					alteFBNummer++;
				}
			}
			neueFBNummer = Convert.ToInt32(a_data[i + 1].name);

			var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, oRegler, m_dbSPPTabelle);
			// The changed item's value is copied into the image again after generation, before
			// QCAFBParameterAendern receives its place in the block.
			RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(_treeItem, oRegler, m_dbSPPTabelle);

			RENVOTIX_309.QCAFBParameterAendern(ref oRegler, neueFBNummer, alteFBNummer, temp);

			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
			m_bVerriegelungenBerechnen = false;

			oRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
			
			return true;
		}

		static public CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			var _item = a_data[0];
			// The value is saved before the item is removed and written back before copying, so
			// the image holds the value the item had on entry.
			var _value = a_data[0].Value;
			a_data.RemoveAt(0);
			var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, oRegler, m_dbSPPTabelle);
			_item.Value = _value;
			RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(_item, oRegler, m_dbSPPTabelle);

			RENVOTIX_309.RENVOTIXGetVerriegelungen( ref oRegler );

			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
			m_bVerriegelungenBerechnen = false;

			// Falls Werte außerhalb eingeschränkten Range neu berechnet werden, ggf. auf minValue/maxValue beschränken.
			foreach (ITreeItem daten in (a_data.Where(c => c is IBaseParameter && (c.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0 && (c.parameterFlags & TParameterFlags.FlagDisabled) != TParameterFlags.FlagDisabled)))
			{
				// Parameters with either limit flag that are not disabled are held within
				// minValue..maxValue; with limits 0 and 90, a value of 95 becomes 90.
				bool begrenztDummy = false;

                if (daten.doubleValue > daten.maxValue)
                {
					daten.doubleValue = daten.maxValue;
					begrenztDummy = true;
                }
				else
					if (daten.doubleValue < daten.minValue)
                {
					daten.doubleValue = daten.minValue;
					begrenztDummy = true;
                }

				if (begrenztDummy)
				{
					Trace.WriteLine("Parameter " + daten.name + " : wurde begrenzt ###############################################");
				}
			}

			return true;
		}

		/// <summary>
		/// Builds m_dDefaults once per process from the cold-start image and the first call's list,
		/// then answers by the ID of item 0. Missing IDs, empty defaults and any exception all give
		/// "0".
		/// </summary>
		static public string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			try
			{
				int id = (a_data[0] as IBaseParameter).id;

				if (m_dDefaults == null)
				{
					m_dDefaults = new Dictionary<int, string>();

					if (m_dbSPPTabelle == null)
					{
						SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
					}

					var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);
					RENVOTIX_309.RENVOTIXReglerKaltstart(ref oRegler);
					RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, oRegler, m_dbSPPTabelle, m_dDefaults);

					// Erstellung von Liste mit Fix-Defaults
					for (int i = 1; i < a_data.Count; i++)
					{
						if (a_data[i] is IBaseParameter)
						{
							// A fixed default is added only for IDs that have no entry yet: ID
							// 10020 with no entry gets "50", while an existing "30" stays.
							var dataID = (a_data[i] as IBaseParameter).id;
							// Falls Parameter bereits vorhanden, dann Defaultwert Einträge überschreiben
							string defaultWert = m_dDefaults.ContainsKey(dataID) ? m_dDefaults[dataID] : null;
							if (m_dFixDefaults.ContainsKey(dataID))
							{
								defaultWert = m_dFixDefaults[dataID];
							}
							// Parameter aus Fixdefaults hinzufügen, falls noch nicht vorhanden
							if ((defaultWert != null) && (!m_dDefaults.ContainsKey(dataID)))
								m_dDefaults.Add(dataID, defaultWert);
						}
					}
				}

				if (m_dDefaults.ContainsKey(id))
				{
					var v = m_dDefaults[id];
					return v == "" ? "0" : v;
				}
				else
				{
					return "0";
				}
			}
			catch (Exception ex)
			{
				return "0";
			}
		}

		static public CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Falls im OnlineMode, dann zuerst die alle Paramter einlesen und ins Abbild einspielen
			if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode)
			{
				// Prüfen, ob Methode in den letzten 60 Sekunden schon ausgeführt wurde
				if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
				{
					// Up to three distinct communication items are read from the device, at most
					// once every 60 seconds. Items that share a communication item with an earlier
					// one receive the value read for it.
					var pEcA = (a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter);
					IClientDeviceCommunication pCdC = pEcA.getClientDeviceCommunication();

					var _li_readWriteParameters = new List<CReadWriteParameter>();
					var _li_equalItems = new List<ITreeItem>();
					var _di_commItems = new Dictionary<string, ITreeItem>();
					foreach (var item in a_data)
					{
						if (item is IBaseParameter && item.communicationItem != null)
						{
							ITreeItem _dumitem = null;
							if (!_di_commItems.TryGetValue(item.communicationItem, out _dumitem))
							{
								_di_commItems.Add(item.communicationItem, item);
							}
							else
							{
								_li_equalItems.Add(item);
								continue;
							}

							var rParm = new CReadWriteParameter() { id = item.communicationItem, data = "0" };
							try
							{
								_li_readWriteParameters.Add(rParm);
							}
							catch (Exception ex)
							{
							}

							// The loop stops after the third distinct item, so later items are
							// neither read nor recorded as duplicates.
							if (_li_readWriteParameters.Count > 2)
							{
								break;
							}
						}
					}
					try
					{
						var _b_finish = false;
						pCdC.readGroupAsync("PreReadOnlineGroup", _li_readWriteParameters);
						byte _by_perc = 0;
						RWParameterErrorEnum _enm_error = 0;
						// The group state is polled every 100 ms until it reports 100 percent; the
						// error value is not checked.
						while (_by_perc < 100)
						{
							pCdC.getAsyncGroupState("PreReadOnlineGroup", out _enm_error, out _by_perc);
							System.Threading.Thread.Sleep(100);
							Trace.WriteLine("PreReadOnlineGroup " + _by_perc);

							_b_finish = true;
						}

						if (_b_finish)
						{
							pCdC.clearGroup("PreReadOnlineGroup");

							foreach (var ReadWriteItem in _li_readWriteParameters)
							{
								ITreeItem pGelesenesItem;
								if (_di_commItems.TryGetValue(ReadWriteItem.id, out pGelesenesItem))
								{
									pGelesenesItem.Value = ReadWriteItem.data;
									// Each duplicate gets the value read and is processed again
									// with getProcessed.
									foreach (var li_item in _li_equalItems.Where(item => item.communicationItem == pGelesenesItem.communicationItem))
									{
										li_item.Value = pGelesenesItem.Value;
										(li_item as IBaseParameter).getProcessed();
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
					}

					((IDisposable)pEcA).Dispose();

					// The time is stored only after a read attempt, so the 60-second window starts
					// from the last attempt. DateTime.MinValue makes the first online call always
					// read.
					m_dtLetztesAuslesen = DateTime.Now;
				}
			}

			var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

			var oDatenabbild = DatenabbildVonDateiAuslesen();

			oRegler.aDatentraegerabbild = oDatenabbild.anSpeicherabbild;

			if (oDatenabbild.enStatus == StatusAbbildAuslesen.AllesOK)
			{
				RENVOTIXAnbindung.Reglerabbild oReglerVorher = new RENVOTIXAnbindung.Reglerabbild(1);
				oReglerVorher.aDatentraegerabbild = oRegler.aDatentraegerabbild;
				RENVOTIX_309.RENVOTIXVersionskonvertierung(ref oReglerVorher);

				// Ggf. Überprüfung auf Versionskompatibilität und Anzeige User Message Box
				if (!AbbilderVergleichen(oRegler.aDatentraegerabbild, oReglerVorher.aDatentraegerabbild))
				{
					// The user is asked at most once per process. When the versions are in the
					// same decade there is no prompt, and m_bConversionOnline keeps its value,
					// which is true at start, so the converted image is used.
					if (!m_bConversionOnlineEntscheidung)
					{
						var pFw = a_data[0].database.currentParameterTable.parameters[2] as ITreeItem;
						string m_strVersionStringModul = CMain.GetVersionString(Int32.Parse(pFw.defaultValue));
						string sTitle = "";
						string sInstructions = "";
						string tstrVersionConvertButton = "";
						string tstrCancelButton = "";

						CWPFLanguageResourceManager rm_language = new CWPFLanguageResourceManager("TrovisView4Language.xml");

						sTitle = rm_language.getString("strVersionConversionCompatible");
						sInstructions = rm_language.getString("strVersionConversionCompatibleDesc");
						tstrVersionConvertButton = rm_language.getString("strVersionConvertButton");
						tstrCancelButton = rm_language.getString("strCancelButton");

						string m_strVersionStringLoaded = CMain.GetVersionString(BitConverter.ToUInt16(oRegler.aDatentraegerabbild, 1578));

						if (!CMain.SameDecade(BitConverter.ToUInt16(oRegler.aDatentraegerabbild, 1578), Int32.Parse(pFw.defaultValue)))
						{
							if (CMessageBox.Show(sTitle, sInstructions.Replace("$DEVICEVERSION$", m_strVersionStringLoaded).Replace("$MODULVERSION$", m_strVersionStringModul), a_applicationInfo.applicationTitle, new string[] { tstrVersionConvertButton, tstrCancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
							{
								m_bConversionOnline = false; // Konvertieren nicht durchführen
							}
							else
							{
								m_bConversionOnline = true;
							}
						}
						m_bConversionOnlineEntscheidung = true;
					}

					if (m_bConversionOnline)
					{
						oRegler.aDatentraegerabbild = oReglerVorher.aDatentraegerabbild;

						RENVOTIX_309.RENVOTIXGetVerriegelungen(ref oRegler);

						RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);
					}
				}
			}
			else
			{
				oRegler = new RENVOTIXAnbindung.Reglerabbild(1);

				CWPFLanguageResourceManager rm_language = new CWPFLanguageResourceManager("TrovisView4Language.xml");
				string res = "";
				string tstrVersionConvertButton = rm_language.getString("strVersionConvertButton");
				g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref res);

				CMessageBox.Show(res, tstrVersionConvertButton, MessageBoxButtons.OK);

				m_bConversionOnline = false;
			}

			// The image is always rebuilt from the tree here, so a converted image affects the
			// result only through the values imported above.
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, oRegler, m_dbSPPTabelle);

			RENVOTIX_309.RENVOTIXGetVerriegelungen( ref oRegler );

			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oRegler, m_dbSPPTabelle);

			SanityCheckGeraetAusgelesen(a_data);
			return true;
		}

		/// <summary>
		/// Resets a doubled communication entry to its default value while online.
		/// </summary>
		/// <param name="a_data"></param>
		/// <param name="a_applicationInfo"></param>
		/// <param name="a_delayedOperation"></param>
		/// <returns></returns>
		static public CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Only online, and only when the first item is not disabled, is that item reset to its
			// default.
			if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode)
			{
				if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) != TParameterFlags.FlagDisabled)
				{
					a_data[0].Value = a_data[0].defaultValue;
				}
			}
			return true;
		}
		#endregion

		#region TrIdExtraValues213
		static public CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// IDs above 2360 count as coils, which are exempt from the 40000 offset below.
			bool bisCoil = (((a_data[0]) as IBaseParameter).id > 2360);

			CDataManager dm = new CDataManager(a_data);
			CLogParamDlg dlg = new CLogParamDlg { m_bCoil = bisCoil };

			dm.InitIterator();
			string ComboItem = dm.ExtractString();
			dm.ExtractString();	// disamble unused data in protocoll
			dm.ExtractInt();		// disamble unused data in protocoll
			bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
			dm.ExtractInt();		// disamble unused data in protocoll
			string sTitle = dm.ExtractString();

		    if (bOnlineMode)
		    {
		        return true;
		    }
		    // Item 0 is the choice and items 1..4 are skipped or read as the title; the rest must
		    // form pairs, so the count minus 5 must be even. A later duplicate value replaces the
		    // earlier label.
		    int i = dm.GetCount();
		    i = i - 5;
		    bool boInList = false;
		    while (i != 0)
		    {
		        string strValue = dm.ExtractString();
		        string strSelect = dm.ExtractString();
		        try
		        {
		            if (dlg.m_dataMap.ContainsKey(strValue))
		            {
		                dlg.m_dataMap.Remove(strValue);
		            }
		            dlg.m_dataMap.Add(strValue, strSelect);
		            if (String.Compare(strSelect, ComboItem) == 0)
		            {
		                boInList = true;
		            }
		        }
		        catch (System.ArgumentException)
		        {
		            // nothing special
		        }
		        i = i - 2;
		    }
		    if (!boInList)
		    {
		        // An unlisted choice between 1 and 9999 that is not a coil has 40000 added, so 123
		        // becomes 40123. Non-numeric text makes Convert.ToInt32 throw.
		        int iTmp = Convert.ToInt32(ComboItem);
		        if (iTmp > 0 && iTmp < 10000 && !bisCoil)
		        {
		            iTmp += 40000;
		            ComboItem = String.Format("{0}", iTmp);
		        }
		    }
		    dlg.m_strChoice = string.Format("{0}", ComboItem);
		    dlg.m_strText = string.Format("{0}", sTitle);
		    var i1 = dlg.ShowDialog();
		    if (dlg.DialogResult == true)
		    {
		        ComboItem = string.Format("{0}", dlg.m_strChoice);
		    }

		    dm.InitIterator();
		    dm.AddString(ComboItem, 2, 0);

		    return true;
		}

		static public TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			bool bisCoil = ((a_data[1] as IBaseParameter).id > 2360);

			CDataManager dm = new CDataManager(a_data);
			TConvertInResult result = new TConvertInResult();
			result.iconIndex = (a_data[1] as ITreeItem).iconIndex;
			try
			{
				dm.InitIterator(); // important
				string ConvertValue = dm.ExtractString();
				var temp = dm.GetItem();
				string tstr = ConvertValue + ", ";
				int i = dm.GetCount();
				tstr = tstr + i + ", ";
				i = i - 2;
                string strValue = string.Empty;
                string strSelect = string.Empty;
                bool boInList = false;
				while (i >= 2)
                {
                    strValue = dm.ExtractString();
					strSelect = dm.ExtractString();
					tstr = tstr + "(" + strValue + ", " + strSelect + "), ";

                if (String.Compare(strSelect, ConvertValue) == 0)
                {
						boInList = true;
						break;
					}
                    i = i - 2;
					}

				if (boInList)
				{
					result.Value = strValue;
				}
				else
				{
					// An unmatched value gets the same 40000 offset as in EditLogValue_200: "17"
					// becomes "40017", while a coil or "0" stays as it is.
					int iTmp = Convert.ToInt32(ConvertValue);
					if (iTmp > 0 && iTmp < 10000 && !bisCoil)
					{
						iTmp += 40000;
						result.Value = string.Format("{0}", iTmp);
					}
					else
					{
						result.Value = string.Format("{0}", iTmp);
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// The same pair lookup as ConvertVorrangToRaw; the item count must be odd.
		/// </summary>
		static public string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator(); // important
			string ConvertValue = dm.ExtractString();
			int i = dm.GetCount();
			i = i - 1;
            string strValue = string.Empty;
            string strSelect = string.Empty;
            bool boInList = false;
			while (i != 0)
            {
                    strValue = dm.ExtractString();
				strSelect = dm.ExtractString();
				if (String.Compare(strValue, ConvertValue) == 0)
				{
					boInList = true;
					break;
				}
                i = i - 2;
			}
			if (boInList)
			{
				ConvertValue = strSelect;
			}
			return ConvertValue;
		}


		/// <summary>
		/// Ten values, cut to ushort, are sorted ascending and written back. A hex string with each
		/// value's bytes swapped is written after them, so 0x1234 contributes "3412" and the string
		/// is 40 characters long.
		/// </summary>
		static public CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			var dm = new CDataManager(a_data);
		    int[] ints = new int[10];
			dm.InitIterator();
		    int i;
		    for (i = 0; i < ints.Length; ++i)
			{
				ints[i] = (ushort)dm.ExtractInt();
			}

			Array.Sort(ints);
			dm.MoveIterator(-(ints.Length));
			string strLogHex = string.Empty;
			string tstr = string.Empty;
            for (i = 0; i < ints.Length; ++i)
			{
				int swappedValue = ints[i];
				swappedValue = ((swappedValue & 0xFF) << 8) | ((swappedValue & 0xFF00) >> 8);
				dm.AddString(ints[i]);
				tstr = string.Format("{0:X4}", swappedValue);
				strLogHex += tstr;
			}
			Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count-1].name + ">>: " + strLogHex);
			dm.AddString(strLogHex, 2, 0);
			return true;
		}

		static public CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int i;
			byte[] bit_array = new byte[20];
			char[] szTempByteArray = new char[3];

			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			string bitarray = dm.ExtractString();
			int n_Length = bit_array.Length;
			Utility.FillArray1<byte>(bit_array, 255);
			int nLength = bitarray.Length / 2;
			// The hex string fills up to 20 bytes, with unfilled bytes left at 255. Each byte pair
			// becomes a little-endian ushort: "3412" gives 0x1234 (4660). More than 40 hex
			// characters throw IndexOutOfRangeException.
			for (i = 0; i < nLength; ++i)
			{
				string bitb = bitarray.Substring(i * 2, 2);
				bit_array[i] = Convert.ToByte(bitb, 16);
			}
			for (i = 0; i < nLength / 2; ++i)
			{
				dm.AddString((int)Convert.ToUInt16(bit_array[i * 2] | (bit_array[i * 2 + 1] << 8)));
			}
			dm.InitIterator();
			dm.AddString(bitarray, 0, 1);
			return true;
		}

		static public CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			string tstr = string.Empty;
			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			int idCheck = dm.ExtractInt();
			string idText = dm.ExtractString();
			if (idCheck < 200)
			{
				// IDs below 200 have their hex digits read as decimal and 5500 added: 115 is 0x73,
				// so it becomes 5573. A hex digit above 9 makes Int32.Parse throw.
				idCheck = Int32.Parse(idCheck.ToString("X")) + 5500;
			}
			TTV4Action _action = (a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
			Trace.WriteLine(String.Format("PostReadID action {0}", _action));
			bool is_ident_Selection = ((int)TTV4Action.ImportExport & (int)_action) != 0;
			bool check_onoffline = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
			int residx = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
			// The protocol counts as a profile when its name is not "Speichermodul".
			bool isprofile = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[residx].protocolName != "Speichermodul";

			if (idCheck == 5573)
			{
				return true;
			}
			else
				if ((is_ident_Selection && isprofile != check_onoffline) || (!isprofile))
			{
				try
				{
					CWPFLanguageResourceManager rm_language = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
					rm_language.setLanguage(a_applicationInfo.language);
					if (CMessageBox.Show(rm_language.getString("strDeviceDiffID").Replace(@"\r\n", "\r\n"), rm_language.getString("strDeviceDiffIDDesc").Replace(@"\r\n", "\r\n"), a_applicationInfo.applicationTitle, new string[] { rm_language.getString("strContinueButton"), rm_language.getString("strCancelButton") }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != MessageBoxResultEx.Button1)
					{
						return false;
					}
					else
					{
						return true;
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message);
					return false;
				}
			}
			else
			{
				g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref tstr);
				CMessageBox.Show(string.Format(tstr, idText, idCheck, 5573), "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
		}


		static public CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int id_check;

			CDataManager dm = new CDataManager(a_data);
			dm.InitIterator();
			id_check = dm.ExtractInt();
			string idText = dm.ExtractString();
			// For ID 216, the text after the first ".." replaces item 0, so "5..120" writes "120".
			// Text without ".." changes nothing.
			if (id_check == 216)
			{
				int idx = idText.IndexOf("..");
				if (idx != -1)
				{
					string val = idText.Substring(idx + 2);
					dm.InitIterator();
					dm.AddString(val, 0, 0x4005);
				}
			}
			return true;
		}
		#endregion

		public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
		{
			// The image file counts only if it was written less than 70 seconds ago. An older file
			// gives ZeitstempelFehlerhaft, and a missing file gives SonstigerFehler with a null
			// array.
			string sPfad = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";
			SpeicherabbildRegler rAbbild = new SpeicherabbildRegler();
			rAbbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
			rAbbild.enStatus = StatusAbbildAuslesen.AllesOK;
			byte[] anDatei = null;
			rAbbild.anSpeicherabbild = anDatei;
			if (File.Exists(sPfad))
			{
				FileInfo oDateiInfo = new FileInfo(sPfad);
				if ((DateTime.Now - oDateiInfo.LastWriteTime).TotalSeconds < 70)
				{
					anDatei = new byte[4097];
					FileStream fs = new FileStream(sPfad, FileMode.Open);
					try
					{
						BinaryFormatter formatter = new BinaryFormatter();
						anDatei = (byte[])formatter.Deserialize(fs, anDatei.GetType());
						// The first byte tags the image type; 0 and 1 are the memory-module types,
						// and any value other than 0 or 1 leaves Direktverbindung.
						switch (anDatei[0])
						{
							case 0:
								rAbbild.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
								break;
							case 1:
								rAbbild.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
								break;
							case 2:
								rAbbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
								break;
						}
						rAbbild.anSpeicherabbild = new byte[4096];
						// The bytes after the tag fill the 4096-byte image. A longer file makes
						// BlockCopy throw ArgumentException, which only the finally block handles.
						System.Buffer.BlockCopy(anDatei, 1, rAbbild.anSpeicherabbild, 0, anDatei.Length - 1);
						short nVersion = BitConverter.ToInt16(rAbbild.anSpeicherabbild, 1578);
						// A version from 301 to 9999 is multiplied by 100 and its two low bytes
						// are stored, so 310 becomes 31000.
						if (nVersion > 300 && nVersion / 10000 == 0)
						{
							System.Buffer.BlockCopy(BitConverter.GetBytes(nVersion * 100), 0, rAbbild.anSpeicherabbild, 1578, 2);
						}
					}
					catch (SerializationException ex)
					{
						Trace.WriteLine("Failed to deserialize. Reason: " + ex.Message);
						rAbbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
					}
					finally
					{
						fs.Close();
					}
				}
				else
				{
					rAbbild.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
				}
			}
			else
			{
				rAbbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
			}
			return rAbbild;
		}

		public static bool KonvertierungenSichern()
		{
			bool bErfolg = true;
			string sPfad = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
			if (!Directory.Exists(sPfad))
			{
				Directory.CreateDirectory(sPfad);
			}
			sPfad = Path.Combine(sPfad, "Konvertierungen.bin");
			// FileMode.Create truncates any existing file. Only a SerializationException is turned
			// into false; I/O errors reach the caller.
			FileStream fs = new FileStream(sPfad, FileMode.Create);
			BinaryFormatter formatter = new BinaryFormatter();
			try
			{
				formatter.Serialize(fs, m_dKonvertierungen);
			}
			catch (SerializationException ex)
			{
				Trace.WriteLine("Failed to serialize. Reason: " + ex.Message);
				bErfolg = false;
			}
			finally
			{
				fs.Close();
			}
			return bErfolg;
		}

		public static bool KonvertierungenLaden()
		{
			bool bErfolg = true;
			// A missing file leaves an empty table and returns true, and a failed read leaves null
			// and returns false.
			m_dKonvertierungen = new Dictionary<int, byte>();
			string sPfad = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
			if (File.Exists(sPfad))
			{
				FileStream fs = new FileStream(sPfad, FileMode.Open);
				try
				{
					BinaryFormatter formatter = new BinaryFormatter();
					m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs, m_dKonvertierungen.GetType());
				}
				catch (SerializationException ex)
				{
					Trace.WriteLine("Failed to deserialize. Reason: " + ex.Message);
					m_dKonvertierungen = null;
					bErfolg = false;
				}
				finally
				{
					fs.Close();
				}
			}
			return bErfolg;
		}

		public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
		{
			bool bGleich = true;
			if (m_dKonvertierungen == null)
			{
				m_dKonvertierungen = new Dictionary<int, byte>();
			}
			else
			{
				m_dKonvertierungen.Clear();
			}
			// Bytes 512..749 and offsets 355..358, 608 and 1578 are left out. Each other
			// difference records the converted byte, so byte 1000 changing from 3 to 5 adds 1000 →
			// 5. The second array must be at least as long as the first.
			for (int i = 0; i < AltesAbbild.Length; i++)
			{
				if (i < 512 || i > 749)
				{
					if (AltesAbbild[i] != KonvertiertesAbbild[i] && i != 608 && i != 1578 && i != 355 && i != 356 && i != 357 && i != 358)
					{
						bGleich = false;
						m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
					}
				}
			}
			KonvertierungenSichern();
			return bGleich;
		}

		public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
		{
			// The tree is turned into an image, the recorded converted bytes are written over it,
			// and the parameter values are read back. m_dKonvertierungen must be set first, by
			// AbbilderVergleichen or KonvertierungenLaden.
			var oRegler = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, oRegler, m_dbSPPTabelle);
			foreach (var kvKonvertierung in m_dKonvertierungen)
			{
				oRegler.aDatentraegerabbild[kvKonvertierung.Key] = kvKonvertierung.Value;
			}
			RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, oRegler, m_dbSPPTabelle);
		}

		public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
		{
			List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liParameterEntries = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
			Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> diParameter = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
			XPathDocument doc = new XPathDocument(sPath);
			// Each _PARAMETER record is stored by its ID; a duplicate ID makes Add throw.
			XPathNodeIterator DataNodes = doc.CreateNavigator().Select("/*/_PARAMETER");
			while (DataNodes.MoveNext())
			{
				TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry tEntry = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
				XPathNodeIterator children = DataNodes.Current.SelectChildren(XPathNodeType.Element);
				while (children.MoveNext())
				{
					if (String.Compare(children.Current.Name, "_SDC_KTSPP_309") == 0)
					{
						tEntry.communicationItem = children.Current.Value;
					}
					else
						if (String.Compare(children.Current.Name, "NameD") == 0)
					{
						tEntry.name = children.Current.Value;
					}
					else
							if (String.Compare(children.Current.Name, "ID") == 0)
					{
						tEntry.Id = children.Current.Value;
					}
				}
				diParameter.Add(tEntry.Id, tEntry);
			}

			List<CMain.TreeItemStruct> liTreeItems = new List<CMain.TreeItemStruct>();
			XPathDocument docTree = new XPathDocument(sPath);
			DataNodes = docTree.CreateNavigator().Select("/*/_TREE220");
			while (DataNodes.MoveNext())
			{
				CMain.TreeItemStruct tTreeItem = new CMain.TreeItemStruct();
				XPathNodeIterator children = DataNodes.Current.SelectChildren(XPathNodeType.Element);
				while (children.MoveNext())
				{
					if (String.Compare(children.Current.Name, "ID") == 0)
					{
						tTreeItem.sId = children.Current.Value;
					}
					if (String.Compare(children.Current.Name, "Item_x0020_ID") == 0)
					{
						tTreeItem.sItemId = children.Current.Value;
					}
					if (String.Compare(children.Current.Name, "Next_x0020_ID") == 0)
					{
						tTreeItem.sNextId = children.Current.Value;
					}
					if (String.Compare(children.Current.Name, "From_x0020_Table") == 0)
					{
						tTreeItem.sFromTable = children.Current.Value;
					}
					if (String.Compare(children.Current.Name, "READ") == 0)
					{
						tTreeItem.sRead = children.Current.Value;
					}
					if (String.Compare(children.Current.Name, "WRITE") == 0)
					{
						tTreeItem.sWrite = children.Current.Value;
					}
				}
				liTreeItems.Add(tTreeItem);
			}

			CMain.TreeItemStruct tAktuellesItem;
			// The walk starts at tree record "0" and follows Next IDs, keeping readable or
			// writable parameters that have a communication item, in tree order. A record without
			// a Next ID, or an ID that cannot be found, ends the walk, and that record is not
			// examined.
			GetTreeItem("0", liTreeItems, out tAktuellesItem);
			while (tAktuellesItem.sNextId != null)
			{
				if (tAktuellesItem.sFromTable == "_PARAMETER")
				{
					if (tAktuellesItem.sRead != "" || tAktuellesItem.sWrite != "")
					{
						// A tree record whose item ID has no _PARAMETER entry makes the lookup
						// throw KeyNotFoundException.
						if (diParameter[tAktuellesItem.sItemId].communicationItem != "" && diParameter[tAktuellesItem.sItemId].communicationItem != null)
						{
							liParameterEntries.Add(diParameter[tAktuellesItem.sItemId]);
						}
					}
				}
				GetTreeItem(tAktuellesItem.sNextId, liTreeItems, out tAktuellesItem);
			}
			return liParameterEntries;
		}

		/// <summary>
		/// A linear search returns the first record with that ID. When none matches, the result is
		/// a default struct whose null sNextId ends the caller's walk.
		/// </summary>
		private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
		{
			foreach (CMain.TreeItemStruct tItem in listTreeItems)
			{
				if (tItem.sId == sID)
				{
					stFoundItem = tItem;
					return true;
				}
			}
			stFoundItem = new CMain.TreeItemStruct();
			return false;
		}

		public static string GetAAFunctionRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			string sRange = "";
			// Entries are joined with ";" until the first 255 or after sixteen entries, so {3, 7,
			// 255} gives "3;7". A list that starts with 255 gives an empty string.
			for (int i = 0; i < 16 && m_anAAInputList[i] != 255; i++)
			{
				if (i != 0)
				{
					sRange += ";";
				}
				sRange += m_anAAInputList[i].ToString();
			}
			return sRange;
		}

		public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

		public static short[] anFBNrSegment = new short[] { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };

		/// <summary>
		/// This file name is looked up one directory above the module directory by
		/// SPPDictionaryErzeugen.
		/// </summary>
		public static string m_strDataBase = "KTSPP5573_1.xml";
		public static string m_strTable = "SSP_SPP_5573_1_309";
		public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
		/// <summary>
		/// Cleared by callbacks that have just calculated the Verriegelungen, so the next general
		/// recalculation skips once and sets it back to true.
		/// </summary>
		public static bool m_bVerriegelungenBerechnen = true;
		/// <summary>
		/// Set after the first online version prompt, so PreReadDirectoryOnline asks only once per
		/// process.
		/// </summary>
		public static bool m_bConversionOnlineEntscheidung = false;
		public static bool m_bConversionOnline = true;

		/// <summary>
		/// Null until SPPDictionaryErzeugen runs, keyed by the integer SPP_ID. Every image build
		/// and import reads it.
		/// </summary>
		public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
		public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
		/// <summary>
		/// Maps image offsets to converted byte values. It is filled by AbbilderVergleichen, saved
		/// to and loaded from a file, and set to null when a new document is created.
		/// </summary>
		public static Dictionary<int, byte> m_dKonvertierungen = null;
		public static Dictionary<int, string> m_dDefaults = null;
		/// <summary>
		/// These defaults are used only for IDs that get no value from the cold-start image.
		/// </summary>
		public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>()
		{
			{10018, "10" },
			{10020, "50" },
			{10021, "10" },
			{10023, "50" },
			{10024, "10" },
			{10026, "50" }
		};
		/// <summary>
		/// Toggled on each LoadFile call so that the calls alternate between the two branches.
		/// </summary>
		public static bool m_bEventVorLadenAbgeschlossen = false;
		public static bool m_bGeladeneDateiFormat422 = false;

		public static bool m_bFileToLoad = false;
		/// <summary>
		/// Holds 17 bytes, initially all 255. The image routines copy their AA input list over it
		/// from index 0, and GetAAFunctionRange reads at most the first sixteen.
		/// </summary>
		public static byte[] m_anAAInputList = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
		/// <summary>
		/// Returned by DatenabbildVonDateiAuslesen: the image type from the file's first byte, the
		/// 4096-byte image (null when not read) and the read status.
		/// </summary>
		public struct SpeicherabbildRegler
		{
			public TypDatenabbild nAbbildTyp;
			public byte[] anSpeicherabbild;
			public StatusAbbildAuslesen enStatus;
		}

		public enum TypDatenabbild { SpeichermodulKlein, SpeichermodulGross, Direktverbindung };

		public enum StatusAbbildAuslesen { AllesOK, ZeitstempelFehlerhaft, SonstigerFehler };
	}

}
