/*
 * Decides which configuration and parameter cells of a controller are shown or locked, and moves
 * their values between this object and a CDataManager exchange grid. setup_pa_daten fills the
 * visibility bitmaps of parameter levels 1, 2, 4, 5, 6 and 9, then resets entries on levels 1, 2,
 * 4, 5 and 6 according to the configured functions. The Extract methods read cells in a fixed
 * order through the data manager's iterator into configuration or parameter flags. The Update
 * methods walk the same cells in the same order to write values or set lock and visibility.
 * Because all cell access is positional, the cell counts in each matching Extract and Update pair
 * must stay in step with the grid layout.
 */
using System;
using IXRIRIO.GalvaVio;

namespace IXRIRIO.Trovis5576_TV4
{
	/// <summary>
	/// Hier werden alle Strukturen und zahlreiche Funktionen zum Einlesen der Komponenten und zum Setzen
	/// der Parameterauswahlen für die Parameterebenen 1,2,4,5,6 und 9 definiert.
	/// </summary>
	public partial class CObject5579_210
	{
		/// <summary>
		/// Diese Funktion belegt die Bitmap der Parameterebenen mit 0 oder 1.
		/// Es bedeutet: 0->Parameter ist nicht dargestellt, 1->Parameter wird dargestellt
		/// </summary>
		public void setup_pa_daten()
		{
			// Each level starts from byte.MaxValue, and the checks below only ever reset entries,
			// so a parameter stays shown unless some condition hides it. Level 9 gets no resets in
			// this method.
			Utility.FillArray1<byte>(this.para_ebene_1_aktiv, byte.MaxValue);
			Utility.FillArray1<byte>(this.para_ebene_2_aktiv, byte.MaxValue);
			Utility.FillArray1<byte>(this.para_ebene_4_aktiv, byte.MaxValue);
			Utility.FillArray1<byte>(this.para_ebene_5_aktiv, byte.MaxValue);
			Utility.FillArray1<byte>(this.para_ebene_6_aktiv, byte.MaxValue);
			Utility.FillArray1<byte>(this.para_ebene_9_aktiv, byte.MaxValue);

			// Entries 1 and 2 of level 1 stay visible if either of the two AFO4P checks for HK1
			// holds; only when both are false are they reset together.
			if (!this.BedMitRadiatorheizungAFO4PHK1() && !this.BedFussbodenheizungAFO4PHK1())
			{
				resetbit(1, ref this.para_ebene_1_aktiv);
				resetbit(2, ref this.para_ebene_1_aktiv);
			}

			if (!this.BedMitHeizungHK1())
			{
				resetbit(3, ref this.para_ebene_1_aktiv);
			}

			if (!this.BedMitRadiatorheizungHK1() && !this.BedFussbodenheizungHK1())
			{
				resetbit(4, ref this.para_ebene_1_aktiv);
			}

			// 4 PSK
			if (BedMit4PKennlHK1())
			{
				// With a four-point curve, entries 17 to 20 are hidden unless CO1 bit 3 is set and
				// CO5 bit 0 is clear. For example, CO1 bit 3 set together with CO5 bit 0 set still
				// hides them.
				if (!GetInfo(CGlobals.CO1, 3) || GetInfo(CGlobals.CO5, 0))
				{
					for (byte i = 17; i < 21; i++)
					{
						resetbit(i, ref this.para_ebene_1_aktiv);
					}
				}

			}
			else if (this.BedRueckl4PKennlHK1())
			{
				// The return-flow four-point variant keeps 5 to 8 and 17 to 20 but hides 9 to 16.
				// The first branch is tested first, so it wins if both checks hold.
				for (byte i = 9; i < 17; i++)
				{
					resetbit(i, ref this.para_ebene_1_aktiv);
				}

			}
			else
			{
				// With neither four-point variant, all sixteen curve entries 5 to 20 are hidden.
				for (byte i = 5; i < 21; i++)
				{
					resetbit(i, ref this.para_ebene_1_aktiv);
				}
			} // ENDE 4 PSK

			// Aussenfuehler
			if (!this.BedMitHeizungAFHK1())
			{
				// Entries 33 to 35 form the outdoor-sensor block; the loop stops before 36.
				for (byte i = 33; i < 36; i++)
				{
					resetbit(i, ref this.para_ebene_1_aktiv);
				}
			} // ENDE Aussenfuehler

			// Rücklaufverstärkung AF
			if (!this.BedMitRuecklaufAFO4PHK1())
			{
				// Entries 36 to 38 are hidden together, while entry 39 follows its own check just
				// below.
				for (byte i = 36; i < 39; i++) // PA Nummer des Rückl Parameterblockes
				{
					resetbit(i, ref this.para_ebene_1_aktiv);
				}
			} // Ende Rücklaufverstärkung AF


			// Rücklaufverstärkung
			if (!this.BedMitRuecklaufO4PHK1())
			{
				resetbit(39, ref this.para_ebene_1_aktiv);
			}
			// Ende Rücklaufverstärkung

			if (!this.BedExtBedHK1())
			{
				// Entries 40 and 41 each follow a single external-demand check.
				resetbit(40, ref this.para_ebene_1_aktiv);
			}

			if (!this.Bed_BE_ExtBedarf())
			{
				resetbit(41, ref this.para_ebene_1_aktiv);
			}

			// Testrelose
			if (!this.GetInfo(CGlobals.CO1, 2) && !this.GetInfo(CGlobals.CO1, 9))
			{
				// Both testing entries stay visible if either CO1 bit 2 or CO1 bit 9 is set.
				resetbit(42, ref this.para_ebene_1_aktiv);
				resetbit(43, ref this.para_ebene_1_aktiv);
			}

			// Festwert
			if (!this.BedFestwertInPAHK1())
			{
				resetbit(44, ref this.para_ebene_1_aktiv);
				resetbit(45, ref this.para_ebene_1_aktiv);
			}

			// WMZ
			if (!this.MitWMZ4PktErweiterung())
			{
				// Entries 21 to 32 form the twelve-entry WMZ block, and without the four-point
				// extension all of it is hidden. UpdatePA1Data treats this same range specially.
				for (int v = 0; v < 12; v++)
				{
					resetbit(21 + v, ref this.para_ebene_1_aktiv);
				}
			}
			else
			{
				// With the extension, exactly one group of four stays visible: Leistung keeps 29
				// to 32, Impulse keeps 21 to 24, and otherwise 25 to 28 remain. Leistung is tested
				// first, so it wins if both hold.
				if (this.MitWMZ4PktLeistung())
				{
					for (int i = 21; i < 29; i++)
					{
						resetbit(i, ref this.para_ebene_1_aktiv);
					}
				}
				else
				{
					if (this.MitWMZ4PktImpulse())
					{
						for (int j = 25; j < 33; j++)
						{
							resetbit(j, ref this.para_ebene_1_aktiv);
						}
					}
					else
					{
						for (int k = 21; k < 25; k++)
						{
							resetbit(k, ref this.para_ebene_1_aktiv);
						}

						for (int l = 29; l < 33; l++)
						{
							resetbit(l, ref this.para_ebene_1_aktiv);
						}
					}
				}
			}
			// ENDE WMZ

			if (!this.BedKeineFussbodenheizungAFO4PHK2() && !this.BedFussbodenheizungAFO4PHK2())
			{
				// Level 2 mirrors level 1 for HK2, but it has no return-flow four-point branch and
				// shifts the later blocks: AF uses 21 to 23, Rückl 24 to 27, TR 28 and 29, and FW
				// 30 and 31.
				resetbit(1, ref this.para_ebene_2_aktiv);
				resetbit(2, ref this.para_ebene_2_aktiv);
			}

			if (!this.BedKeineFussbodenheizungHK2() && !this.BedFussbodenheizungHK2())
			{
				resetbit(4, ref this.para_ebene_2_aktiv);
			}

			// 4 PSK
			if (this.BedMit4PKennlHK2())
			{
				// This is the same rule as HK1 but uses CO2 bit 3: entries 17 to 20 need CO2 bit 3
				// set and CO5 bit 0 clear.
				if (!GetInfo(CGlobals.CO2, 3) || this.GetInfo(CGlobals.CO5, 0))
				{
					for (byte i = 17; i < 21; i++)
					{
						resetbit(i, ref this.para_ebene_2_aktiv);
					}
				}
			}
			else
			{
				for (byte i = 5; i < 21; i++)
				{
					resetbit(i, ref this.para_ebene_2_aktiv);
				}
			} // 4 PSK ENDE

			// AF
			if (!this.BedMitAF2())
			{
				for (byte i = 21; i < 24; i++)
				{
					resetbit(i, ref this.para_ebene_2_aktiv);
				}
			} // AF ENDE

			// Rückl
			if (!this.BedMitRuecklaufAFO4PHK2())
			{
				for (byte i = 24; i < 28; i++)
				{
					resetbit(i, ref this.para_ebene_2_aktiv);
				}
			} // Rückl ENDE

			// TR
			if (!(this.GetInfo(CGlobals.CO1, 2) || this.GetInfo(CGlobals.CO2, 2) || this.GetInfo(CGlobals.CO2, 9)))
			{
				// Entries 28 and 29 are shown if any of CO1 bit 2, CO2 bit 2 or CO2 bit 9 is set,
				// so a CO1 setting alone can keep them visible on level 2.
				resetbit(28, ref this.para_ebene_2_aktiv);
				resetbit(29, ref this.para_ebene_2_aktiv);
			}// TR ENDE

			// FW
			if (!this.BedFestwertInPAHK2())
			{
				for (byte i = 30; i < 32; i++)
				{
					resetbit(i, ref this.para_ebene_2_aktiv);
				}

			}// FW ENDE
			// Resets on level 4 cover entries 3 to 10 only; entries 1, 2, 11 and 12 are never
			// reset here.
			if (!this.BedSF1())
			{
				resetbit(3, ref this.para_ebene_4_aktiv);
			}

			// WWLadetemp
			if (!this.BedWWLadetemp())
			{
				resetbit(4, ref this.para_ebene_4_aktiv);
			} // ENDE WWLadetemp

			if (!this.BedMitFuehrungsumsch())
			{
				resetbit(5, ref this.para_ebene_4_aktiv);
			}

			if (!this.BedWWLadungBeenden())
			{
				resetbit(6, ref this.para_ebene_4_aktiv);
			}

			if (!this.BedWWRuecklaufbegr())
			{
				resetbit(7, ref this.para_ebene_4_aktiv);
			}

			// WWKreis
			if (!this.BedMitSolar())
			{
				// Entries 8 to 10 are tied together to the single solar check.
				for (int m = 8; m < 11; m++)
				{
					resetbit(m, ref this.para_ebene_4_aktiv);
				}
			}// WWKreis ENDE

			// PA5
			if (!getbit(10, this.conf.info[CGlobals.CO5]))
			{
				// These checks read bits straight from conf.info rather than through GetInfo. The
				// mapping is crossed: CO5 bit 10 governs entry 2 and bit 11 governs entry 1.
				resetbit(2, ref this.para_ebene_5_aktiv);
			}

			if (!getbit(11, this.conf.info[CGlobals.CO5]))
			{
				resetbit(1, ref this.para_ebene_5_aktiv);
			}// ENDE PA5

			// PA6
			if (!getbit(1, this.conf.info[CGlobals.CO6]))
			{
				// Net effect of this CO6 block: with bit 3 clear, entries 1 to 10 are hidden if
				// bit 1 is clear, or 3 to 10 if bit 1 is set. With bit 3 set, bit 1 makes no
				// difference: bit 4 hides entry 3, and a clear bit 8 hides entries 8 and 9.
				if (!getbit(3, this.conf.info[CGlobals.CO6]))
				{
					for (int n = 1; n < 11; n++)
					{
						resetbit(n, ref this.para_ebene_6_aktiv);
					}
				}
				else
				{
					if (getbit(8, this.conf.info[CGlobals.CO6]))
					{
						if (getbit(4, this.conf.info[CGlobals.CO6]))
						{
							resetbit(3, ref this.para_ebene_6_aktiv);
						}
					}
					else
					{
						if (!getbit(8, this.conf.info[CGlobals.CO6]))
						{
							if (getbit(4, this.conf.info[CGlobals.CO6]))
							{
								resetbit(3, ref this.para_ebene_6_aktiv);
							}

							resetbit(8, ref this.para_ebene_6_aktiv);
							resetbit(9, ref this.para_ebene_6_aktiv);
						}
					}
				}

			}
			else
			{
				// When bit 1 is set, entries 1 and 2 survive even with bit 3 clear.
				if (!getbit(3, this.conf.info[CGlobals.CO6]))
				{
					for (int n = 3; n < 11; n++)
					{
						resetbit(n, ref this.para_ebene_6_aktiv);
					}
				}
				else
				{
					if (getbit(4, this.conf.info[CGlobals.CO6]))
					{
						resetbit(3, ref this.para_ebene_6_aktiv);
					}

					if (!getbit(8, this.conf.info[CGlobals.CO6]))
					{
						if (getbit(4, this.conf.info[CGlobals.CO6]))
						{
							resetbit(3, ref this.para_ebene_6_aktiv);
						}

						resetbit(8, ref this.para_ebene_6_aktiv);
						resetbit(9, ref this.para_ebene_6_aktiv);
					}
				}
			}

			// Entries 11 and 12 follow CO6 bits 11 and 12 one-to-one, independent of the block
			// above.
			if (!getbit(11, this.conf.info[CGlobals.CO6]))
			{
				resetbit(11, ref this.para_ebene_6_aktiv);
			}

			if (!getbit(12, this.conf.info[CGlobals.CO6]))
			{
				resetbit(12, ref this.para_ebene_6_aktiv);
			}
			// ENDE PA6

		}
		// ENDE setup_pa_daten

		/// <summary>
		/// @brief Read the exchange data of a director and copy them to module variables
		/// @param dataMngr : Datenmanager with received data
		/// </summary>
		public void ExtractCommonData(ref CDataManager dataMngr)
		{
			// Resetting the iterator makes reading start at the first exchange cell. Each
			// ExtractInt below consumes one cell in turn, and the group order CO1, CO2, CO4, CO5,
			// CO6, CO7, CO9 must match UpdateCommonData.
			dataMngr.InitIterator();

			// CO1
			for (int i = CGlobals.F01; i <= CGlobals.F20; ++i)
			{
				// Any nonzero cell counts as a set function; CO1 covers F01 to F20.
				this.SetInfo(CGlobals.CO1, i, dataMngr.ExtractInt() != 0);
			}
			// CO2
			for (int i = CGlobals.F01; i <= CGlobals.F17; ++i)
			{
				this.SetInfo(CGlobals.CO2, i, dataMngr.ExtractInt() != 0);
			}
			// CO4
			for (int i = CGlobals.F01; i <= CGlobals.F21; ++i)
			{
				this.SetInfo(CGlobals.CO4, i, dataMngr.ExtractInt() != 0);
			}
			// CO5
			for (int i = CGlobals.F00; i <= CGlobals.F23; ++i)
			{
				// CO5 is the only group that starts at F00 rather than F01.
				this.SetInfo(CGlobals.CO5, i, dataMngr.ExtractInt() != 0);
			}
			// CO6
			for (int i = CGlobals.F01; i <= CGlobals.F12; ++i)
			{
				this.SetInfo(CGlobals.CO6, i, dataMngr.ExtractInt() != 0);
			}
			// CO7
			for (int i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				this.SetInfo(CGlobals.CO7, i, dataMngr.ExtractInt() != 0);
			}
			// CO9
			for (int i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				this.SetInfo(CGlobals.CO9, i, dataMngr.ExtractInt() != 0);
			}

			// Anlagennummer
			conf.anlagen_nummer = (short)dataMngr.ExtractInt();
			// Later code uses the internal number: UpdateCommonData writes it back and
			// UpdateConfData passes it to Co4MitFb12.
			conf.anlagen_nummer_intern = conf.anlagen_nummer;
			// At user level 2, plant number 112 is treated internally as 111, while anlagen_nummer
			// keeps 112.
			if (this.m_iUserLevel == 2 && conf.anlagen_nummer_intern == 112)
			{
				conf.anlagen_nummer_intern = 111; //für Ebene 2
			}
			// The previous plant number is read from the cell right after the current one.
			conf.anlagen_nummer_vorherige = (short)dataMngr.ExtractInt();

			// Software-Version
			string szVersion = dataMngr.ExtractString();

			// Nummer der Ibox
			string szSerienNummer = dataMngr.ExtractString();
			// The version and serial strings above are read so the iterator moves past them; the
			// hardware revision follows them.
			int iHardwareRevision = dataMngr.ExtractInt();
			// Revisions 1 and 3 set the global CGlobals.g_intExtKurzAdap_200 to 1, and any other
			// revision sets it to 0. This value is shared beyond this object and is overwritten on
			// every call.
			if (iHardwareRevision == 1 ||
				iHardwareRevision == 3)
			{
				CGlobals.g_intExtKurzAdap_200 = 1;
			}
			else
			{
				CGlobals.g_intExtKurzAdap_200 = 0;
			}
		}
		//ENDE ExtractCommonData

		/// <summary>
		/// @brief Update the exchange elements with module data
		/// @param dataMngr : Datenmanager with data to send
		/// </summary>
		public void UpdateCommonData(ref CDataManager dataMngr)
		{
			// Walks the cells in the same order as ExtractCommonData and writes each function's
			// value back through AddString.
			dataMngr.InitIterator();

			//CO1
			for (int i = CGlobals.F01; i <= CGlobals.F20; ++i)
			{
				// A cell is locked when GetState reports false for that function, so only
				// functions whose state is true stay editable.
				dataMngr.EnableLock(!(this.GetState(CGlobals.CO1, i)));
				dataMngr.AddString(GetInfoInt(CGlobals.CO1, i), 2, 0);
			}

			//CO2
			for (int i = CGlobals.F01; i <= CGlobals.F17; ++i)
			{
				dataMngr.EnableLock(!(this.GetState(CGlobals.CO2, i)));
				dataMngr.AddString(GetInfoInt(CGlobals.CO2, i), 2, 0);
			}

			//CO4
			for (int i = CGlobals.F01; i <= CGlobals.F21; ++i)
			{
				dataMngr.EnableLock(!(this.GetState(CGlobals.CO4, i)));
				dataMngr.AddString(GetInfoInt(CGlobals.CO4, i), 2, 0);
			}

			//CO5
			for (int i = CGlobals.F00; i <= CGlobals.F23; ++i)
			{
				dataMngr.EnableLock(!(this.GetState(CGlobals.CO5, i)));
				dataMngr.AddString(GetInfoInt(CGlobals.CO5, i), 2, 0);
			}

			//CO6
			for (int i = CGlobals.F01; i <= CGlobals.F12; ++i)
			{
				dataMngr.EnableLock(!(this.GetState(CGlobals.CO6, i)));
				dataMngr.AddString(GetInfoInt(CGlobals.CO6, i), 2, 0);
			}

			//CO7
			for (int i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				dataMngr.EnableLock(!(this.GetState(CGlobals.CO7, i)));
				dataMngr.AddString(GetInfoInt(CGlobals.CO7, i), 2, 0);
			}

			//CO9
			for (int i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				dataMngr.EnableLock(!(this.GetState(CGlobals.CO9, i)));
				dataMngr.AddString(GetInfoInt(CGlobals.CO9, i), 2, 0);
			}

			// Anlagennummer
			dataMngr.MoveIterator(1);
			dataMngr.AddString(this.conf.anlagen_nummer_intern, 2, 0);

			string celldata, info;
			// Builds an 8 by 3 byte table from the first three bytes of eight conf.info entries,
			// in the order CO1, CO2, CO4, CO5, CO6, CO7, CO8, CO3.
			byte[][] statebyte = Utility.CreateJaggedArray<byte[][]>(8, 3);
			int[] co = {CGlobals.CO1 ,CGlobals.CO2 ,CGlobals.CO4 ,CGlobals.CO5 ,CGlobals.CO6 ,CGlobals.CO7 ,CGlobals.CO8 ,CGlobals.CO3 };

			for (int i = 0; i < 8; ++i)
			{
				Array.Copy(this.conf.info[co[i]], statebyte[i], 3);
			}

			celldata = String.Empty;
			// Turns the 24 bytes into 48 hex digits row by row: i / 3 picks the row and i % 3 the
			// byte. For example, i = 7 gives row 2 (CO4), byte 1. The % 8 never changes the row,
			// since i / 3 stays below 8.
			for (int i = 0; i < 24; ++i)
			{
				info = String.Empty;
				info = String.Format("{0:X2}", statebyte[i / 3 % 8][i % 3]);
				celldata += info;
			}
			// The formatted text stays in this local, and the iterator then steps over three cells
			// without writing them.
			String u16LogInfo = String.Format("UpdateCommonData >>> {0}", celldata);
			dataMngr.MoveIterator(1);

			dataMngr.MoveIterator(1);

			dataMngr.MoveIterator(1);
		}

		/// <summary>
		/// @brief Update the exchange elements with module data
		/// @param dataMngr : Datenmanager with data to send
		/// </summary>
		public void UpdateConfData(ref CDataManager dataMngr)
		{
			// CO1
			// F03
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F03) || !this.GetState(CGlobals.CO1, CGlobals.F03));
			// There is no InitIterator here, so the caller must place the iterator on the first
			// configuration cell. Throughout, each cell gets one EnableLock and one step, and it
			// stays unlocked only when its function is enabled (GetInfo) and, where checked, its
			// state is true (GetState).
			dataMngr.MoveIterator(1);
			for (int i = 0; i < 2; ++i)
			{
				dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F09) || !this.GetState(CGlobals.CO1, CGlobals.F09));
				dataMngr.MoveIterator(1);
			}

			// F12
			//13000-Kaskade
			for (int i = 0; i < 4; ++i)
			{
				// The two F12 groups are opposites: the four cells here are unlocked only when F12
				// is on, and the three below only when it is off, so one group is always locked.
				dataMngr.EnableLock(!GetInfo(CGlobals.CO1, CGlobals.F12));
				dataMngr.MoveIterator(1);
			}
			// F12
			for (int i = 0; i < 3; ++i)
			{
				dataMngr.EnableLock(this.GetInfo(CGlobals.CO1, CGlobals.F12));
				dataMngr.MoveIterator(1);
			}


			// F13
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F13) || !this.GetState(CGlobals.CO1, CGlobals.F13));
			dataMngr.MoveIterator(1);

			// F14
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F14) || !this.GetState(CGlobals.CO1, CGlobals.F14));
			dataMngr.MoveIterator(1);

			// F17
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F17) || !this.GetState(CGlobals.CO1, CGlobals.F17));
			dataMngr.MoveIterator(1);

			// F05
			for (int i = 0; i < 4; ++i)
			{
				dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F05) || !this.GetState(CGlobals.CO1, CGlobals.F05));
				dataMngr.MoveIterator(1);
			}
			// F18
			for (int i = 0; i < 2; ++i)
			{
				dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F18) || !this.GetState(CGlobals.CO1, CGlobals.F18));
				dataMngr.MoveIterator(1);
			}

			// F05
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F05));
			dataMngr.MoveIterator(1);

			// F18
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F18) || !this.GetState(CGlobals.CO1, CGlobals.F18));
			dataMngr.MoveIterator(1);

			// F16
			for (int i = 0; i < 2; ++i)
			{
				dataMngr.EnableLock(!this.GetInfo(CGlobals.CO1, CGlobals.F16) || !this.GetState(CGlobals.CO1, CGlobals.F16));
				dataMngr.MoveIterator(1);
			}

			// CO2
			// F03
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO2, CGlobals.F03) || !this.GetState(CGlobals.CO2, CGlobals.F03));
			dataMngr.MoveIterator(1);

			// F09
			for (int i = 0; i < 2; ++i)
			{
				dataMngr.EnableLock(!this.GetInfo(CGlobals.CO2, CGlobals.F09) || !this.GetState(CGlobals.CO2, CGlobals.F09));
				dataMngr.MoveIterator(1);
			}

			// F12
			//13000-Kaskade
			for (int i = 0; i < 4; ++i)
			{
				dataMngr.EnableLock(!GetInfo(CGlobals.CO2, CGlobals.F12));
				dataMngr.MoveIterator(1);
			}
			// F12
			for (int i = 0; i < 3; ++i)
			{
				dataMngr.EnableLock(this.GetInfo(CGlobals.CO2, CGlobals.F12));
				dataMngr.MoveIterator(1);
			}

			// F13
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO2, CGlobals.F13) || !this.GetState(CGlobals.CO2, CGlobals.F13));
			dataMngr.MoveIterator(1);

			// F14
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO2, CGlobals.F14) || !this.GetState(CGlobals.CO2, CGlobals.F14));
			dataMngr.MoveIterator(1);

			// F05
			for (int i = 0; i < 4; ++i)
			{
				dataMngr.EnableLock(!this.GetInfo(CGlobals.CO2, CGlobals.F05));
				dataMngr.MoveIterator(1);
			}

			// F05
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO2, CGlobals.F05));
			dataMngr.MoveIterator(1);

			// CO4
			// F03
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F03) || !this.GetState(CGlobals.CO4, CGlobals.F03));
			dataMngr.MoveIterator(1);

			// F04
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F04) || !this.GetState(CGlobals.CO4, CGlobals.F04));
			dataMngr.MoveIterator(1);

			//	F06
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F06) || !this.GetState(CGlobals.CO4, CGlobals.F06));
			dataMngr.MoveIterator(1);

			//	F06
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F06) || !this.GetState(CGlobals.CO4, CGlobals.F06));
			dataMngr.MoveIterator(1);

			// F08
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F08) || !this.GetState(CGlobals.CO4, CGlobals.F08));
			dataMngr.MoveIterator(1);

			// F08
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F08) || !this.GetState(CGlobals.CO4, CGlobals.F08));
			dataMngr.MoveIterator(1);

			// F08
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F08) || !this.GetState(CGlobals.CO4, CGlobals.F08));
			dataMngr.MoveIterator(1);

			// F09
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F09) || !this.GetState(CGlobals.CO4, CGlobals.F09));
			dataMngr.MoveIterator(1);

			// F09
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F09) || !this.GetState(CGlobals.CO4, CGlobals.F09));
			dataMngr.MoveIterator(1);

			// F12
			//13020-Kaskade
			for (int i = 0; i < 4; ++i)
			{
				// For CO4, both F12 groups are also locked when Co4MitFb12 rejects the internal
				// plant number, so both groups can be locked at once.
				dataMngr.EnableLock(!GetInfo(CGlobals.CO4, CGlobals.F12) || !Co4MitFb12(this.conf.anlagen_nummer_intern));
				dataMngr.MoveIterator(1);
			}
			// F12
			for (int i = 0; i < 3; ++i)
			{
				dataMngr.EnableLock(GetInfo(CGlobals.CO4, CGlobals.F12) || !Co4MitFb12(this.conf.anlagen_nummer_intern));
				dataMngr.MoveIterator(1);
			}

			// F13
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO4, CGlobals.F13) || !this.GetState(CGlobals.CO4, CGlobals.F13));
			dataMngr.MoveIterator(1);

			// F14
			//13023-Kaskade
			int iCol34 = 0;
			int iCol36 = 0;
			// Of the seven F14 cells, cells 0, 1 and 6 follow F14 alone. Cells 2 and 3 are read
			// with ExtractInt, which advances the iterator in place of a step. Cell 4 is locked
			// when those two values differ: 2 and 3 lock it, while 5 and 5 leave it to F14. Cell 5
			// also needs one of the two WW control checks.
			for (int i = 0; i < 7; ++i)
			{
				switch (i)
				{
					case 0:
					case 1:
					case 6:
						dataMngr.EnableLock(!GetInfo(CGlobals.CO4, CGlobals.F14));
						dataMngr.MoveIterator(1);
						break;
					case 2:
						dataMngr.EnableLock(!GetInfo(CGlobals.CO4, CGlobals.F14));
						iCol34 = dataMngr.ExtractInt();
						break;
					case 3:
						dataMngr.EnableLock(!GetInfo(CGlobals.CO4, CGlobals.F14));
						iCol36 = dataMngr.ExtractInt();
						break;
					case 4:
						dataMngr.EnableLock(iCol34 != iCol36 || !GetInfo(CGlobals.CO4, CGlobals.F14));
						dataMngr.MoveIterator(1);
						break;
					case 5:
						int iAnlagennummer = this.conf.anlagen_nummer;
						dataMngr.EnableLock(!GetInfo(CGlobals.CO4, CGlobals.F14) || (!WWMischerRegeltSF1direct() && !WWDurchflussRegelung()));
						dataMngr.MoveIterator(1);
						break;
				}
			}

			// F21
			for (int i = 0; i < 3; ++i)
			{
				dataMngr.EnableLock(!GetInfo(CGlobals.CO4, CGlobals.F21) || !GetState(CGlobals.CO4, CGlobals.F21));
				dataMngr.MoveIterator(1);
			}

			// CO5
			// F04
			for (int i = 0; i < 5; ++i)
			{
				// Cells 1 and 3 of the five F04 cells are also locked whenever CO9 F02 is set,
				// even if F04 is enabled and active.
				if ((i == 1) || (i == 3))
				{
					dataMngr.EnableLock(!(this.GetInfo(CGlobals.CO5, CGlobals.F04) && this.GetState(CGlobals.CO5, CGlobals.F04)) || GetInfo(CGlobals.CO9, CGlobals.F02));
				}
				else
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO5, CGlobals.F04) || !this.GetState(CGlobals.CO5, CGlobals.F04));
				}
				dataMngr.MoveIterator(1);
			}
			// F05
			dataMngr.EnableLock(!(this.GetInfo(CGlobals.CO5, CGlobals.F05) && (!this.GetInfo(CGlobals.CO5, CGlobals.F06))) || !this.GetState(CGlobals.CO5, CGlobals.F05));
			// F05 and F06 exclude each other: each cell is editable only when its own function is
			// set and the other is clear, so with both set both cells are locked.
			dataMngr.MoveIterator(1);

			// F06
			dataMngr.EnableLock(!(this.GetInfo(CGlobals.CO5, CGlobals.F06) && (!this.GetInfo(CGlobals.CO5, CGlobals.F05))) || !this.GetState(CGlobals.CO5, CGlobals.F06));
			dataMngr.MoveIterator(1);

			// F10
			for (int i = 0; i < 4; ++i)
			{
				// In the F10, F11 and F13 groups, the middle cells (1 and 2, or 3 and 4 for F11)
				// additionally require WMZDifferenziert.
				if ((i == 1) || (i == 2))
				{
					dataMngr.EnableLock(!(this.GetInfo(CGlobals.CO5, CGlobals.F10) && this.GetState(CGlobals.CO5, CGlobals.F10)) || !WMZDifferenziert());
					dataMngr.MoveIterator(1);
				}
				else
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO5, CGlobals.F10) || !this.GetState(CGlobals.CO5, CGlobals.F10));
					dataMngr.MoveIterator(1);
				}
			}

			// F11
			for (int i = 0; i < 6; ++i)
			{
				if ((i == 3) || (i == 4))
				{
					dataMngr.EnableLock(!(this.GetInfo(CGlobals.CO5, CGlobals.F11) && this.GetState(CGlobals.CO5, CGlobals.F11)) || !WMZDifferenziert());
					dataMngr.MoveIterator(1);
				}
				else
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO5, CGlobals.F11) || !this.GetState(CGlobals.CO5, CGlobals.F11));
					dataMngr.MoveIterator(1);
				}
			}

			// F12
			dataMngr.MoveIterator(1);

			//F12
			dataMngr.EnableLock(!GetInfo(CGlobals.CO5, CGlobals.F12));
			// The first F12 cell was stepped over with its lock untouched. The second follows CO5
			// F12, and the next two are always unlocked.
			dataMngr.MoveIterator(1);
			for (int i = 0; i < 2; ++i)
			{
				dataMngr.EnableLock(false);
				dataMngr.MoveIterator(1);
			}

			// F13
			for (int i = 0; i < 4; ++i)
			{
				if ((i == 1) || (i == 2))
				{
					dataMngr.EnableLock(!(this.GetInfo(CGlobals.CO5, CGlobals.F13) && this.GetState(CGlobals.CO5, CGlobals.F13)) || !WMZDifferenziert());
					dataMngr.MoveIterator(1);
				}
				else
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO5, CGlobals.F13) || !this.GetState(CGlobals.CO5, CGlobals.F13));
					dataMngr.MoveIterator(1);
				}
			}

			// F23
			for (int i = 0; i < 2; ++i)
			{
				dataMngr.EnableLock(!this.GetInfo(CGlobals.CO5, CGlobals.F23) || !this.GetState(CGlobals.CO5, CGlobals.F23));
				dataMngr.MoveIterator(1);
			}

			// F15
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO5, CGlobals.F15) || !this.GetState(CGlobals.CO5, CGlobals.F15));
			dataMngr.MoveIterator(1);

			// CO6
			// F10
			for (int i = 0; i < 19; ++i)
			{
				// All 19 CO6 F10 cells depend on the function flag only, with no GetState check;
				// the F11 and F12 groups below also skip GetState.
				dataMngr.EnableLock(!this.GetInfo(CGlobals.CO6, CGlobals.F10));
				dataMngr.MoveIterator(1);
			}

			// F11
			for (int i = 0; i < 4; ++i)
			{
				if ((i == 1) || (i == 2))
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO6, CGlobals.F11) || !WMZDifferenziert());
					dataMngr.MoveIterator(1);
				}
				else
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO6, CGlobals.F11));
					dataMngr.MoveIterator(1);
				}
			}

			// F12
			for (int i = 0; i < 4; ++i)
			{
				if ((i == 1) || (i == 2))
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO6, CGlobals.F12) || !WMZDifferenziert());
					dataMngr.MoveIterator(1);
				}
				else
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO6, CGlobals.F12));
					dataMngr.MoveIterator(1);
				}
			}

			// CO7
			// F01
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F01) || !this.GetState(CGlobals.CO7, CGlobals.F01));
			dataMngr.MoveIterator(1);

			// F03
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F03) || !this.GetState(CGlobals.CO7, CGlobals.F03));
			dataMngr.MoveIterator(1);

			// F04
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F04) || !this.GetState(CGlobals.CO7, CGlobals.F04));
			dataMngr.MoveIterator(1);

			// F06
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F06) || !this.GetState(CGlobals.CO7, CGlobals.F06));
			dataMngr.MoveIterator(1);

			// F07
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F07) || !this.GetState(CGlobals.CO7, CGlobals.F07));
			dataMngr.MoveIterator(1);

			// F08
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F08) || !this.GetState(CGlobals.CO7, CGlobals.F08));
			dataMngr.MoveIterator(1);

			// F09
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F09) || !this.GetState(CGlobals.CO7, CGlobals.F09));
			dataMngr.MoveIterator(1);

			// F10
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F10) || !this.GetState(CGlobals.CO7, CGlobals.F10));
			dataMngr.MoveIterator(1);

			// F11
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F11) || !this.GetState(CGlobals.CO7, CGlobals.F11));
			dataMngr.MoveIterator(1);

			// F13
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F13) || !this.GetState(CGlobals.CO7, CGlobals.F13));
			dataMngr.MoveIterator(1);

			// F14
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F14) || !this.GetState(CGlobals.CO7, CGlobals.F14));
			dataMngr.MoveIterator(1);

			// F15
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F15) || !this.GetState(CGlobals.CO7, CGlobals.F15));
			dataMngr.MoveIterator(1);

			// F20
			for (int i = 0; i < 2; ++i)
			{
				dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F20) || !this.GetState(CGlobals.CO7, CGlobals.F20));
				dataMngr.MoveIterator(1);
			}

			// F21
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F21) || !this.GetState(CGlobals.CO7, CGlobals.F21));
			dataMngr.MoveIterator(1);

			// F22
			dataMngr.EnableLock(!this.GetInfo(CGlobals.CO7, CGlobals.F22) || !this.GetState(CGlobals.CO7, CGlobals.F22));
			dataMngr.MoveIterator(1);

			// Twenty-one further cells are unlocked unconditionally before the CO9 section.
			for (int i = 1; i <= 21; ++i)
			{
				dataMngr.EnableLock(false);
				dataMngr.MoveIterator(1);
			}

			// CO9
			dataMngr.MoveIterator(1);

			// Two CO9 cells are stepped over without changing their lock.
			dataMngr.MoveIterator(1);

			// F19
			int iMidFlow1, iMidFlow2;
			iMidFlow1 = iMidFlow2 = 0;
			// Of the five F19 cells, cells 0 and 2 are read with ExtractInt. Cell 1 is locked when
			// the first value is 0, and cells 3 and 4 both take the last branch and are locked
			// when the second value is 0, on top of the usual F19 check. For example, iMidFlow1 =
			// 0 and iMidFlow2 = 4 locks only cell 1 through the values.
			for (int i = 0; i < 5; ++i)
			{
				if (i == 0)
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO9, CGlobals.F19) || !this.GetState(CGlobals.CO9, CGlobals.F19));
					iMidFlow1 = dataMngr.ExtractInt();
				}
				else if (i == 1)
				{
					dataMngr.EnableLock(!(this.GetInfo(CGlobals.CO9, CGlobals.F19) && this.GetState(CGlobals.CO9, CGlobals.F19)) || (iMidFlow1 == 0));
					dataMngr.MoveIterator(1);
				}
				else if (i == 2)
				{
					dataMngr.EnableLock(!this.GetInfo(CGlobals.CO9, CGlobals.F19) || !this.GetState(CGlobals.CO9, CGlobals.F19));
					iMidFlow2 = dataMngr.ExtractInt();
				}
				else
				{
					dataMngr.EnableLock(!(this.GetInfo(CGlobals.CO9, CGlobals.F19) && this.GetState(CGlobals.CO9, CGlobals.F19)) || (iMidFlow2 == 0));
					dataMngr.MoveIterator(1);
				}

			}

		}
		// ENDE UpdateConfData

		/// <summary>
		/// @brief Read the exchange data of a DataManager and copy them to Parameter object
		/// @param dataMngr : Datenmanager with received data
		/// </summary>
		public void ExtractPA1Data(ref CDataManager dataMngr)
		{
			// Reads 45 cells from wherever the iterator stands into PA1 flags 1 to 45, with
			// nonzero meaning set. The count 45 matches the highest level-1 entry handled in
			// setup_pa_daten.
			for (int i = 1; i <= 45; ++i)
				this.SetPA1(i, (dataMngr.ExtractInt() != 0));
		}


		/// <summary>
		/// @brief Update the exchange elements with Parameter data
		/// @param dataMngr : Datenmanager with data to send
		/// </summary>
		public void UpdatePA1Data(ref CDataManager dataMngr)
		{
			// Walks the same 45 cells and sets each cell's visibility from GetPA1.
			for (int i = 1; i <= 45; ++i)
			{
				// Entries 21 to 32 are the WMZ block. A cell reading UInt16.MaxValue, which the
				// default unchecked cast also produces from -1, is rewritten with AddString(500,
				// 0, 4). The MoveIterator(-1) steps around ExtractInt and AddString decide which
				// cell the EnableVisible below applies to, so they must stay in step with how far
				// those calls advance.
				if ((i >= 21) && (i < 33))
				{
					UInt16 u16Value = (ushort)dataMngr.ExtractInt();
					if (u16Value == UInt16.MaxValue)
					{
						dataMngr.MoveIterator(-1);
						dataMngr.AddString(500, 0, 4);
					}
					dataMngr.MoveIterator(-1);

				}


				dataMngr.EnableVisible((this.GetPA1(i)));
				dataMngr.MoveIterator(1);
			}
		}
		// ENDE UpdatePA1Data
		/// <summary>
		/// @brief Read the exchange data of a DataManager and copy them to Parameter object
		/// @param dataMngr : Datenmanager with received data
		/// </summary>
		public void ExtractPA2Data(ref CDataManager dataMngr)
		{
			// Level 2 has 31 entries, matching the highest level-2 entry reset in setup_pa_daten.
			for (int i = 1; i <= 31; ++i)
				this.SetPA2(i, (dataMngr.ExtractInt() != 0));
		}
		// ENDE ExtractPA2Data


		/// <summary>
		/// @brief Update the exchange elements with Parameter data
		/// @param dataMngr : Datenmanager with data to send
		/// </summary>
		public void UpdatePA2Data(ref CDataManager dataMngr)
		{
			// This walks the same cell count as ExtractPA2Data; unlike level 1, no values are
			// rewritten, only visibility is set.
			for (int i = 1; i <= 31; ++i)
			{
				dataMngr.EnableVisible(this.GetPA2(i));
				dataMngr.MoveIterator(1);
			}
		}
		// ENDE UpdatePA2Data

		/// <summary>
		/// @brief Read the exchange data of a DataManager and copy them to Parameter object
		/// @param dataMngr : Datenmanager with received data
		/// </summary>
		public void ExtractPA4Data(ref CDataManager dataMngr)
		{
			// Level 4 carries 12 entries, and as with the other PA methods the caller positions
			// the iterator.
			for (int i = 1; i <= 12; ++i)
				this.SetPA4(i, (dataMngr.ExtractInt() != 0));
		}
		// ENDE ExtractPA4Data

		/// <summary>
		/// @brief Update the exchange elements with Parameter data
		/// @param dataMngr : Datenmanager with data to send
		/// </summary>
		public void UpdatePA4Data(ref CDataManager dataMngr)
		{
			for (int i = 1; i <= 12; ++i)
			{
				dataMngr.EnableVisible(this.GetPA4(i));
				dataMngr.MoveIterator(1);
			}
		}
		// ENDE UpdatePA4Data


		/// <summary>
		/// @brief Read the exchange data of a DataManager and copy them to Parameter object
		/// @param dataMngr : Datenmanager with received data
		/// </summary>
		public void ExtractPA5Data(ref CDataManager dataMngr)
		{
			// Level 5 has just two entries, the ones driven by CO5 bits 11 and 10 in
			// setup_pa_daten.
			for (int i = 1; i <= 2; ++i)
				this.SetPA5(i, (dataMngr.ExtractInt() != 0));
		}
		// ENDE ExtractPA5Data

		/// <summary>
		/// @brief Update the exchange elements with Parameter data
		/// @param dataMngr : Datenmanager with data to send
		/// </summary>
		public void UpdatePA5Data(ref CDataManager dataMngr)
		{
			// Visibility for both level-5 cells comes from GetPA5, one step per cell.
			for (int i = 1; i <= 2; ++i)
			{
				dataMngr.EnableVisible(this.GetPA5(i));
				dataMngr.MoveIterator(1);
			}
		}
	}
}
