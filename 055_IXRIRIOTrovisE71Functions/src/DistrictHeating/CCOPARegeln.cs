	/*
	 * Sets the visibility and writability of dependent parameters in a list of ITreeItem entries,
	 * rule by rule, and resets some hidden values to a fixed default. RegelwerkSichbarkeitListe
	 * splits one flat list into parameter sets and passes each set to RegelwerkSichtbarkeit.
	 * RegelwerkSichtbarkeit checks the communication library of the current database and, only for
	 * "SdcSSP5GUI", uses the TRegel number in entry 1 to pick one Regel_ method. Each Regel_
	 * method reads the plant type from entry 0, decides from it and from selector entries at index
	 * 2 onward, and then sets or clears the item_visible and item_writeable flags of the entries
	 * that follow. SetzeParameterSchreibbarkeitNachKommunikationstyp works on the whole tree
	 * instead: while a configuration set is written it unlocks read-only nodes and records their
	 * ids in a static list, and a later call through "SdcSSP5GUI" locks them again.
	 */
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Globalization; // for CultureInfo::InvariantCulture
	using System.Collections.Generic;
	using IXRIRIO.Common;

	using IXRIRIO.CoreObjects;		// Interface to the core objects (read and write data)
    using IXRIRIO.TV4Interfaces;		// Interface to the indicators and events
	using IXRIRIO.TrovisU5630CommonTools;


	namespace IXRIRIO.TrovisE71Functions.DistrictHeating
	{
		/// <summary>
		/// Holds only static members, so the two lists below are shared by every caller in the
		/// process and keep their contents from one call of
		/// SetzeParameterSchreibbarkeitNachKommunikationstyp to the next.
		/// </summary>
		public class CCOPARegeln
		{
			/// <summary>
			/// Ids of tree nodes that SetzeParameterSchreibbarkeitNachKommunikationstyp switched
			/// from read-only to writable. Each id is added once per unlocking pass and removed
			/// when that node is locked again, so a non-empty list means some nodes are still
			/// temporarily writable.
			/// </summary>
			private static List<int> m_ListeDerTreeParameterOhneWriteFlag = new List<int>();
			/// <summary>
			/// Cleared together with m_ListeDerTreeParameterOhneWriteFlag, and its Count is one
			/// half of the condition that starts the relock pass in
			/// SetzeParameterSchreibbarkeitNachKommunikationstyp.
			/// </summary>
			private static List<int> m_ListeDerTreeParameterOhneVisibleFlag = new List<int>();

			/// <summary>
			/// Evaluates one parameter set. Entry 0 holds the plant type that each rule reads, and
			/// entry 1 holds the TRegel number that picks the rule; the remaining entries are that
			/// rule's inputs and targets. The method returns true without changing anything when no
			/// protocol table is set or the library is "SdcMemoryPenGUI". An unknown library or an
			/// unknown rule number throws.
			/// </summary>
			public static bool RegelwerkSichtbarkeit(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				// This initial value is always replaced before the switch uses it, because the
				// null check below returns before the real library name would be missing.
				string sdcProtocolLibrary = "SdcMemoryPenGUI";								// Variableninitialisierung
				// A missing protocol table means no communication type has been chosen yet.
				// Returning true here leaves every flag untouched, so the list caller goes on to
				// the next set instead of failing.
				if (a_Info.getDatabase().currentMainTable.currentSdcProtocolTable == null)	// Ist der Kommunikationstyp vorhanden?
				{
					return true;																// Dann beende die Funktion
				}
				// The library name of the active protocol table decides whether rules run at all;
				// only the exact strings in the cases below are accepted.
				sdcProtocolLibrary = a_Info.getDatabase().currentMainTable.currentSdcProtocolTable.library;
				switch (sdcProtocolLibrary) //Prüfe, um was für einen Kommunikationstyp es sich handelt
	            {
	                case "SdcSSP5GUI"://Kommunikationstyp ist SSP-Unit
						{
						// Entry 1 is cast directly to TRegel. A number with no case of its own
						// falls to the default branch, which throws and puts the rule name into
						// the message.
						TRegel Auswahl = (TRegel)a_List[1].intValue;
						switch (Auswahl)
						{
							#region Regelwerk-Heizkreis1
						// Each case passes the whole set unchanged, so every rule indexes the list
						// from 0 and returns its own result straight to the caller; no case falls
						// through to the next.
						case TRegel.HK1_CO1_01_Raumtemperaturmessung:
							{
								return Regel_HK1_CO1_01_Raumtemperaturmessung(a_List, a_Info);
							}
						case TRegel.HK1_CO1_04_Außentemp_0_10V_an_UI1:
							{
								return Regel_HK1_CO1_04_Außentemp_0_10V_an_UI1(a_List, a_Info);
							}
						case TRegel.HK1_CO1_06_Optimierung_Nach_Außentemp:
							{
								return Regel_HK1_CO1_06_Optimierung_Nach_Außentemp(a_List, a_Info);
							}
						case TRegel.HK1_CO1_07_Optimierung_Nach_Raumtemp:
							{
								return Regel_HK1_CO1_07_Optimierung_Nach_Raumtemp(a_List, a_Info);
							}
						case TRegel.HK1_CO1_08_Optimierung_Nach_Aussen_und_Raumtemp:
							{
								return Regel_HK1_CO1_08_Optimierung_nach_Aussen_und_Raumtemp(a_List, a_Info);
							}
						case TRegel.HK1_CO1_09_Kurzzeitadaption:
							{
								return Regel_HK1_CO1_09_Kurzzeitadaption(a_List, a_Info);
							}
						case TRegel.HK1_CO1_10_Adaption:
							{
								return Regel_HK1_CO1_10_Adaption(a_List, a_Info);
							}
						case TRegel.HK1_CO1_11_4Punkte_Kennlinie:
							{
								return Regel_HK1_CO1_11_4Punkte_Kennlinie(a_List, a_Info);
							}
						case TRegel.HK1_CO1_13_Daempfung_AUF_Signal:
							{
								return Regel_HK1_CO1_13_Daempfung_AUF_Signal(a_List, a_Info);
							}
						case TRegel.HK1_CO1_15_Sollwertkorrektur_mittels_0_10V:
							{
								return Regel_HK1_CO1_15_Sollwertkorrektur_mittels_0_10V(a_List, a_Info);
							}
						case TRegel.HK1_CO1_16_Bedarfsverarbeitung_0_10V_an_UI1:
							{
								return Regel_HK1_CO1_16_Bedarfsverarbeitung_0_10V_an_UI1(a_List, a_Info);
							}
						case TRegel.HK1_CO1_17_Bedarfsverarbeitung_binaer:
							{
								return Regel_HK1_CO1_17_Bedarfsverarbeitung_binaer(a_List, a_Info);
							}
							#endregion
							#region Regelwerk-Trinkwasser
						case TRegel.TWW_CO4_01_Speichersensor_S7:
							{
								return Regel_TWW_CO4_01_Speichersensor_S7(a_List, a_Info);
							}
						case TRegel.TWW_CO4_02_Speichersensor_S8_unten:
							{
								return Regel_TWW_CO4_02_Speichersensor_S8_unten(a_List, a_Info);
							}
						case TRegel.TWW_CO4_03_SLP_erst_EIN_wenn_Ruecklauf_warm:
							{
								return Regel_TWW_CO4_03_SLP_erst_EIN_wenn_Ruecklauf_warm(a_List, a_Info);
							}
						case TRegel.TWW_CO4_06_Pumpenparallellauf:
							{
								return Regel_TWW_CO4_06_Pumpenparallellauf(a_List, a_Info);
							}
						case TRegel.TWW_CO4_07_Zwischenheizen:
							{
								return Regel_TWW_CO4_07_Zwischenheizen(a_List, a_Info);
							}
						case TRegel.TWW_CO4_08_Vorrang_durch_Inversregelung:
							{
								return Regel_TWW_CO4_08_Vorrang_durch_Inversregelung(a_List, a_Info);
							}
						case TRegel.TWW_CO4_09_Vorrang_durch_Absenkbetrieb:
							{
								return Regel_TWW_CO4_09_Vorrang_durch_Absenkbetrieb(a_List, a_Info);
							}
						case TRegel.TWW_CO4_13_Daempfung_AUF_Signal:
							{
								return Regel_TWW_CO4_13_Daempfung_AUF_Signal(a_List, a_Info);
							}
						case TRegel.TWW_CO4_14_Thermische_Desinfektion:
							{
								return Regel_TWW_CO4_14_Thermische_Desinfektion(a_List, a_Info);
							}
						case TRegel.TWW_CO4_15_BA_waehrend_thermischer_Desinfektion_ein:
							{
								return Regel_TWW_CO4_15_BA_waehrend_thermischer_Desinfektion_ein(a_List, a_Info);
							}
						case TRegel.TWW_CO4_17_Externer_Bedarf_hat_Prioritaet:
							{
								return Regel_TWW_CO4_17_Externer_Bedarf_hat_Prioritaet(a_List, a_Info);
							}
						case TRegel.TWW_CO4_19_Umschaltung_S7_S8_nach_Zeitprogramm:
							{
								return Regel_TWW_CO4_19_Umschaltung_S7_S8_nach_Zeitprogramm(a_List, a_Info);
							}
						case TRegel.TWW_CO4_21_Freigabe_Regelkreis2_mittels_S8:
							{
								return Regel_TWW_CO4_21_Freigabe_Regelkreis2_mittels_S8(a_List, a_Info);
							}
							#endregion
							#region
						// This unnamed region groups the CO5 rules and the EXPERTE CO9 rule. They
						// follow the same pattern of forwarding the full set and returning the
						// rule's result directly.
						case TRegel.HK1_CO5_04_Sommerbetrieb:
							{
								return Regel_HK1_CO5_04_Sommerbetrieb(a_List, a_Info);
							}
						case TRegel.HK1_CO5_05_Fallende_Aussentemperatur_verzoegern:
							{
								return Regel_HK1_CO5_05_Fallende_Aussentemperatur_verzögern(a_List, a_Info);
							}
						case TRegel.HK1_CO5_06_Steigende_Aussentemperatur_verzoegern:
							{
								return Regel_HK1_CO5_06_Steigende_Aussentemperatur_verzögern(a_List, a_Info);
							}
						case TRegel.HK1_CO5_07_Aussentemperatur_0_10V_an_UO1:
							{
								return Regel_HK1_CO5_07_Aussentemperatur_0_10V_an_UO1(a_List, a_Info);
							}
						case TRegel.HK1_CO5_09_Frostschutz_mit_hoechster_Prioritaet:
							{
								return Regel_HK1_CO5_09_Frostschutz_mit_hoechster_Prioritaet(a_List, a_Info);
							}
						case TRegel.HK1_CO5_18_Bedarfsanforderung_0_10V_an_UO1:
							{
								return Regel_HK1_CO5_18_Bedarfsanforderung_0_10V_an_UO1(a_List, a_Info);
							}
						case TRegel.EXPERTE_CO9_02_Sommerbetrieb_nach_aktueller_Aussentemperatur:
							{
								return Regel_EXPERTE_CO9_02_Sommerbetrieb_nach_aktueller_Aussentemperatur(a_List, a_Info);
							}
							#endregion

							#region Regelparameter Heizkreis1
						// Parameter rules of the PA1 group. Most of them only toggle one target
						// entry and, unlike the CO rules, do not reset any value when they hide
						// it.
						case TRegel.HK1_PA1_Verzeichniss:
							{
								return Regel_HK1_PA1_Verzeichniss(a_List, a_Info);
							}
						case TRegel.HK1_PA1_01_Steigung_Vorlauf:
							{
								return Regel_HK1_PA1_01_Steigung_Vorlauf(a_List, a_Info);
							}
						case TRegel.HK1_PA1_02_Niveau_Vorlauf:
							{
								return Regel_HK1_PA1_02_Niveau_Vorlauf(a_List, a_Info);
							}
						case TRegel.HK1_PA1_03_Vorlaufsollwert_Tag:
							{
								return Regel_HK1_PA1_03_Vorlaufsollwert_Tag(a_List, a_Info);
							}
						case TRegel.HK1_PA1_04_Vorlaufsollwert_Nacht:
							{
								return Regel_HK1_PA1_04_Vorlaufsollwert_Nacht(a_List, a_Info);
							}
						case TRegel.HK1_PA1_05_4_Punkte_Kennlinie:
							{
								return Regel_HK1_PA1_05_4_Punkte_Kennlinie(a_List, a_Info);
							}
						case TRegel.HK1_PA1_07_Maximale_Vorlauftemperatur:
							{
								return Regel_HK1_PA1_07_Maximale_Vorlauftemperatur(a_List, a_Info);
							}
						case TRegel.HK1_PA1_08_Nachtabsenkung_Vorlauf:
							{
								return Regel_HK1_PA1_08_Nachtabsenkung_Vorlauf(a_List, a_Info);
							}
						case TRegel.HK1_PA1_09_Aussentemperatur_fuer_Dauer_Tagbetrieb:
							{
								return Regel_HK1_PA1_09_Aussentemperatur_fuer_Dauer_Tagbetrieb(a_List, a_Info);
							}
						case TRegel.HK1_PA1_10_Min_Vorlauf_Sollwert_bei_aktiven_Bin_Bedarf:
							{
								return Regel_HK1_PA1_10_Min_Vorlauf_Sollwert_bei_aktiven_Bin_Bedarf(a_List, a_Info);
							}
						case TRegel.HK1_PA1_11_Steigung_Ruecklauf:
							{
								return Regel_HK1_PA1_11_Steigung_Ruecklauf(a_List, a_Info);
							}
						case TRegel.HK1_PA1_12_Niveau_Ruecklauf:
							{
								return Regel_HK1_PA1_12_Niveau_Ruecklauf(a_List, a_Info);
							}
						case TRegel.HK1_PA1_13_Fusspunkt_Ruecklauf:
							{
								return Regel_HK1_PA1_13_Fusspunkt_Ruecklauf(a_List, a_Info);
							}
						case TRegel.HK1_PA1_14_Maximale_Ruecklauftemperatur:
							{
								return Regel_HK1_PA1_14_Maximale_Ruecklauftemperatur(a_List, a_Info);
							}
						case TRegel.HK1_PA1_15_Ueberhoehung_Sollwert_Vorregelkreis:
							{
								return Regel_HK1_PA1_15_Ueberhoehung_Sollwert_Vorregelkreis(a_List, a_Info);
							}
							#endregion
							#region Regelparameter Trinkwasser
						// The two PA4 rules use different selector indices depending on plant
						// type, so the same list layout is read in two ways.
						case TRegel.TWW_PA4_05_Maximale_Ladetemperatur:
							{
								return Regel_TWW_PA4_05_Maximale_Ladetemperatur(a_List, a_Info);
							}
						case TRegel.TWW_PA4_07_Maximale_Ruecklauftemperatur:
							{
								return Regel_TWW_PA4_07_Maximale_Ruecklauftemperatur(a_List, a_Info);
							}
							#endregion
							#region Experte
						// The single EXPERTE PA9 rule is selected the same way as the others:
						// entry 1 names it and entry 0 gives the plant type.
						case TRegel.EXPERTE_PA9_20_Abgleich_Aussensensor:
							{
								return Regel_EXPERTE_PA9_20_Abgleich_Aussensensor(a_List, a_Info);
							}
							#endregion
							#region Informationen
						// Information rules. The _Kompakt variants use a separate TRegel value and
						// a different entry layout from their full counterparts, so the caller
						// must build the set to match the chosen rule.
						case TRegel.INF_HK1_SEN_02_Ruecklauftemperatur:
							{
								return Regel_INF_HK1_SEN_02_Ruecklauftemperatur(a_List, a_Info);
							}
						case TRegel.INF_HK1_SEN_03_Raumtemperatur:
							{
								return Regel_INF_HK1_SEN_03_Raumtemperatur(a_List, a_Info);
							}
						case TRegel.INF_HK1_SEN_04_Aussentemperatur:
							{
								return Regel_INF_HK1_SEN_04_Aussentemperatur(a_List, a_Info);
							}
						case TRegel.INF_HK1_SEN_04_Aussentemperatur_Kompakt:
							{
								return Regel_INF_HK1_SEN_04_Aussentemperatur_Kompakt(a_List, a_Info);
							}
						case TRegel.INF_HK1_SEN_05_Ruecklauftemperatur_Sekundaer:
							{
								return Regel_INF_HK1_SEN_05_Ruecklauftemperatur_sekundaer(a_List, a_Info);
							}
						case TRegel.INF_TWW_SEN_01_Speichertemperatur:
							{
								return Regel_INF_TWW_SEN_01_Speichertemperatur(a_List, a_Info);
							}
						case TRegel.INF_TWW_SEN_01_Speichertemperatur_Kompakt:
							{
								return Regel_INF_TWW_SEN_01_Speichertemperatur_Kompakt(a_List, a_Info);
							}
						case TRegel.INF_TWW_SEN_02_SpeichertemperaturUnten:
							{
								return Regel_INF_TWW_SEN_02_SpeichertemperaturUnten(a_List, a_Info);
							}
						case TRegel.INF_TWW_SEN_03_Speicherladetemperatur:
							{
								return Regel_INF_TWW_SEN_03_Speicherladetemperatur(a_List, a_Info);
							}
						case TRegel.INF_TWW_SEN_06_Trinkwassertemperatur:
							{
								return Regel_INF_TWW_SEN_06_Trinkwassertemperatur(a_List, a_Info);
							}
						case TRegel.INF_TWW_SEN_07_Tauscherladetemperatur:
							{
								return Regel_INF_TWW_SEN_07_Tauscherladetemperatur(a_List, a_Info);
							}
						case TRegel.INF_TWW_SEN_08_Ruecklauftemperatur:
							{
								return Regel_INF_TWW_SEN_08_Ruecklauftemperatur(a_List, a_Info);
							}
						case TRegel.INF_TWW_SEN_09_Vorlauftemperatur_Primaer:
							{
								return Regel_INF_TWW_SEN_09_VorlauftemperaturPrimaer(a_List, a_Info);
							}
							#endregion

						// Reached only when entry 1 holds a TRegel value without a case here. The
						// exception stops the whole list, because RegelwerkSichbarkeitListe does
						// not catch it.
						default:
							{
								throw new Exception("Die Regel \"" + Auswahl.ToString() + "\" existiert nicht!\nFehler in IXRIRIO.TrovisE71Functions.DistrictHeating.CCOPARegeln.RegelwerkSichtbarkeit()");
							}
						}
			 			}//"SdcSSP5GUI"
	                // For this library no rule is evaluated and every flag in the set stays as it
	                // was.
	                case "SdcMemoryPenGUI"://Kommunikationstyp ist MemoryPen-Kit
						{
						return true;
						}
	                // Any other library name is rejected with NotSupportedException. The message
	                // names "GlobalPreWrite" and this class as the place where the library would
	                // have to be added.
	                default:
						{
						//Werte hinzufügen bzw. ändern, sonst keine FTS geeignet!
						throw new NotSupportedException("Der Kommunikationstyp\"" + sdcProtocolLibrary + "\" wird in der Funktion \"GlobalPreWrite\" nicht unterstützt und muss egänzt werden!\n Quelle: IXRIRIO.TrovisE71Functions.DisctrictHeating.CCOPARegeln");
						}
	            }
			}


			/// <summary>
			/// Unpacks a flat list of the form [set count, size of set 1, its entries…, size of set
			/// 2, its entries…] and evaluates each set in order. Example: [2, 3, a, b, c, 2, d, e]
			/// gives the sets {a, b, c} and {d, e}. It returns false as soon as one set reports
			/// false, and later sets are then not evaluated.
			/// </summary>
			public static bool RegelwerkSichbarkeitListe(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				// Read position in a_List. It moves forward by one for each count and each entry
				// consumed, so the counts must match the actual layout, or later reads go out of
				// range or pick up the wrong items.
				int iCursor = 0;
				
				// Entry 0 is the number of sets. A value of 0 or less skips the loop and returns
				// true.
				int iInteger = a_List[iCursor].intValue;		//How many parameters sets for this calculation
				iCursor++;
				
				// One buffer is reused for all sets, so each set must be finished before the
				// buffer is refilled for the next one.
				IList<ITreeItem> aParameter = new List<ITreeItem>();
				//For every parameter set build a substring and call the calculation for it
				for(int iSetCount = 0; iSetCount < iInteger; iSetCount++)
				{
					// The count entry itself is not part of the set, so the rule receives only the
					// entries that follow it.
					int iParameterAnzahl = a_List[iCursor].intValue;	//How many parameters in this parameter set
					iCursor++;
					
					// Clear removes the previous set's entries, so a shorter set never carries
					// leftovers from a longer one.
					aParameter.Clear();
					for(int iParameterCount = 0; iParameterCount < iParameterAnzahl; iParameterCount++)
					{
						// Entries are copied in their original order, which keeps the plant type
						// at index 0 and the rule number at index 1 of the sub-list.
						aParameter.Add(a_List[iCursor]);
						iCursor++;
					}
					
					// Each set goes through the same library and rule dispatch. An exception from
					// it stops the loop, and any sets after it stay unevaluated.
					bool bSuccess = RegelwerkSichtbarkeit(aParameter, a_Info);
					if(bSuccess == false)
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Controls entries 5 and 6 for room temperature measurement and can force entry 6 to
			/// 0. There are two separate decisions: bFreigabeHK1 shows or hides both entries, and
			/// bFreigabeSperrung zeroes entry 6 even while it stays visible. Plant types not listed
			/// return at once and keep their current flags.
			/// </summary>
			protected static bool Regel_HK1_CO1_01_Raumtemperaturmessung(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				// The rule reads entries 2 to 4 as selectors and entries 5 and 6 as targets, so
				// the set must hold at least seven entries for the listed plant types.
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabeHK1 = false;
				bool bFreigabeSperrung = false;
				IOperatingMode operatingModes = (IOperatingMode)a_Info.getAdditionalValue("OperatingMode");
				TTV4Action action = operatingModes.getAction();
				// Each group fixes the two decisions; only the default branch exits early without
				// touching any flags.
				switch (iApplication)
				{
					case TAnlage5610.Anlage_160: // Freie Regelung
					case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
					case TAnlage5610.Anlage_162: // Freie Regelung Typ L
					case TAnlage5610.Anlage_190: // HZG2-Heizung
					case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
					case TAnlage5610.Anlage_350: // Informationen
						{
							// In these plant types both entries are hidden and entry 6 is set to 0
							// twice, once in the hide branch and once by the lock decision, so the
							// result is 0 either way.
							bFreigabeHK1 = false;
							bFreigabeSperrung = true;
							break;
						}
					case TAnlage5610.Anlage_100: //HK1-Gemischsteller
					case TAnlage5610.Anlage_101: //WW-Tauscher-Gemischsteller
					case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
						{
							bFreigabeHK1 = true;
							// For this group entry 2 is compared with TKreisSperren.AUS. Only that
							// value keeps entry 6 unchanged; any other value zeroes it while it
							// stays visible and writable.
							if(a_List[2].intValue == (int)TKreisSperren.AUS)
							{
								bFreigabeSperrung = false;
							}
							else
							{
								bFreigabeSperrung = true;
							}
							break;
						}
					case TAnlage5610.Anlage_110: // HK1-Fremeregler
					case TAnlage5610.Anlage_111: // HK1-Mischer
					case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
					case TAnlage5610.Anlage_200: // HZG1-Heizung
					case TAnlage5610.Anlage_210: // HZG1-Fremeregler
					case TAnlage5610.Anlage_220: // HZG1-Ladung
					case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
					case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
						{
							bFreigabeHK1 = true;
							// Because && binds tighter than ||, this reads as entry 3 equal to
							// Sensor_Binaereingang and entry 4 equal to either reset option.
							// Example: entry 3 = Sensor_Binaereingang and entry 4 =
							// Reset_auf_Raumtemperaturunterdrueckung_Heizungierung sets
							// bFreigabeSperrung, so entry 6 becomes 0.
							if(a_List[3].intValue == (int)TRaumfuehlerSensor.Sensor_Binaereingang &&
								a_List[4].intValue == (int)TBinaereingangKonfig.Reset_auf_Raumtemperaturunterdrueckung ||
								a_List[3].intValue == (int)TRaumfuehlerSensor.Sensor_Binaereingang &&
								a_List[4].intValue == (int)TBinaereingangKonfig.Reset_auf_Raumtemperaturunterdrueckung_Heizungierung)
							{
								bFreigabeSperrung = true;
							}
							else
							{
								bFreigabeSperrung = false;
							}
							break;
						}
					// Unknown plant types leave both entries exactly as the caller passed them.
					default:
						{
							return true;
						}
				}
				
				// |= and &= ~ change only the item_visible and item_writeable bits, so other bits
				// in treeItemFlags survive every branch.
				if(bFreigabeHK1 == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// A hidden entry 6 is always reset to 0, so a later unhide starts from 0
					// rather than from a stale value.
					a_List[6].intValue = 0;
				}
				
				// This check runs after the visibility block, so the lock decision takes effect
				// even when the entries were just made visible.
				if(bFreigabeSperrung == true)
				{
					a_List[6].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 5 to 8 as a group when HK1 is enabled and
			/// outside-temperature matching is normal; otherwise it hides and locks all four and
			/// sets entry 6 to 0. Plant types 1190 and 1191 also need entry 4 to be
			/// TAbgleichAussentemperaturHK8.normal.
			/// </summary>
			protected static bool Regel_HK1_CO1_04_Außentemp_0_10V_an_UI1(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// bFreigabe starts false, so any listed group whose condition fails ends in the
				// hide branch.
				switch (iApplication)
				{
				// These plant types never enable the entries; the hide branch runs and entry 6 is
				// reset.
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Both tests must hold. Example: entry 2 = HK1_freigegeben with entry 3
						// set to anything other than normal leaves bFreigabe false, so entries 5
						// to 8 are hidden.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben && a_List[3].intValue == (int)TAbgleichAussentemperatur.normal)
						{
							bFreigabe = true;
						}
						break;
					}
				case TAnlage5610.Anlage_1190: // HZG2-Gemischkessel
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel-Erweitert
					{
						// Same two tests plus entry 4; here entry 4 is a selector, while for the
						// group above it is not read at all.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben && a_List[3].intValue == (int)TAbgleichAussentemperatur.normal && a_List[4].intValue == (int)TAbgleichAussentemperaturHK8.normal)
						{
							bFreigabe = true;
						}
						break;
					}
				// Unlisted plant types keep all current flags and values.
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[8].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[8].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					// Only entry 6 has its value reset; entries 5, 7 and 8 are hidden and locked
					// with their values kept.
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[8].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[8].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].intValue = 0;
				}
				
				return true;
			}
			
			/// <summary>
			/// Shows and unlocks entries 4 to 6 when HK1 is enabled and entry 3 equals
			/// TOptimierungAussentemperatur.AUS; otherwise it hides and locks them and sets entry 5
			/// to 0.
			/// </summary>
			protected static bool Regel_HK1_CO1_06_Optimierung_Nach_Außentemp(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The first group is always hidden, the second depends on entries 2 and 3, and
				// only unlisted plant types leave the flags alone.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Example: plant type 200 with entry 2 = HK1_freigegeben and entry 3 = AUS
						// enables entries 4 to 6; the same type with entry 3 set to anything else
						// hides them.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben && a_List[3].intValue == (int)TOptimierungAussentemperatur.AUS)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 5 is reset; entries 4 and 6 keep their values while hidden.
					a_List[5].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 5 and 6 only when HK1 is enabled and both optimisation
			/// selectors, entries 3 and 4, equal AUS; otherwise it hides and locks them and sets
			/// entry 6 to 0.
			/// </summary>
			protected static bool Regel_HK1_CO1_07_Optimierung_Nach_Raumtemp(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The plant type groups match those of the outside temperature optimisation rule;
				// only the selector test and the target entries differ.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// All three comparisons must hold. Example: entry 3 = AUS but entry 4 not
						// TOptimierungRaumtemperatur.AUS leaves the entries hidden.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben && a_List[3].intValue == (int)TOptimierungAussentemperatur.AUS && a_List[4].intValue == (int)TOptimierungRaumtemperatur.AUS)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// The reset touches entry 6 only; entry 5 keeps its value while hidden.
					a_List[6].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 6 to 8 when four selectors match: HK1 enabled, outside
			/// optimisation EIN, room optimisation AUS, and entry 5 equal to
			/// Frostschutz_hat_Vorrang. Otherwise it hides and locks them and sets entry 7 to 0.
			/// </summary>
			protected static bool Regel_HK1_CO1_08_Optimierung_nach_Aussen_und_Raumtemp(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant types outside the two listed groups return true at once and keep the
				// current flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Entry 5 is a selector in this rule, so targets start at entry 6. A
						// single mismatch among entries 2 to 5 hides the whole group.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben && a_List[3].intValue == (int)TOptimierungAussentemperatur.EIN && a_List[4].intValue == (int)TOptimierungRaumtemperatur.AUS && a_List[5].intValue == (int)TOptimierungAussenRaum.Frostschutz_hat_Vorrang)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[8].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[8].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[8].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[8].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 7 is reset; entries 6 and 8 keep their values.
					a_List[7].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 3 to 6 when entry 2 says HK1 is enabled; otherwise it
			/// hides and locks all four and sets entry 4 to 0.
			/// </summary>
			protected static bool Regel_HK1_CO1_09_Kurzzeitadaption(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Only one selector is read, so for the second group entry 2 alone decides the
				// outcome.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Example: plant type 1120 with entry 2 = HK1_freigegeben makes entries 3
						// to 6 visible and writable.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// The value reset applies to entry 4 only; entries 3, 5 and 6 keep their
					// values while hidden.
					a_List[4].intValue = 0;
				}
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 5 and 6 only when HK1 is enabled, short-time adaptation
			/// (entry 3) is Ein and adaptation (entry 4) is EIN; otherwise it hides and locks them
			/// and sets entry 6 to 0.
			/// </summary>
			protected static bool Regel_HK1_CO1_10_Adaption(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// As in the other CO1 rules, the first group is always hidden and the default
				// branch leaves flags untouched.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Note the two different enum types: entry 3 is compared with
						// TKurzzeitadaption.Ein and entry 4 with TAdaptionRegelkreis.EIN. All
						// three tests must hold.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben && a_List[3].intValue == (int)TKurzzeitadaption.Ein && a_List[4].intValue == (int)TAdaptionRegelkreis.EIN)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Entry 6 is reset and entry 5 keeps its value.
					a_List[6].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 4 and 5 when HK1 is enabled and entry 3 selects
			/// REGLER_und_STETIG; otherwise it hides and locks both and sets entry 5 to 0.
			/// </summary>
			protected static bool Regel_HK1_CO1_11_4Punkte_Kennlinie(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Same plant type groups as the other HK1 CO1 rules.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Example: entry 3 = REGLER_und_STETIG but entry 2 not HK1_freigegeben
						// leaves both entries hidden.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben && a_List[3].intValue == (int)TVorlaufsollwertberechnung.REGLER_und_STETIG)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 5 is reset to 0.
					a_List[5].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 3 to 5 when HK1 is enabled; otherwise it hides and locks
			/// them and sets entry 4 to 0. Unlike most CO1 rules, plant type 350 is evaluated here
			/// rather than always hidden.
			/// </summary>
			protected static bool Regel_HK1_CO1_13_Daempfung_AUF_Signal(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The first group lacks 350, which appears in the conditional group below instead.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Only entry 2 is tested, for all plant types in this group.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// The reset applies to entry 4; entries 3 and 5 keep their values.
					a_List[4].intValue = 0;
				}
				return true;
			}
		
			/// <summary>
			/// Shows and unlocks entries 4 and 5. Most HK1 plant types enable them unconditionally,
			/// while 1190 and 1191 enable them only when both other circuits are not enabled. When
			/// disabled, both are hidden and locked and entry 5 is set to 0.
			/// </summary>
			protected static bool Regel_HK1_CO1_15_Sollwertkorrektur_mittels_0_10V(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Three outcomes: always hidden, always shown, or shown depending on entries 2 and
				// 3. Unlisted plant types keep their flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// No selector is read for this group, so entries 2 and 3 may hold
						// anything.
						bFreigabe = true;
						break;
					}
				case TAnlage5610.Anlage_1190: // HZG2-Gemischkessel
				case TAnlage5610.Anlage_1191: // HZG2-Gemischkessel erweitert
					{
						// Entry 2 is read as TFreigabeKreis8 and entry 3 as TFreigabeKreis135;
						// both must be the "nicht_freigegeben" value for the entries to show.
						if(a_List[2].intValue == (int)TFreigabeKreis8.HK8_nicht_freigegeben && a_List[3].intValue == (int)TFreigabeKreis135.KE_nicht_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Entry 5 is reset to 0 and entry 4 keeps its value.
					a_List[5].intValue = 0;
				}
				
				return true;
			}
		
			/// <summary>
			/// Shows and unlocks entries 4 and 5 when the KE circuit is not enabled. For 1190 and
			/// 1191 the HK8 circuit must also be off. When disabled, both are hidden and locked and
			/// entry 5 is set to 0.
			/// </summary>
			protected static bool Regel_HK1_CO1_16_Bedarfsverarbeitung_0_10V_an_UI1(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Entry 2 means different things by plant type: the KE selector in the large
				// group, but the HK8 selector for 1190 and 1191, where entry 3 carries the KE
				// selector.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Example: plant type 350 with entry 2 = KE_nicht_freigegeben enables
						// entries 4 and 5.
						if(a_List[2].intValue == (int)TFreigabeKreis135.KE_nicht_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				case TAnlage5610.Anlage_1190: // HZG2-Gemischkessel
				case TAnlage5610.Anlage_1191: // HZG2-Gemischkessel erweitert
					{
						// Both selectors must be off; either one enabled keeps the entries hidden.
						if(a_List[2].intValue == (int)TFreigabeKreis8.HK8_nicht_freigegeben && a_List[3].intValue == (int)TFreigabeKreis135.KE_nicht_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 5 is reset.
					a_List[5].intValue = 0;
				}
				
				return true;
			}
		
			/// <summary>
			/// Handles entries 3 to 5. Both branches below make them visible and writable, so the
			/// decision only controls whether entry 4 is set to 0 first. Unlisted plant types keep
			/// their flags.
			/// </summary>
			protected static bool Regel_HK1_CO1_17_Bedarfsverarbeitung_binaer(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The first group sets bFreigabe false, which leaves entry 4's value in place; the
				// second group can set it true.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// Example: plant type 110 with entry 2 = Logik_AND_vor_Integralglied sets
						// bFreigabe, and entry 4 becomes 0 below.
						if(a_List[2].intValue == (int)TVerarbeitungRuecklaufbegrenzung.Logik_AND_vor_Integralglied)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					// The reset comes before the flag changes and happens on every call where
					// bFreigabe is true, so entry 4 cannot keep a non-zero value in that state.
					a_List[4].intValue = 0;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					// In this branch the flags are also set rather than cleared, so entries 3 to 5
					// end up visible and writable here too.
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 3 and 4 when the charging sensor selection in entry 2 is
			/// Sensor_Ladung_nur_S7. When hidden, entry 4 is written with a TKonfigurationsschalter
			/// value that depends on the plant type rather than with 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_01_Speichersensor_S7(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Default for entry 4 when hidden. It stays EIN unless the plant type is 190 or
				// 191, which switch it to AUS.
				TKonfigurationsschalter iDatenwert = TKonfigurationsschalter.EIN;
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bFreigabe = false;
						iDatenwert = TKonfigurationsschalter.EIN;
						// Only these two types in the always-hidden group get AUS; all others in
						// the group keep EIN.
						if(iApplication == TAnlage5610.Anlage_190 || iApplication == TAnlage5610.Anlage_191)
						{
							iDatenwert = TKonfigurationsschalter.AUS;
						}
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// For this group a failed test leaves iDatenwert at EIN, so a hidden entry
						// 4 is set to EIN.
						if(a_List[2].intValue == (int)TLadungSensorSchalterDiffTyp.Sensor_Ladung_nur_S7)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Example: plant type 190 hides entries 3 and 4 and writes
					// (int)TKonfigurationsschalter.AUS to entry 4; plant type 110 with entry 2 not
					// Sensor_Ladung_nur_S7 writes EIN instead.
					a_List[4].intValue = (int)iDatenwert;
				}
				
				return true;
			}
		
			/// <summary>
			/// Shows and unlocks entries 3 and 4 when entry 2 selects dritter_Sensor; otherwise it
			/// hides and locks them and sets entry 4 to 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_02_Speichersensor_S8_unten(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Same two plant type groups as the S7 rule above; only the selector enum and the
				// reset value differ.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// Example: plant type 220 with entry 2 = TLadungsMessfehler.dritter_Sensor
						// enables both entries.
						if(a_List[2].intValue == (int)TLadungsMessfehler.dritter_Sensor)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Unlike the S7 rule, the hidden entry 4 is always reset to 0 here.
					a_List[4].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 4 and 5 when the pump selector equals
			/// SLP_erst_EIN_wenn_Ruecklauftemp_warm; otherwise it hides and locks them and sets
			/// entry 5 to 0. The selector sits in entry 2 or entry 3 depending on plant type.
			/// </summary>
			protected static bool Regel_TWW_CO4_03_SLP_erst_EIN_wenn_Ruecklauf_warm(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant types 190, 191, 1100, 1120, 1190 and 1191 are not listed and return
				// unchanged.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
					{
						// Plant types 200 and 210 read the selector from entry 2.
						if(a_List[2].intValue == (int)TSLPPumpeKesselanlage.SLP_erst_EIN_wenn_Ruecklauftemp_warm)
						{
							bFreigabe = true;
						}
						break;
					}
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
					{
						// The Freie Regelung types read the same enum from entry 3, so in their
						// list layout entry 2 holds something else.
						if(a_List[3].intValue == (int)TSLPPumpeKesselanlage.SLP_erst_EIN_wenn_Ruecklauftemp_warm)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Entry 5 is reset and entry 4 keeps its value.
					a_List[5].intValue = 0;
				}
				
				return true;
			}
		
			/// <summary>
			/// Shows and unlocks entries 3 to 6 only for plant types 210 and 220 when entry 2 is
			/// ohneUnterbrechung; every other listed type hides and locks them and sets entry 4 to
			/// 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_06_Pumpenparallellauf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant type 200 is in the always-hidden group here, although the neighbouring
				// Zwischenheizen rule evaluates it.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
					{
						// Example: plant type 220 with entry 2 =
						// TUnterbrechungModusLadungKessel.ohneUnterbrechung makes entries 3 to 6
						// visible and writable.
						if(a_List[2].intValue == (int)TUnterbrechungModusLadungKessel.ohneUnterbrechung)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 4 is reset; entries 3, 5 and 6 keep their values.
					a_List[4].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 3 and 4 for plant types 200, 210 and 220 when entry 2 is
			/// ohneUnterbrechung; otherwise it hides and locks them and sets entry 4 to 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_07_Zwischenheizen(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Every other known plant type is always hidden, and plant types not listed at all
				// leave the flags alone.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
					{
						// The condition is the same as in the parallel pump rule, but it also
						// covers plant type 200.
						if(a_List[2].intValue == (int)TUnterbrechungModusLadungKessel.ohneUnterbrechung)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// The reset targets entry 4, which here is the last target entry.
					a_List[4].intValue = 0;
				}
				
				return true;
			}
		
			/// <summary>
			/// Shows and unlocks entries 3 to 6 when entry 2 is TLadungRegelung.Klink_Wandlung for
			/// the boiler and mixing types; otherwise it hides and locks them and sets entry 4 to
			/// 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_08_Vorrang_durch_Inversregelung(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant types 210 and 220 are not listed and therefore keep their current flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// Example: plant type 1190 with entry 2 = Klink_Wandlung enables entries 3
						// to 6.
						if(a_List[2].intValue == (int)TLadungRegelung.Klink_Wandlung)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 4 is reset.
					a_List[4].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 3 to 5 under the same plant type groups and entry 2 test
			/// as the inverse-control rule above; otherwise it hides and locks them and sets entry
			/// 4 to 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_09_Vorrang_durch_Absenkbetrieb(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The group split is identical to the previous rule, so both rules change together
				// for the same input.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// A single equality test on entry 2 decides for the whole group.
						if(a_List[2].intValue == (int)TLadungRegelung.Klink_Wandlung)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Entry 4 is reset to 0; entries 3 and 5 keep their values.
					a_List[4].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 3 to 5 when entry 2 equals TFreigabeKreis5610.ON for the
			/// Freie Regelung, HZG2 and mixing boiler types; otherwise it hides and locks them and
			/// sets entry 4 to 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_13_Daempfung_AUF_Signal(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The HK1 heating types form the always-hidden group here, the reverse of the HK1
				// damping rule.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// This compares with TFreigabeKreis5610.ON, not with HK1_freigegeben as
						// most HK1 rules do.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.ON)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// The reset applies to entry 4 only.
					a_List[4].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Controls two target groups for thermal disinfection: entries 3 to 9 follow the first
			/// decision and entry 10 follows the second. Only the first group has a value reset
			/// (entry 4 set to 0 when hidden); entry 10 keeps its value while hidden.
			/// </summary>
			protected static bool Regel_TWW_CO4_14_Thermische_Desinfektion(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bTemperatursensorFreigabe = false;
                bool bTemperatursensorFreigabe2 = false;
				// Both decisions start false and are set per plant type; unlisted types return
				// without changes.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
			    case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bTemperatursensorFreigabe = false;
						bTemperatursensorFreigabe2 = false;
						break;
					}
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
					{
						// Plant type 1100 shows both groups without reading any selector.
						bTemperatursensorFreigabe = true;
						bTemperatursensorFreigabe2 = true;
						break;
					}
				case TAnlage5610.Anlage_191:// HZG2-Heizung Erweitert
					{
						// Plant type 191 shows both groups, but only when entry 2 selects
						// ein_beide_Messwerte_relevant_Zirkulationstemperatur_S8.
						if(a_List[2].intValue == (int)TThermDesinfekt.ein_beide_Messwerte_relevant_Zirkulationstemperatur_S8)
						{
							bTemperatursensorFreigabe = true;
							bTemperatursensorFreigabe2 = true;
						}
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// This group can show at most entries 3 to 9; entry 10 is always hidden
						// here. Example: plant type 200 with the matching entry 2 shows entries 3
						// to 9 and hides entry 10.
						if(a_List[2].intValue == (int)TThermDesinfekt.ein_beide_Messwerte_relevant_Zirkulationstemperatur_S8)
						{
							bTemperatursensorFreigabe = true;
						}
						bTemperatursensorFreigabe2 = false;
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bTemperatursensorFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[8].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[9].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[8].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[9].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[8].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[9].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[8].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[9].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Entry 4 is reset whenever the first group is hidden, regardless of the
					// second decision.
					a_List[4].intValue = 0;
				}
				
				// The second decision only changes flags and never writes a value into entry 10.
				if(bTemperatursensorFreigabe2 == true)
				{
					a_List[10].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[10].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[10].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[10].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 4 and 5 when disinfection is configured (entry 2) and
			/// entry 3 says Desinfektion_laeuft; otherwise it hides and locks them and sets entry 5
			/// to 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_15_BA_waehrend_thermischer_Desinfektion_ein(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant type 191 is in the conditional group here, whereas 190 is always hidden.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
			    case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Both entries must match. Example: entry 2 is the matching mode but entry
						// 3 is not Desinfektion_laeuft, so both entries stay hidden and entry 5
						// becomes 0.
						if(a_List[2].intValue == (int)TThermDesinfekt.ein_beide_Messwerte_relevant_Zirkulationstemperatur_S8 && a_List[3].intValue == (int)TThermischeDesinfektion.Desinfektion_laeuft)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 5 is reset.
					a_List[5].intValue = 0;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 4 and 5 when either entry 2 or entry 3 equals TBedarf.Ja;
			/// otherwise it hides and locks them and sets entry 5 to 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_17_Externer_Bedarf_hat_Prioritaet(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant type 120 is not listed and therefore keeps its flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
					{
						// This is an OR: one Ja is enough. Example: entry 2 = Ja and entry 3
						// anything else enables both entries.
						if(a_List[2].intValue == (int)TBedarf.Ja || a_List[3].intValue == (int)TBedarf.Ja)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Entry 5 is reset; entry 4 keeps its value.
					a_List[5].intValue = 0;
				}
				
				return true;
			}
		
			/// <summary>
			/// Shows and unlocks entries 4 and 5 when entry 2 is TLadungAbsenkenEin.Ja and entry 3
			/// holds the listed TInwieweit value; otherwise it hides and locks them and sets entry
			/// 5 to 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_19_Umschaltung_S7_S8_nach_Zeitprogramm(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The plant type groups match those of the lower storage sensor rule.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// Both selectors must match; either mismatch hides the entries.
						if(a_List[2].intValue == (int)TLadungAbsenkenEin.Ja && a_List[3].intValue == (int)TInwieweit.Soll_die_normale_Ladestrategie_bei_Absenkbetrieb_aufgehoben_werden)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 5 is reset.
					a_List[5].intValue = 0;
				}
				
				return true;
			}
		
			/// <summary>
			/// Splits visibility from writability for entries 3 to 5. For plant types 1100 and 1120
			/// the entries are always visible, but they are writable only when entry 2 is not
			/// HK8_nicht_durch_S8_freigegeben. All other listed types hide and lock them. Whenever
			/// they are locked, entry 4 is set to 0.
			/// </summary>
			protected static bool Regel_TWW_CO4_21_Freigabe_Regelkreis2_mittels_S8(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bAllFreigabe = false;
				bool bHK8FreigabeSperrung = false;
				// bAllFreigabe drives item_visible only and bHK8FreigabeSperrung drives
				// item_writeable only.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert 
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bAllFreigabe = false;
						bHK8FreigabeSperrung = false;
						break;
					}
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// Example: entry 2 = HK8_nicht_durch_S8_freigegeben keeps entries 3 to 5
						// visible but read-only and resets entry 4; any other value makes them
						// visible and writable.
						if(a_List[2].intValue == (int)TFreigabeKreis8.HK8_nicht_durch_S8_freigegeben)
						{
							bAllFreigabe = true;
							bHK8FreigabeSperrung = false;
						}
						else
						{
							bAllFreigabe = true;
							bHK8FreigabeSperrung = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only item_visible is changed here; writability is handled in the next block.
				if(bAllFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
				}
				
				if(bHK8FreigabeSperrung == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// The reset is tied to locking, not to hiding, so a visible but locked entry 4
					// is also zeroed.
					a_List[4].intValue = 0;
				}

				return true;
			}

			/// <summary>
			/// Controls the summer-operation entries 4 to 10. Entries 4, 5, 6, 8 and 10 follow
			/// bFreigabe, and entries 7 and 9 also need bManTempEnable. When bFreigabe is false all
			/// seven are hidden and locked and entry 5 is set to 0.
			/// </summary>
			protected static bool Regel_HK1_CO5_04_Sommerbetrieb(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Starts true, so entries 7 and 9 are shown along with the rest unless a branch
				// below clears the flag.
				bool bManTempEnable = true;
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						bManTempEnable = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Entry 2 is compared with TFreigabeKreis5610.ON to enable the block.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.ON)
						{
							bFreigabe = true;
						}
						// Entry 3 = TAbsenkbetrieb.Sommerbetrieb hides entries 7 and 9 even when
						// the block is enabled. Example: ON and Sommerbetrieb shows 4, 5, 6, 8 and
						// 10 but hides 7 and 9.
						if(a_List[3].intValue == (int)TAbsenkbetrieb.Sommerbetrieb)
						{
							bManTempEnable = false;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[8].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[10].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[8].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[10].treeItemFlags |= TTreeItemFlags.item_writeable;
					// Inside the enabled branch entries 7 and 9 are hidden without any value
					// reset.
					if(bManTempEnable == true)
					{
						a_List[7].treeItemFlags |= TTreeItemFlags.item_visible;
						a_List[9].treeItemFlags |= TTreeItemFlags.item_visible;
						a_List[7].treeItemFlags |= TTreeItemFlags.item_writeable;
						a_List[9].treeItemFlags |= TTreeItemFlags.item_writeable;
					}
					else
					{
						a_List[7].treeItemFlags &= ~TTreeItemFlags.item_visible;
						a_List[9].treeItemFlags &= ~TTreeItemFlags.item_visible;
						a_List[7].treeItemFlags &= ~TTreeItemFlags.item_writeable;
						a_List[9].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					}
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[8].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[9].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[10].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[8].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[9].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[10].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 5 is reset; the other six entries keep their values.
					a_List[5].intValue = 0;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 3 to 5 when HK1 is enabled; otherwise it hides and locks
			/// them and sets entry 4 to 0.
			/// </summary>
			protected static bool Regel_HK1_CO5_05_Fallende_Aussentemperatur_verzögern(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Unlike most HK1 rules, the Freie Regelung types are in the conditional group
				// here; only 190, 191 and 350 are always hidden.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// A single test on entry 2 decides for every type in this group.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Entry 4 is reset and entries 3 and 5 keep their values.
					a_List[4].intValue = 0;
				}

				return true;
			}

			/// <summary>
			/// Same logic as the falling outside temperature rule: entries 3 to 5 follow entry 2,
			/// and entry 4 is set to 0 when hidden.
			/// </summary>
			protected static bool Regel_HK1_CO5_06_Steigende_Aussentemperatur_verzögern(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The same plant type groups as the rule above.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Example: plant type 162 with entry 2 = HK1_freigegeben shows entries 3
						// to 5.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 4 is reset.
					a_List[4].intValue = 0;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 4 to 7 when entry 3 is TAbgleichAussentemperatur.normal,
			/// unless entry 2 blocks it; otherwise it hides and locks them and sets entry 5 to 0.
			/// </summary>
			protected static bool Regel_HK1_CO5_07_Aussentemperatur_0_10V_an_UO1(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Only the second group reads selectors; the first is always hidden.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Entry 2 = Aussen_nicht_im_Bereich_Schwelle_2 takes precedence because of
						// the else-if: entry 3 is then not examined, and the entries stay hidden
						// even if it says normal.
						if(a_List[2].intValue == (int)TFreigabeAussenLed.Aussen_nicht_im_Bereich_Schwelle_2)
						{
							bFreigabe = false;
						}
						else if(a_List[3].intValue == (int)TAbgleichAussentemperatur.normal)
						{
							// Reached only when entry 2 holds any other value; entry 3 = normal
							// then enables the block.
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Entry 5 is reset; entries 4, 6 and 7 keep their values.
					a_List[5].intValue = 0;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entries 3 to 5 when entry 2 equals TFreigabeKreis5610.ON;
			/// otherwise it hides and locks them and sets entry 4 to 0.
			/// </summary>
			protected static bool Regel_HK1_CO5_09_Frostschutz_mit_hoechster_Prioritaet(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Same plant type groups as the other CO5 rules.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// This compares with ON rather than HK1_freigegeben, as in the summer
						// operation rule.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.ON)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 4 is reset.
					a_List[4].intValue = 0;
				}
				return true;
			}
		
			/// <summary>
			/// Shows and unlocks entries 3 to 7 when entry 2 says the KE circuit is not enabled;
			/// otherwise it hides and locks them and sets entry 4 to 0.
			/// </summary>
			protected static bool Regel_HK1_CO5_18_Bedarfsanforderung_0_10V_an_UO1(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant types 1190 and 1191 use only entry 2 here, unlike the CO1 demand rule,
				// which also reads entry 3 for them.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Example: entry 2 = KE_nicht_freigegeben enables entries 3 to 7.
						if(a_List[2].intValue == (int)TFreigabeKreis135.KE_nicht_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[6].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[7].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Only entry 4 is reset; the other four keep their values.
					a_List[4].intValue = 0;
				}
				return true;
			}
		
			/// <summary>
			/// Shows and unlocks entries 3 and 4 when HK1 is enabled; otherwise it hides and locks
			/// them and sets entry 4 to 0.
			/// </summary>
			protected static bool Regel_EXPERTE_CO9_02_Sommerbetrieb_nach_aktueller_Aussentemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The plant type groups match those of the HK1 CO1 rules.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// A single test on entry 2 decides.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					// Entry 4 is reset while entry 3 keeps its value.
					a_List[4].intValue = 0;
				}
				return true;
			}


			/// <summary>
			/// Shows or hides entry 4 only and never touches item_writeable. Most HK1 types always
			/// show it, 190 and 191 always hide it, and the Freie Regelung types show it when
			/// either entry 2 or entry 3 holds An_HK1_innerhalb_direkt_als_Sollwert_HK8HK12HK56.
			/// </summary>
			protected static bool Regel_HK1_PA1_Verzeichniss(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				// Plant type 350 is in the always-visible group here. Unlisted types keep their
				// flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						bVisible = true;
						break;
					}
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
					{
						bVisible = false;
						break;
					}
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
					{
						// Two selectors are checked for the same value and one match is enough.
						// Example: entry 2 different but entry 3 matching still shows entry 4.
						if
						(
                            (a_List[2].intValue == (int)TFreieRegelungHK1PA1.An_HK1_innerhalb_direkt_als_Sollwert_HK8HK12HK56) ||
                            (a_List[3].intValue == (int)TFreieRegelungHK1PA1.An_HK1_innerhalb_direkt_als_Sollwert_HK8HK12HK56)
						)
						{
							bVisible = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// No value reset follows, so a hidden entry 4 keeps whatever it held.
				if(bVisible == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 5 when the time programme is ON, entry 3 selects flach_steil
			/// and entry 4 is either TAdaptionTwvp.AUS or EIN. Afterwards it clamps entry 5 to its
			/// maxValue when entry 4 is EIN.
			/// </summary>
			protected static bool Regel_HK1_PA1_01_Steigung_Vorlauf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The always-hidden group skips the selectors but still reaches the clamp below;
				// only unlisted types return before it.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// The two alternatives differ only in entry 4, so entry 4 must be one of
						// those two values while entries 2 and 3 must match.
						if(
							(a_List[2].intValue == (int)TZeitprogramm.ON && a_List[3].intValue == (int)TVorlaufsollwertberechnung.flach_steil && a_List[4].intValue == (int)TAdaptionTwvp.AUS) ||
							(a_List[2].intValue == (int)TZeitprogramm.ON && a_List[3].intValue == (int)TVorlaufsollwertberechnung.flach_steil && a_List[4].intValue == (int)TAdaptionTwvp.EIN)
						  )
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				// Runs for every plant type that reached this point, whether the entry is visible
				// or not. Example: entry 4 = EIN, intValue 4 and maxValue 3 writes 3 into
				// doubleValue; intValue 3 leaves it unchanged.
				if(a_List[4].intValue == (int)TAdaptionTwvp.EIN && a_List[5].intValue > a_List[5].maxValue)
				{
					a_List[5].doubleValue = a_List[5].maxValue;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 4 when entry 2 is TZeitprogramm.ON and entry 3 is
			/// flach_steil; otherwise it hides and locks it without resetting its value.
			/// </summary>
			protected static bool Regel_HK1_PA1_02_Niveau_Vorlauf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Same plant type groups as the previous PA1 rule.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert        
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Both halves of the OR test the same pair, entry 2 ON and entry 3
						// flach_steil.
						if(
							(a_List[2].intValue == (int)TZeitprogramm.ON && a_List[3].intValue == (int)TVorlaufsollwertberechnung.flach_steil) ||
							(a_List[2].intValue == (int)TZeitprogramm.ON && a_List[3].intValue == (int)TVorlaufsollwertberechnung.flach_steil)
						  )
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only flags change; the entry keeps its value either way.
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 5 for one of two selector combinations: time programme OFF
			/// with adaptation EIN, or ON with adaptation AUS, and in both cases entry 3 =
			/// REGLER_und_STETIG. Otherwise it hides and locks entry 5.
			/// </summary>
			protected static bool Regel_HK1_PA1_03_Vorlaufsollwert_Tag(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				// Plant types outside both groups return early.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bVisible = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Example: entry 2 = ON, entry 3 = REGLER_und_STETIG, entry 4 = EIN
						// matches neither combination, so entry 5 is hidden.
						if(
							(a_List[2].intValue == (int)TZeitprogramm.OFF && a_List[3].intValue == (int)TVorlaufsollwertberechnung.REGLER_und_STETIG && a_List[4].intValue == (int)TAdaptionTwvp.EIN)
							|| (a_List[2].intValue == (int)TZeitprogramm.ON && a_List[3].intValue == (int)TVorlaufsollwertberechnung.REGLER_und_STETIG && a_List[4].intValue == (int)TAdaptionTwvp.AUS)
						)
						{
							bVisible = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// No value reset is done for this entry.
				if(bVisible == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
			}

			/// <summary>
			/// Uses exactly the same selector combinations as the day setpoint rule, so the night
			/// and day setpoint entries are shown and hidden together.
			/// </summary>
			protected static bool Regel_HK1_PA1_04_Vorlaufsollwert_Nacht(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				// The plant type groups are also the same as in the day setpoint rule.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bVisible = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Either listed combination of entries 2, 3 and 4 enables entry 5.
						if(
							(a_List[2].intValue == (int)TZeitprogramm.OFF && a_List[3].intValue == (int)TVorlaufsollwertberechnung.REGLER_und_STETIG && a_List[4].intValue == (int)TAdaptionTwvp.EIN)
							|| (a_List[2].intValue == (int)TZeitprogramm.ON && a_List[3].intValue == (int)TVorlaufsollwertberechnung.REGLER_und_STETIG && a_List[4].intValue == (int)TAdaptionTwvp.AUS)
						)
						{
							bVisible = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only the flags of entry 5 change.
				if(bVisible == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks, or hides and locks, the twenty entries 3 to 22 together,
			/// depending on entry 2 being flach_steil. The set must therefore hold at least 23
			/// entries for the listed plant types.
			/// </summary>
			protected static bool Regel_HK1_PA1_05_4_Punkte_Kennlinie(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Unlisted plant types return before the loops and leave all twenty entries
				// untouched.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// In this rule entry 2 is the setpoint calculation selector, not the
						// circuit enable used elsewhere.
						if(a_List[2].intValue == (int)TVorlaufsollwertberechnung.flach_steil)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					// The loop bound is exclusive, so entry 23 is not touched; indices run from 3
					// through 22.
					for(int iParas = 3; iParas < 23; iParas++)
					{
						a_List[iParas].treeItemFlags |= TTreeItemFlags.item_visible;
						a_List[iParas].treeItemFlags |= TTreeItemFlags.item_writeable;
					}
					
				}
				else
				{
					// The same range is hidden and locked, with no value reset.
					for(int iParas = 3; iParas < 23; iParas++)
					{
						a_List[iParas].treeItemFlags &= ~TTreeItemFlags.item_visible;
						a_List[iParas].treeItemFlags &= ~TTreeItemFlags.item_writeable;
					}
				}
				return true;
			}

			/// <summary>
			/// Shows or hides entry 3 only and may clamp its value. There is no default branch, so
			/// every plant type not in the single listed group ends up with entry 3 hidden, unlike
			/// the other rules.
			/// </summary>
			protected static bool Regel_HK1_PA1_07_Maximale_Vorlauftemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Only one group sets bFreigabe; all other values of entry 0 skip the switch with
				// bFreigabe still false.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						bFreigabe = true;
						// Clamp: with entry 2 = TOptimierungAussentemperatur.EIN and intValue
						// above maxValue, doubleValue is set to maxValue. Example: maxValue 120
						// and intValue 130 gives 120.
						if(a_List[2].intValue == (int)TOptimierungAussentemperatur.EIN && a_List[3].intValue > a_List[3].maxValue)
						{
							a_List[3].doubleValue = a_List[3].maxValue;
						}
						break;
					}
				}
				
				// item_writeable is never changed here, so writability stays as the caller set it.
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 5 when adaptation is AUS, night setback is EIN and the
			/// setback mode is normale_Vorlaufnachtabsenkung; otherwise it hides and locks it.
			/// </summary>
			protected static bool Regel_HK1_PA1_08_Nachtabsenkung_Vorlauf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Same plant type groups as the other HK1 PA1 rules.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// All three selectors, entries 2 to 4, must match.
						if(a_List[2].intValue == (int)TAdaptionTwvp.AUS && a_List[3].intValue == (int)TSollwertnachtabsenkung.EIN && a_List[4].intValue == (int)TNachtabsenkung.normale_Vorlaufnachtabsenkung)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				if(bFreigabe == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					// The value of entry 5 is kept when it is hidden.
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 3 when entry 2 selects TNachtabsenkung.Aussentemp_Dauer_Tag;
			/// otherwise it hides and locks it.
			/// </summary>
			protected static bool Regel_HK1_PA1_09_Aussentemperatur_fuer_Dauer_Tagbetrieb(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Unlisted plant types return early and keep their flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Entry 2 holds the same enum that the night setback rule reads from entry
						// 4, so the two rules are fed different layouts.
						if(a_List[2].intValue == (int)TNachtabsenkung.Aussentemp_Dauer_Tag)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only the flags change; the value is never reset.
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 3 when entry 2 is the external-demand setting named in the
			/// test; otherwise it hides and locks it. No plant type is hidden unconditionally.
			/// </summary>
			protected static bool Regel_HK1_PA1_10_Min_Vorlauf_Sollwert_bei_aktiven_Bin_Bedarf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant types 190 and 191 are not listed, so their flags stay unchanged.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung		
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// A single equality test on entry 2 decides for every listed type.
						if(a_List[2].intValue == (int)TExternerBedarf.Bedarfseingang_aktiv_Externer_Bedarf_uebersteuert_Funktionen_Frostschutz_Zeitprogramm_Sommerbetrieb)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// No value reset follows.
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 5 when entry 2 is flach_steil, entry 3 is TZeitprogramm.ON
			/// and entry 4 is Rueckuaflaufadaption_Ein; otherwise it hides and locks it.
			/// </summary>
			protected static bool Regel_HK1_PA1_11_Steigung_Ruecklauf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The order of selectors differs from the flow slope rule: here the calculation
				// mode is entry 2 and the time programme is entry 3.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// All three comparisons must hold.
						if(a_List[2].intValue == (int)TVorlaufsollwertberechnung.flach_steil && a_List[3].intValue == (int)TZeitprogramm.ON && a_List[4].intValue == (int)TAdaptionGesamt.Rueckuaflaufadaption_Ein)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Entry 5 keeps its value when hidden.
				if(bFreigabe == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// Uses exactly the same condition and target entry as the return slope rule, so both
			/// are shown and hidden together for the same input.
			/// </summary>
			protected static bool Regel_HK1_PA1_12_Niveau_Ruecklauf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Same plant type groups as the return slope rule.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert    
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Entries 2 to 4 must equal flach_steil, ON and Rueckuaflaufadaption_Ein.
						if(a_List[2].intValue == (int)TVorlaufsollwertberechnung.flach_steil && a_List[3].intValue == (int)TZeitprogramm.ON && a_List[4].intValue == (int)TAdaptionGesamt.Rueckuaflaufadaption_Ein)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only flags change.
				if(bFreigabe == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// The third rule with the same condition and target entry 5 as the return slope and
			/// level rules.
			/// </summary>
			protected static bool Regel_HK1_PA1_13_Fusspunkt_Ruecklauf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The groups match the two rules above.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert    
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Same three-way test on entries 2 to 4.
						if(a_List[2].intValue == (int)TVorlaufsollwertberechnung.flach_steil && a_List[3].intValue == (int)TZeitprogramm.ON && a_List[4].intValue == (int)TAdaptionGesamt.Rueckuaflaufadaption_Ein)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// The value of entry 5 is never reset here.
				if(bFreigabe == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 5 when entry 2 is flach_steil, entry 3 is ON and entry 4 is
			/// either Rueckuaflaufadaption_Ein or _Aus. Plant type 350 instead shows it when entry
			/// 2 is TZeitprogramm.OFF.
			/// </summary>
			protected static bool Regel_HK1_PA1_14_Maximale_Ruecklauftemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant types 190 and 191 have no case and return with their flags unchanged.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// && binds tighter than ||, so the test reads flach_steil and ON with
						// entry 4 either adaptation value.
						if(a_List[2].intValue == (int)TVorlaufsollwertberechnung.flach_steil && a_List[3].intValue == (int)TZeitprogramm.ON && a_List[4].intValue == (int)TAdaptionGesamt.Rueckuaflaufadaption_Ein || a_List[2].intValue == (int)TVorlaufsollwertberechnung.flach_steil && a_List[3].intValue == (int)TZeitprogramm.ON && a_List[4].intValue == (int)TAdaptionGesamt.Rueckuaflaufadaption_Aus)
						{
							bFreigabe = true;
						}
						break;
					}
				case TAnlage5610.Anlage_350: // Informationen
					{
						// For plant type 350, entry 2 carries the time programme selector instead
						// of the calculation mode.
						if(a_List[2].intValue == (int)TZeitprogramm.OFF)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// No value reset is done.
				if(bFreigabe == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 4. The plant type grouping and selector test depend on
			/// whether the database version number is at least 300 or the module name differs from
			/// the literal in the test. In the first case only 100, 101 and 350 can enable it; in
			/// the other case all HK1 types except 190 and 191 are checked against two selectors.
			/// </summary>
			protected static bool Regel_HK1_PA1_15_Ueberhoehung_Sollwert_Vorregelkreis(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
                // Either part of the OR selects the first switch; only a version below 300
                // together with a module name equal to the literal selects the second.
                if (a_Info.getDatabase().versionTable.currentVersionNr >= 300 || a_Info.getDatabase().moduleName != "Trovis5610_00")
                {
                    // In this branch most types always hide entry 4.
                    switch (iApplication)
                    {
                        case TAnlage5610.Anlage_110: // HK1-Fremeregler
                        case TAnlage5610.Anlage_111: // HK1-Mischer
                        case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
                        case TAnlage5610.Anlage_160: // Freie Regelung
                        case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
                        case TAnlage5610.Anlage_162: // Freie Regelung Typ L
                        case TAnlage5610.Anlage_190: // HZG2-Heizung
                        case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
                        case TAnlage5610.Anlage_200: // HZG1-Heizung
                        case TAnlage5610.Anlage_210: // HZG1-Fremeregler
                        case TAnlage5610.Anlage_220: // HZG1-Ladung
                        case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
                        case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
                        case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
                        case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
                            {
                                bFreigabe = false;
                                break;
                            }
                        case TAnlage5610.Anlage_100: // HK1-Gemischsteller
                        case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller		
                        case TAnlage5610.Anlage_350: // Informationen
                            {
                                // Example: plant type 101 with entry 2 = TFreigabeKreisHeizen.ON
                                // shows entry 4.
                                if (a_List[2].intValue == (int)TFreigabeKreisHeizen.ON)
                                {
                                    bFreigabe = true;
                                }
                                break;
                            }
                        default:
                            {
                                return true;
                            }
                    }
                }
                else
                {
                    // The second layout also reads entry 3, as the pre-controller enable.
                    switch (iApplication)
                    {
                        case TAnlage5610.Anlage_190: // HZG2-Heizung
                        case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
                            {
                                bFreigabe = false;
                                break;
                            }
                        case TAnlage5610.Anlage_100: // HK1-Gemischsteller
                        case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
                        case TAnlage5610.Anlage_110: // HK1-Fremeregler
                        case TAnlage5610.Anlage_111: // HK1-Mischer
                        case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
                        case TAnlage5610.Anlage_160: // Freie Regelung
                        case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
                        case TAnlage5610.Anlage_162: // Freie Regelung Typ L
                        case TAnlage5610.Anlage_200: // HZG1-Heizung
                        case TAnlage5610.Anlage_210: // HZG1-Fremeregler
                        case TAnlage5610.Anlage_220: // HZG1-Ladung
                        case TAnlage5610.Anlage_350: // Informationen
                        case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
                        case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
                        case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
                        case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
                            {
                                // Three listed pairs enable entry 4. Example: entry 2 = AUS and
                                // entry 3 = AUS matches none of them and hides it.
                                if
                                (
                                        (a_List[2].intValue == (int)TFreigabeKreisHeizen.AUS && a_List[3].intValue == (int)TFreigabeKreisVorregler.ON) // Heizung aus - Vorregler an
                                     || (a_List[2].intValue == (int)TFreigabeKreisHeizen.ON && a_List[3].intValue == (int)TFreigabeKreisVorregler.AUS) // Heizung an - Vorregler aus
                                     || (a_List[2].intValue == (int)TFreigabeKreisHeizen.ON && a_List[3].intValue == (int)TFreigabeKreisVorregler.ON) // Heizung an - Vorregler an
                                )
                                {
                                    bFreigabe = true;
                                }
                                break;
                            }
                        default:
                            {
                                return true;
                            }
                    }
                }
				
				// Only flags change; no value reset.
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 3 for plant types 161, 162, 220 and 1191 when entry 2 is
			/// min_Mischtemp_Sollwert_plus_hyst; other listed types hide and lock it.
			/// </summary>
			protected static bool Regel_TWW_PA4_05_Maximale_Ladetemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant type 160 is not listed, so it keeps its flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_161: // HZG1-Freie Regelung
				case TAnlage5610.Anlage_162: // HZG1-Freie Regelung TypL
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1191: // HZG2-Gemischkessel Erweitert
					{
						// A single test on entry 2 decides.
						if(a_List[2].intValue == (int)TMaxLadetemperaturPA4.min_Mischtemp_Sollwert_plus_hyst)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// The value of entry 3 is kept either way.
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 4 when the TMaxRuecklauftempPA4 selector is EIN. Types 200,
			/// 210 and 220 read it from entry 2; the Freie Regelung, HZG2 and mixing boiler types
			/// read it from entry 3.
			/// </summary>
			protected static bool Regel_TWW_PA4_07_Maximale_Ruecklauftemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The first group always hides entry 4.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
					{
						// Example: plant type 210 with entry 2 = EIN shows entry 4.
						if(a_List[2].intValue == (int)TMaxRuecklauftempPA4.EIN)
						{
							bFreigabe = true;
						}
						break;
					}
				case TAnlage5610.Anlage_160: // HZG1-Freie Regelung
				case TAnlage5610.Anlage_161: // HZG1-Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // HZG1-Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
					{
						// For these types entry 2 holds something else and only entry 3 is tested.
						if(a_List[3].intValue == (int)TMaxRuecklauftempPA4.EIN)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only flags change.
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 3 when HK1 is enabled; otherwise it hides and locks it.
			/// There is no always-hidden group.
			/// </summary>
			protected static bool Regel_EXPERTE_PA9_20_Abgleich_Aussensensor(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Types 190, 191 and 350 fall to the default branch and keep their flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// A single test on entry 2 decides.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// No value reset follows.
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 3 when HK1 is enabled; otherwise it hides and locks it.
			/// </summary>
			protected static bool Regel_INF_HK1_SEN_02_Ruecklauftemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant type 350 is in the conditional group here, so an information set also
				// needs entry 2 to be HK1_freigegeben.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// Example: plant type 350 with entry 2 = HK1_freigegeben shows entry 3.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only flags change.
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				return true;
			}

			/// <summary>
			/// Shows and unlocks entry 3 when HK1 is enabled; otherwise it hides and locks it.
			/// </summary>
			protected static bool Regel_INF_HK1_SEN_03_Raumtemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Unlike the return temperature rule, plant type 350 is always hidden here.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// The same single test on entry 2.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// No value reset follows.
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				return true;
			}

			/// <summary>
			/// Chooses between two mutually exclusive entries: entry 4 for outside-temperature
			/// matching normal and entry 5 for fein. Both require HK1 enabled; any other
			/// combination hides both.
			/// </summary>
			protected static bool Regel_INF_HK1_SEN_04_Aussentemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				bool bFreigabe2 = false;
				// Both flags start false, so a failed test hides both entries.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
					{
						bFreigabe = false;
						bFreigabe2 = false;
						break;
					}
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						// First check: normal sets bFreigabe only.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben && a_List[3].intValue == (int)TAbgleichAussentemperatur.normal)
						{
							bFreigabe = true;
						}
						// Second check: fein also clears bFreigabe, so the two targets can never
						// both be visible.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben && a_List[3].intValue == (int)TAbgleichAussentemperatur.fein)
						{
							bFreigabe = false;
							bFreigabe2 = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Entry 4 follows bFreigabe.
				if(bFreigabe == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
 				// Entry 5 follows bFreigabe2 independently; no value is reset in either case.
 				if(bFreigabe2 == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
			}

			/// <summary>
			/// Compact variant: only plant types 100 and 101 can show entry 3, when entry 2 is
			/// HK1_freigegeben; the other listed types hide and lock it.
			/// </summary>
			protected static bool Regel_INF_HK1_SEN_04_Aussentemperatur_Kompakt(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// Plant type 1120 is not listed here and keeps its flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
					{
						// The single test on entry 2 applies to these two types only.
						if(a_List[2].intValue == (int)TFreigabeKreis5610.HK1_freigegeben)
						{
							bFreigabe = true;
						}
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bFreigabe = false;
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only the flags of entry 3 change.
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
			}

		   /// <summary>
		   /// Only plant type 1100 can show entry 3, when entry 2 is TPlate_and_framePA5.EIN; every
		   /// other listed type hides and locks it.
		   /// </summary>
		   protected static bool Regel_INF_HK1_SEN_05_Ruecklauftemperatur_sekundaer(IList<ITreeItem> a_List, IApplicationInfo a_Info)
		   {
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bFreigabe = false;
				// The large first group is always hidden.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						bFreigabe = false;
						break;
					}
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
					{
						// Example: plant type 1100 with entry 2 = EIN makes entry 3 visible and
						// writable.
						if(a_List[2].intValue == (int)TPlate_and_framePA5.EIN)
						{
							bFreigabe = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// No value reset follows.
				if(bFreigabe == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
		   }

		   /// <summary>
		   /// Controls entries 3 and 4 separately. Plant type 191 shows only entry 4, 1100 shows
		   /// only entry 3, and the charging types show entry 3 when entry 2 is
		   /// Sensor_Ladung_S7_S8_Diff_auf_Typ.
		   /// </summary>
		   protected static bool Regel_INF_TWW_SEN_01_Speichertemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				bool bVisible2 = false;
				// Both flags start false, so a failed test in the last group hides both entries.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bVisible = false;
						bVisible2 = false;
						break;
					}
				case TAnlage5610.Anlage_190: // HZG2-Heizung
					{
						bVisible = false;
						bVisible2 = false;
						break;
					}
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
					{
						bVisible = false;
						// Plant type 191 is the only one that shows entry 4.
						bVisible2 = true;
						break;
					}
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
					{
						bVisible = true;
						bVisible2 = false;
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// This group never touches bVisible2, so entry 4 is always hidden for it.
						if(a_List[2].intValue == (int)TLadungSensorSchalterDiffTyp.Sensor_Ladung_S7_S8_Diff_auf_Typ)
						{
							bVisible = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Entry 3 follows bVisible and entry 4 follows bVisible2; no value is reset.
				if(bVisible == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				if(bVisible2 == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
		   }

		   /// <summary>
		   /// Compact variant with its target in entry 2 and no selector: only plant type 191 shows
		   /// and unlocks it, and the other listed types hide and lock it.
		   /// </summary>
		   protected static bool Regel_INF_TWW_SEN_01_Speichertemperatur_Kompakt(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				// Plant types not listed keep the flags of entry 2 unchanged.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung	
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120: // HZG1-Boiler und ZPS-Kessel
					{
						bVisible = false;
						break;
					}
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
					{
						// No list entry is read for the decision; the plant type alone decides.
						bVisible = true;
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Entry 2 is the target here, unlike the other rules, where entry 2 is a selector.
				if(bVisible == true)
				{
					a_List[2].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[2].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[2].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[2].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				return true;
		   }

		   /// <summary>
		   /// Shows and unlocks entry 3 when entry 2 selects TLadungsMessfehler.dritter_Sensor;
		   /// otherwise it hides and locks it.
		   /// </summary>
		   protected static bool Regel_INF_TWW_SEN_02_SpeichertemperaturUnten(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				// Same plant type groups as the lower storage sensor CO4 rule, so both follow the
				// same selector.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100: // HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190: // HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191: // HZG1-Gemischkessel Erweitert
					{
						bVisible = false;
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// A single test on entry 2 decides.
						if(a_List[2].intValue == (int)TLadungsMessfehler.dritter_Sensor)
						{
							bVisible = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only flags change.
				if(bVisible == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
		   }

		   /// <summary>
		   /// Controls entries 3 and 4 separately. Some charging types show entry 3 when entry 2
		   /// matches, 160, 200 and 210 always show entry 4, and 1120 always shows entry 3.
		   /// </summary>
		   protected static bool Regel_INF_TWW_SEN_03_Speicherladetemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				bool bVisible2 = false;
				// Plant types not listed return early.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						bVisible = false;
						bVisible2 = false;
						break;
					}
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_161: // HZG1-Freie Regelung erweitert
				case TAnlage5610.Anlage_162: // HZG1-Freie Regelung Typ L
				case TAnlage5610.Anlage_220: // HZG1-Ladung
					{
						// On a match this group shows entry 3; on a mismatch both entries stay
						// hidden.
						if(a_List[2].intValue == (int)TLadungSensorSchalterDiffTyp.Sensor_Ladung_S7_S8_Diff_auf_Typ)
						{
							bVisible = true;
							bVisible2 = false;
						}
						break;
					}
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
					{
						bVisible = false;
						// These types show entry 4 without reading any selector.
						bVisible2 = true;
						break;
					}
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						// Plant type 1120 shows entry 3 without reading entry 2.
						bVisible = true;
						bVisible2 = false;
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Each entry follows its own flag; there is no value reset.
				if(bVisible == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				if(bVisible2 == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
		   }

		   /// <summary>
		   /// Shows at most one of entries 3, 4 and 5. Plant type 190 shows entry 3, 1190 shows
		   /// entry 4, and 1191 shows entry 4 or entry 5 depending on entry 2.
		   /// </summary>
		   protected static bool Regel_INF_TWW_SEN_06_Trinkwassertemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				bool bVisible2 = false;
				bool bVisible3 = false;
				// All three flags start false and each branch sets all three explicitly.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						bVisible = false;
						bVisible2 = false;
						bVisible3 = false;
						break;
					}
				case TAnlage5610.Anlage_190: // HZG2-Heizung
					{
						bVisible = true;
						bVisible2 = false;
						bVisible3 = false;
						break;
					}
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
					{
						bVisible = false;
						bVisible2 = true;
						bVisible3 = false;
						break;
					}
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						// Example: entry 2 = S9_verwenden_keinen_S10_verwenden shows entry 4; any
						// other value shows entry 5 instead.
						if(a_List[2].intValue == (int)TDritterSensor.S9_verwenden_keinen_S10_verwenden)
						{
							bVisible = false;
							bVisible2 = true;
							bVisible3 = false;
						}
						else
						{
							bVisible = false;
							bVisible2 = false;
							bVisible3 = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Each target follows its own flag and no value is reset.
				if(bVisible == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				if(bVisible2 == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				if(bVisible3 == true)
				{
					a_List[5].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[5].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
		   }

		   /// <summary>
		   /// Shows entry 3 for plant types 161, 162 and 220. For 1191 it shows entry 4 only when
		   /// entry 2 is S9_verwenden_keinen_S10_verwenden; other values hide both.
		   /// </summary>
		   protected static bool Regel_INF_TWW_SEN_07_Tauscherladetemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				bool bVisible2 = false;
				// Plant types not listed keep their flags.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						bVisible = false;
						bVisible2 = false;
						break;
					}
				case TAnlage5610.Anlage_161: // HZG1-Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // HZG1-Freie Regelung Typ L
				case TAnlage5610.Anlage_220: // HZG1-Ladung
					{
						// These types show entry 3 unconditionally.
						bVisible = true;
						bVisible2 = false;
						break;
					}
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						// Same selector as the drinking water rule above, but here the alternative
						// branch hides both entries.
						if(a_List[2].intValue == (int)TDritterSensor.S9_verwenden_keinen_S10_verwenden)
						{
							bVisible = false;
							bVisible2 = true;
						}
						else
						{
							bVisible = false;
							bVisible2 = false;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Entries 3 and 4 follow their own flags without value resets.
				if(bVisible == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				if(bVisible2 == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
		   }

		   /// <summary>
		   /// Shows entry 3 for the Freie Regelung and HZG2 types, or entry 4 for the mixing boiler
		   /// types, in both cases only when entry 2 is Sensor_ermittelt_Ruecklauftemperatur.
		   /// </summary>
		   protected static bool Regel_INF_TWW_SEN_08_Ruecklauftemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				bool bVisible2 = false;
				// The first group always hides both entries.
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						bVisible = false;
						bVisible2 = false;
						break;
					}
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L	
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
					{
						// On a match entry 3 is shown; on a mismatch both flags stay false.
						if(a_List[2].intValue == (int)TBoilerHeizkr.Sensor_ermittelt_Ruecklauftemperatur)
						{
							bVisible = true;
							bVisible2 = false;
						}
						break;
					}
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
					{
						// The same selector shows entry 4 instead for these three types.
						if(a_List[2].intValue == (int)TBoilerHeizkr.Sensor_ermittelt_Ruecklauftemperatur)
						{
							bVisible = false;
							bVisible2 = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only flags change.
				if(bVisible == true)
				{
					a_List[3].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[3].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				if(bVisible2 == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}

				return true;
		   }

		   /// <summary>
		   /// Applies only when the database version number is at least 130. Below that it returns
		   /// without touching anything. From that version on, only plant type 1190 can show entry
		   /// 4.
		   /// </summary>
		   protected static bool Regel_INF_TWW_SEN_09_VorlauftemperaturPrimaer(IList<ITreeItem> a_List, IApplicationInfo a_Info)
			{
				int iCursor = 0;
				TAnlage5610 iApplication = (TAnlage5610)a_List[iCursor].intValue;
				bool bVisible = false;
				// The version is read before the plant type is used, so an older database skips
				// the rule even for plant type 1190.
				int iVersionNr = a_Info.getDatabase().versionTable.currentVersionNr;
				if(iVersionNr < 130)
				{
					return true;
				}
				switch (iApplication)
				{
				case TAnlage5610.Anlage_100: // HK1-Gemischsteller
				case TAnlage5610.Anlage_101: // WW-Tauscher-Gemischsteller	
				case TAnlage5610.Anlage_110: // HK1-Fremeregler
				case TAnlage5610.Anlage_111: // HK1-Mischer
				case TAnlage5610.Anlage_120: // HK1-Boiler und ZPS-Heizung
				case TAnlage5610.Anlage_160: // Freie Regelung
				case TAnlage5610.Anlage_161: // Freie Regelung Erweitert
				case TAnlage5610.Anlage_162: // Freie Regelung Typ L
				case TAnlage5610.Anlage_190: // HZG2-Heizung
				case TAnlage5610.Anlage_191: // HZG2-Heizung Erweitert
				case TAnlage5610.Anlage_200: // HZG1-Heizung
				case TAnlage5610.Anlage_210: // HZG1-Fremeregler
				case TAnlage5610.Anlage_220: // HZG1-Ladung
				case TAnlage5610.Anlage_350: // Informationen
				case TAnlage5610.Anlage_1100:// HZG1-Gemischkessel
				case TAnlage5610.Anlage_1191:// HZG1-Gemischkessel Erweitert
				case TAnlage5610.Anlage_1120:// HZG1-Boiler und ZPS-Kessel
					{
						bVisible = false;
						break;
					}
				case TAnlage5610.Anlage_1190:// HZG1-Gemischkessel Erweitert
					{
						// Entry 3 is compared by its numeric value: any value below
						// (int)TVorlaufwarnung.Einstellung_10_Grad passes, and entry 2 must also
						// be DAL_aktiv_Prio_aussen.
						if(a_List[2].intValue == (int)TDAL_HK8.DAL_aktiv_Prio_aussen && a_List[3].intValue < (int)TVorlaufwarnung.Einstellung_10_Grad)
						{
							bVisible = true;
						}
						break;
					}
				default:
					{
						return true;
					}
				}
				
				// Only flags change; no value reset.
				if(bVisible == true)
				{
					a_List[4].treeItemFlags |= TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags |= TTreeItemFlags.item_writeable;
				}
				else
				{
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_visible;
					a_List[4].treeItemFlags &= ~TTreeItemFlags.item_writeable;
				}
				
				return true;
		   }


			/// <summary>
			/// Makes every non-writable tree parameter writable while a configuration set is written via the memory pen
			/// and restores the remembered parameters otherwise.
			/// </summary>
			/// <param name="a_List">The parameter list of the rule</param>
			/// <param name="a_ApplicationInfo">The functions included the Interface IApplicationInfo</param>
			/// <returns>Always true.</returns>
			public static bool SetzeParameterSchreibbarkeitNachKommunikationstyp(IList<ITreeItem> a_List, IApplicationInfo a_ApplicationInfo)
			{
				// The operating mode is taken from the additional values under the key
				// "OperatingMode" and cast to IOperatingMode.
				IOperatingMode operatingModes = (IOperatingMode)a_ApplicationInfo.getAdditionalValue("OperatingMode");
				TTV4Action action = operatingModes.getAction();
				// Only a write as configuration set changes anything; every other action returns
				// true at once and leaves both static lists as they are.
				if (action != TTV4Action.TTV4_ACTION_WRITE_AS_CONFIGURATION_SET) return true;
				
				
				// True selects the unlocking pass and false selects the relock pass below.
				bool writeMemoryIndicator = false;							// Flag, ob zusätzliche Schreibbarkeitsbedigngung
				// The library name of the active protocol table decides which pass runs.
				string sdcProtocolLibrary = a_ApplicationInfo.getDatabase().currentMainTable.currentSdcProtocolTable.library;			// Kommunikationsschnittsstelle auslesen
				switch (sdcProtocolLibrary) //Prüfe, um was für einen Kommunikationstyp es sich handelt
				{
					
				// This library leads to the relock pass when ids are still recorded.
				case "SdcSSP5GUI":													// Unit51/51R/59R
					writeMemoryIndicator = false;
					break;
				// This library leads to the unlocking pass over the whole tree.
				case "SdcMemoryPenGUI":												// Unit52/53 und 54 und 72 bis ENDE
					writeMemoryIndicator = true;
					break;
				default:
					{
						// Any other library throws, so an unknown library never changes the tree
						// or the lists.
						throw new NotSupportedException("Der Kommunikationstyp\"" + sdcProtocolLibrary + "\" wird in der Funktion \"GlobalPreWrite\" nicht unterstützt und muss egänzt werden!\n Quelle: IXRIRIO.TrovisE71Functions.DisctrictHeating.CCOPARegeln");
					}
				}
				
				if (writeMemoryIndicator == true)											// Parameter sind nicht Schreibbar?
				{
					// Nodes still unlocked by an earlier call are locked again before the list is
					// cleared, so the loop below records them anew.
					foreach (IBaseTreeNode treeItem in a_ApplicationInfo.getDatabase().currentTreeTable.nodeList)
					{
						if (m_ListeDerTreeParameterOhneWriteFlag.Contains(treeItem.id))
						{
							treeItem.writeFlag = false;
						}
					}
					// Both lists start empty for this pass after the relock loop above, so only
					// nodes that are read-only now get recorded.
					m_ListeDerTreeParameterOhneWriteFlag.Clear();							// Liste initialisieren
					m_ListeDerTreeParameterOhneVisibleFlag.Clear();
					
					// Every node whose isItemWriteable is false gets writeFlag true, and its id is
					// recorded. Example: read-only nodes with ids 7 and 9 both become writable,
					// and the list then holds 7 and 9.
					foreach (IBaseTreeNode treeItem in a_ApplicationInfo.getDatabase().currentTreeTable.nodeList)		// Schleife - für jedes Tree-Element
					{
						if (treeItem.isItemWriteable == false)								// Ist der Parameter nicht Schreibabr?
						{
							treeItem.writeFlag = true;										// Ja? Setze ihn Schreibbar
							// The Contains check keeps each id in the list only once, even if
							// nodeList yields it more than once.
							if (m_ListeDerTreeParameterOhneWriteFlag.Contains(treeItem.id) == false)
							{
								m_ListeDerTreeParameterOhneWriteFlag.Add(treeItem.id);		// und speicher dies seiner ID an
							}
						}
					}
				}
				else if (m_ListeDerTreeParameterOhneWriteFlag.Count > 0 || m_ListeDerTreeParameterOhneVisibleFlag.Count > 0)		// Gibt es Schreibbarkeitselemente im Baum?
				{
					// Relock pass: each node whose id is recorded gets writeFlag false and its id
					// is removed, so a repeated call finds an empty list and does nothing.
					foreach (IBaseTreeNode treeItem in a_ApplicationInfo.getDatabase().currentTreeTable.nodeList)		// Schleife - für alle TreeElement
					{
						if (m_ListeDerTreeParameterOhneWriteFlag.Contains(treeItem.id))	// ist der Parameter in der Liste von IDOhneWriteFlags?
						{
							treeItem.writeFlag = false;									// Dann ist der Parameter nicht mehr beschreibbar
							m_ListeDerTreeParameterOhneWriteFlag.Remove(treeItem.id);	// Parameter aus Liste löschen
						}
					}
				}
				// Every path that does not throw returns true.
				return true;
			}
		}
	}
