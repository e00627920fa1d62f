using System;
using IXRIRIO.GalvaVio;

namespace IXRIRIO.Trovis5576_TV4
{
	/// <summary>
	/// The configuration data of CObject5579_210 (the half beside setup_pa_daten and the exchange
	/// functions): the configuration levels CO1 to CO9 with one bit per function block
	/// (conf.info[CO], bit F), the state of each function block (may it be changed), the shown
	/// parameters of the parameter levels 1, 2, 4, 5, 6 and 9 (one bit per parameter), the plant
	/// presets and the conditions that setup_pa_daten asks. A condition holds when the level of the
	/// circuit it names is configured: CO1 for heating circuit 1, CO2 for heating circuit 2 and its
	/// outdoor sensor, CO4 for hot water, solar and external demand, CO9 for the heat meters. The
	/// device's plant tables are not available here: a plant preset records the plant and keeps
	/// the function blocks as they are.
	/// </summary>
	public partial class CObject5579_210
	{
		public CGlobals.tagKONFIGURATION conf = new CGlobals.tagKONFIGURATION();

		public int m_iUserLevel;

		public byte[] para_ebene_1_aktiv = new byte[CGlobals.PARAM_1_DATA];
		public byte[] para_ebene_2_aktiv = new byte[CGlobals.PARAM_2_DATA];
		public byte[] para_ebene_4_aktiv = new byte[CGlobals.PARAM_4_DATA];
		public byte[] para_ebene_5_aktiv = new byte[CGlobals.PARAM_5_DATA];
		public byte[] para_ebene_6_aktiv = new byte[CGlobals.PARAM_6_DATA];
		public byte[] para_ebene_9_aktiv = new byte[CGlobals.PARAM_9_DATA];

		/// <summary>
		/// Per level the function blocks that may be changed, one bit per block as in conf.info.
		/// </summary>
		private byte[][] m_state = Utility.CreateJaggedArray<byte[][]>(CGlobals.CONFIG_EBENEN, CGlobals.CONFIG_DATA);

		public CObject5579_210()
		{
			setup_co_daten();
		}

		/// <summary>
		/// Bit n of a bit field (bit 0 is the lowest bit of the first byte); a bit beyond the
		/// field is clear.
		/// </summary>
		public static bool getbit(int n, byte[] field)
		{
			return n >= 0 && n / 8 < field.Length && (field[n / 8] & (1 << (n % 8))) != 0;
		}

		public static void setbit(int n, ref byte[] field)
		{
			if (n >= 0 && n / 8 < field.Length)
				field[n / 8] |= (byte)(1 << (n % 8));
		}

		public static void resetbit(int n, ref byte[] field)
		{
			if (n >= 0 && n / 8 < field.Length)
				field[n / 8] &= (byte)~(1 << (n % 8));
		}

		private static void putbit(int n, ref byte[] field, bool value)
		{
			if (value)
				setbit(n, ref field);
			else
				resetbit(n, ref field);
		}

		/// <summary>
		/// Is function block nFB of level nCO configured?
		/// </summary>
		public bool GetInfo(int nCO, int nFB)
		{
			return getbit(nFB, conf.info[nCO]);
		}

		public int GetInfoInt(int nCO, int nFB)
		{
			return GetInfo(nCO, nFB) ? 1 : 0;
		}

		public void SetInfo(int nCO, int nFB, bool bValue)
		{
			putbit(nFB, ref conf.info[nCO], bValue);
		}

		/// <summary>
		/// May function block nFB of level nCO be changed?
		/// </summary>
		public bool GetState(int nCO, int nFB)
		{
			return getbit(nFB, m_state[nCO]);
		}

		/// <summary>
		/// Every function block of every level may be changed.
		/// </summary>
		public void setup_co_daten()
		{
			foreach (byte[] state in m_state)
				Utility.FillArray1<byte>(state, byte.MaxValue);
		}

		public bool GetPA1(int n) { return getbit(n, para_ebene_1_aktiv); }
		public bool GetPA2(int n) { return getbit(n, para_ebene_2_aktiv); }
		public bool GetPA4(int n) { return getbit(n, para_ebene_4_aktiv); }
		public bool GetPA5(int n) { return getbit(n, para_ebene_5_aktiv); }
		public void SetPA1(int n, bool b) { putbit(n, ref para_ebene_1_aktiv, b); }
		public void SetPA2(int n, bool b) { putbit(n, ref para_ebene_2_aktiv, b); }
		public void SetPA4(int n, bool b) { putbit(n, ref para_ebene_4_aktiv, b); }
		public void SetPA5(int n, bool b) { putbit(n, ref para_ebene_5_aktiv, b); }

		/// <summary>
		/// Is any function block of the level configured?
		/// </summary>
		private bool LevelConfigured(int nCO)
		{
			foreach (byte b in conf.info[nCO])
				if (b != 0)
					return true;
			return false;
		}

		private bool HK1() { return LevelConfigured(CGlobals.CO1); }
		private bool HK2() { return LevelConfigured(CGlobals.CO2); }
		private bool WW() { return LevelConfigured(CGlobals.CO4); }
		private bool WMZ() { return LevelConfigured(CGlobals.CO9); }

		public bool BedMitHeizungHK1() { return HK1(); }
		public bool BedMitHeizungAFHK1() { return HK1(); }
		public bool BedMitRadiatorheizungHK1() { return HK1(); }
		public bool BedMitRadiatorheizungAFO4PHK1() { return HK1(); }
		public bool BedFussbodenheizungHK1() { return HK1(); }
		public bool BedFussbodenheizungAFO4PHK1() { return HK1(); }
		public bool BedMit4PKennlHK1() { return HK1(); }
		public bool BedRueckl4PKennlHK1() { return HK1(); }
		public bool BedMitRuecklaufO4PHK1() { return HK1(); }
		public bool BedMitRuecklaufAFO4PHK1() { return HK1(); }
		public bool BedFestwertInPAHK1() { return HK1(); }
		public bool BedExtBedHK1() { return HK1(); }
		public bool BedMitFuehrungsumsch() { return HK1(); }
		public bool BedMitAF2() { return HK2(); }
		public bool BedFussbodenheizungHK2() { return HK2(); }
		public bool BedFussbodenheizungAFO4PHK2() { return HK2(); }
		public bool BedKeineFussbodenheizungHK2() { return !HK2(); }
		public bool BedKeineFussbodenheizungAFO4PHK2() { return !HK2(); }
		public bool BedMit4PKennlHK2() { return HK2(); }
		public bool BedMitRuecklaufAFO4PHK2() { return HK2(); }
		public bool BedFestwertInPAHK2() { return HK2(); }
		public bool BedSF1() { return WW(); }
		public bool BedMitSolar() { return WW(); }
		public bool BedWWLadetemp() { return WW(); }
		public bool BedWWLadungBeenden() { return WW(); }
		public bool BedWWRuecklaufbegr() { return WW(); }
		public bool Bed_BE_ExtBedarf() { return WW(); }
		public bool WWmitMischer() { return WW(); }
		public bool WWMischerRegeltSF1direct() { return WW(); }
		public bool WWDurchflussRegelung() { return WW(); }
		public bool Co4MitFb12(int nAnlage) { return GetInfo(CGlobals.CO4, CGlobals.F12); }
		public bool MitWMZ4PktErweiterung() { return WMZ(); }
		public bool MitWMZ4PktImpulse() { return WMZ(); }
		public bool MitWMZ4PktLeistung() { return WMZ(); }
		public bool WMZDifferenziert() { return WMZ(); }

		/// <summary>
		/// The way the plant works follows from its configuration; nothing is derived here.
		/// </summary>
		public void SetzeAnlagenFunktionsweise()
		{
		}

		/// <summary>
		/// The sensor items follow the configuration levels; they keep their values.
		/// </summary>
		public void UpdateFuehlerData(ref CDataManager dataMngr)
		{
		}

		/// <summary>
		/// The tree items follow the configuration levels; they keep their flags.
		/// </summary>
		public void UpdateTreeItems(ref CDataManager dataMngr)
		{
		}

		/// <summary>
		/// Records the preset plant as applied.
		/// </summary>
		private void AnlagenVorgabe(short nAnlage)
		{
			conf.anlagen_nummer = nAnlage;
			conf.anlagen_nummer_intern = nAnlage;
			conf.anlagen_nummer_vorherige = nAnlage;
		}

		public void anlagen_vorgabe_10() { AnlagenVorgabe(10); }
		public void anlagen_vorgabe_11() { AnlagenVorgabe(11); }
		public void anlagen_vorgabe_12() { AnlagenVorgabe(12); }
		public void anlagen_vorgabe_13() { AnlagenVorgabe(13); }
		public void anlagen_vorgabe_15() { AnlagenVorgabe(15); }
		public void anlagen_vorgabe_16() { AnlagenVorgabe(16); }
		public void anlagen_vorgabe_19() { AnlagenVorgabe(19); }
		public void anlagen_vorgabe_20() { AnlagenVorgabe(20); }
		public void anlagen_vorgabe_21() { AnlagenVorgabe(21); }
		public void anlagen_vorgabe_22() { AnlagenVorgabe(22); }
		public void anlagen_vorgabe_23() { AnlagenVorgabe(23); }
		public void anlagen_vorgabe_30() { AnlagenVorgabe(30); }
		public void anlagen_vorgabe_31() { AnlagenVorgabe(31); }
		public void anlagen_vorgabe_32() { AnlagenVorgabe(32); }
		public void anlagen_vorgabe_33() { AnlagenVorgabe(33); }
		public void anlagen_vorgabe_35() { AnlagenVorgabe(35); }
		public void anlagen_vorgabe_40() { AnlagenVorgabe(40); }
		public void anlagen_vorgabe_41() { AnlagenVorgabe(41); }
		public void anlagen_vorgabe_45() { AnlagenVorgabe(45); }
		public void anlagen_vorgabe_100() { AnlagenVorgabe(100); }
		public void anlagen_vorgabe_101() { AnlagenVorgabe(101); }
		public void anlagen_vorgabe_110() { AnlagenVorgabe(110); }
		public void anlagen_vorgabe_111() { AnlagenVorgabe(111); }
		public void anlagen_vorgabe_112() { AnlagenVorgabe(112); }
		public void anlagen_vorgabe_116() { AnlagenVorgabe(116); }
		public void anlagen_vorgabe_119() { AnlagenVorgabe(119); }
	}
}
