/*
 * Declares three enumerations with no explicit member values, so each member's number is its
 * position in the declaration. TAnlage5610 lists facility schemes, TKonfigurationsschalter holds a
 * two-state switch setting, and TRegel lists rules. The types share no state and have no methods,
 * so any order of use is fine.
 */
namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    /// <summary>
    /// this enumerator marks all facility schemes of the 5610
    /// </summary>
    public enum TAnlage5610
    {
        /// <summary>
        /// Numbering starts at zero, so Anlage_100 is 0 and the eighteen members run from 0 to 17;
        /// reordering or inserting members renumbers every member after that point wherever values
        /// are stored or compared as integers.
        /// </summary>
        Anlage_100,
        Anlage_101,
        Anlage_110,
        Anlage_111,
        Anlage_120,
        Anlage_160,
        Anlage_161,
        Anlage_162,
        Anlage_190,
        Anlage_191,
        Anlage_200,
        Anlage_210,
        Anlage_220,
        Anlage_350,
        Anlage_1100,
        Anlage_1190,
        Anlage_1191,
        /// <summary>
        /// Declared last, so it takes value 17, after Anlage_1191 at 16, even though its name would
        /// sort before Anlage_1190.
        /// </summary>
        Anlage_1120,
    }

    /// <summary>
    /// this enumerator marks all switch configurations which could be set
    /// </summary>
    public enum TKonfigurationsschalter
    {
        /// <summary>
        /// AUS is 0 and EIN is 1, so an unset or default-initialized value of this type reads as
        /// AUS.
        /// </summary>
        AUS,
        EIN,
    }

    /// <summary>
    /// this enumerator marks all rules in the system
    /// </summary>
    public enum TRegel
    {
        /// <summary>
        /// The sixty-three members are numbered 0 to 62 by position, starting with this one at 0.
        /// </summary>
        HK1_CO1_01_Raumtemperaturmessung,
        HK1_CO1_04_Außentemp_0_10V_an_UI1,
        HK1_CO1_06_Optimierung_Nach_Außentemp,
        HK1_CO1_07_Optimierung_Nach_Raumtemp,
        HK1_CO1_08_Optimierung_Nach_Aussen_und_Raumtemp,
        HK1_CO1_09_Kurzzeitadaption,
        HK1_CO1_10_Adaption,
        HK1_CO1_11_4Punkte_Kennlinie,
        HK1_CO1_13_Daempfung_AUF_Signal,
        HK1_CO1_15_Sollwertkorrektur_mittels_0_10V,
        HK1_CO1_16_Bedarfsverarbeitung_0_10V_an_UI1,
        HK1_CO1_17_Bedarfsverarbeitung_binaer,
        TWW_CO4_01_Speichersensor_S7,
        TWW_CO4_02_Speichersensor_S8_unten,
        TWW_CO4_03_SLP_erst_EIN_wenn_Ruecklauf_warm,
        TWW_CO4_06_Pumpenparallellauf,
        TWW_CO4_07_Zwischenheizen,
        TWW_CO4_08_Vorrang_durch_Inversregelung,
        TWW_CO4_09_Vorrang_durch_Absenkbetrieb,
        TWW_CO4_13_Daempfung_AUF_Signal,
        TWW_CO4_14_Thermische_Desinfektion,
        TWW_CO4_15_BA_waehrend_thermischer_Desinfektion_ein,
        TWW_CO4_17_Externer_Bedarf_hat_Prioritaet,
        TWW_CO4_19_Umschaltung_S7_S8_nach_Zeitprogramm,
        TWW_CO4_21_Freigabe_Regelkreis2_mittels_S8,
        HK1_CO5_04_Sommerbetrieb,
        HK1_CO5_05_Fallende_Aussentemperatur_verzoegern,
        HK1_CO5_06_Steigende_Aussentemperatur_verzoegern,
        HK1_CO5_07_Aussentemperatur_0_10V_an_UO1,
        HK1_CO5_09_Frostschutz_mit_hoechster_Prioritaet,
        HK1_CO5_18_Bedarfsanforderung_0_10V_an_UO1,
        HK1_PA1_Verzeichniss,
        HK1_PA1_01_Steigung_Vorlauf,
        HK1_PA1_02_Niveau_Vorlauf,
        HK1_PA1_03_Vorlaufsollwert_Tag,
        HK1_PA1_04_Vorlaufsollwert_Nacht,
        HK1_PA1_05_4_Punkte_Kennlinie,
        HK1_PA1_07_Maximale_Vorlauftemperatur,
        HK1_PA1_08_Nachtabsenkung_Vorlauf,
        HK1_PA1_09_Aussentemperatur_fuer_Dauer_Tagbetrieb,
        HK1_PA1_10_Min_Vorlauf_Sollwert_bei_aktiven_Bin_Bedarf,
        HK1_PA1_11_Steigung_Ruecklauf,
        HK1_PA1_12_Niveau_Ruecklauf,
        HK1_PA1_13_Fusspunkt_Ruecklauf,
        HK1_PA1_14_Maximale_Ruecklauftemperatur,
        HK1_PA1_15_Ueberhoehung_Sollwert_Vorregelkreis,
        TWW_PA4_05_Maximale_Ladetemperatur,
        TWW_PA4_07_Maximale_Ruecklauftemperatur,
        EXPERTE_CO9_02_Sommerbetrieb_nach_aktueller_Aussentemperatur,
        EXPERTE_PA9_20_Abgleich_Aussensensor,
        INF_HK1_SEN_02_Ruecklauftemperatur,
        INF_HK1_SEN_03_Raumtemperatur,
        INF_HK1_SEN_04_Aussentemperatur,
        /// <summary>
        /// Each _Kompakt variant is a separate member with its own value, the next index after its
        /// base member, not an alias of it.
        /// </summary>
        INF_HK1_SEN_04_Aussentemperatur_Kompakt,
        INF_HK1_SEN_05_Ruecklauftemperatur_Sekundaer,
        INF_TWW_SEN_01_Speichertemperatur,
        INF_TWW_SEN_01_Speichertemperatur_Kompakt,
        INF_TWW_SEN_02_SpeichertemperaturUnten,
        INF_TWW_SEN_03_Speicherladetemperatur,
        INF_TWW_SEN_06_Trinkwassertemperatur,
        INF_TWW_SEN_07_Tauscherladetemperatur,
        INF_TWW_SEN_08_Ruecklauftemperatur,
        /// <summary>
        /// Last member, value 62; appending new rules after it keeps every earlier value unchanged.
        /// </summary>
        INF_TWW_SEN_09_Vorlauftemperatur_Primaer,
    }
}
