/*
 * Callbacks that the host calls for a device configuration module, each with a list of tree items
 * (a_data) and the application info. Most of them wrap a_data in a CDataManager and read or write
 * items by iterator position, so each callback relies on the order and number of items configured
 * for it. Each Extract or Add call moves the iterator forward by one item. The heavier callbacks
 * build a controller image (Reglerabbild) from the parameters through the SPP table loaded from
 * XML, run RENVOTIX_230 routines (cold start, interlocks, version conversion, FB changes) and
 * import the result back. State is shared through static fields: the lazily loaded SPP table, the
 * m_bVerriegelungenBerechnen flag that skips one interlock recomputation, the conversion decision
 * flags, and the recorded conversion bytes that are saved to a file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Globalization;
using System.Collections;
using System.IO;

using IXRIRIO.CoreObjects;

using IXRIRIO.GalvaVio;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;


using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces; // interfaces and classes for TV4-connection
using IXRIRIO.TroFileManager;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;

using IXRIRIO.RENVOTIXAnbindung_230;

using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.Trovis5573_3_TV4
{
	/// <summary>
	/// This class can be used to hand over control to some Trovis5573_3-Module and back to TV4.
	/// </summary>
	public static class CConfiguration_230
	{
		#region CONSTANTS

		public static Int16[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
		public static Int16[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
		#endregion

		/// <summary>
		/// Rebuilds both SPP dictionaries from the XML file named by m_strDataBase, one DB_ENTRY
		/// per SSP_SPP_5573_3_230 element. Each child element is matched by name, and unknown names
		/// are skipped. m_dbSPPTabelle is keyed by SPP_ID, and m_dbEEAdrSPPIds groups SPP ids by
		/// Position. Both dictionaries are assigned before any entry is parsed. A duplicate or
		/// non-numeric SPP_ID therefore throws part way through and leaves them non-null but partly
		/// filled, and callers that test for null will not reload them.
		/// </summary>
		private static void SPPDictionaryErzeugen(string sPath)
		{
			// der Pfad ist der Pfad zu den .dlls. Die befinden sich im DLL Verzeichnis unter dem Appdata Verzeichnis der jeweiligen .xmls
			string sAppDataPath = sPath + "/../";
			System.Xml.XPath.XPathDocument doc = new System.Xml.XPath.XPathDocument(sAppDataPath + m_strDataBase);
			System.Xml.XPath.XPathNavigator nav = doc.CreateNavigator();
			System.Xml.XPath.XPathNodeIterator iI = nav.Select("/_KTSPP5579/SSP_SPP_5573_3_230");

			// The dictionaries are replaced, not cleared, so a reload discards every earlier
			// entry.
			m_dbSPPTabelle = new Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY>();
			m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
			while (iI.MoveNext())
			{
				IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();
				System.Xml.XPath.XPathNodeIterator iI2 = iI.Current.SelectChildren(System.Xml.XPath.XPathNodeType.Element);
				while (iI2.MoveNext())
				{
					if (string.Compare(iI2.Current.Name, "Position") == 0)
						dbEntry.nPos = Convert.ToInt32(iI2.Current.Value);
					else if (string.Compare(iI2.Current.Name, "Typ_SPP") == 0)
						dbEntry.strType = iI2.Current.Value;
					else if (string.Compare(iI2.Current.Name, "Online-Read") == 0)
						dbEntry.bOnlineRead = Convert.ToBoolean(iI2.Current.Value);
					else if (string.Compare(iI2.Current.Name, "Offline-Read") == 0)
						dbEntry.bOfflineRead = Convert.ToBoolean(iI2.Current.Value);
					else if (string.Compare(iI2.Current.Name, "Online-Write") == 0)
						dbEntry.bOnlineWrite = Convert.ToBoolean(iI2.Current.Value);
					else if (string.Compare(iI2.Current.Name, "Offline-Write") == 0)
						dbEntry.bOfflineWrite = Convert.ToBoolean(iI2.Current.Value);
					else if (string.Compare(iI2.Current.Name, "Online-Reset") == 0)
						dbEntry.bOnlineReset = Convert.ToBoolean(iI2.Current.Value);
					else if (string.Compare(iI2.Current.Name, "SPP_ID") == 0)
						dbEntry.strSPP_ID = iI2.Current.Value;
					else if (string.Compare(iI2.Current.Name, "ID") == 0)
						dbEntry.strID = iI2.Current.Value;
				}

				// Typ_SPP may carry a subtype after the first colon. "A:B" becomes strType "A" and
				// strSubType "B"; without a colon strType stays whole and strSubType is "".
				int nPos = dbEntry.strType.IndexOf(':');

				if (nPos == -1)
					dbEntry.strSubType = "";
				else
				{
					dbEntry.strSubType = dbEntry.strType.Substring(nPos + 1);
					dbEntry.strType = dbEntry.strType.Substring(0, nPos);
				}
				// Dictionary.Add throws ArgumentException if two elements carry the same SPP_ID.
				m_dbSPPTabelle.Add(Convert.ToInt32(dbEntry.strSPP_ID), dbEntry);
				// Several SPP ids can share one Position; they are kept in XML order in one list
				// per position.
				if (m_dbEEAdrSPPIds.ContainsKey(dbEntry.nPos))
				{
					m_dbEEAdrSPPIds[dbEntry.nPos].Add(int.Parse(dbEntry.strSPP_ID));
				}
				else
				{
					List<int> lSPP_IDs = new List<int>();
					lSPP_IDs.Add(int.Parse(dbEntry.strSPP_ID));
					m_dbEEAdrSPPIds.Add(dbEntry.nPos, lSPP_IDs);
				}
			}
		}


		//*********************************************************************************************
		// Function for ApplicationInfo
		// This function will be called, whenever the parameter settings are written to the device
		//*********************************************************************************************
		#region METHODS
		public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Runs while parameter settings are written to the device: reads the common data into
			// a fresh controller object, applies plant presets, recomputes CO and PA data, then
			// writes everything back through the same CDataManager. Step order matters because
			// each Update call continues from where the previous one left the iterator.
			try
			{
				string iUserLevel = string.Format("{0:d}", CGlobals.g_iUserLevel);
				// The data manager's iterator starts at item 0 of a_data; every Extract and Update
				// call below consumes items in sequence.
				IXRIRIO.GalvaVio.CDataManager doc = new IXRIRIO.GalvaVio.CDataManager(a_data);
				CObject5573_3_210 regler = new CObject5573_3_210();

				// User Level wird von aussen gesetzt und hier in die Objektinternen GetInfo-Funktion, die von außen nicht zugänglich ist, injiziert.
				regler.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
				// Fills regler.conf from the leading items, including the current and previous
				// plant numbers compared below.
				regler.ExtractCommonData(ref doc);

				// Anlagenvoreinstellungen vornehmen
				if (regler.conf.anlagen_nummer_intern != regler.conf.anlagen_nummer_vorherige)
				{
					// A preset runs only when the plant number differs from the stored previous
					// one. Numbers not listed here (for example 14 or 50) leave the configuration
					// as read. PostReadAnlage_200 holds the same table, so both must be kept in
					// step.
					switch (regler.conf.anlagen_nummer_intern)
					{
						case 10:
							regler.anlagen_vorgabe_10();
							break;
						case 11:
							regler.anlagen_vorgabe_11();
							break;
						case 12:
							regler.anlagen_vorgabe_12();
							break;
						case 13:
							regler.anlagen_vorgabe_13();
							break;
						case 15:
							regler.anlagen_vorgabe_15();
							break;
						case 16:
							regler.anlagen_vorgabe_16();
							break;
						case 19:
							regler.anlagen_vorgabe_19();
							break;
						case 20:
							regler.anlagen_vorgabe_20();
							break;
						case 21:
							regler.anlagen_vorgabe_21();
							break;
						case 22:
							regler.anlagen_vorgabe_22();
							break;
						case 23:
							regler.anlagen_vorgabe_23();
							break;
						case 30:
							regler.anlagen_vorgabe_30();
							break;
						case 31:
							regler.anlagen_vorgabe_31();
							break;
						case 32:
							regler.anlagen_vorgabe_32();
							break;
						case 33:
							regler.anlagen_vorgabe_33();
							break;
						case 35:
							regler.anlagen_vorgabe_35();
							break;
						case 40:
							regler.anlagen_vorgabe_40();
							break;
						case 41:
							regler.anlagen_vorgabe_41();
							break;
						case 45:
							regler.anlagen_vorgabe_45();
							break;
						case 100:
							regler.anlagen_vorgabe_100();
							break;
						case 101:
							regler.anlagen_vorgabe_101();
							break;
						case 110:
							regler.anlagen_vorgabe_110();
							break;
						case 111:
							regler.anlagen_vorgabe_111();
							break;
						case 112:
							regler.anlagen_vorgabe_112();
							break;
						case 116:
							regler.anlagen_vorgabe_116();
							break;
						case 119:
							regler.anlagen_vorgabe_119();
							break;
					}
				}

				// Only the write path calls this; PostReadAnlage_200 goes straight to the CO
				// setup.
				regler.SetzeAnlagenFunktionsweise();

				// Lesen der COs enstprechend der Anlagenvorgabe
				regler.setup_co_daten();

				// Schreiben der PAs entsprechend der Anlagenvorgabe
				regler.setup_pa_daten();

				// Werte in Datenmanager schreiben
				regler.UpdateCommonData(ref doc);
				// Copies the 166 items just written by UpdateCommonData onto the next 166 items.
				// Trace from position p: Extract reads p (iterator p+1), Move 165 gives p+166, Add
				// writes p+166 (iterator p+167), Move -166 returns to p+1. After the loop the
				// iterator rests on p+166, the first copied item.
				for (int i = 0; i < 166; i++)
				{
					string word = doc.ExtractString();
					doc.MoveIterator(165);
					doc.AddString(word, 0, 2);
					doc.MoveIterator(-166);
				}

				regler.UpdateConfData(ref doc);
				// Same mirroring for the 90 items written by UpdateConfData: item k is copied to
				// k+90, and the iterator ends on the first copy.
				for (int i = 0; i < 90; i++)
				{
					string word = doc.ExtractString();
					doc.MoveIterator(89);
					doc.AddString(word, 0, 2);
					doc.MoveIterator(-90);
				}

				// Die Strings können erst nach den Anlagenvorgaben mit Werten belegt werden
				regler.UpdatePA1Data(ref doc);

				// Berechtigungslevel und Feiertagsanwahl werden auf der Zweiten Seite erstellt.
				// Müssen also erst nach den Anlagenvorgaben mit Werten belegt werden.
				regler.UpdatePA2Data(ref doc);

				regler.UpdatePA4Data(ref doc);

				regler.UpdatePA5Data(ref doc);

				// Werte aus modulinterner Datenbank mit Werten belegen
				regler.UpdateFuehlerData(ref doc);

				// Consumes the next integer item and replaces the database user level set earlier,
				// so UpdateTreeItems works with the level stored in the data.
				regler.m_iUserLevel = doc.ExtractInt();
				regler.UpdateTreeItems(ref doc);
			}
			catch (Exception)
			{
			}
			// Returns true in every case, also when a step inside the try threw and the remaining
			// updates were not made.
			return true;
		}

		//*********************************************************************************************
		// Function for ApplicationInfo
		// This function will be called, whenever the parameter settings are read from the device
		//*********************************************************************************************
		public static CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Read-side counterpart of Set_Anlage_200; no word mirroring is done after the common
			// and config updates.
			string iUserLevel = string.Format("{0}", CGlobals.g_iUserLevel);
			// The iterator walks the same item layout as Set_Anlage_200 except for the two
			// mirrored blocks.
			IXRIRIO.GalvaVio.CDataManager doc = new IXRIRIO.GalvaVio.CDataManager(a_data);
			CObject5573_3_210 regler = new CObject5573_3_210();

			// User Level wird von aussen gesetzt und hier in die Objektinternen GetInfo-Funktion, die von außen nicht zugänglich ist, injiziert.
			regler.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			regler.ExtractCommonData(ref doc);

			// Anlagenvoreinstellungen vornehmen
			if (regler.conf.anlagen_nummer_intern != regler.conf.anlagen_nummer_vorherige)
			{
				// Same preset table as the write path, again only when the plant number changed.
				switch (regler.conf.anlagen_nummer_intern)
				{
					case 10:
						regler.anlagen_vorgabe_10();
						break;
					case 11:
						regler.anlagen_vorgabe_11();
						break;
					case 12:
						regler.anlagen_vorgabe_12();
						break;
					case 13:
						regler.anlagen_vorgabe_13();
						break;
					case 15:
						regler.anlagen_vorgabe_15();
						break;
					case 16:
						regler.anlagen_vorgabe_16();
						break;
					case 19:
						regler.anlagen_vorgabe_19();
						break;
					case 20:
						regler.anlagen_vorgabe_20();
						break;
					case 21:
						regler.anlagen_vorgabe_21();
						break;
					case 22:
						regler.anlagen_vorgabe_22();
						break;
					case 23:
						regler.anlagen_vorgabe_23();
						break;
					case 30:
						regler.anlagen_vorgabe_30();
						break;
					case 31:
						regler.anlagen_vorgabe_31();
						break;
					case 32:
						regler.anlagen_vorgabe_32();
						break;
					case 33:
						regler.anlagen_vorgabe_33();
						break;
					case 35:
						regler.anlagen_vorgabe_35();
						break;
					case 40:
						regler.anlagen_vorgabe_40();
						break;
					case 41:
						regler.anlagen_vorgabe_41();
						break;
					case 45:
						regler.anlagen_vorgabe_45();
						break;
					case 100:
						regler.anlagen_vorgabe_100();
						break;
					case 101:
						regler.anlagen_vorgabe_101();
						break;
					case 110:
						regler.anlagen_vorgabe_110();
						break;
					case 111:
						regler.anlagen_vorgabe_111();
						break;
					case 112:
						regler.anlagen_vorgabe_112();
						break;
					case 116:
						regler.anlagen_vorgabe_116();
						break;
					case 119:
						regler.anlagen_vorgabe_119();
						break;
				}
			}

			// Lesen der COs enstprechend der Anlagenvorgabe
			regler.setup_co_daten();

			// Schreiben der PAs entsprechend der Anlagenvorgabe
			regler.setup_pa_daten();

			// Werte in Datenmanager schreiben
			regler.UpdateCommonData(ref doc);
			// UpdateConfData continues directly after the common block here, because the read path
			// has no mirrored copy between the two.
			regler.UpdateConfData(ref doc);

			// Die Strings können erst nach den Anlagenvorgaben mit Werten belegt werden
			regler.UpdatePA1Data(ref doc);

			// Berechtigungslevel und Feiertagsanwahl werden auf der Zweiten Seite erstellt.
			// Müssen also erst nach den Anlagenvorgaben mit Werten belegt werden.
			regler.UpdatePA2Data(ref doc);

			regler.UpdatePA4Data(ref doc);

			regler.UpdatePA5Data(ref doc);


			// Werte aus modulinterner Datenbank mit Werten belegen
			regler.UpdateFuehlerData(ref doc);

			// The extract only moves the iterator past the stored level; the value is replaced by
			// the database user level on the next line.
			regler.m_iUserLevel = doc.ExtractInt();
			// set new User Level
			regler.m_iUserLevel = regler.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

			// UpdateTreeItems therefore sees the database user level, unlike the write path, which
			// uses the stored one.
			regler.UpdateTreeItems(ref doc);

			return true;
		}


		//********************************************************************************
		// Language change handler.
		// This handler will be called, whenever the user changes the language
		//********************************************************************************

		public static void languageChangedEventHandler(object sender, EventArgs e)
		{
			// The sender must be the database object; any other sender makes the cast throw. The
			// language file is reloaded from the module directory that the database reports.
			IBaseDatabase database = (IBaseDatabase)sender;
			CMain.setLanguageFile(database.getAdditionalValue("ModuleDirectory").ToString(), database.language);
		}

		/// <summary>
		/// Builds a controller image from the current parameters, computes its interlocks, imports
		/// the results back into a_data, and then stores the whole image as a compressed string in
		/// parameter 9999. Needs m_dbSPPTabelle loaded and parameters 2, 3 and 9999 present in the
		/// current parameter table.
		/// </summary>
		public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
		{
			// *********** ab Main-Version 2.20: erzeugen des kompletten Heizkreisabbilds zum Fixen der Konsistenz im Gerät ***********
			// Erzeuge Reglerabbild...
			RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);

			// Generate, compute, import is the fixed order used throughout this class: parameters
			// into the image, RENVOTIX logic on the image, image values back into the parameters.
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, m_dbSPPTabelle);
			RENVOTIX_230.RENVOTIXGetVerriegelungen(ref reglerabbild);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);

			// StringHeader zusammenstellen...
			AppDatenaustausch.CompleteAbbildHeader sHeader = new AppDatenaustausch.CompleteAbbildHeader();
			// The header type is a fixed constant; PostReadID expects the same number for the
			// non-memory-module protocol.
			sHeader.type = 5578;
			// Firmware version and the low serial word come from parameters 2 and 3 and are
			// truncated to 16 bits; the hardware version and the high serial word are always 0.
			sHeader.fwVersion = (UInt16)(a_data[0].database.currentParameterTable.parameters[2] as ITreeItem).intValue;
			sHeader.hwVersion = 0;
			sHeader.serialLo = (UInt16)(a_data[0].database.currentParameterTable.parameters[3] as ITreeItem).intValue;
			sHeader.serialHi = 0;
			((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value = AppDatenaustausch.GetCompressedStringForAbbild(reglerabbild.aDatentraegerabbild, sHeader);
		}

		/// <summary>
		/// Called after data arrive in the module (new file, start, read, memory module, file load
		/// and other actions) and branches on the TTV4Action reported by the operating mode. Every
		/// path ends by refreshing the compressed image in parameter 9999 and, the first time, by
		/// setting up the language handling. The modified state is sampled first, so that changes
		/// made only by this callback can be cleared at the end.
		/// </summary>
		public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Sampled before any item is touched; the check at the end compares against this
			// value.
			bool bChanged = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

			// Makes sure the folder for loaded binary files exists before a file load needs it.
			if (!Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
			{
				Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
			}

			bool bDauerNacharbeitAktiv = false;

			TTV4Action action;

			// The SPP table is loaded lazily here or in GetDefaultValue, whichever runs first.
			if (m_dbSPPTabelle == null)
				SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

			try
			{
				IOperatingMode operatingModeCOParameter = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
				int i_userLevel = operatingModeCOParameter.getUserLevel();
				action = operatingModeCOParameter.getAction();

				IApplicationRemoteControl tmpApplicationRemoteControl
					= (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

				bool bOnlineConnectionIsOpen = tmpApplicationRemoteControl.isOnlineMode;
				int i = 0;
				// Linear search for the item named ONLINEINDIKATOR. It must exist: otherwise the
				// index runs past the end and the exception is rethrown by the outer catch.
				while (a_data[i].name != "ONLINEINDIKATOR")
					i++;

				// The indicator item gets 1 while an online connection is open and 0 otherwise.
				if (bOnlineConnectionIsOpen)
				{
					a_data[i].intValue = 1;
				}
				else
				{
					a_data[i].intValue = 0;
				}

				//Komplettes Kaltstart-Abbild erzeugen, falls offline gestartet wird...
				if (action == IXRIRIO.TV4Interfaces.TTV4Action.TV4_ACTION_NEW)
				{
					m_dKonvertierungen = null;

					RENVOTIXAnbindung.Reglerabbild reglerabbildKaltstart = new RENVOTIXAnbindung.Reglerabbild(1);
					RENVOTIX_230.RENVOTIXReglerKaltstart(ref reglerabbildKaltstart);
					ModulDatenaustausch.KaltstartabbildAustausch.Speichern(reglerabbildKaltstart.aDatentraegerabbild);
				}

				// On start the module hooks the host's file loading and parameter read/write
				// events. Each call with this action adds the handlers again.
				if (action == IXRIRIO.TV4Interfaces.TTV4Action.Start)
				{
					//Registrieren einer Event-Funktion um die Datei-Dialoge dieser Section für "besondere" LoadFile-Files anzupassen
					((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent
						+= new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);

					((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent
						+= new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
					((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent
					   += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

					// Offline start: parameters are overwritten from a fresh cold-start image, so
					// an opened file begins from the device's initial values.
					if (bOnlineConnectionIsOpen == false)
					{
						bDauerNacharbeitAktiv = true;
						//Komplettes Kaltstart-Abbild erzeugen, falls offline eine Datei geladen wird...
						RENVOTIXAnbindung.Reglerabbild reglerabbildKaltstart = new RENVOTIXAnbindung.Reglerabbild(1);
						RENVOTIX_230.RENVOTIXReglerKaltstart(ref reglerabbildKaltstart);
						RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbildKaltstart, m_dbSPPTabelle);
						// Da in einer initialen cpo-Datei alle Werte und ein Eingabe-Mapping vorhanden ist, sollte das Ausführen der untenstehenden "Besonderheiten"
						// kein Problem darstellen...
					}
				}
				else if ((action == IXRIRIO.TV4Interfaces.TTV4Action.Read || action == IXRIRIO.TV4Interfaces.TTV4Action.All) &&
					CMain.m_readWholeDeviceCommand == true)// Reset after undo or user-error during startup procedure of TrovisView4
				{
					// One-shot flag: it is reset before the work, so a later read only does this
					// after the flag is set again.
					CMain.m_readWholeDeviceCommand = false;
					RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
					// The image comes from the file written by the memory-module reader; its
					// status decides which branch below runs.
					SpeicherabbildRegler r = DatenabbildVonDateiAuslesen();
					int idDevice = (a_data[0].database.currentParameterTable.parameters[2] as ITreeItem).intValue;

					//Sonderbehandlung gegen „kalten Kaffee“ der empfehlen würde, die Lade-Datei einzuladen
					if (r.enStatus == StatusAbbildAuslesen.AllesOK && (idDevice < 132 || idDevice == 255))
					{
						r.anSpeicherabbild[1578] = 131;
					}

					// reglerabbild now shares the file's array; every change below edits that
					// array.
					reglerabbild.aDatentraegerabbild = r.anSpeicherabbild;
					if (r.enStatus == StatusAbbildAuslesen.AllesOK)
					{
						// Var for saving converted image
						RENVOTIXAnbindung.Reglerabbild reglerabbildKonvertiert = new RENVOTIXAnbindung.Reglerabbild(1);
						// A direct-connection image is used exactly as read, with no cold-start
						// bytes mixed in.
						if (r.nAbbildTyp == TypDatenabbild.Direktverbindung)
						{
							//Trovis-Software sollte eine Verbindung aktiv haben und damit ein Konsistenz-Fix per "Neue-Datei" über das Gerät möglich sein!
							//reglerabbild wird nicht überschrieben! Also bereits ausgelesenes Abbild wird zur Berechnung der Werte im LIS verwendet ...
						}
						else
						{
							RENVOTIXAnbindung.Reglerabbild reglerabbildKaltstartAusgelesen = new RENVOTIXAnbindung.Reglerabbild(1);
							RENVOTIX_230.RENVOTIXReglerKaltstart(ref reglerabbildKaltstartAusgelesen);

							// Addresses inside 512..749 that keep the file values; every other
							// address in that range takes the cold-start value.
							List<int> lEEA_Werte_NichtUeberschreiben = new List<int> { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };

							//Zentral-Spalte wird nicht überschrieben...gibt es also besondere Werte, sind diese weiterhin im Abbild...
							for (int nIndex = 0; nIndex < 238; nIndex++)
							{
								// nIndex 0..237 covers addresses 512..749. For example nIndex 1 is
								// 513 (listed, kept) and nIndex 0 is 512 (replaced by the
								// cold-start byte).
								int nOffset = 512;
								if (!lEEA_Werte_NichtUeberschreiben.Contains(nIndex + nOffset))
								{
									reglerabbild.aDatentraegerabbild[(nIndex + nOffset)] = reglerabbildKaltstartAusgelesen.aDatentraegerabbild[(nIndex + nOffset)];
								}
							}

							// For the small memory-module type, 152 bytes from 0x800 (2048..2199)
							// also come from the cold-start image. The block ends right where the
							// 2200 block below begins.
							if (r.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
							{
								//Beim Kopieren aus dem Speichermodul-Abbild werden echte InfoByteAnalog- & InfoByteBinaer-Werte aus internem HK-Abbild verwendt ****
								System.Buffer.BlockCopy(reglerabbildKaltstartAusgelesen.aDatentraegerabbild, 0x800, reglerabbild.aDatentraegerabbild, 0x800, 152);
							}

							//Block-Kopie von Flags der Analog- & Binäreingänge & COs & Onlineparameter
							//Copiert AU1,AU2 (0x94D-0x94F) und DIG (0x986-0x9b3) mit in den block...
							System.Buffer.BlockCopy(reglerabbildKaltstartAusgelesen.aDatentraegerabbild, 2200, reglerabbild.aDatentraegerabbild, 2200, 1896);
							// By now bytes 2200..4095 (2200 + 1896 = 4096, the length of a file
							// image) have also been replaced from the cold-start image. Only bytes
							// outside the replaced ranges keep file values before the import into
							// the parameters.
							RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);
						}

						// Both variables now refer to the same array. If RENVOTIXVersionskonvertierung
						// changes the array in place instead of replacing it, the comparison below
						// sees identical images.
						reglerabbildKonvertiert.aDatentraegerabbild = reglerabbild.aDatentraegerabbild;

						// AbbilderVergleichen below also rebuilds m_dKonvertierungen from the
						// differing bytes and saves it to file as a side effect.
						RENVOTIX_230.RENVOTIXVersionskonvertierung(ref reglerabbildKonvertiert);

						// If images are identically, there is no need for further action
						if (AbbilderVergleichen(reglerabbild.aDatentraegerabbild, reglerabbildKonvertiert.aDatentraegerabbild) == true)
						{ }
						else
						{
							// Parameter 2's default holds the module version as an integer in
							// hundredths; "230" is shown as "2.30" with an invariant decimal
							// point.
							ITreeItem parameter = a_data[0].database.currentParameterTable.parameters[2];
							string strParamValue = parameter.defaultValue;
							strParamValue = string.Format(new CultureInfo("en-US"), "{0:F2}", int.Parse(strParamValue) / 100.0);

							string title = "";
							string msg1 = "";
							string yesButtonText = "";
							string noButtonText = "";

							CWPFLanguageResourceManager languageResMan = new CWPFLanguageResourceManager("TrovisView4Language.xml");
							title = languageResMan.getString("strVersionConversionCompatible");
							msg1 = languageResMan.getString("strVersionConversionCompatibleDesc");
							yesButtonText = languageResMan.getString("strVersionConvertButton");
							noButtonText = languageResMan.getString("strCancelButton");

							// Convert version
							string strVersionString = string.Format(new CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(reglerabbild.aDatentraegerabbild, 0x62A) / 100.0);
							bool bConvert = false;
							// If CMain.SameDecade returns false, the user decides and only the
							// first button (convert) sets bConvert. Otherwise the image is
							// converted without asking, as soon as the two numbers differ at all.
							if (CMain.SameDecade(BitConverter.ToUInt16(reglerabbild.aDatentraegerabbild, 0x62A), int.Parse(parameter.defaultValue)) == false)
							{
								bConvert = true;
								if (CMessageBox.Show(title, msg1.Replace("$DEVICEVERSION$", strVersionString).Replace("$MODULVERSION$", strParamValue), a_applicationInfo.applicationTitle, new string[] { yesButtonText, noButtonText }, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
								{
									bConvert = false;
								}
							}
							else
								bConvert = BitConverter.ToUInt16(reglerabbild.aDatentraegerabbild, 0x62A) != int.Parse(parameter.defaultValue);

							// After a conversion the interlocks are already computed, so the flag
							// is cleared; the block below then skips its own recomputation and
							// sets the flag back to true.
							if (bConvert == true)
							{
								reglerabbild.aDatentraegerabbild = reglerabbildKonvertiert.aDatentraegerabbild;
								RENVOTIX_230.RENVOTIXGetVerriegelungen(ref reglerabbild);
								RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);
								m_bVerriegelungenBerechnen = false;
							}
						}
					}
					else
					{
						//Datenabbild nicht auslesbar
						reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);

						CWPFLanguageResourceManager languageResMan = new CWPFLanguageResourceManager("TrovisView4Language.xml");
						string msg = "";
						string title = languageResMan.getString("strVersionConvertButton");

						Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref msg);

						// Show messagebox
						CMessageBox.Show(msg, title, MessageBoxButtons.OK);
						// The online conversion choice is cleared so that PreReadDirectoryOnline
						// does not apply a conversion based on this image.
						m_bConversionOnline = false;
					}

					// Recompute interlocks unless an earlier step already did it; in that case the
					// flag is only re-armed.
					if (m_bVerriegelungenBerechnen == true)
					{
						RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, m_dbSPPTabelle);
						RENVOTIX_230.RENVOTIXGetVerriegelungen(ref reglerabbild);
						RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);
					}
					else
					{
						m_bVerriegelungenBerechnen = true;
					}
					// Parameters left with a range error are reset to their defaults.
					SanityCheckGeraetAusgelesen(a_data);
				}
				// If all devices are read, especially for compare with device on line
				else if (action == IXRIRIO.TV4Interfaces.TTV4Action.ReadMemoryModule)
				{
					#region >> Erlaube das Online-Lesen trotz Px200-Fehlermeldung !

					// Among the listed communication ids (hex values in the trailing comments), a
					// value of "0" is replaced with "2"; other values and ids are left alone. Each
					// item has its own try, so one failing item does not stop the loop.
					foreach (ITreeItem item in a_data)
					{
						try
						{
							if (item is IBaseParameter)
							{
								if (
									 item.communicationItem == "178" ||  // 0xB2
									 item.communicationItem == "181" ||  // 0xB5
									 item.communicationItem == "184" ||  // 0xB8
									 item.communicationItem == "361" ||  // 0x169
									 item.communicationItem == "364" ||  // 0x16C
									 item.communicationItem == "367"     // 0x16F
									)
									if (item.Value == "0")
										item.Value = "2";
							}
						}
						catch (Exception)
						{
						}
					}

					#endregion >> Erlaube das Online-Lesen trotz Px200-Fehlermeldung !

					SanityCheckGeraetAusgelesen(a_data);
				}
				else if (action == IXRIRIO.TV4Interfaces.TTV4Action.LoadFile)
				{
					// File loading arrives as two calls. The first only arms
					// m_bEventVorLadenAbgeschlossen and suppresses interlock computation; the
					// second does the work and disarms the flag again.
					if (m_bEventVorLadenAbgeschlossen == false)
					{
						m_bEventVorLadenAbgeschlossen = true;
						m_bVerriegelungenBerechnen = false;
					}
					else
					{
						m_bVerriegelungenBerechnen = true;
						m_bEventVorLadenAbgeschlossen = false;

						// The IDs of the loaded file decide whether it carries a stored complete
						// image.
						TrovisDllGemeinsameKlassen.ProcessedLoadedFile processedFile = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
						List<string> listIDsOfLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(processedFile);

						//Besondere .trofile-Datei? Diese direkt reinkopieren => Abbild OK!
						if (listIDsOfLoadedFile[0] == "9999" && listIDsOfLoadedFile.Count == 1)
						{
							// A file holding only ID 9999 carries a compressed complete image.
							// Once decompressed, it is copied into the image as is, its interlocks
							// are computed and the result is imported, so the generic
							// recomputation below is skipped.
							if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
							{
								string sAbbild = (a_data[0].database.currentParameterTable.parameters[9999] as ITreeItem).Value;
								byte[] aAbbild = AppDatenaustausch.GetAbbildFromCompressedString(sAbbild);

								RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
								Buffer.BlockCopy(aAbbild, 0, reglerabbild.aDatentraegerabbild, 0, aAbbild.Length);

								RENVOTIX_230.RENVOTIXGetVerriegelungen(ref reglerabbild);
								RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);
								m_bVerriegelungenBerechnen = false;
							}
						}

						// Runs for every loaded file that did not take the stored-image path
						// above.
						if (m_bVerriegelungenBerechnen == true)
						{
							RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
							RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, m_dbSPPTabelle);
							RENVOTIX_230.RENVOTIXGetVerriegelungen(ref reglerabbild);
							RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);
						}

						// Cleans up range errors left by the loaded values.
						SanityCheckGeraetAusgelesen(a_data);
					}
				}
				else
				{
					// For all other actions nothing happens online. Offline, the interlocks are
					// recomputed, or the flag is re-armed when a previous callback already did
					// that work.
					if (bOnlineConnectionIsOpen == false)
					{
						if (m_bVerriegelungenBerechnen == true)
						{
							RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
							RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, m_dbSPPTabelle);
							RENVOTIX_230.RENVOTIXGetVerriegelungen(ref reglerabbild);
							RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);
						}
						else
						{
							m_bVerriegelungenBerechnen = true;
						}
					}
				}

				//*********** ab Main-Version 2.20: erzeugen des kompletten Heizkreisabbilds zum Fixen der Konsistenz im Gerät ************
				ErzeugeKomplettesAbbildFuerID9999(a_data);
				//*************************************************************************************************************************

				// handle the language. After the Read, because of DataBase and also User Level
				if (IXRIRIO.Trovis55xx.Globals.g_strLangCode == String.Empty)
				{
					// hier holen wir uns den Pointer auf das applicationInfo Objekt, welches
					// Zugriff auf die Datenbankziele sowie weitere nuetzliche Informationen bietet
					IXRIRIO.Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
					// Runs on every call while the global language code is still empty: it stores
					// the application info globally, loads the language file and subscribes to
					// language changes.
					CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
					try
					{
						// A subscription failure is shown to the user but does not stop the
						// callback.
						a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
					}
					catch (Exception e)
					{
						System.Windows.MessageBox.Show(e.Message + ":\r\n" + e.StackTrace);
					}
				}

				// Reached only when no exception escaped the branches above.
				CGlobals.g_bUpdatingAfterUploading = true;
			}
			catch (Exception e)
			{
				// Any exception leaves the method here, so the modified-flag handling below is
				// skipped for that call.
				throw e;
			}

			// The modified mark is cleared only if the document was clean on entry and this
			// callback alone made it dirty; a document that was already modified keeps its mark.
			if (bChanged == false &&
				((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified() == true)
				((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

			return true;
		}

		/// <summary>
		/// For every parameter flagged with a range error, clears that flag and both limit flags
		/// and puts back the default value. Parameters without the flag, and tree items that are
		/// not parameters, are left unchanged.
		/// </summary>
		public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
		{
			TParameterFlags flags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
			foreach (ITreeItem item in a_data)
			{
				if (item is IBaseParameter)
				{
					if ((item.parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
					{
						item.parameterFlags &= ~flags;
						item.parameterFlags &= ~TParameterFlags.FlagRangeError;
						item.Value = item.defaultValue;
					}
				}
			}
		}


		//*********************************************************************************************
		// Function for ControlObject
		// This function will be called, whenever the to be downloaded programm is checked
		//*********************************************************************************************

		public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Asks the user to confirm the download and then prepares the outgoing items: CO codes
			// as hex text, tara values, selected input values, decimal separators and wakeups.
			// Returns false only if the user declines.
			string strMsg = "";

			Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strMsg);

			int IconIDMsg;

			// Yes maps to 0 and anything else to 1; only 1 aborts.
			if (IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strMsg, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.Yes)
				IconIDMsg = 0;
			else
				IconIDMsg = 1;

			if (IconIDMsg == 1)
				return false;

			const int nStrLen = 40;			//!< length of the Strings to write
			bool bWWmitMischer = true;     //!< needed for the WW-Kreis
			float[] nTara = new float[128];  //!< values of the SPP ControlObject Parameters for tara

			CDataManager doc = new CDataManager(a_data);
			CObject5573_3_210 regler = new CObject5573_3_210();

			regler.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			// The common data set the iterator position that the relative moves below start from.
			regler.ExtractCommonData(ref doc);
			regler.setup_co_daten();

			//
			// Get CO-Message
			//
			string sCOMess;
			// Eight rows of three info bytes, one row per CO in the order given below.
			Byte[][] coInfo = Utility.CreateJaggedArray<Byte[][]>(8, 3);

			int[] anCONrReihenfolge = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 }; //CO-Reihenfolge angepasst... wegen 'Innen-Sollwert'!

			// Row i receives the three info bytes of the i-th CO in that order, so CO3 ends up in
			// the last row.
			for (int i = 0; i < 8; i++)
			{
				Array.Copy(regler.conf.info[anCONrReihenfolge[i]], coInfo[i], 3);
			}

			sCOMess = string.Empty;
			// 24 bytes become 48 upper-case hex digits; byte i is row i/3, column i%3, so i = 4
			// reads coInfo[1][1].
			for (int i = 0; i <= 23; i++)
			{
				string sOutput = string.Empty;

				sOutput = string.Format("{0:X2}", coInfo[i / 3][i % 3]);
				sCOMess = sCOMess + sOutput;
			}

			// Steps back three items from where ExtractCommonData stopped and writes the CO text
			// there, followed by the CO9 text on the next item.
			doc.MoveIterator(-3);
			doc.AddString(sCOMess, 2, 0);

			sCOMess = string.Empty;
			//  give special functions2_200
			Array.Copy(regler.conf.info[CGlobals.CO9], coInfo[0], 3);

			// Only row 0 is used here, so the CO9 text has 6 hex digits.
			for (int i = 0; i <= 2; i++)
			{
				string sOutput = string.Empty;
				sOutput = string.Format("{0:X2}", coInfo[i / 3][i % 3]);
				sCOMess = sCOMess + sOutput;
			}

			doc.AddString(sCOMess, 2, 0);
			// One item is skipped, and the item after it is set to 1.
			doc.MoveIterator(1);
			doc.AddString(1, 2, 0);

			//
			// get Tara
			//
			// test if WW-Kreis is installed!
			bWWmitMischer = regler.WWmitMischer();
			int i_Offset = 0;
			// The nine tara floats are read from offset 18 with mixer or 9 without, then written
			// to the start of the block. From position p: move to p+18 (or p+9), read nine, move
			// back by offset + 9 to p, write nine. Either way the iterator ends at p+9.
			if (bWWmitMischer == true)
			{
				doc.MoveIterator(18);
				i_Offset = 18;
			}
			else
			{
				doc.MoveIterator(9);
				i_Offset = 9;
			}

			string sTara;
			for (int i = 0; i < 9; i++)
			{
				nTara[i] = (float)doc.ExtractFloat();
			}
			doc.MoveIterator(-i_Offset - 9);

			for (int i = 0; i < 9; i++)
			{
				doc.AddString(nTara[i], 2, 0);
			}

			//
			// Get Input values for control
			//
			doc.MoveIterator(18);

			// Four CO5/CO6 info bits choose which of the value groups below are copied.
			bool bKl2 = false, bKl2Aktiv = false, bKl2Init = false, bKl3 = false, bKl3Init = false;

			bKl2 = regler.GetInfo(CGlobals.CO5, 10);
			bKl2Aktiv = regler.GetInfo(CGlobals.CO5, 11);
			bKl2Init = regler.GetInfo(CGlobals.CO6, 11);
			bKl3 = regler.GetInfo(CGlobals.CO5, 13);
			bKl3Init = regler.GetInfo(CGlobals.CO6, 12);

			string strName;
			// From base q (after the move of 18), the first group of four comes from q..q+3 when
			// bKl2 is set, otherwise from q+16..q+19 when bKl3Init is set. Every branch returns to
			// q.
			if (bKl2)
			{
				for (int i = 0; i < 4; i++) nTara[i] = (float)doc.ExtractFloat();
				doc.MoveIterator(-4);
			}
			else if (bKl3Init)
			{
				doc.MoveIterator(16);
				for (int i = 0; i < 4; i++) nTara[i] = (float)doc.ExtractFloat();
				doc.MoveIterator(-20);
			}

			// The second group comes from q+4..q+7 when bKl2Aktiv is set, otherwise from
			// q+12..q+15. With bKl3 also set, q+8..q+11 overwrite the first group.
			if (bKl2Aktiv)
			{
				doc.MoveIterator(4);
				for (int i = 0; i < 4; i++) nTara[i + 4] = (float)doc.ExtractFloat();
				doc.MoveIterator(-8);
				if (bKl3)
				{
					doc.MoveIterator(8);
					for (int i = 0; i < 4; i++) nTara[i] = (float)doc.ExtractFloat();
					doc.MoveIterator(-12);
				}
			}
			else if (bKl2Init)
			{
				doc.MoveIterator(12);
				for (int i = 0; i < 4; i++) nTara[i + 4] = (float)doc.ExtractFloat();
				doc.MoveIterator(-16);
			}

			// Writes the first group to q+20..q+23, and the second group below goes to q+24..q+27;
			// the final move of 28 leaves the iterator just past them.
			if (bKl2 | bKl3Init | bKl3)
			{
				doc.MoveIterator(20);
				for (int i = 0; i < 4; i++)
				{
					doc.AddString(nTara[i], 2, 0);
				}
				doc.MoveIterator(-24);
			}

			if (bKl2Aktiv | bKl2Init)
			{
				doc.MoveIterator(24);
				for (int i = 0; i < 4; i++)
				{
					doc.AddString(nTara[i + 4], 2, 0);
				}
				doc.MoveIterator(-28);
			}

			doc.MoveIterator(28);

			//
			// Korrect . and ,
			//
			for (int i = 0; i < 3; i++)
			{
				// Three text items are upper-cased and 'P' becomes a comma, so "1p5" is rewritten
				// as "1,5".
				strName = doc.ExtractString();
				strName = strName.ToUpper();
				strName = strName.Replace('P', ',');
				doc.MoveIterator(-1);
				doc.AddString(strName, 2, 0);
			}

			// nAv and the following value are read; only the low byte of nAv is kept and written
			// back to nAv's item, so 0x1234 becomes 0x34.
			int nAv = doc.ExtractInt();
			int nTAv = doc.ExtractInt();

			//
			// Turn on all waekups
			//
			int nWakeup = (byte)nAv;
			doc.MoveIterator(-2);
			doc.AddString(nWakeup, 2, 0);

			return true;
		}

		//*********************************************************************************************
		// Function to check, if Read of device was successfull
		//*********************************************************************************************

		public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Reads five integers: value, second value, minimum, maximum and default. The value is
			// written to item 1. If it lies outside [minimum, maximum], item 0 gets
			// a_data[0].defaultValue; a default that does not parse gives 0. Returns true in both
			// cases.
			IXRIRIO.GalvaVio.CDataManager doc = new IXRIRIO.GalvaVio.CDataManager(a_data);
			int i16Val1 = doc.ExtractInt();
			int i16Val2 = doc.ExtractInt();
			int i16Min = doc.ExtractInt();
			int i16Max = doc.ExtractInt();
			int i16Def = doc.ExtractInt();
			doc.InitIterator();
			doc.MoveIterator(1);
			doc.AddString(i16Val1, 2, 0);
			// The limits are inclusive: with min 0 and max 10, the value 10 is accepted and 11 is
			// replaced.
			if (i16Val1 < i16Min || i16Val1 > i16Max)
			{
				int.TryParse(a_data[0].defaultValue, out i16Val1);
				doc.InitIterator();
				doc.AddString(i16Val1, 2, 0);

				return true;
			}
			else
				return true;
		}


		//*********************************************************************************************
		// Function for ControlObject (to handle the FunctionblockSelection)
		// This function will be called, whenever the FB-Combobox is changed
		//*********************************************************************************************

		public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int i;
			// Only row 0 of these five is passed on (to CO9). A hex text longer than 30 digits
			// would need a sixth row.
			Byte[][] aAnlage = Utility.CreateJaggedArray<Byte[][]>(5, 3);

			char[] change = new char[3];

			CDataManager doc = new CDataManager(a_data);
			CObject5573_3_210 regler = new CObject5573_3_210();

			regler.ExtractCommonData(ref doc);
			// The FB text and the online flag sit at items 334 and 335, reached from item 0.
			doc.InitIterator();
			doc.MoveIterator(334);

			//im aBestimmeFB wird der FB und die CO´s in folgender Art und Weise spezifiziert
			//-->   Anlage FB„ CO1-Kodierung CO2-Kodierung CO4-Kodierung CO5-Kodierung CO6-Kodierung CO7-Kodierung CO8-Kodierung
			//-->         0   1   1   1   1   2   1   1     1     1     1      2     1     4     0     0     0     0     0     0
			//z.B. für die 1. Anlage 						  88555533
			string sFB = doc.ExtractString();
			bool IsConfigOnline;
			// This value only moves the iterator; the online state from the remote control
			// replaces it below.
			IsConfigOnline = (doc.ExtractInt() == 0 ? false : true);
			IApplicationRemoteControl tmpApplicationRemoteControl
			   = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

			IsConfigOnline = tmpApplicationRemoteControl.isOnlineMode;

			// konvertieren von String in Bytewerte
			int nCount = aAnlage.Length * aAnlage[0].Length;

			Utility.FillArray2<Byte>(aAnlage, 0, 5, 3);

			// do not convert the trailing .
			int nLast = sFB.Length / 2;
			// nLast = Length / 2 drops an odd trailing character. Pair i goes to row i/3, column
			// i%3, so "885555" gives 0x88, 0x55, 0x55 in row 0.
			for (i = 0; i < nLast; i++) {
				string hexByte = sFB.Substring(i * 2, 2);
				aAnlage[i / 3][i % 3] = Convert.ToByte(hexByte, 16);
			}

			//
			// put into regler-class
			//
			Array.Copy(aAnlage[0], regler.conf.info[CGlobals.CO9], 3);

			// The CO data are recomputed from the new CO9 bytes before the per-function states are
			// read back.
			regler.setup_co_daten();

			//
			//	put into data-manager
			//
			doc.InitIterator();

			// From item 0 on, each CO's function values are written in turn. Before each one,
			// EnableLock gets the inverse of the function's state, so functions whose state is
			// false are written locked.
			for (i = CGlobals.F01; i <= CGlobals.F20; i++)  //changed, because of ec_conf2 values
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO1, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO1, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F17; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO2, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO2, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F21; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO4, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO4, i), 2, 0);
			}
			for (i = CGlobals.F00; i <= CGlobals.F23; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO5, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO5, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F12; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO6, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO6, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F22; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO7, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO7, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F22; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO9, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO9, i), 2, 0);
			}

			// Update other Data
			doc.MoveIterator(5);
			// Five items are skipped before the sensor data. The configuration block is refreshed
			// only while the device is online.
			regler.UpdateFuehlerData(ref doc);
			if (IsConfigOnline)
			{
				regler.UpdateConfData(ref doc);
			}
			return true;
		}

		//*********************************************************************************************
		// Function for ControlObject (to handle the FunctionblockSelection)
		// This function will be called, whenever the FB-Combobox is changed
		//*********************************************************************************************

		public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Same flow as PostEditFBArrayEx_210, but all eight three-byte rows of the FB text go
			// to CO1..CO8 in this order, and the online flag comes from item 335 rather than from
			// the remote control.
			int[] anCONrReihenfolge = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 }; //CO-Reihenfolge angepasst... wegen 'Innen-Sollwert'!
			
			int i;
			Byte[][] aAnlage = Utility.CreateJaggedArray<Byte[][]>(8, 3);

			char[] change = new char[3];

			CDataManager doc = new CDataManager(a_data);
			CObject5573_3_210 regler = new CObject5573_3_210();

			regler.ExtractCommonData(ref doc);
			doc.InitIterator();
			doc.MoveIterator(334);

			//im aBestimmeFB wird der FB und die CO´s in folgender Art und Weise spezifiziert
			//-->   Anlage FB„ CO1-Kodierung CO2-Kodierung CO4-Kodierung CO5-Kodierung CO6-Kodierung CO7-Kodierung CO8-Kodierung
			//-->         0   1   1   1   1   2   1   1     1     1     1      2     1     4     0     0     0     0     0     0
			//z.B. für die 1. Anlage 						  88555533
			string sFB = doc.ExtractString();
			bool IsConfigOnline;
			IsConfigOnline = (doc.ExtractInt() == 0 ? false : true);

			// konvertieren von String in Bytewerte
			int nCount = aAnlage.Length * aAnlage[0].Length;

			// Clears all eight rows, so CO rows without hex digits in the text become zero.
			Utility.FillArray2<Byte>(aAnlage, 0, 8, 3);

			// do not convert the trailing .
			int nLast = sFB.Length / 2;
			for (i = 0; i < nLast; i++)
			{
				string hexByte = sFB.Substring(i * 2, 2);
				// A text of 48 hex digits fills all eight rows; more would need a ninth row.
				aAnlage[i / 3][i % 3] = Convert.ToByte(hexByte, 16);
			}

			//
			// put into regler-class
			//
			for (i = 0; i < 8; i++)
			{
				// Row i goes to the CO at position i in anCONrReihenfolge, so row 7 fills CO3. CO9
				// keeps the value from ExtractCommonData.
				Array.Copy(aAnlage[i], regler.conf.info[anCONrReihenfolge[i]], 3);
			}

			// Recomputes the CO data from the new rows before their states are written back.
			regler.setup_co_daten();

			//
			//	put into data-manager
			//
			doc.InitIterator();

			for (i = CGlobals.F01; i <= CGlobals.F20; i++)  //changed, because of ec_conf2 values
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO1, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO1, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F17; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO2, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO2, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F21; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO4, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO4, i), 2, 0);
			}
			for (i = CGlobals.F00; i <= CGlobals.F23; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO5, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO5, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F12; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO6, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO6, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F22; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO7, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO7, i), 2, 0);
			}
			for (i = CGlobals.F01; i <= CGlobals.F22; i++)
			{
				doc.EnableLock(!regler.GetState(CGlobals.CO9, i));
				doc.AddString(regler.GetInfoInt(CGlobals.CO9, i), 2, 0);
			}

			// Update other Data
			doc.MoveIterator(5);
			// Five items are skipped before the sensor data, as in the extended variant.
			regler.UpdateFuehlerData(ref doc);
			if (IsConfigOnline)
			{
				regler.UpdateConfData(ref doc);
			}
			return true;
		}

		//*********************************************************************************************
		// Function for ControlObject (to handle the Analog/Binary Input element)
		// This function will be called, whenever the Analog/Binary Input Selection Combobox is changed
		//*********************************************************************************************
		public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			// Item 0 is the selection and item 1 the flags word. With selection 0, bit 0x20 is
			// cleared if set (0x25 becomes 0x05); a non-zero selection is ORed in (selection 0x04
			// with flags 0x01 gives 0x05).
			int wahl = doc.ExtractInt();

			int flags = doc.ExtractInt();
			if (wahl == 0)
			{
				if ((flags & 0x20) == 0)
					flags = flags | wahl;
				else
					flags = flags & (~0x20);
			}
			else
			{
				flags = flags | wahl;
			}

			string strRet = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", wahl, flags);

			doc.MoveIterator(-1);
			// The result replaces item 1 and is also kept in the global special-flags value.
			doc.AddString(flags, 2, 0);

			CGlobals.g_intSonderFlags_200 = flags;

			return true;
		}


		public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Position table for bits; only entries 9, 16 and 10 are used, giving bits 9, 14 and
			// 10.
			int[] iX = new int[] { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };
			string strRet;

			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			int flags = doc.ExtractInt();
			strRet = "";
			strRet = string.Format("{0:X2}", flags);

			// Shift binds tighter than &, so this tests flags & (1 << 9); 0x0200 yields 1. Items
			// 1..3 receive bits 9, 14 and 10.
			doc.AddString((flags & 1 << iX[9]) == 0 ? 0 : 1, 2, 0);
			doc.AddString((flags & 1 << iX[16]) == 0 ? 0 : 1, 2, 0);
			doc.AddString((flags & 1 << iX[10]) == 0 ? 0 : 1, 2, 0);

			// Item 4 is skipped. Items 5..7 receive bit 9 again, bit 12 (0x1000) and bit 13
			// (0x2000).
			doc.MoveIterator(1);
			doc.AddString((flags & 1 << iX[9]) == 0 ? 0 : 1, 2, 0);
			doc.AddString((flags & 0x1000) == 0 ? 0 : 1, 2, 0);
			doc.AddString((flags & 0x2000) == 0 ? 0 : 1, 2, 0);

			return true;
		}

		//*********************************************************************************************
		// Function for ControlObject (to handle the listbox editing
		// This function will be called, whenever the level item is edited
		//*********************************************************************************************
		public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Shows a selection dialog for a value whose choices depend on the version number.
			// Item layout: 0 choice, 1 edit text (replaced by the version), 2 dialog label, 3 bit
			// index, 4 and 5 flag words, 6 second special-flags word, and choice pairs from item 7
			// on. The result goes to item 0 and the special flags to item 6.
			string sRawData;
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();

			string sCount=string.Format("{0}",doc.GetCount());

			IXRIRIO.Trovis55xxGUIs.CComboEditDlg comboEditDlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
			string strCurrentChoice = doc.ExtractString();
			string strEditText = doc.ExtractString();

			strEditText = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

			string strTemporaryChoiceRawDebug = doc.ExtractString();
			int i32SpecialFlag = doc.ExtractInt();
			int zero256SpecFlag = doc.ExtractInt();
			int zero512SpecFlag = doc.ExtractInt();
			string strHex = string.Format("{0:X2}",CGlobals.g_intSonderFlags2_200);
			// The global second special-flags word is taken from item 6 before any dialog runs.
			CGlobals.g_intSonderFlags2_200 = doc.ExtractInt();
			strHex = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

			int jCount = 0;

			string key, val, strNewChoice;

			bool wFind = false;

			// Below 200 the pairs start four items later (item 11); otherwise they start at item
			// 7.
			if (int.Parse(strEditText) < 200)
			{
				doc.MoveIterator(4);
				jCount = 4;
				// jCount starts at 4 and drops by 2 per pass, so exactly two key/value pairs are
				// read.
				while (jCount != 0)
				{
					key = doc.ExtractString();
					val = doc.ExtractString();
					try
					{
						// A duplicate key makes Add throw and the pair is skipped silently in this
						// branch.
						comboEditDlg.m_dataMap.Add(key, val);
						if (string.Compare(val, strCurrentChoice) == 0)
						{
							wFind = true;
							strNewChoice = key;
						}
					}
					catch (ArgumentException)
					{
					}
					jCount -= 2;
				}

				if (!wFind)
				{
					int wChoice = int.Parse(strCurrentChoice);
				}

				comboEditDlg.m_strChoice = string.Format("{0}", strCurrentChoice);
				comboEditDlg.m_strText = string.Format("{0}", strTemporaryChoiceRawDebug);
				comboEditDlg.ShowDialog();
				bool? flag = comboEditDlg.DialogResult;
				bool result = true;
				// Only an explicit true dialog result takes the new choice; cancel or close keeps
				// the old one.
				if ((flag.GetValueOrDefault() == result) && flag.HasValue)
				{
					strCurrentChoice = string.Format("{0}", comboEditDlg.m_strChoice);
				}
			}
			else
			{
				// Same two pairs, read directly from item 7 on; duplicates are reported in a
				// message box.
				jCount = 4;
				while (jCount != 0)
				{
					key = doc.ExtractString();
					val = doc.ExtractString();
					try
					{
						comboEditDlg.m_dataMap.Add(key, val);
						if (string.Compare(val, strCurrentChoice) == 0)
						{
							wFind = true;
						}
					}
					catch (ArgumentException svError)
					{
						System.Windows.MessageBox.Show(svError.Message + ": " + svError.StackTrace);
					}
					jCount -= 2;
				}

				comboEditDlg.m_strChoice = string.Format("{0}", strCurrentChoice);
				comboEditDlg.m_strText = string.Format("{0}", strTemporaryChoiceRawDebug);
				comboEditDlg.ShowDialog();
				Nullable<bool> bDialReturnOk = comboEditDlg.DialogResult;
				bool result = true;
				if ((bDialReturnOk.GetValueOrDefault() == result) && bDialReturnOk.HasValue)
				{
					strCurrentChoice = string.Format("{0}", comboEditDlg.m_strChoice);
					// A non-zero choice clears bit 0 of the special flags. Choice 0 sets bit 0 and
					// opens a second dialog for a single bit of the item-4 flag word.
					if (int.Parse(strCurrentChoice) != 0)
					{
						CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 & ~0x01;
					}
					else
					{
						CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 | 0x01;
						string sTemp_strEditTextValue = "{0}";
						// The preset for the second dialog is that bit: with bit index 3 and
						// item-4 flags 0x0008 it is "1".
						sTemp_strEditTextValue = string.Format(sTemp_strEditTextValue, ((zero256SpecFlag & 1 << i32SpecialFlag) == 0) ? 0 : 1);

						string tempo = String.Format("{0}  {1:X4}", sTemp_strEditTextValue, zero256SpecFlag);
						jCount = 4;
						wFind = false;

						comboEditDlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
						comboEditDlg.m_dataMap.Clear();

						// The next two pairs, following the first two, supply the entries for the
						// second dialog.
						while (jCount != 0)
						{
							key = doc.ExtractString();
							val = doc.ExtractString();
							try
							{
								comboEditDlg.m_dataMap.Add(key, val);
								if (string.Compare(val, sTemp_strEditTextValue) == 0)
								{
									wFind = true;
								}
							}
							catch (ArgumentException mapError)
							{
								System.Windows.MessageBox.Show(mapError.Message + ": " + mapError.StackTrace);
							}
							jCount -= 2;
						}

						comboEditDlg.m_strChoice = string.Format("{0}", sTemp_strEditTextValue);
						comboEditDlg.m_strText = string.Format("{0}", strTemporaryChoiceRawDebug);
						comboEditDlg.ShowDialog();

						bDialReturnOk = comboEditDlg.DialogResult;
						if ((bDialReturnOk.GetValueOrDefault() == result) && bDialReturnOk.HasValue)
						{
							sTemp_strEditTextValue = string.Format("{0}", comboEditDlg.m_strChoice);

							tempo = string.Format("user choice={0}", sTemp_strEditTextValue);

							int tempo2;
							// 0 clears and anything else sets the chosen bit; the word is written
							// back to item 4 right away.
							if (int.Parse(sTemp_strEditTextValue) == 0)
							{
								tempo2 = zero256SpecFlag & ~(1 << i32SpecialFlag);
								zero256SpecFlag = tempo2;
							}
							else
							{
								tempo2 = zero256SpecFlag | 1 << i32SpecialFlag;
								zero256SpecFlag = tempo2;
							}

							doc.InitIterator();
							doc.MoveIterator(4);
							doc.AddString(zero256SpecFlag, 2, 0);
						}
					}
				}
			}

			// Item 0 always receives the final choice. After that write the iterator is at item 1,
			// and the move of 5 lands on item 6 for the special flags.
			doc.InitIterator();
			doc.AddString(strCurrentChoice, 2, 0);
			doc.MoveIterator(5);
			doc.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
			strHex = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

			return true;
		}

		/// <summary>
		/// Turns a raw value into its display text. Item 0 is the raw value, item 1 is replaced by
		/// the version, one item is skipped, and below version 200 four more. It then searches two
		/// pairs for a value equal to the raw text and returns its key; without a match the raw
		/// text is returned unchanged.
		/// </summary>
		public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			string sRawData;
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();

			string sRowValue = doc.ExtractString();
			string sEditText = doc.ExtractString();

			sEditText = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

			string tempo = string.Format("Value To Convert({0}",sRowValue);

			int iMyCount = doc.GetCount();

			doc.MoveIterator(1); // pointer to converted reference value

			int jCount = 0;
			if (int.Parse(sEditText) < 200)
			{
				doc.MoveIterator(4);
				jCount = 4;

			}
			else
			{
				jCount = 4;
			}

			string key="";
			string val="";
			string sTest;
			bool wFind = false;
			while (jCount != 0)
			{
				key = doc.ExtractString();
				val = doc.ExtractString();
				sTest = val;
				if (sTest.CompareTo(sRowValue) == 0)
				{
					wFind = true;
					break;
				}

				jCount -= 2;
			}
			if (wFind)
			{
				tempo = string.Format("Value({0})   {1} --> {2}", sRowValue, key, val);
				// The key of the matching pair becomes the shown value; iconIndex is always -1.
				sRowValue = key;
			}
			else
			{
				//Falls dieser Header versehentlich übermittelt wird (z.B. durch die RRS_Anbindung!), genauso mit dem alten Wert verfahren!
			}
			TConvertInResult resultValue = new TConvertInResult();
			resultValue.iconIndex = -1;
			resultValue.Value = sRowValue;

			return resultValue;
		}

		/// <summary>
		/// Reverse of ConvertSchleichMengBegrToProcessed, with the same item layout: the key of
		/// each pair is compared with the display text and its value is returned. Without a match
		/// the display text comes back unchanged.
		/// </summary>
		public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();

			string sDisplayValue = doc.ExtractString();

			string sRevValue = doc.ExtractString();

			sRevValue = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

			string tempo = string.Format("Value To Convert({0}",sDisplayValue);

			int iMyCount = doc.GetCount();

			doc.MoveIterator(1); // pointer to converted reference value

			int jCount=0;
			if (int.Parse(sRevValue) < 200)
			{
				doc.MoveIterator(4);
				jCount = 4;

			}
			else
			{
				jCount = 4;
			}

			string key="";
			string val="";
			string sTest;
			bool wFind=false;
			while (jCount != 0)
			{
				key = doc.ExtractString();
				val = doc.ExtractString();
				sTest = key;
				if (sTest.CompareTo(sDisplayValue) == 0)
				{
					wFind = true;
					break;
				}

				jCount -= 2;
			}
			string revValue = string.Format(" Reverse Value({0})  {1} --> {2}", sDisplayValue, key, val);
			if (wFind)
			{
				sDisplayValue = val;
			}
			else
			{
				//Falls dieser Header versehentlich übermittelt wird (z.B. durch die RRS_Anbindung!), genauso mit dem alten Wert verfahren!
			}

			return sDisplayValue;
		}


		//*********************************************************************************************
		// Function for ControlObject (to handle the SpecFunctions
		// This function will be called, whenever the level item is edited
		//*********************************************************************************************

		public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Updates bit 0x02 of the special flags from a selection and then refreshes the common
			// data. A non-zero selection clears the bit (flags 0x03 become 0x01); selection 0 sets
			// it.
			string sSpFu;

			CDataManager doc = new CDataManager(a_data);
			CObject5573_3_210 regler = new CObject5573_3_210();

			regler.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			regler.ExtractCommonData(ref doc);

			// The selection and flags follow directly after the common data read by
			// ExtractCommonData.
			int wahl = doc.ExtractInt();

			int flags = doc.ExtractInt();
			if (wahl != 0)
			{
				if ((flags & 0x02) == 0)
					flags = flags | 0x00;
				else
					flags = flags & (~0x02);
			}
			else
			{
				flags = flags | 0x02;
			}

			// Stored globally before setup_co_daten, so the CO setup already sees the new flags.
			CGlobals.g_intSonderFlags_200 = flags;

			regler.setup_co_daten();

			regler.UpdateCommonData(ref doc);

			// Skips one item after the common data and writes the flags there.
			doc.MoveIterator(1);
			doc.AddString(flags, 2, 0);

			return true;
		}


		/// <summary>
		/// Applies a bit-controlled value to a group of items. Layout: 0 version (replaced by the
		/// database version), 1 value, 2 bit mirror, 3 bit index, 4 flags1, 5 flags2, 6 count, then
		/// count target items.
		/// </summary>
		public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			string returnString;

			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			float wVersion = (float)doc.ExtractFloat();
			wVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
			Int32 wValue = doc.ExtractInt();

			// From version 200 on, a value of 0 ends the callback without changes.
			if (wValue == 0 && wVersion >= 200)
			{
				return true;
			}
			doc.MoveIterator(1);

			Int32 wID = doc.ExtractInt();
			Int32 wFlags1 = doc.ExtractInt();
			Int32 wFlags2 = doc.ExtractInt();

			Int32 wCount = doc.ExtractInt();
			// From version 200 on, the value is the bit itself: with index 2 and flags1 0x05 it is
			// 1.
			if (wVersion >= 200)
			{
				wValue = (wFlags1 & (1 << wID)) == 0 ? 0 : 1;
			}

			if (wCount != 0)
			{
				string strRet = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), wValue);
			}

			// The value is written to each of the count items after item 6; a count of 0 writes
			// none.
			for (Int32 i = 0; i < wCount; i++)
			{
				doc.AddString(wValue, 2, 0);
			}

			// Sets or clears the bit to match the value; from version 200 on this leaves flags1 as
			// it was.
			Int32 wTmp;
			if (wValue == 0)
			{
				wTmp = wFlags1 & ~(1 << wID);
				wFlags1 = wTmp;
			}
			else
			{
				wTmp = wFlags1 | (1 << wID);
				wFlags1 = wTmp;
			}

			doc.InitIterator();

			doc.MoveIterator(2);
			doc.AddString((wFlags1 & (1 << wID)) == 0 ? 0 : 1, 2, 0);

			doc.MoveIterator(1);
			doc.AddString(wFlags1, 2, 0);

			doc.MoveIterator(2);

			returnString = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", wFlags1, wValue);

			return true;
		}

		#region Convert Langzeit-Sonderfunktion2 low

		/// <summary>
		/// Item 0 is a flags word and item 1 is replaced by the database user level. Item 2
		/// receives 0x20 when bit 5 of the flags is set, else 0. For user levels 1 and 3, bit 0 is
		/// set in the flags and the global value becomes 1; other levels store 0 but do not clear
		/// the bit.
		/// </summary>
		public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
		string returnString;

			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			int wValue1 = doc.ExtractInt();
			int wValue2 = doc.ExtractInt();

			wValue2 = a_applicationInfo.getDatabase().userLevel;

			int wIsFachmahn = (wValue1 & 0x20) != 0 ? 0x20 : 0;

			switch (wValue2)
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
				wValue1 |= CGlobals.g_intExtKurzAdap_200;
			}

			// After two extracts the iterator is on item 2.
			doc.AddString(wIsFachmahn, 2, 0);

			doc.InitIterator();
			doc.AddString(wValue1, 2, 0);

			return true;
		}


		//*********************************************************************************************
		// Function for Save and/or Restore Tarifumschaltung for Einzelfunktion1 based on level change
		// This function will be called, whenever the level item is edited
		//*********************************************************************************************
		public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Stores item 0 globally and folds certain values before writing them back: 129 and
			// 130 become 128, 1 and 2 become 0. For example 130 is written back as 128; any other
			// value, such as 131, stays as it is.
			string returnString;

			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			Int32 wValue = doc.ExtractInt();
			CGlobals.g_intTarifUmSchaltung_200 = wValue;

			if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
			{
				CGlobals.g_intTarifUmSchaltung_200 = 128;
				doc.MoveIterator(-1);
				doc.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
			}
			else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
			{
				CGlobals.g_intTarifUmSchaltung_200 = 0;
				doc.MoveIterator(-1);
				doc.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
			}

			return true;
		}
		#endregion

		#region Convert Ferien Array low

		/// <summary>
		/// Reads the text in item 0 and leaves every item unchanged.
		/// </summary>
		public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			string returnString;

			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			returnString = doc.ExtractString();
			return true;
		}

		#endregion

		#region Convert Sonderfunktion2 low

		/// <summary>
		/// Stores item 0 globally and writes its bit 0 to item 1, so 0x05 gives 1 and 0x04 gives 0.
		/// </summary>
		public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			CGlobals.g_intSonderFlags2_200 = doc.ExtractInt();

			doc.AddString(CGlobals.g_intSonderFlags2_200 & 0x01, 2, 0);

			return true;
		}

		#endregion

		/// <summary>
		/// Stores start and stop values globally and passes start != stop to EnableLock; no item is
		/// written.
		/// </summary>
		public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			CGlobals.g_intStartZeit_200 = doc.ExtractInt();
			CGlobals.g_intStopZeit_200 = doc.ExtractInt();
			doc.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);
			return true;
		}


		/// <summary>
		/// Item 0 chooses the target and item 1 the value: non-zero stores the flow limit, 0 stores
		/// the power limit. The value is truncated to an int, so 12.9 becomes 12.
		/// </summary>
		public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			int wIndex = doc.ExtractInt();
			double wWert = doc.ExtractFloat();
			if (wIndex != 0)
				CGlobals.g_intDurchflussGrenzWertHk_200 = (int)wWert;
			else
				CGlobals.g_intLeistungGrenzWertHk_200 = (int)wWert;

			return true;
		}

		//*********************************************************************************************
		// Function for Save and/or Restore Schleichmenge for Einzelfunktion1 based on level change
		// This function will be called, whenever the level item is edited
		//*********************************************************************************************
		public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Read-side variant of PostEditSchleichMengBegr with the same item layout, with three
			// differences. The version is taken from item 0 instead of the database; the early
			// return happens when the value is non-zero; and flags2 is also written back to item 5
			// after flags1.
			string returnString;

			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			float wVersion = (float)doc.ExtractFloat();
			Int32 wValue = doc.ExtractInt();

			// From version 200 on, a non-zero value returns at once.
			if (wValue != 0 && wVersion >= 200)
			{
				return true;
			}

			doc.MoveIterator(1);

			Int32 wID = doc.ExtractInt();
			Int32 wFlags1 = doc.ExtractInt();
			Int32 wFlags2 = doc.ExtractInt();

			Int32 wCount = doc.ExtractInt();
			if (wVersion >= 200)
			{
				wValue = (wFlags1 & (1 << wID)) == 0 ? 0 : 1;
			}

			if (wCount != 0)
			{
				string strRet = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), wValue);
			}

			for (Int32 i = 0; i < wCount; i++)
			{
				doc.AddString(wValue, 2, 0);
			}

			Int32 wTmp;
			if (wValue == 0)
			{
				wTmp = wFlags1 & ~(1 << wID);
				wFlags1 = wTmp;
			}
			else
			{
				wTmp = wFlags1 | (1 << wID);
				wFlags1 = wTmp;
			}

			doc.InitIterator();

			doc.MoveIterator(2);
			doc.AddString((wFlags1 & (1 << wID)) == 0 ? 0 : 1, 2, 0);

			doc.MoveIterator(1);
			doc.AddString(wFlags1, 2, 0);

			// The iterator is already on item 5 after flags1 was written, so flags2 goes back to
			// its own item.
			doc.AddString(wFlags2, 2, 0);


			returnString = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", wFlags1, wValue);

			return true;
		}


		public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Refreshes the common data and then limits the mode value that follows to its low
			// four bits. That value is written back with both limit flags, and the item is locked
			// unless the device type is 2, the mode is 1 and CO6 function F10 is set.
			try
			{
				// Initialize for reading of module parameters
				CDataManager doc = new CDataManager(a_data);
				CObject5573_3_210 regler = new CObject5573_3_210();

				regler.ExtractCommonData(ref doc);
				regler.setup_co_daten();
				regler.UpdateCommonData(ref doc);

				//
				// save values
				//
				int nGebtegr = doc.ExtractInt();
				// The device type and mode value sit directly after the common data written by
				// UpdateCommonData.
				int wValue = doc.ExtractInt();

				//
				// SpecialBehavivor: clear module parameter
				//
				wValue &= 0x0f;

				doc.MoveIterator(-1);           // in case of Reptrigger ==> mod_spar32

				// 0x31 becomes 1. The value goes back to its own item with the lower and upper
				// limit flags.
				doc.AddString(wValue, 0, (int)(IXRIRIO.CoreObjects.TParameterFlags.FlagUpperLimit | IXRIRIO.CoreObjects.TParameterFlags.FlagLowerLimit));
				// EnableLock gets true unless all three conditions hold; for example type 2 and
				// mode 1 unlock only while CO6 F10 is set.
				doc.EnableLock(!(nGebtegr == 2 && wValue == 1) || !regler.GetInfo(CGlobals.CO6, CGlobals.F10));
			}
			catch (Exception error)
			{
				string what = "PostEditWMZ1ReadingMode_190: ";

				what += error.Message;
				System.Windows.MessageBox.Show(what);
				// Any exception is shown in a message box and reported to the host as false.
				return false;
			}

			return true;
		}
		#region Convert Wahlschalter Tarifumschaltung low

		public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Items: 0 online flag, 1 selector, 2 flags. Online, item 2 becomes the low byte of
			// the selector ORed with the low byte of the flags (0x01 | 0x80 = 0x81). Offline, the
			// flags are folded as in PostWriteWMZ1TarUmSchaltung_200.
			try
			{
				// Initialize for reading of module parameters
				CDataManager doc = new CDataManager(a_data);

				doc.InitIterator();
				bool bOnline = doc.ExtractInt() != 0;
				int nTarUms = doc.ExtractInt();
				int nFlags = doc.ExtractInt();
				// The global value holds the unmodified flags before any change.
				CGlobals.g_intTarifUmSchaltung_200 = nFlags;
				if (bOnline == true)
				{
					nFlags = (byte)nTarUms | (Byte)CGlobals.g_intTarifUmSchaltung_200;
					doc.MoveIterator(-1);
					doc.AddString(nFlags, 2, 0);
				}
				else
				{
					if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
					{
						CGlobals.g_intTarifUmSchaltung_200 = 128;
						doc.MoveIterator(-1);
						doc.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
					}
					else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
					{
						CGlobals.g_intTarifUmSchaltung_200 = 0;
						doc.MoveIterator(-1);
						doc.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
					}
				}
			}
			catch (Exception error)
			{
				string what = "PostEditWMZ1TarUmSchaltung_190: " + error.Message;
				System.Windows.MessageBox.Show(what);
				return false;
			}

			return true;
		}
		#endregion

		//*********************************************************************************************
		// Function for ControllerObjet (to handle the daten output
		//*********************************************************************************************

		public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Copies flow and power values into the input groups that the CO5/CO6 bits select. It
			// uses the same group offsets as CheckBeforeDownload_190, but here the copy runs from
			// the stored values into the groups. It also keeps two limits globally.
			bool bKL2 = false;
			bool bKL2s = false;
			bool bKL2r = false;
			bool bKL3 = false;
			bool bKL3r = false;
			bool bKL2i = false;
			bool bKL3i = false;

			bool bOnline;
			double[] anWert = new double[8];

			CDataManager doc = new CDataManager(a_data);
			CObject5573_3_210 regler = new CObject5573_3_210();

			regler.m_iUserLevel = regler.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			regler.ExtractCommonData(ref doc);
			regler.setup_co_daten();

			bKL2 = regler.GetInfo(CGlobals.CO5, 10);
			bKL2s = regler.GetInfo(CGlobals.CO5, 11);
			bKL2r = regler.GetInfo(CGlobals.CO6, 11);
			bKL3 = regler.GetInfo(CGlobals.CO5, 13);
			bKL3r = regler.GetInfo(CGlobals.CO6, 12);

			// The first flag only moves the iterator; the second allows offline work when it is 0.
			bKL2i = doc.ExtractInt() != 0;
			IXRIRIO.TV4Interfaces.IApplicationRemoteControl tmpApplicationRemoteControl
			   = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

			bOnline = tmpApplicationRemoteControl.isOnlineMode;

			bKL3i = doc.ExtractInt() != 0;

			// Work goes ahead when online or when the second flag is 0; otherwise nothing is
			// written.
			bOnline = bOnline || !bKL3i;

			if (bOnline == true)
			{
				// From item 2, the eight values sit at items 22..29; the move of -28 returns to
				// item 2.
				doc.MoveIterator(20);
				for (int i = 0; i < 8; i++)
				{
					anWert[i] = (float)doc.ExtractFloat();
				}
				// Values at positions 1 and 5 are kept as power and flow limits, truncated to int.
				CGlobals.g_intLeistungGrenzWertHk_200 = (int)anWert[1];
				CGlobals.g_intDurchflussGrenzWertHk_200 = (int)anWert[5];
				doc.MoveIterator(-28);

				// From base 2: bKL2 writes items 2..5 from values 0..3, and bKL2s writes items
				// 6..9 from values 4..7.
				if (bKL2)
				{
					for (int i = 0; i < 4; i++) doc.AddString(anWert[i], 2, 0);
					doc.MoveIterator(-4);
				}

				if (bKL2s)
				{
					doc.MoveIterator(4);
					for (int i = 0; i < 4; i++) doc.AddString(anWert[i + 4], 2, 0);
					doc.MoveIterator(-8);
					// bKL3 additionally writes items 10..13 from values 0..3; without bKL2s, bKL2r
					// writes items 14..17 from values 4..7.
					if (bKL3)
					{
						doc.MoveIterator(8);
						for (int i = 0; i < 4; i++) doc.AddString(anWert[i], 2, 0);
						doc.MoveIterator(-12);
					}
				}
				else if (bKL2r)
				{
					doc.MoveIterator(12);
					for (int i = 0; i < 4; i++) doc.AddString(anWert[i + 4], 2, 0);
					doc.MoveIterator(-16);

				}

				return true;
			}
			else
				return true;
		}



		//*********************************************************************************************
		// Function for Save and/or Restore WMZ1 Modelcode based on level change
		// This function will be called, whenever the level item is edited
		//*********************************************************************************************

		public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Refreshes the common data, reads the device type and a value, and then sets the lock
			// with the same rule as the reading-mode callback. The value from item 145 is used in
			// place of the reading mode.
			try
			{
				// Initialize for reading of module parameters
				CDataManager doc = new CDataManager(a_data);
				CObject5573_3_210 regler = new CObject5573_3_210();

				regler.ExtractCommonData(ref doc);
				regler.setup_co_daten();
				regler.UpdateCommonData(ref doc);

				//
				// save values
				//
				int nGebtegr = doc.ExtractInt();
				int wValue = doc.ExtractInt();

				// A device type outside 2..5 is replaced by the following value: it is written to
				// item 142 and used for the lock test below.
				if (nGebtegr < 2 || nGebtegr > 5)
				{
					doc.InitIterator();
					doc.MoveIterator(142); // jump to devicetype
					doc.AddString(wValue, 2, 1); // save to trovisview4-display
					nGebtegr = wValue; // for next comparison;
				}


				doc.InitIterator();
				doc.MoveIterator(143); // jump to constant (value 8)
				doc.MoveIterator(2); // jump to device info parameter;
				int wValue2 = doc.ExtractInt();
				// The lock is released only for device type 2 with item 145 equal to 1 and CO6 F10
				// set.
				doc.EnableLock(!(nGebtegr == 2 && wValue2 == 1) || !regler.GetInfo(CGlobals.CO6, CGlobals.F10));
			}
			catch (Exception error)
			{
				string what = "PostEditWMZ1ModelCode_190: ";

				what += error.Message;
				System.Windows.MessageBox.Show(what);
				return false;
			}

			return true;
		}


		//*********************************************************************************************
		// Function for ControlObject (to handle the M2-Parameter)
		// This function will be called, whenever the M2-Parameter are edited
		//*********************************************************************************************

		public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Moves nine values between two blocks, depending on whether the hot-water circuit is
			// installed and whether it has a mixer. The offset between the blocks is 18 with mixer
			// and 9 without.
			bool bWWmitMischer = true;
			bool bOnline;
			int i;
			float[] nTara = new float[9];

			CDataManager doc = new CDataManager(a_data);
			CObject5573_3_210 regler = new CObject5573_3_210();

			regler.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			regler.ExtractCommonData(ref doc);
			regler.setup_co_daten();

			bool bWWconverted = regler.GetInfo(CGlobals.CO9, CGlobals.F08);

			bWWmitMischer = regler.WWmitMischer();

			IXRIRIO.TV4Interfaces.IApplicationRemoteControl tmpApplicationRemoteControl
			   = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

			bOnline = tmpApplicationRemoteControl.isOnlineMode;
			bool bWWinstalled;
			bWWinstalled = (doc.ExtractInt() == 0 ? false : true);

			int i_Offset = 0;
			// Installed: the nine values at p+offset are copied down to p..p+8, where p is the
			// item after the installed flag.
			if (bWWinstalled)
			{
				if (bWWmitMischer)
				{
					doc.MoveIterator(18);
					i_Offset = 18;   // redundant ... but more readable!
				}
				else
				{
					doc.MoveIterator(9);
					i_Offset = 9;   // redundant ... but more readable!
				}

				for (i = 0; i < 9; i++)
				{
					nTara[i] = (float)doc.ExtractFloat();
				}
				doc.MoveIterator(-i_Offset - 9);

				for (i = 0; i < 9; i++)
				{
					doc.AddString(nTara[i], 2, 0);
				}
			}
			else
			{
				// Not installed: the nine values at p..p+8 are copied up to p+18 with mixer or to
				// p+9 without.
				for (i = 0; i < 9; i++)
				{
					nTara[i] = (float)doc.ExtractFloat();
				}
				if (bWWmitMischer)
				{
					doc.MoveIterator(9);
				}
				else
				{
					doc.MoveIterator(0);
				}
				for (i = 0; i < 9; i++)
				{
					doc.AddString(nTara[i], 2, 0);
				}

			}
			return true;
		}

		//*********************************************************************************************
		// this callback function will be calles, whenever this controlobject is edited...
		//*********************************************************************************************
		public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Returns true without touching any item.
			return true;
		}//PostEditAnaBin_200()

		//*********************************************************************************************
		// Function for ControlObject (to handle the listbox editing
		// This function will be called, whenever the level item is edited
		//*********************************************************************************************

		public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
            // Labels for the priority bit masks 1..15, where bit 1 is RK1, 2 is RK2, 4 is RK3 and
            // 8 is TWW; for example 5 is "RK1 + RK3".
            Dictionary<string, string> vorrangConfig = new Dictionary<string, string>
            {
                { "1", "RK1" },
                { "2", "RK2" },
                { "3", "RK1 + RK2" },
                { "4", "RK3" },
                { "5", "RK1 + RK3" },
                { "6", "RK2 + RK3" },
                { "7", "RK1 + RK2 + RK3" },
                { "8", "TWW" },
                { "9", "RK1 + TWW" },
                { "10", "RK2 + TWW" },
                { "11", "RK1 + RK2 + TWW" },
                { "12", "RK3 + TWW" },
                { "13", "RK1 + RK3 + TWW" },
                { "14", "RK2 + RK3 + TWW" },
                {"15", "RK1 + RK2 + RK3 + TWW" }
            };

			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			string strCurrentChoice = doc.ExtractString();

            int iVorrangConfig = 0;
            RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // The allowed mask comes from the controller image generated from the current
            // parameters.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Abbild, m_dbSPPTabelle);
            RENVOTIX_230.RENVOTIXRangeVorrangRegelkreisBestimmen(ref Abbild, ref iVorrangConfig);

            IXRIRIO.Trovis55xxGUIs.CComboEditDlg comboEditDlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();

            // Offers every non-zero i up to the mask whose bits are all inside the mask. With mask
            // 5 the entries are 1, 4 and 5. Each entry maps the label to the number as text.
            for (int i = 0; i <= iVorrangConfig; i++)
			{
				if ((i & iVorrangConfig) > 0 && (i & ~iVorrangConfig) == 0)
				{
					comboEditDlg.m_dataMap.Add(vorrangConfig[i.ToString()], i.ToString());
				}
			}

			comboEditDlg.m_strChoice = string.Format("{0}", strCurrentChoice);
			comboEditDlg.m_strText = string.Format("{0}", a_data[0].name);
			bool? flag = comboEditDlg.ShowDialog();
			bool result = true;
			if ((flag.GetValueOrDefault() == result) && flag.HasValue)
			{
				strCurrentChoice = string.Format("{0}", comboEditDlg.m_strChoice);
			}
			// Steps back to item 0 and writes the number the user picked, or the old one on
			// cancel.
			doc.MoveIterator(-1);
			doc.AddString(strCurrentChoice, 2, 0);

			return true;
		}


		/// <summary>
		/// Maps a raw value to its list label. The icon comes from item 1. After items 0 and 1, the
		/// remaining items are read as pairs (label, number); the first pair whose number equals
		/// the raw value gives its label. Without a match the text "Rk1" is used.
		/// </summary>
		public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			// document the data
			CDataManager doc = new CDataManager(a_data);
			TConvertInResult iconIndex = default(TConvertInResult);
			iconIndex.iconIndex = a_data[1].iconIndex;

			try
			{
				doc.InitIterator();
				string sValue = doc.ExtractString();
				string strText = doc.ExtractString();
				string wTest4Log = sValue + ", " + strText;
				int iMyCount = doc.GetCount();

				wTest4Log = wTest4Log + iMyCount.ToString() + ", ";

				// locate the listbox entry
				iMyCount -= 2;
				string key="";
				string val="";
				string sTest="";
				bool wFind = false;
				while (iMyCount >= 2)
				{
					key = doc.ExtractString();
					val = doc.ExtractString();
					wTest4Log = wTest4Log + "(" + key + ", " + val + "), ";

					sTest = val;
					if (string.Compare(sTest, sValue) == 0)
					{
						wFind = true;
						break;
					}

					iMyCount -= 2;
				}

				if (wFind)
				{
					iconIndex.Value = key;
				}
				else
				{
					iconIndex.Value = string.Format("{0}", "Rk1");
				}
			}
			catch (Exception error)
			{
				// Errors are shown; the result keeps the icon and any value already set.
				System.Windows.MessageBox.Show(error.Message + " " + error.StackTrace);
			}

			return iconIndex;
		}

		/// <summary>
		/// Maps a label back to its raw number by comparing the first element of each pair. Without
		/// a match the display text comes back unchanged.
		/// </summary>
		public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			// document the data
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();

			String sDisplayValue = doc.ExtractString();

			// prepare for search
			int iMyCount = doc.GetCount();
			// The count must leave an even number after item 0 is dropped; for example 7 items
			// give 3 pairs.
			iMyCount--;           // pointer to converted reference value

			// locate the listbox entry
			string key="", val="";
			string sTest;
			string sRawData = "";
			bool wFind = false;
			while (iMyCount != 0)
			{
				key = doc.ExtractString();
				val = doc.ExtractString();
				sTest = key;
				if (string.Compare(sTest, sDisplayValue) == 0)
				{
					wFind = true;
					break;
				}

				iMyCount -= 2;
			}
			if (wFind)
			{
				sDisplayValue = val;
			}
			else
			{
				//Falls dieser Header versehentlich übermittelt wird (z.B. durch die RRS_Anbindung!), genauso mit dem alten Wert verfahren!

			}

			return sDisplayValue;
		}

		//*********************************************************************************************
		// Callback function will be calles, whenever a vorrang parameter is edited
		//*********************************************************************************************

		public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Rewrites item 0 with its own value parsed as an integer.
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			int wValue = doc.ExtractInt();
			doc.AddString(wValue, 2, 0);

			return true;
		}


		//*********************************************************************************************
		// Function for ControlObject (to handle the FunctionblockSelection)
		// This function will be called, whenever the FB-Combobox is changed
		//*********************************************************************************************

		public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Runs when a function block is selected. The calling item is removed from the front
			// of a_data, so the caller's list shrinks by one. The FB index is then found by
			// walking back from the matching parameter, and the QCA FB change runs on an image
			// built from the remaining items.
			Int32 wFb = 0;
			Int32 wReglerabbild = 0;
			Int32 wAnlageNr = 0;
			Int32 wSegmentStart = 0;
			Int32 wSegmentEnd = 0;

			ITreeItem caller = a_data[0];
			a_data.RemoveAt(0);
			IBaseParameter control = (IBaseParameter)caller;

			while (true)
			{
				// a_data must contain an item named STARTREGLERABBILD; the search starts just
				// after it.
				if (a_data[wAnlageNr++].name == "STARTREGLERABBILD") break;
			}

			for (wSegmentStart = wAnlageNr; wSegmentStart < a_data.Count; wSegmentStart++)
			{
				if (!a_data[wSegmentStart].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					try
					{
						// Items that are not parameters give null here, and the resulting
						// exception is caught and skipped.
						if (control.id == (a_data[wSegmentStart] as IBaseParameter).id)
							break;
					}
					catch (Exception)
					{
					}
				}
			}
			// No parameter with the caller's id: nothing changes.
			if (wSegmentStart == a_data.Count)
			{
				return true;
			}

			wSegmentEnd = wSegmentStart;
			// Walks back to the nearest directory table and counts the FBPARAMETERANFANG markers
			// passed. With two markers between the table and the parameter, wFb is 2.
			while (true)
			{
				wSegmentStart--;
				if (a_data[wSegmentStart].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")) break;
				if (a_data[wSegmentStart].name == "FBPARAMETERANFANG") wFb++;
			}
			// The item directly after the directory table must have a numeric name, which is used
			// as the image number.
			wReglerabbild = Convert.ToInt32(a_data[wSegmentStart + 1].name);

			RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, m_dbSPPTabelle);
			RENVOTIX_230.QCAFBAendern(ref reglerabbild, wReglerabbild, wFb);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);

			// Interlocks were handled inside this update, so the next interlock recomputation is
			// skipped once.
			m_bVerriegelungenBerechnen = false;

			return true;
		}

		//*********************************************************************************************
		// Function for ControlObject (to handle the FunctionblockSelection)
		// This function will be called, whenever the FB-Combobox is changed
		//*********************************************************************************************

		public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Starts from a cold-start image and overlays the current parameters on it before the
			// plant change is computed and imported back.
			RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIX_230.RENVOTIXReglerKaltstart(ref reglerabbild);

			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, m_dbSPPTabelle);
			RENVOTIX_230.RENVOTIXAnlageAendern(ref reglerabbild);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);

			m_bVerriegelungenBerechnen = false;

			return true;
		}

		//*********************************************************************************************
		// Function for ControlObject (to handle the FB-ParameterChanges)
		// This function will be called, whenever a FB-Parameter is changed
		//*********************************************************************************************
		public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Like FB_Aendern, but for one parameter inside a function block. The caller is moved
			// from the front to the end of a_data, and the parameter's offset from its block
			// marker is passed on together with the FB index.
			Int32 wFb = 0;
			Int32 wReglerabbild = 0;
			Int32 wAnlageNr = 0;
			Int32 wSegmentStart = 0;
			Int32 wSegmentEnd = 0;
			Int32 wID = 0;

			ITreeItem caller = a_data[0];
			a_data.RemoveAt(0);
			a_data.Add(caller);

			IBaseParameter control = (IBaseParameter)caller;

			while (true)
			{
				if (a_data[wAnlageNr++].name == "STARTREGLERABBILD") break;
			}

			for (wSegmentStart = wAnlageNr; wSegmentStart < a_data.Count; wSegmentStart++)
			{
				if (!a_data[wSegmentStart].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					try
					{
						if (control.id == (a_data[wSegmentStart] as IBaseParameter).id)
							break;
					}
					catch (Exception)
					{
					}
				}
			}

			wSegmentEnd = wSegmentStart;

			int iOffset = 0;
			// iOffset counts the items between the block marker and the matching parameter: marker
			// at k and parameter at k+3 give iOffset 2.
			while (a_data[wSegmentStart - iOffset - 1].name != "FBPARAMETERANFANG")
			{
				iOffset++;
			}

			// Jumps to one item before the marker, so the backward count covers only the markers
			// of earlier blocks.
			wSegmentStart = wSegmentStart - iOffset - 2;

			while (true)
			{
				wSegmentStart--;
				if (a_data[wSegmentStart].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")) break;
				if (a_data[wSegmentStart].name == "FBPARAMETERANFANG") wFb++;
			}
			wReglerabbild = Convert.ToInt32(a_data[wSegmentStart + 1].name);

			RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, m_dbSPPTabelle);

			// The caller's value is written into the image after generation, so it wins over the
			// value of the same parameter in the list.
			RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(caller, reglerabbild, m_dbSPPTabelle);

			RENVOTIX_230.QCAFBParameterAendern(ref reglerabbild, wReglerabbild, wFb, iOffset);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);

			m_bVerriegelungenBerechnen = false;

			return true;
		}


		/// <summary>
		/// Callback function will be calles, whenever a Parameter is edited by hand
		/// </summary>
		public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Letzter Wert ist immer der aktuelle Wert des Parameters
			ITreeItem erster_wert = a_data[0];
			// Item 0 is the edited parameter. It is removed, the image is built from the rest, and
			// its value is then written into the image explicitly.
			string sWert = a_data[0].Value;
			a_data.RemoveAt(0);

			RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, m_dbSPPTabelle);

			erster_wert.Value = sWert;
			RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(erster_wert, reglerabbild, m_dbSPPTabelle);

			RENVOTIX_230.RENVOTIXGetVerriegelungen(ref reglerabbild);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);

			m_bVerriegelungenBerechnen = false;

			// After the import, each enabled parameter with a limit flag is clamped into its
			// range. For example a value of 120 with max 100 becomes 100; disabled parameters are
			// not touched.
			var minmaxparam = a_data.Where(c => c is IBaseParameter
										 && ((c.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
										 && ((c.parameterFlags & TParameterFlags.FlagDisabled) == 0));

			bool aenderung;
			foreach (ITreeItem item in minmaxparam)
			{
				aenderung = false;
				if (item.doubleValue > item.maxValue)
				{
					item.doubleValue = item.maxValue;
					aenderung = true;
				}
				else if (item.doubleValue < item.minValue)
				{
					item.doubleValue = item.minValue;
					aenderung = true;
				}
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Returns the default value of parameter a_data[0] as text. The cache is built once, on
		/// the first call, from a cold-start image. Entries from m_dFixDefaults take precedence, an
		/// empty entry is reported as "0", and unknown ids also give "0".
		/// </summary>
		public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			int single_id = ((IBaseParameter)a_data[0]).id;

			// The cache is filled only from the list passed on the first call; ids that are not in
			// that list give "0" later.
			if (m_dDefaults == null)
			{
				m_dDefaults = new Dictionary<int, string>();

				if (m_dbSPPTabelle == null)
				{
					SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
				}

				RENVOTIXAnbindung.Reglerabbild reglerabbild_kaltstart = new RENVOTIXAnbindung.Reglerabbild(1);

				RENVOTIX_230.RENVOTIXReglerKaltstart(ref reglerabbild_kaltstart);

				// The cold-start values are read into the items of a_data, and their Value is
				// taken below.
				RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, reglerabbild_kaltstart, m_dbSPPTabelle);

				// Index 0, the requesting parameter, is skipped; for repeated ids the first value
				// wins.
				for (int i = 1; i < a_data.Count; i++)
				{
					if (a_data[i] is IBaseParameter)
					{
						int iParameterID = (a_data[i] as IBaseParameter).id;
                        string sParameterValue = a_data[i].Value;

						// Wert "fixen", falls Parameter einen FixDefaultwert hat...
						if (m_dFixDefaults.ContainsKey(iParameterID))
						{
							sParameterValue = m_dFixDefaults[iParameterID];
						}

						if (sParameterValue != null && m_dDefaults.ContainsKey(iParameterID) != true)
						{
							m_dDefaults.Add(iParameterID, sParameterValue);
						}
					}
				}
			}

			if (m_dDefaults.ContainsKey(single_id))
			{
                string sEntry = m_dDefaults[single_id];
                return sEntry == "" ? "0" : sEntry;
			}
			else
			{
				return "0";
			}
		}

		/// <summary>
		/// Before a directory is read online, it refreshes a few parameters from the device, at
		/// most once per 60 seconds. It then applies the file image with a version conversion
		/// chosen once by the user. Finally it recomputes the interlocks from the parameters and
		/// clears range errors.
		/// </summary>
		public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Nur für das Offline-Abbild, nach dem Laden aus d. Gerät
			IXRIRIO.TV4Interfaces.IApplicationRemoteControl tmpApplicationRemoteControl
			   = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

			Boolean bOnlineConnectionIsOpen = tmpApplicationRemoteControl.isOnlineMode;

			if (bOnlineConnectionIsOpen)
			{
				#region Nur einmal auslesen...
				// m_dtLetztesAuslesen starts at MinValue, so the first online call always reads.
				if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
				{
					IEasyCommunicationAdapter tmpEasyCommunicationAdapter
					 = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");

					IClientDeviceCommunication tmpIClientDeviceCommunication
					   = tmpEasyCommunicationAdapter.getClientDeviceCommunication();

					List<CReadWriteParameter> list = new List<CReadWriteParameter>();
					List<ITreeItem> lDoppelteEintraege = new List<ITreeItem>();
					Dictionary<string, ITreeItem> dErsteEintraege = new Dictionary<string, ITreeItem>();

					foreach (ITreeItem item in a_data)
					{
						if ((item is IBaseParameter) && (item.communicationItem != null))
						{
							ITreeItem vorhandenerEintrag;
							// Only the first item per communication id is read; later items with
							// the same id are collected and get its value afterwards.
							if (!dErsteEintraege.TryGetValue(item.communicationItem, out vorhandenerEintrag))
							{
								dErsteEintraege.Add(item.communicationItem, item);
							}
							else
							{
								lDoppelteEintraege.Add(item);
								continue;
							}

							CReadWriteParameter neuerParameter = new CReadWriteParameter()
							{
								id = item.communicationItem,
								data = "0"
							};
							try
							{
								list.Add(neuerParameter);
							}
							catch (Exception)
							{
							}

							// Collection stops after the third unique id, so at most three
							// parameters are read.
							if (list.Count > 2)
								break;
						}
					}

					try
					{
						bool bGelesen = false;
						tmpIClientDeviceCommunication.readGroupAsync("PreReadOnlineGroup", list);
						Byte state = 0;
						RWParameterErrorEnum readResult = RWParameterErrorEnum.OK;
						// Polls the group state every 100 ms until it reaches 100.
						while (state < 100)
						{
							tmpIClientDeviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out readResult, out state);
							System.Threading.Thread.Sleep(100);
							bGelesen = true;
						}

						if (bGelesen)
						{
							tmpIClientDeviceCommunication.clearGroup("PreReadOnlineGroup");

							foreach (CReadWriteParameter crparam in list)
							{
								ITreeItem ersterEintrag;
								if (dErsteEintraege.TryGetValue(crparam.id, out ersterEintrag))
								{
									ersterEintrag.Value = crparam.data;
									var tmpITreeItems = from doppelt in lDoppelteEintraege where (doppelt.communicationItem == ersterEintrag.communicationItem) select doppelt;
									// Duplicates receive the value read for their first item and
									// are then reprocessed.
									foreach (ITreeItem tmpITreeItem in tmpITreeItems)
									{
										tmpITreeItem.Value = ersterEintrag.Value;
										((IBaseParameter)tmpITreeItem).getProcessed();
									}
								}
							}
						}
					}
					catch (ArgumentException)
					{
					}
					catch (Exception)
					{
					}

					((IDisposable)tmpEasyCommunicationAdapter).Dispose();

					// The timestamp is updated even when reading failed, so the next attempt waits
					// 60 seconds.
					m_dtLetztesAuslesen = DateTime.Now;
				}
				#endregion
			}

			RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
			SpeicherabbildRegler r = DatenabbildVonDateiAuslesen();
			reglerabbild.aDatentraegerabbild = r.anSpeicherabbild;

			if (r.enStatus == StatusAbbildAuslesen.AllesOK)
			{
				RENVOTIXAnbindung.Reglerabbild reglerabbildKonvertiert = new RENVOTIXAnbindung.Reglerabbild(1);
				reglerabbildKonvertiert.aDatentraegerabbild = reglerabbild.aDatentraegerabbild;
				RENVOTIX_230.RENVOTIXVersionskonvertierung(ref reglerabbildKonvertiert);

				// Bild ist kompatibel.
				if (AbbilderVergleichen(reglerabbild.aDatentraegerabbild, reglerabbildKonvertiert.aDatentraegerabbild) == true)
				{ }
				else // Haben wir eine neuere Version.
				{
					// The user is asked only once: nothing in this class sets the decision flag
					// back to false, so later calls reuse m_bConversionOnline.
					if (m_bConversionOnlineEntscheidung == false)
					{
						ITreeItem version = a_data[0].database.currentParameterTable.parameters[2];

						#region Version in richtige Form parsen
						string strParamValue = version.defaultValue; // Format "xyyy" (IntValue)
						strParamValue = string.Format(new CultureInfo("en-US"), "{0:F2}", int.Parse(strParamValue) / 100.0);
						#endregion

						string title = "";
						string msg1 = "";
						string yesButtonText = "";
						string noButtonText = "";

						CWPFLanguageResourceManager languageResMan = new CWPFLanguageResourceManager("TrovisView4Language.xml");
						title = languageResMan.getString("strVersionConversionCompatible");
						msg1 = languageResMan.getString("strVersionConversionCompatibleDesc");
						yesButtonText = languageResMan.getString("strVersionConvertButton");
						noButtonText = languageResMan.getString("strCancelButton");


						#region Version aus Abbild in richtige Form parsen
						string strVersionString = string.Format(new CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(reglerabbild.aDatentraegerabbild, 0x62A) / 100.0);
						#endregion

						if (CMain.SameDecade(BitConverter.ToUInt16(reglerabbild.aDatentraegerabbild, 0x62A), int.Parse(version.defaultValue)) == false)
						{
							if (CMessageBox.Show(title, msg1.Replace("$DEVICEVERSION$", strVersionString).Replace("$MODULVERSION$", strParamValue), a_applicationInfo.applicationTitle, new string[] { yesButtonText, noButtonText }, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == MessageBoxResultEx.Button1)
							{
								// weiter machen...
								m_bConversionOnline = true;
							}
							else
							{
								m_bConversionOnline = false;
							}
						}
						else
						{
							//Falls letzte 2 Stellen anderst sind, dann eben....
							m_bConversionOnline = (BitConverter.ToUInt16(reglerabbild.aDatentraegerabbild, 0x62A) != int.Parse(version.defaultValue));
						}
						m_bConversionOnlineEntscheidung = true;
					}

					// Applies the stored decision; the interlocks and values of the converted
					// image are imported.
					if (m_bConversionOnline == true)
					{
						// Konvertiertes Bild dem Regler importieren.
						reglerabbild.aDatentraegerabbild = reglerabbildKonvertiert.aDatentraegerabbild;
						RENVOTIX_230.RENVOTIXGetVerriegelungen(ref reglerabbild);
						RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);
					}
				}
			}
			else // Datenabbild nicht auslesbar
			{
				reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);

				CWPFLanguageResourceManager languageResMan = new CWPFLanguageResourceManager("TrovisView4Language.xml");
				string msg = "";
				string title = languageResMan.getString("strVersionConvertButton");

				Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref msg);

				// Show messagebox
				CMessageBox.Show(msg, title, MessageBoxButtons.OK);
				m_bConversionOnline = false;
			}

			// Runs on every path; it rebuilds the image from the current parameters, so the final
			// interlocks reflect the values just imported.
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, m_dbSPPTabelle);
			RENVOTIX_230.RENVOTIXGetVerriegelungen(ref reglerabbild);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);
			SanityCheckGeraetAusgelesen(a_data);

			return true;
		}

		//*********************************************************************************************
		// Function for ControlObject (for DoppelteEintraege)
		// This function will be called, whenever the level item is edited
		//*********************************************************************************************

		public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			IXRIRIO.TV4Interfaces.IApplicationRemoteControl tmpApplicationRemoteControl
			   = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

			Boolean bOnlineConnectionIsOpen = tmpApplicationRemoteControl.isOnlineMode;

            if (bOnlineConnectionIsOpen == true)
            {
                // While online, an enabled item 0 is reset to its default value; offline or
                // disabled items are left as they are.
                if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0)
                {
                    //Default-Werte aus Customer.XML beziehen...
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }

			return true;
		}

		// this callback function will be calls, wheneve a specific
		// Logic parameter is either created or changed
		public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Parameters with an id above 2360 are handled as coils and never get the numeric
			// shift below.
			bool bCoil = (((CoreObjects.IBaseParameter)(a_data[0])).id > 2360);

			CDataManager doc = new CDataManager(a_data);

			IXRIRIO.Trovis55xxGUIs.CLogParamDlg CBDlg = new IXRIRIO.Trovis55xxGUIs.CLogParamDlg();

			CBDlg.m_bCoil = bCoil;

			doc.InitIterator();
			string strCurrentChoice = doc.ExtractString();
			string strEditText = doc.ExtractString();

			// The item value only moves the iterator; the online state comes from the remote
			// control.
			bool bOnline = (doc.ExtractInt() == 0 ? false : true);
			IXRIRIO.TV4Interfaces.IApplicationRemoteControl tmpApplicationRemoteControl
			   = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

			bOnline = tmpApplicationRemoteControl.isOnlineMode;

			int ii = doc.ExtractInt();
			string strEditText2 = doc.ExtractString();

            // Online no dialog is shown and nothing is written.
            if (bOnline == true)
            {
                return true;
            }

			// locate matching entry(should be already set in combo and displayed)
			int iCount = doc.GetCount();
			// Five header items precede the pairs, so GetCount() minus 5 must be even.
			iCount -= 5;          // pointer to converted reference value

			// 1st try to set the current value into the list;
			string key, val;
			bool wFound = false;
			while (iCount != 0)
			{
				key = doc.ExtractString();
				val = doc.ExtractString();

				try
				{
					// if key already found, remove it
					if (CBDlg.m_dataMap.ContainsKey(key)) CBDlg.m_dataMap.Remove(key);
					// ad key->val mapping
					CBDlg.m_dataMap.Add(key, val);

					if (string.Compare(val, strCurrentChoice) == 0)
					{
						wFound = true;
					}
				}
				catch (ArgumentException)
				{
				}
				iCount -= 2;
			}

			// try numeric value
			// this happens, when the current logic element is not one of the standard elements
			if (!wFound)

			{   // current value differs ==> we try to convert it
				// A value with no list entry must be numeric; from 1 to 9999 it is shifted by
				// 40000 for non-coils, so 123 becomes 40123.
				int iSelected = Convert.ToInt32(strCurrentChoice);

				if (iSelected > 0 && iSelected < 10000 && bCoil == false)
				{
                    iSelected += 40000;
					strCurrentChoice = string.Format("{0}", iSelected);
				}
			}

			// now show edit
			CBDlg.m_strChoice = string.Format("{0}", strCurrentChoice);
			CBDlg.m_strText = string.Format("{0}", strEditText2);

			bool? flag = CBDlg.ShowDialog();
			bool result = true;
			if ((flag.GetValueOrDefault() == result) && flag.HasValue)
			{
				strCurrentChoice = string.Format("{0}", CBDlg.m_strChoice);
			}
			doc.InitIterator();
			// Item 0 receives the choice from the dialog, or the current one when the dialog is
			// cancelled.
			doc.AddString(strCurrentChoice, 2, 0);
			return true;
		}

		/// <summary>
		/// Turns a raw logic reference into display text. Pairs are read first element, then
		/// second; the second is compared with the raw value and the first is returned. Without a
		/// match the raw number is shown, shifted by 40000 for non-coils from 1 to 9999.
		/// </summary>
		public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			bool bCoil = (((CoreObjects.IBaseParameter)(a_data[1])).id > 2360);
			// document the data
			CDataManager doc = new CDataManager(a_data);
			TConvertInResult iconIndex = default(TConvertInResult);
			iconIndex.iconIndex = a_data[1].iconIndex;


			try
			{
				doc.InitIterator();
				string sRawData = doc.ExtractString();
				CoreObjects.ITreeItem ItemTest = doc.GetItem();

				string sRet = sRawData + ", ";
				int iMyCount = doc.GetCount();

				sRet = sRet + iMyCount.ToString() + ", ";


				// locate the listbox entry
				iMyCount = iMyCount - 2;
				string sDisplayValue="";
				string key = "", val = "";
				string sTest="";
				bool wFind = false;
				while (iMyCount >= 2)
				{
					val = doc.ExtractString();
					key = doc.ExtractString();
					sRet = sRet + "(" + val + ", " + key + "), ";

					sDisplayValue = key;
					sTest = sDisplayValue;
					if (string.Compare(sTest, sRawData) == 0)
					{
						wFind = true;
						break;
					}

					iMyCount -= 2;
				}

				if (wFind)
				{
					iconIndex.Value = val;
				}
				else
				{
					int iSelected = Convert.ToInt32(sRawData);
					if (iSelected > 0 && iSelected < 10000 && bCoil == false)
					{
						iSelected += 40000;
						iconIndex.Value = string.Format("{0}", iSelected);
					}
					else
					{
						iconIndex.Value = string.Format("{0}", iSelected);
					}
				}
			}
			catch (Exception error)
			{
				System.Windows.MessageBox.Show(error.Message + " " + error.StackTrace);
			}

			return iconIndex;
		}

		/// <summary>
		/// Reverse mapping: the first element of each pair is compared with the display text and
		/// the second is returned; without a match the text comes back unchanged. GetCount() minus
		/// 1 must be even.
		/// </summary>
		public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			// document the data
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();

			String sDisplayValue = doc.ExtractString();

			// prepare for search
			int iMyCount = doc.GetCount();

			iMyCount--;           // pointer to converted reference value

			// locate the listbox entry
			string key="", val="";
			string sTest;
			string sRawData = "";
			bool wFind = false;
			while (iMyCount != 0)
			{
				key = doc.ExtractString();
				val = doc.ExtractString();
				sTest = key;
				if (string.Compare(sTest, sDisplayValue) == 0)
				{
					wFind = true;
					break;
				}

				iMyCount -= 2;
			}
			if (wFind)
			{
				sDisplayValue = val;
			}
			else
			{
				//Falls dieser Header versehentlich übermittelt wird (z.B. durch die RRS_Anbindung!), genauso mit dem alten Wert verfahren!
			}

			return sDisplayValue;
		}

		//*********************************************************************************************
		// Function for ControlObject (to handle the listbox editing for Logic-Parameters)
		//*********************************************************************************************
		public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Sorts the ten logic words in ascending order, writes them back to items 0..9, and
			// writes their byte-swapped hex form as one 40-digit text to item 10.
			CDataManager doc = new CDataManager(a_data);

			// fetch all 10 words and sort
			UInt16[] aLG = new UInt16[10];
			doc.InitIterator();
			for (int i = 0; i < aLG.Length; i++)
			{
				// Values are cut to 16 bits, and zeros sort to the front.
				aLG[i] = (UInt16)doc.ExtractInt();
			}
			Array.Sort(aLG);
			doc.MoveIterator(-10);

			// write back a well aranged string (byte order swapped)
			string aLGR = string.Empty;
			for (int i = 0; i < aLG.Length; i++)
			{
				int nSwapped = aLG[i];
				// 0x1234 is swapped to 0x3412 and added as "3412".
				nSwapped = (nSwapped & 0xFF) << 8 | (nSwapped & 0xFF00) >> 8;
				doc.AddString((int)aLG[i], 2, 0);
				string strID = string.Format("{0:X4}", nSwapped);
				aLGR += strID;
			}

			doc.AddString(aLGR, 2, 0);
			return true;
		}

		//*********************************************************************************************
		// Function for ControlObject (to handle the listbox editing for Logic-Parameters)
		//*********************************************************************************************
		public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Splits a hex text from item 0 into bytes and writes the little-endian 16-bit words
			// to items 1 and up. It then writes the text back to item 0.
			CDataManager doc = new CDataManager(a_data);
			doc.InitIterator();
			const int iByteCount = 20;
			string anArray = doc.ExtractString();

			byte[] aFB = new Byte[iByteCount];
			char[] change = new char[3];

			// Bytes without hex digits stay 0xFF; the array holds at most 20 bytes, that is 40 hex
			// digits.
			Utility.FillArray1<Byte>(aFB, 0xFF);

			int iLast = anArray.Length / 2;

			for (int i = 0; i < iLast; i++) {
				var hexByte = anArray.Substring(i * 2, 2);
				aFB[i] = Convert.ToByte(hexByte, 16);
			}

			// Bytes 0x34 and 0x12 give 0x1234. An odd byte count leaves the last byte unwritten;
			// for example 6 digits give 3 bytes and one word.
			for (int i = 0; i < (iLast) / 2; i++) {
				doc.AddString(Convert.ToUInt16(aFB[i * 2] | aFB[i * 2 + 1] << 8), 2, 0);
			}

			doc.InitIterator();
			doc.AddString(anArray, 0, 1);
			return true;
		}

		//*********************************************************************************************
		// Function for ControlObject to post process read ID from device
		//*********************************************************************************************
		public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// Checks the device id read from the device against the id this module expects. It
			// returns true on a match, asks whether to continue on an offline import without a
			// memory module, and otherwise shows a mismatch message and returns false.
			string messageFormat, messageText;
			messageFormat = messageText = String.Empty;

			int regidouth, regidinth;
			CDataManager doc = new CDataManager(a_data);

			doc.InitIterator();
			regidouth = doc.ExtractInt();
			string sDevType = doc.ExtractString();

			// Ids below 200 are read as hex digits taken as decimal plus 5500: 0x78 gives "78" and
			// 5578.
			if (regidouth < 200)
			{
				String stringHex = regidouth.ToString("X");
				regidouth = int.Parse(stringHex) + 5500;
			}

			IXRIRIO.TV4Interfaces.IOperatingMode operatingModeCOParameter = (IXRIRIO.TV4Interfaces.IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
			TTV4Action action = operatingModeCOParameter.getAction();
			bool bWriteDataBase = (action & TTV4Action.ImportExport) != 0;
			IXRIRIO.TV4Interfaces.IApplicationRemoteControl tmpApplicationRemoteControl
			   = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

			bool bIsOnline = tmpApplicationRemoteControl.isOnlineMode;

			// The expected id is 5579 for the protocol named "Speichermodul" and 5578 for any
			// other protocol.
			int iProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
			bool bKeinSpeichermodul = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iProtocolIndex].protocolName != "Speichermodul";
			if (bKeinSpeichermodul)
				regidinth = 5578;
			else regidinth = 5579;

			if (regidinth == regidouth)
				return true;

			//Korrekte Fehlermeldung...dass z.B. TrovisView5573-3 für den Regler5579 verwendet wird ausgeben!
			else if (bWriteDataBase == true && bKeinSpeichermodul && bIsOnline == false)
			{
				try
				{
					var languageResourceManager = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
					languageResourceManager.setLanguage(a_applicationInfo.language);

					// The second button is the default; only the first (continue) accepts the
					// mismatch, and any exception counts as cancel.
					if (CMessageBox.Show(languageResourceManager.getString("strDeviceDiffID").Replace(@"\r\n", "\r\n"), languageResourceManager.getString("strDeviceDiffIDDesc").Replace(@"\r\n", "\r\n"), a_applicationInfo.applicationTitle, new string[] { languageResourceManager.getString("strContinueButton"), languageResourceManager.getString("strCancelButton") }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1)
						return true;
					return false;
				}
				catch (Exception)
				{
					return false;
				}
			}
			else
			{
				Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref messageFormat);
				messageText = string.Format(messageFormat, sDevType, regidouth, 5578);
				// The answer to this message is not evaluated; the result is false in every case.
				IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(messageText, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1);
				return false;
			}
		}

		//*********************************************************************************************
		// Function for ControlObject (to handle the VLGRenzTemp low offset
		//*********************************************************************************************
		public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// In mode 216, item 0 is replaced by the text after "..", so "20..120" becomes "120".
			// In other modes, or when ".." is missing, nothing changes.
			int nMode;
			CDataManager doc = new CDataManager(a_data);
			doc.InitIterator();
			nMode = doc.ExtractInt();
			string tempo = doc.ExtractString();
			if (nMode == 216)       // this is the mode when we have to adapt the start-range
			{
				int iPos = tempo.IndexOf("..");
				if (iPos != -1)
				{
					string strVLRed = tempo.Substring(iPos + 2);
					doc.InitIterator();
					doc.AddString(strVLRed, 0, 16389);
				}
			}
			return true;
		}


		#region Speichermodul

		/// <summary>
		/// Lässt beim Einlesen des Datenabbilds nur ein Byte-Array zu.
		/// </summary>
		private sealed class AbbildSerializationBinder : SerializationBinder
		{
			/// <summary>
			/// Compares the requested type name with the full name of byte[]; the assembly name is
			/// not checked.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(byte[]).FullName)
					return typeof(byte[]);
				throw new SerializationException("Unerwarteter Typ im Datenabbild: " + typeName);
			}
		}

		/// <summary>
		/// Loads the image file only if it is less than 70 seconds old. Byte 0 selects the type,
		/// and the next 4096 bytes become the image; no file means a direct connection with a null
		/// image and status SonstigerFehler.
		/// </summary>
		public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
		{
			// Fixed file below the local application data folder, written by the memory-module
			// reader.
			string strFilepathMEMSAbbild = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";

			SpeicherabbildRegler resultAbbildFromFile;
			resultAbbildFromFile.nAbbildTyp = TypDatenabbild.Direktverbindung;
			resultAbbildFromFile.enStatus = StatusAbbildAuslesen.AllesOK;
			byte[] anAbbildRaw = null;
			resultAbbildFromFile.anSpeicherabbild = anAbbildRaw;

			// Missing file gives SonstigerFehler, a file older than 70 seconds gives
			// ZeitstempelFehlerhaft; in both cases the image stays null.
			if (File.Exists(strFilepathMEMSAbbild))
			{
				FileInfo fInfo = new FileInfo(strFilepathMEMSAbbild);

				//Abbild innerhalb der letzten 70 Sekunden ermittelt?
				if ((DateTime.Now - fInfo.LastWriteTime).TotalSeconds < 70)
				{
					//Abbild laden...
					anAbbildRaw = new byte[4097];
					FileStream abbildDat = new FileStream(strFilepathMEMSAbbild, FileMode.Open);
					try
					{
						BinaryFormatter bf = new BinaryFormatter();
						bf.Binder = new AbbildSerializationBinder();
						anAbbildRaw = (byte[])bf.Deserialize(abbildDat);
						// Byte 0 selects the type: 0 small module, 1 large module, 2 direct
						// connection. Other values keep the direct-connection default.
						switch (anAbbildRaw[0])
						{
							case 0: resultAbbildFromFile.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
								break;
							case 1: resultAbbildFromFile.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
								break;
							case 2: resultAbbildFromFile.nAbbildTyp = TypDatenabbild.Direktverbindung;
								break;
						}
						resultAbbildFromFile.anSpeicherabbild = new byte[4096];
						// A 4097-byte raw array fills the 4096-byte image exactly; a shorter one
						// leaves the tail zero.
						System.Buffer.BlockCopy(anAbbildRaw, 1, resultAbbildFromFile.anSpeicherabbild, 0, anAbbildRaw.Length - 1);
					}
					catch (SerializationException)
					{
						// A stream of another type is rejected by the binder and reported as
						// SonstigerFehler, with the image possibly still null.
						resultAbbildFromFile.enStatus = StatusAbbildAuslesen.SonstigerFehler;
					}
					finally
					{
						abbildDat.Close();
					}
				}
				else
				{
					resultAbbildFromFile.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
				}
			}
			else
			{
				resultAbbildFromFile.enStatus = StatusAbbildAuslesen.SonstigerFehler;
			}

			return resultAbbildFromFile;
		}

		/// <summary>
		/// Writes the recorded conversions as an Int32 count followed by an Int32 address and a
		/// byte per entry. Two entries give 4 + 2 × 5 = 14 bytes; a null dictionary writes count 0.
		/// The file is recreated each time, and an IOException returns false.
		/// </summary>
		public static bool KonvertierungenSichern()
		{
			bool bResultSafing = true;
			String strFilepathSampleDataCopy = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";

			if (!Directory.Exists(strFilepathSampleDataCopy)) Directory.CreateDirectory(strFilepathSampleDataCopy);
			strFilepathSampleDataCopy = System.IO.Path.Combine(strFilepathSampleDataCopy, "Konvertierungen.bin");
			FileStream fs = new FileStream(strFilepathSampleDataCopy, FileMode.Create);
			BinaryWriter binWriter = new BinaryWriter(fs);

			try
			{
				//Konvertierungen speichern
				int nAnzahl = m_dKonvertierungen == null ? 0 : m_dKonvertierungen.Count;
				binWriter.Write(nAnzahl);
				if (m_dKonvertierungen != null)
				{
					foreach (KeyValuePair<Int32, Byte> kvp in m_dKonvertierungen)
					{
						binWriter.Write(kvp.Key);
						binWriter.Write(kvp.Value);
					}
				}
				binWriter.Flush();
			}
			catch (IOException)
			{
				bResultSafing = false;
			}
			finally
			{
				fs.Close();
			}
			return bResultSafing;
		}

		/// <summary>
		/// Replaces m_dKonvertierungen with the entries from the file written by
		/// KonvertierungenSichern. A missing file leaves it empty and returns true. A read error,
		/// including a truncated file, sets it to null and returns false; repeated addresses keep
		/// the last byte.
		/// </summary>
		public static bool KonvertierungenLaden()
		{
			bool bResultSafing = true;
			m_dKonvertierungen = new Dictionary<Int32, Byte>();

			String strFilepathFileExists = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";

			if (File.Exists(strFilepathFileExists))
			{
				FileStream fs = new FileStream(strFilepathFileExists, FileMode.Open);
				try
				{
					BinaryReader binReader = new BinaryReader(fs);
					// read the config-file
					int nAnzahl = binReader.ReadInt32();
					for (int i = 0; i < nAnzahl; i++)
					{
						Int32 nKey = binReader.ReadInt32();
						Byte nValue = binReader.ReadByte();
						m_dKonvertierungen[nKey] = nValue;
					}
				}
				catch (IOException)
				{
					m_dKonvertierungen = null;
					bResultSafing = false;
				}
				finally
				{
					fs.Close();
				}
			}
			return bResultSafing;
		}

		/// <summary>
		/// Records every byte that differs between the two images in m_dKonvertierungen and saves
		/// them to file. It returns true when nothing was recorded. The converted image must be at
		/// least as long as the old one.
		/// </summary>
		public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
		{
			bool bResultAbbilder = true;
			if (m_dKonvertierungen == null)
				m_dKonvertierungen = new Dictionary<Int32, Byte>();
			else
				m_dKonvertierungen.Clear();

			for (int i = 0; i < AltesAbbild.Length; i++)
			{
				// Nicht den WWG-Datumstext vergleichen.
				if (i < 512 || i > 749)
				{
					if (AltesAbbild[i] != KonvertiertesAbbild[i])
					{
						// Differences at these six addresses are ignored. Any other difference,
						// such as old 1 against new 2 at 0x100, is recorded as entry (256, 2).
						switch (i)
						{
							// Diese Werte nicht berücksichtigen.
							case 0x260: // AKT/REV
                            case 0x62A: // Kompatibilitätsstand
							case 0x163:
							case 0x164:
							case 0x165:
							case 0x166:
								break;
							default:
								// Merken Sie sich die Änderung und speichern sie.
								bResultAbbilder = false;
								m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
								break;
						}
					}
				}
			}

			KonvertierungenSichern();

			return bResultAbbilder;
		}

		/// <summary>
		/// Builds an image from the directory list, overwrites each recorded address with its
		/// converted byte, and reads the values back into the list. m_dKonvertierungen must be
		/// non-null, as after KonvertierungenLaden or AbbilderVergleichen.
		/// </summary>
		public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
		{
			RENVOTIXAnbindung.Reglerabbild reglerabbildPlain = new RENVOTIXAnbindung.Reglerabbild(1);

			RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, reglerabbildPlain, m_dbSPPTabelle);

			for (Int32 i = 0; i < m_dKonvertierungen.Count; i++)
			{
				var kvp = m_dKonvertierungen.ElementAt(i);
				reglerabbildPlain.aDatentraegerabbild[kvp.Key] = kvp.Value;
			}

			// Importieren der berechneten Werte.
			RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, reglerabbildPlain, m_dbSPPTabelle);
		}//KonvertierungenDurchfuehrenOnlineModus()

		#endregion

		#region member variables

		/// <summary>
		/// Set to false by callbacks that have already computed the interlocks. The next consumer
		/// then skips its own recomputation once and sets the flag back to true.
		/// </summary>
		public static bool m_bVerriegelungenBerechnen = true;

		/// <summary>
		/// Result of DatenabbildVonDateiAuslesen: the image type, the 4096-byte image (null on
		/// failure) and the read status.
		/// </summary>
		public struct SpeicherabbildRegler
		{
			public TypDatenabbild nAbbildTyp;
			public byte[] anSpeicherabbild;
			public StatusAbbildAuslesen enStatus;
		}

		public enum StatusAbbildAuslesen
		{
			AllesOK,
			ZeitstempelFehlerhaft,
			SonstigerFehler
		}

		public enum TypDatenabbild
		{
			SpeichermodulKlein,
			SpeichermodulGross,
			Direktverbindung
		}
		#endregion

		/// <summary>
		/// File name of the SPP database, resolved one folder above the module DLL directory.
		/// </summary>
		public static string m_strDataBase = "KTSPP5573_3.xml";
		public static string m_strTable = "SSP_SPP_5573_3_230";
		/// <summary>
		/// Time of the last online pre-read; the 60-second window is measured from it.
		/// </summary>
		public static System.DateTime m_dtLetztesAuslesen = System.DateTime.MinValue;

		/// <summary>
		/// Whether the user has already been asked about an online conversion; only then is
		/// m_bConversionOnline used.
		/// </summary>
		public static bool m_bConversionOnlineEntscheidung = false;
		public static bool m_bConversionOnline = false;

		/// <summary>
		/// Both SPP dictionaries stay null until SPPDictionaryErzeugen runs from
		/// UpdateAfterUpload_200 or GetDefaultValue.
		/// </summary>
		public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
		public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;

		//Abweichende Kompatibilität?
		public static Dictionary<Int32, Byte> m_dKonvertierungen = null;

		/// <summary>
		/// Cache of default values by parameter id, built by the first call to GetDefaultValue.
		/// </summary>
		public static Dictionary<Int32, String> m_dDefaults = null;
		/// <summary>
		/// Parameter ids whose default is taken from here instead of from the cold-start image.
		/// </summary>
		public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>
		 { 
			//KO1...Vorlauftemperatur max
				{ 10018, "10" },
					{ 10020, "50" },
			//KO2...Vorlauftemperatur min
				{ 10021, "10" },
					{ 10023, "50" },
			//KO4...Leistungsbegrenzung
				{ 10024, "10" },
					{ 10026, "50" }
		};

		/// <summary>
		/// Tells the two LoadFile calls in UpdateAfterUpload_200 apart: false before the first
		/// call, true between the first and the second.
		/// </summary>
		public static Boolean m_bEventVorLadenAbgeschlossen = false;
		public static Boolean m_bGeladeneDateiFormat422 = false;	
		public static Boolean m_bFileToLoad = false;
	}
}
