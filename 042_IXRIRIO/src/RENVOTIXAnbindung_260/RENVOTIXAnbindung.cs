namespace IXRIRIO.RENVOTIXAnbindung_260
{
    #region Using Directives

    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.CoreDatabaseLogic;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.SdcMemoryModuleKT;
    using IXRIRIO.TroFileManager;
    using IXRIRIO.Trovis5573_TV4;
    using IXRIRIO.TurboDataSet;
    using IXRIRIO.TV4Interfaces;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml;
    using static TrovisDllGemeinsameKlassen.CommonFunctions;

    #endregion

    /// <summary>
    /// Keeps no instance state; the only shared state is the static id and SDC lists near the end.
    /// Reglerabbild is a struct passed by value, but its byte array is a reference, so every write
    /// through aDatentraegerabbild reaches the caller's image, while assigning a new array inside a
    /// method would not.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Diese Funktion wird einmalig aufgerufen, um Daten von der Regelung in ein Datenabbild zu lesen
        /// </summary>
        /// <param name="a_data">aktuell dargestellte Daten</param>
        /// <param name="Regler">Reglerabbild</param>
        /// <param name="dbSPPTabelle">Daten aus der XML Datenbank-Datei</param>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data,
			                                      Reglerabbild Regler,
			                                      Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// Parameterwerte auslesen
			ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
			// Verriegelungsdaten auslesen
			VerriegelungenAuslesen(a_data, Regler);
		}
        /// <summary>
		/// Diese Funktion generiert aus den Inhalten der angezeigten Daten ein Reglerabbild
		/// </summary>
		/// <param name="a_data">aktuell dargestellte Daten</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">Daten aus der XML Datenbank-Datei</param>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data,
			                                      Reglerabbild Regler,
			                                      Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
            // Erstmal alles löschen
            for (int i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
			{
				// Every byte starts as 0xff, so positions that no parameter writes keep that fill.
				// This must happen before the copy step, because the bit-field cases merge into
				// whatever byte is already there and a leftover value would show up in the
				// neighbouring bits.
				Regler.aDatentraegerabbild[i] = 0xff;
			}

			// Format des offline-Abbildes (FormatOffVal)
			Regler.aDatentraegerabbild[4] = 0;
			// Bytes 4 to 24 are zeroed instead of left at 0xff; the old-format writer sets single
			// bits in this range by ORing, which only works on a zero start, and this method
			// clears the same range, so both generators hand over identical starting bytes here.
			Regler.aDatentraegerabbild[5] = 0;
			Regler.aDatentraegerabbild[6] = 0;
			Regler.aDatentraegerabbild[7] = 0;
			Regler.aDatentraegerabbild[8] = 0;
			Regler.aDatentraegerabbild[9] = 0;
			Regler.aDatentraegerabbild[10] = 0;
			Regler.aDatentraegerabbild[11] = 0;
			Regler.aDatentraegerabbild[12] = 0;
			Regler.aDatentraegerabbild[13] = 0;
			Regler.aDatentraegerabbild[14] = 0;
			Regler.aDatentraegerabbild[15] = 0;
			Regler.aDatentraegerabbild[16] = 0;
			Regler.aDatentraegerabbild[17] = 0;
			Regler.aDatentraegerabbild[18] = 0;
			Regler.aDatentraegerabbild[19] = 0;
			Regler.aDatentraegerabbild[20] = 0;
			Regler.aDatentraegerabbild[21] = 0;
			Regler.aDatentraegerabbild[22] = 0;
			Regler.aDatentraegerabbild[23] = 0;
			Regler.aDatentraegerabbild[24] = 0;
			// Bytes 323 to 328 are cleared for the same reason as 4 to 24: the old-format writer
			// ORs bits into 323 to 325.
			Regler.aDatentraegerabbild[323] = 0;	// AA Input List
			Regler.aDatentraegerabbild[324] = 0;
			Regler.aDatentraegerabbild[325] = 0;
			Regler.aDatentraegerabbild[326] = 0;
			Regler.aDatentraegerabbild[327] = 0;
			Regler.aDatentraegerabbild[328] = 0;

			// Protocol table 0 of the first item's main table supplies the communication
			// parameters, so a_data must hold at least one item and that table must exist;
			// otherwise an exception leaves this method with the image only filled and zeroed.
			var communicationParameters = a_data[0].database.currentMainTable.sdcProtcolTables[0];
			// The null-coalescing operator binds looser than +, so .xml is appended only to the
			// fallback: DatabaseFilename is used as it is when present, otherwise DatabaseFile X
			// becomes X.xml, and when both are missing the name is just .xml.
			string device = communicationParameters.getCommunicationParameterValue("DatabaseFilename") ?? communicationParameters.getCommunicationParameterValue("DatabaseFile") + ".xml";
			// The Topic value selects which device entry of the XML file is used by the lookups
			// below.
			string topic = communicationParameters.getCommunicationParameterValue("Topic");

			XmlDocument xmlDoc = new XmlDocument();
			// The file is read from the parent of the module directory, e.g. module directory M
			// and name d.xml give M/../d.xml; a missing or malformed file throws out of this
			// method before any parameter is copied.
			xmlDoc.Load((a_data[0].database.getAdditionalValue("ModuleDirectory")).ToString() + "/../" + device);
			// xmlDarstellung auf RootItem positionieren
			XmlNode xmlNode = xmlDoc.DocumentElement;
			// xmlDarstellung des ausgewählten device auf den Geräterootknoten positionieren
			var node = xmlNode.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", topic));
			// Geraeterootknoten auf den Tabellernnode positionieren
			var node1 = node.SelectSingleNode("./Tabelle");
			// Tabellenname aus dem Constants-xml holen
			var node2 = xmlNode.SelectSingleNode(string.Format("descendant::{0}[ID='{1}']", node1.InnerXml, 130));
			// Three lookups lead to a byte offset: the Geraeteliste element whose Topic child
			// equals the topic, its Tabelle child whose text names an element type, and the
			// element of that type anywhere in the file whose ID child is 130; its Position child
			// is the offset. A lookup that finds nothing returns null and the next member access
			// throws NullReferenceException.
			string str3 = node2.SelectSingleNode("./Position").InnerXml;
			// int.Parse throws on a non-numeric Position; the offset must leave room for two bytes
			// inside the image.
			int nPos  = int.Parse(str3);

			// Parameter 130 of the current parameter table is stored as an unsigned 16-bit number;
			// a value below 0 or above 65535 makes Convert throw OverflowException.
			ushort value = System.Convert.ToUInt16(((ITreeItem) a_data[0].database.currentParameterTable.parameters[130]).intValue);
			byte[] valueBytes = BitConverter.GetBytes(value);
			// GetBytes(ushort) returns two bytes in the machine's byte order, low byte first on
			// little-endian hardware, so 0x1234 lands as 0x34 at nPos and 0x12 at nPos+1, the same
			// order the reader's BitConverter calls expect.
			Array.Copy(valueBytes, 0, Regler.aDatentraegerabbild, nPos, 2);   // Auf das Abbild der bestückten Zeitprogramme und Verriegelungen kopieren

            // Runs after the write above, so a table entry whose position overlaps those two bytes
            // overwrites them.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
		}

        /// <summary>
		/// Diese Funktion generiert aus den Inhalten der angezeigten Daten ein Reglerabbild für das alte Format
		/// </summary>
		/// <param name="a_data">aktuell dargestellte Daten</param>
		/// <param name="Olda_data">alte Daten beim Laden</param>
		/// <param name="liEditierteWerteLautDatei">bearbeitete Werte aus der Datei</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">Daten aus der XML Datenbank-Datei</param>
		public static void AltesReglerAbbildGenerieren(IList<ITreeItem>      a_data,
                                                       List<ParameterEntry>  Olda_data,
                                                       List<string>          liEditierteWerteLautDatei,
                                                       Reglerabbild          Regler,
                                                       Dictionary<string,DB_ENTRY> dbSPPTabelle)
		{
            // Erstmal alles löschen
            for (int i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                // Same 0xff fill as the new-format generator; the old-format copy step relies on
                // it for every byte it does not touch.
                Regler.aDatentraegerabbild[i] = 0xff;
            }


            // Format des offline-Abbildes (FormatOffVal)
            Regler.aDatentraegerabbild[4] = 0;
            // Zeroing bytes 4 to 24 is required here: ParameterWerteInAltesReglerabbildKopieren
            // ORs one bit per id into bytes 4-6, 7-9, 10-12, 13-15, 16-18, 19-21 and 22-24, and
            // ORing into 0xff would leave every bit set whatever the value.
            Regler.aDatentraegerabbild[5] = 0;
            Regler.aDatentraegerabbild[6] = 0;
            Regler.aDatentraegerabbild[7] = 0;
            Regler.aDatentraegerabbild[8] = 0;
            Regler.aDatentraegerabbild[9] = 0;
            Regler.aDatentraegerabbild[10] = 0;
            Regler.aDatentraegerabbild[11] = 0;
            Regler.aDatentraegerabbild[12] = 0;
            Regler.aDatentraegerabbild[13] = 0;
            Regler.aDatentraegerabbild[14] = 0;
            Regler.aDatentraegerabbild[15] = 0;
            Regler.aDatentraegerabbild[16] = 0;
            Regler.aDatentraegerabbild[17] = 0;
            Regler.aDatentraegerabbild[18] = 0;
            Regler.aDatentraegerabbild[19] = 0;
            Regler.aDatentraegerabbild[20] = 0;
            Regler.aDatentraegerabbild[21] = 0;
            Regler.aDatentraegerabbild[22] = 0;
            Regler.aDatentraegerabbild[23] = 0;
            Regler.aDatentraegerabbild[24] = 0;
            // Bytes 323 to 325 receive the ORed bits for ids 2413 to 2435; 326 to 328 are cleared
            // too.
            Regler.aDatentraegerabbild[323] = 0;    // AA Input List
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;

            // Unlike the new-format path, no XML file is read and no position-130 value is
            // written; every byte beyond the fill comes from the old parameter list.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }

        /// <summary>
		/// Diese Funktion liest die Parameter aus einem Reglerabbild aus
		/// </summary>
		/// <param name="a_data">aktuell dargestellte Daten</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">Daten aus der XML Datenbank-Datei</param>
		public static void ParameterWerteAuslesen(IList<ITreeItem> a_data,
                                                  Reglerabbild Regler,
                                                  Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // -1 means no SDC number is known for the current item; the loop recomputes it for
            // every item.
            int nSDCId = -1;
            // The cast throws InvalidCastException if the database is not a CBaseDatabase, and
            // a_data must not be empty.
            CBaseDatabase baseDatabase = (CBaseDatabase)a_data[0].database;
            bool bDatensatzvorhanden = false;
            Dictionary<int, string> dcConvertedParameters = null;

            // -1 means no protocol is selected; the method then returns before touching any item
            // value.
            if (baseDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // parameters is read only to decide whether the conversion map is fetched.
            IDictionary<int, IBaseParameter> parameters = baseDatabase.versionTableInternal.currentParameterTable.parameters;
            // The as cast yields null when the OperatingMode value is not an IOperatingMode, and
            // getAction then throws NullReferenceException out of the method, since this happens
            // outside the per-item try.
            TTV4Action action = (baseDatabase.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            if (parameters != null && action == TTV4Action.Convert)  // Um ggf. neue SDCs für einen RENVOTIX2xxx schreiben zu können
            {
                // In Convert mode the map stored in the AppDomain under convertParameters links
                // parameter ids to target SDC numbers held as strings; if no such data exists or
                // it has another type, the map stays null and only the items' own SDCs are used.
                dcConvertedParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            // Set before the loop and not changed afterwards, so the check inside the loop lets
            // every parameter through.
            bDatensatzvorhanden = true;

            // Each item gets its own try block: any exception, such as a missing table key or a
            // position past the image end, leaves that item's value as it was and moves on. Items
            // that are not IBaseParameter, such as directories and marker items, are skipped.
            for (int k = 0; k < a_data.Count; k++)
            {
                try
                {
                    if (a_data[k] is IBaseParameter)
                    {
                        int id = ((IBaseParameter)a_data[k]).id;
                        // communicationItem holds the SDC number as text, so 120 becomes 120; a
                        // null item yields -1, and text that is not a number throws and skips the
                        // item.
                        nSDCId = ((ITreeItem)(a_data[k] as IBaseParameter)).communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[k] as IBaseParameter)).communicationItem) : -1;
                        // The conversion map is a fallback used only when the item has no SDC of
                        // its own; a null value in the map is ignored.
                        if (nSDCId == -1 && dcConvertedParameters != null && dcConvertedParameters.ContainsKey(id) && dcConvertedParameters[id] != null)
                        {
                            // The target SDC from the map decides the table entry, so in Convert
                            // mode a parameter is decoded from the position and type of that
                            // target SDC.
                            nSDCId = Convert.ToInt32(dcConvertedParameters[id]); // Ziel-Parameter auslesen
                        }

                        if (bDatensatzvorhanden)
                        {
                            if ((nSDCId != -1) || (a_data[k].communicationItem != null))
                            {
                                DB_ENTRY dbData;
                                // Both branches return the table entry for an SDC;
                                // Utility.GetXMLData takes the number directly, while the local
                                // GetXMLData converts the item's communicationItem first and
                                // throws KeyNotFoundException for an unknown key.
                                if (nSDCId != -1)
                                {
                                    dbData = Utility.GetXMLData(nSDCId, dbSPPTabelle);
                                }
                                else
                                {
                                    dbData = GetXMLData(a_data[k], dbSPPTabelle);
                                }
                                // strType is the numeric value of a DataType member written as
                                // text; an unknown number still casts but matches no case below,
                                // so the item keeps its value.
                                DataType nDatentyp = (DataType)Int32.Parse(dbData.strType);

                                int nStelleEinesBytes = 0;
                                int nStelle = 0;
                                int stelleMasked = 0;
                                int tmpMasked = 0;
                                int tmp = 0;
                                int tmpDay = 0;
                                double fVal = 0;
                                // nDateLow is replaced only for ErrMsgCodeFrom2Reg, where it is
                                // the position of the second word; the other types do not read it.
                                int nDateLow = 99999;

                                // strSubType means different things per type: for Text and
                                // ByteArray a byte length, for ByteWMZ1ModeOrTariff a selector
                                // where 1 picks the low seven bits, for ErrMsgCodeFrom2Reg a bit
                                // number and a second position joined by a comma, and for the rest
                                // a bit number turned into a mask. An empty subtype leaves all of
                                // these at zero.
                                if (dbData.strSubType != "")
                                {
                                    if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                    {
                                        nStelleEinesBytes = int.Parse(dbData.strSubType);
                                    }
                                    else
                                    {
                                        if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                        {
                                            tmpDay = int.Parse(dbData.strSubType);
                                        }
                                        else
                                        {
                                            if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                            {
                                                // The comma index doubles as the split point:
                                                // subtype 3,120 gives comma index 1, nDateLow 120,
                                                // nStelle 3 and mask 0x08. Without a comma IndexOf
                                                // returns -1, Substring(0, -1) throws and the item
                                                // is skipped.
                                                nStelleEinesBytes = dbData.strSubType.IndexOf(',');
                                                nDateLow = int.Parse(dbData.strSubType.Substring(nStelleEinesBytes + 1));
                                                nStelle = int.Parse(dbData.strSubType.Substring(0, nStelleEinesBytes));
                                                stelleMasked = (1 << nStelle);
                                            }
                                            else
                                            {
                                                nStelle = int.Parse(dbData.strSubType);
                                                // Bit numbers above 7 are allowed because the bit
                                                // cases work on a 16-bit word: 10 gives mask 0x400,
                                                // which addresses bit 2 of the byte after nPos.
                                                stelleMasked = (1 << nStelle);
                                            }
                                        }
                                    }
                                }

                                int nInWert = 0;
                                switch (nDatentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        // Byte and ByteNoOffset are decoded the same way: the raw
                                        // byte becomes a decimal string, so the 0xff fill reads as
                                        // 255.
                                        a_data[k].Value = (Regler.aDatentraegerabbild[dbData.nPos]).ToString();
                                        break;
                                    case DataType.BitsInByte:
                                        // Reads two bytes low-first from nPos and nPos+1, masks
                                        // one bit and shifts it down, so the result is 0 or 1;
                                        // e.g. nStelle 9 with bytes 0x00 0x02 gives (0x0200 &
                                        // 0x0200) >> 9 = 1. nPos+1 must lie inside the array even
                                        // when the bit is in the first byte.
                                        nInWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbData.nPos) & stelleMasked) >> nStelle;
                                        a_data[k].Value = nInWert.ToString();
                                        break;

                                    case DataType.ErrMsgCodeFrom2Reg:
                                        nInWert = 0;
                                        // The same bit is read from two words, the one at nPos and
                                        // the one at nDateLow.
                                        tmp = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbData.nPos) & stelleMasked) >> nStelle;
                                        tmpMasked = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nDateLow) & stelleMasked) >> nStelle;

                                        // The pair decodes to three values: a second bit of 0
                                        // gives 2 whatever the first bit is, otherwise the first
                                        // bit is the value, so (1,1) gives 1 and (0,1) gives 0.
                                        // The writers encode 2, 1 and 0 back as (0,0), (1,1) and
                                        // (0,1).
                                        if (tmpMasked == 0x00)
                                        {
                                            nInWert = 2;
                                        }
                                        else
                                        {
                                            nInWert = tmp;
                                        }

                                        a_data[k].Value = nInWert.ToString();
                                        break;

                                    case DataType.ByteWMZ1ModeOrTariff:
                                        if (tmpDay == 1)
                                        {
                                            // Selector 1 returns the low seven bits, any other
                                            // selector the top bit in place, so byte 0xC5 reads as
                                            // 69 with selector 1 and as 128, not 1, otherwise.
                                            a_data[k].Value = (Regler.aDatentraegerabbild[dbData.nPos] & 0x7f).ToString();    // Der Wert wird nur in der einfachen Range verwendet. Die optimale Startzeit braucht nur 0x7F
                                        }
                                        else
                                        {
                                            a_data[k].Value = (Regler.aDatentraegerabbild[dbData.nPos] & 0x80).ToString();
                                        }
                                        break;

                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // Unsigned 16 bits, low byte first, so bytes 0x34 0x12
                                        // give 4660 and the 0xff fill gives 65535.
                                        nInWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbData.nPos);
                                        a_data[k].Value = nInWert.ToString();
                                        break;
                                    case DataType.ByteTemp:
                                        tmp = Regler.aDatentraegerabbild[dbData.nPos];
                                        // Bytes 0 to 234 map to -30 to 204 by subtracting 30;
                                        // bytes 235 to 255 map to -50 to -30 by subtracting 285.
                                        // The writers invert this: values from -30 to 204 add 30,
                                        // all others add 285, so -40 becomes 245 and reads back as
                                        // -40.
                                        nInWert = (0 <= tmp) && (tmp <= 234) ? tmp - 30 : tmp - 285;
                                        a_data[k].Value = nInWert.ToString();
                                        break;
                                    case DataType.ByteRoomRef:
                                        // The byte counts half steps, so 41 gives 20.5; ToString
                                        // uses the current culture, so the decimal separator may
                                        // be a comma.
                                        fVal = Regler.aDatentraegerabbild[dbData.nPos] / 2.0;
                                        a_data[k].Value = fVal.ToString();
                                        break;
                                    case DataType.DayOfYear:
                                        // High byte is the month and low byte the day, e.g. 0x0305
                                        // is month 3, day 5, which SetDayOfYear turns into 64, or
                                        // 65 in a leap year, because it uses the current year's
                                        // month lengths.
                                        tmp = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbData.nPos);
                                        var strDate = "";
                                        SetDayOfYear((tmp >> 8) & 0xff, tmp & 0xff, ref strDate);
                                        a_data[k].Value = strDate;
                                        break;

                                    case DataType.Text:
                                        // Reads exactly nStelleEinesBytes bytes and trims NUL
                                        // characters at both ends; bytes above 0x7F, such as the
                                        // 0xff fill, decode as ? in ASCII.
                                        string str = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbData.nPos, nStelleEinesBytes).Trim('\0');
                                        a_data[k].Value = str;
                                        break;
                                    case DataType.ByteArray: // TROVIS-2620: Darstellung der MAC als ein String und nicht als 6 einzelne Fragmente
                                        // Each byte becomes two uppercase hex digits looked up by
                                        // nibble in HEX_TABLE, so bytes 0x00 0x1A give 001A and
                                        // the string has twice as many characters as there are
                                        // bytes.
                                        StringBuilder dbName = new StringBuilder(nStelleEinesBytes * 2);

                                        for (int i = 0; i < nStelleEinesBytes; i++)
                                        {
                                            byte b = Regler.aDatentraegerabbild[i + dbData.nPos];
                                            dbName.Append(HEX_TABLE[b >> 4]);
                                            dbName.Append(HEX_TABLE[b & 0x0F]);
                                        }

                                        a_data[k].Value = dbName.ToString();
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
		/// Diese Funktion schreibt die Parameter in ein Reglerabbild
		/// </summary>
		/// <param name="a_data">aktuell dargestellte Daten</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">Daten aus der XML Datenbank-Datei</param>
		public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data,
                                                                Reglerabbild Regler,
                                                                Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Starts as the item being processed and may be swapped below for another item sharing
            // its SDC, whose value is then written instead.
            IBaseParameter paramToBeCopied;
            // One row per entry of aDoppelteSDCEintraegeMitAndererRange: column 0 becomes 1 once
            // an item with that SDC has been seen, column 1 holds that first item's index in
            // a_data. All rows start at 0, which is why column 0, not the index, marks the first
            // sighting.
            int[,] arrLeitparameterUeberpruefen = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            IOperatingMode iOpMode = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            // The action is read before the protocol check and used only in the byte overflow case
            // further down.
            TTV4Action action = iOpMode.getAction(); // Es muss für RENVOTIX2 die SDCs für andere Range angepasst werden

            // No protocol selected: nothing is copied and the image keeps what the caller
            // prepared.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // Items are handled in list order, which matters twice below: the first item with a
            // listed SDC becomes the reference value, and a value changed on another item reaches
            // the image only if that item is processed later.
            for (int k = 0; k < a_data.Count; k++)
            {
                try
                {
                    if (a_data[k] is IBaseParameter)
                    {
                        if (a_data[k].communicationItem != null)
                        {
                            DB_ENTRY dbn = new DB_ENTRY();
                            // A key missing from the table throws KeyNotFoundException, which the
                            // per-item catch swallows, so the item is not written.
                            dbn = GetXMLData(a_data[k], dbSPPTabelle);
                            // The SDC is needed as an int to compare it with the duplicate lists.
                            int nSDCNumber = int.Parse(a_data[k].communicationItem);
                            // Starts true and is cleared only by the duplicate check below.
                            bool bCopyToRegler = true;
                            DataType nDatentyp = (DataType)Int32.Parse(dbn.strType);

                            int nStelleEinesBytes = 0;
                            int nStelle = 0;
                            int stelleMasked = 0;
                            int tmpDay = 0;
                            double fVal = 0;
                            int nDateLow = 99999;

                            // Subtype parsing is the same as in ParameterWerteAuslesen, so both
                            // directions agree on byte lengths, bit numbers and the second
                            // position.
                            if (dbn.strSubType != "")
                            {
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nStelleEinesBytes = int.Parse(dbn.strSubType);
                                }
                                else
                                {
                                    if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        tmpDay = int.Parse(dbn.strSubType);
                                    }
                                    else
                                    {
                                        if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                        {
                                            nStelleEinesBytes = dbn.strSubType.IndexOf(',');
                                            nDateLow = int.Parse(dbn.strSubType.Substring(nStelleEinesBytes + 1));
                                            nStelle = int.Parse(dbn.strSubType.Substring(0, nStelleEinesBytes));
                                            stelleMasked = (1 << nStelle);
                                        }
                                        else
                                        {
                                            nStelle = int.Parse(dbn.strSubType);
                                            stelleMasked = (1 << nStelle);
                                        }
                                    }
                                }
                            }

                            byte bVal = 0;
                            paramToBeCopied = (IBaseParameter)a_data[k];

                            // Hier muss für RENVOTIX2xxx die SDCs umgerechnet gelegt werden. Ansonsten ändert sich der Wert des Parameters in einer anderen Range und wird dann auf die Herstellkalibrierung beim Schreiben gesetzt
                            if (bCopyToRegler == true) // Nur für die RENVOTIX2xxx die doppelte Parameter raushauen
                            {
                                // Only items whose hide or visible flag is set take part in the
                                // duplicate check; other items with a listed SDC are written like
                                // any other.
                                if (((a_data[k].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide) ||
                                        (a_data[k].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                                {
                                    for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                    {
                                        // First sighting of a listed SDC: the item's index is
                                        // stored and nothing is written for it. Later sightings
                                        // are written after their values are reconciled with that
                                        // first item, e.g. with SDC 9 on items 40 and 75, item 40
                                        // is recorded and skipped and item 75 is written.
                                        if (nSDCNumber == aDoppelteSDCEintraegeMitAndererRange[i])
                                        {
                                            bCopyToRegler = false;
                                            if (arrLeitparameterUeberpruefen[i, 0] == 0) // Initalisierung des Arrays
                                            {
                                                arrLeitparameterUeberpruefen[i, 0] = 1;
                                                arrLeitparameterUeberpruefen[i, 1] = k;
                                            }
                                            else // Überprüfung des Leitparameters auf Gleichheit
                                            {
                                                bCopyToRegler = true;
                                                // Auf Gleichheit
                                                if (a_data[k].intValue == a_data[arrLeitparameterUeberpruefen[i, 1]].intValue)
                                                {
                                                    // Nichts machen
                                                }
                                                else
                                                {
                                                    // When the later item still holds its default value
                                                    // it takes over the first item's value, unless its
                                                    // SDC is also in
                                                    // aDoppelteSDCEintraegeOhneAndererRange;
                                                    // defaultValue must convert to an int, or the catch
                                                    // skips the item.
                                                    if (a_data[k].intValue == System.Convert.ToInt32(a_data[k].defaultValue))
                                                    {
                                                        // Beim Default-Wert den Wert des Leitparameters übernehmen
                                                        if (!aDoppelteSDCEintraegeOhneAndererRange.Contains(nSDCNumber))
                                                            a_data[k].intValue = a_data[arrLeitparameterUeberpruefen[i, 1]].intValue;
                                                    }
                                                    else // Bei einigen Parameter musste man die Werte auf den Leitparameter nachziehen
                                                    {
                                                        // Otherwise, for SDCs in the second list, the value
                                                        // moves the other way, from this item to the first
                                                        // one, and only while the first one is not visible.
                                                        if (aDoppelteSDCEintraegeOhneAndererRange.Contains(nSDCNumber))
                                                        {
                                                            if ((a_data[arrLeitparameterUeberpruefen[i, 1]].parameterFlags & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible)
                                                                a_data[arrLeitparameterUeberpruefen[i, 1]].Value = a_data[k].Value;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // bVal is reset so that the overflow catch below writes 0 whenever it
                            // does not compute another byte.
                            bVal = 0;

                            if (bCopyToRegler == true) // Nur Werte auf die RENVOTIX2xxx schreiben(andere Range = andere SDCs als bei RENVOTIX pneu)
                            {
                                // Bei mehrfach belegten SDCs den abweichenden Parameter übernehmen
                                if (aDoppelteSDCEintraegeMitAndererRange.Contains(nSDCNumber) || aDoppelteSDCEintraegeOhneAndererRange.Contains(nSDCNumber))
                                {
                                    // For SDCs in either list, all parameters with the same
                                    // communicationItem text are gathered; when there are several
                                    // and some hold a different value, the first of those with any
                                    // flag other than FlagHide is written in place of the current
                                    // item. First throws when none qualifies, and the empty catch
                                    // keeps the current item. E.g. hidden A holding 5 and visible
                                    // B holding 7 on one SDC: processing A writes 7.
                                    IEnumerable<ITreeItem> enuGleicheSDC = from item in a_data
                                                                           where (item is IBaseParameter) && ((ITreeItem)(item as IBaseParameter)).communicationItem == ((ITreeItem)paramToBeCopied).communicationItem
                                                                           select item;

                                    if (enuGleicheSDC.Count() > 1)
                                    {
                                        IEnumerable<ITreeItem> enuAbweichend = from item in enuGleicheSDC
                                                                               where ((ITreeItem)(item as IBaseParameter)).Value != ((ITreeItem)paramToBeCopied).Value
                                                                               select item;

                                        if (enuAbweichend.Count() > 0)
                                        {
                                            IEnumerable<ITreeItem> enuMitFlags = from item in enuAbweichend
                                                                                 where (item.parameterFlags & ~TParameterFlags.FlagHide) != 0
                                                                                 select item;
                                            try
                                            {
                                                paramToBeCopied = (IBaseParameter)enuMitFlags.First();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }

                                // From here on every value comes from itemToBeCopied, which may be
                                // another item than a_data[k].
                                ITreeItem itemToBeCopied = (ITreeItem)paramToBeCopied;

                                switch (nDatentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        try
                                        {
                                            // Convert.ToByte throws OverflowException for values
                                            // outside 0 to 255, which the catch below handles.
                                            bVal = System.Convert.ToByte(itemToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[dbn.nPos] = bVal;
                                        }
                                        catch (OverflowException)
                                        {
                                            // SWT-3608 R_ResponseBegin bzw. R_ResponseEnd auf 4095
                                            if (action == TTV4Action.LoadFile && paramToBeCopied.id == 6 && itemToBeCopied.intValue > 255)
                                            {
                                                // Only when loading a file, for parameter id 6 with
                                                // a value above 255, is the value split: the low
                                                // byte goes to this position and the rest to the
                                                // item with id 8. From 4096 up the rest is taken
                                                // from bit 12 on, e.g. 5000 (0x1388) writes 0x88 and
                                                // passes 1; below that from bit 8 on, e.g. 4095
                                                // writes 0xFF and passes 15. Every other overflow
                                                // writes 0.
                                                int byResponseTime = 0;
                                                if (itemToBeCopied.intValue >= 4096)
                                                {
                                                    bVal = Convert.ToByte(itemToBeCopied.intValue & 0xFF);
                                                    byResponseTime = (itemToBeCopied.intValue & ~0x0FFF) >> 12;
                                                }
                                                else
                                                {
                                                    bVal = System.Convert.ToByte(itemToBeCopied.intValue & 0xFF);
                                                    byResponseTime = (itemToBeCopied.intValue & ~0xFF) >> 8;
                                                }

                                                IEnumerable<ITreeItem> enuTrendprognose = from item in a_data
                                                                                          where (item is IBaseParameter) && (item as IBaseParameter).id == 8
                                                                                          select item;

                                                if (enuTrendprognose.Count() > 0)
                                                {
                                                    // Changes the displayed item with id 8; its new
                                                    // value reaches the image only if that item comes
                                                    // later in a_data than the one being processed.
                                                    enuTrendprognose.First().intValue = byResponseTime;
                                                }
                                            }
                                            Regler.aDatentraegerabbild[dbn.nPos] = bVal;
                                        }
                                        break;

                                    case DataType.BitsInByte:
                                        // Bits 8 to 15 span two bytes: the word at nPos is read
                                        // low byte first, the bit is cleared and the new value
                                        // shifted in, then both bytes are written back, e.g.
                                        // nStelle 10 and value 1 on bytes 0xFF 0x00 give 0xFF
                                        // 0x04.
                                        if (nStelle > 7)
                                        {
                                            int nInWert = 0;
                                            bVal = System.Convert.ToByte(itemToBeCopied.intValue);
                                            nInWert = Regler.aDatentraegerabbild[dbn.nPos];
                                            nInWert += Regler.aDatentraegerabbild[dbn.nPos + 1] << 8;
                                            nInWert = nInWert & (~stelleMasked);
                                            nInWert = nInWert | ((int)bVal << nStelle);
                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(nInWert);
                                            Regler.aDatentraegerabbild[dbn.nPos + 1] = (byte)(nInWert >> 8);
                                        }
                                        else
                                        {
                                            // Bits 0 to 7 stay within one byte: the bit is cleared
                                            // with the inverted mask and the value ORed in at its
                                            // place, so the other bits of the byte are kept.
                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] & (~stelleMasked));
                                            bVal = System.Convert.ToByte(itemToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] | ((int)bVal << nStelle));
                                        }
                                        break;

                                    case DataType.ErrMsgCodeFrom2Reg:
                                        int nHelp1 = 0;
                                        int nHelp2 = 0;

                                        // Value 2 encodes as (0,0), 1 as (1,1) and 0 as (0,1),
                                        // matching the reader; any other value below 256 also
                                        // leaves (0,0).
                                        if (System.Convert.ToByte(itemToBeCopied.intValue) == 2)
                                        {
                                            nHelp1 = 0;
                                            nHelp2 = 0;
                                        }
                                        if (System.Convert.ToByte(itemToBeCopied.intValue) == 1)
                                        {
                                            nHelp1 = 1;
                                            nHelp2 = 1;
                                        }
                                        if (System.Convert.ToByte(itemToBeCopied.intValue) == 0)
                                        {
                                            nHelp1 = 0;
                                            nHelp2 = 1;
                                        }

                                        // For bits above 7 both words, at nPos and at nDateLow,
                                        // are updated as 16-bit values, low byte first.
                                        if (nStelle > 7)
                                        {
                                            int nInWert = 0;

                                            nInWert = Regler.aDatentraegerabbild[dbn.nPos];
                                            nInWert += Regler.aDatentraegerabbild[dbn.nPos + 1] << 8;
                                            int nInWert2 = 0;
                                            nInWert2 = Regler.aDatentraegerabbild[nDateLow];
                                            nInWert2 += Regler.aDatentraegerabbild[nDateLow + 1] << 8;

                                            nInWert = nInWert & (~stelleMasked);
                                            nInWert2 = nInWert2 & (~stelleMasked);

                                            nInWert = nInWert | (nHelp1 << nStelle);
                                            nInWert2 = nInWert2 | (nHelp2 << nStelle);

                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(nInWert);
                                            Regler.aDatentraegerabbild[dbn.nPos + 1] = (byte)(nInWert >> 8);
                                            Regler.aDatentraegerabbild[nDateLow] = (byte)(nInWert2);
                                            Regler.aDatentraegerabbild[nDateLow + 1] = (byte)(nInWert2 >> 8);
                                        }
                                        else
                                        {
                                            // For bits 0 to 7 only the single bytes at nPos and
                                            // nDateLow change.
                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] & (~stelleMasked));
                                            Regler.aDatentraegerabbild[nDateLow] = (byte)(Regler.aDatentraegerabbild[nDateLow] & (~stelleMasked));

                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] | (nHelp1 << nStelle));
                                            Regler.aDatentraegerabbild[nDateLow] = (byte)(Regler.aDatentraegerabbild[nDateLow] | (nHelp2 << nStelle));
                                        }

                                        break;

                                    case DataType.ByteWMZ1ModeOrTariff:
                                        if (tmpDay == 1)
                                        {
                                            // Selector 1 keeps the top bit and ORs the value into
                                            // the rest, so byte 0x80 with value 69 becomes 0xC5;
                                            // the other selector keeps the low seven bits and ORs
                                            // the value, which the reader reports back as 0 or
                                            // 128.
                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] & 0x80);
                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] | System.Convert.ToByte(itemToBeCopied.intValue));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] & 0x7f);
                                            Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] | System.Convert.ToByte(itemToBeCopied.intValue));
                                        }
                                        break;

                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // The value must be 0 to 65535. nWert is an int, so
                                        // GetBytes yields four bytes; only the first two are
                                        // copied, which on little-endian hardware are the low
                                        // word, e.g. 4660 gives 0x34 0x12.
                                        int nWert = System.Convert.ToUInt16(itemToBeCopied.intValue);
                                        byte[] valueBytes = BitConverter.GetBytes(nWert);
                                        Array.Copy(valueBytes, 0, Regler.aDatentraegerabbild, dbn.nPos, 2);
                                        break;
                                    case DataType.ByteTemp:
                                        int nTemperaturWert = System.Convert.ToInt16(itemToBeCopied.intValue);
                                        // Inverse of the reader's mapping: -30 to 204 add 30,
                                        // anything else adds 285, so -50 gives 235; a result
                                        // outside 0 to 255, such as 205 giving 490, makes ToByte
                                        // throw and the byte keeps its previous content.
                                        int nWert1 = !((-30 <= nTemperaturWert) && (nTemperaturWert <= 204)) ? nTemperaturWert + 285 : nTemperaturWert + 30;
                                        Regler.aDatentraegerabbild[dbn.nPos] = System.Convert.ToByte(nWert1);
                                        break;
                                    case DataType.ByteRoomRef:
                                        fVal = itemToBeCopied.doubleValue;
                                        // Stored in half steps with the fraction cut off, so 20.5
                                        // gives 41 and 20.7 gives 41 as well.
                                        nWert1 = (int)(fVal * 2);
                                        Regler.aDatentraegerabbild[dbn.nPos] = System.Convert.ToByte(nWert1);
                                        break;
                                    case DataType.DayOfYear:
                                        // GetDate turns the day of year into month in the high
                                        // byte and day in the low byte; the first two of the int's
                                        // four bytes are copied, e.g. 64 becomes 0x0305, stored as
                                        // 0x05 0x03 on little-endian hardware.
                                        nWert1 = GetDate(itemToBeCopied.Value);
                                        byte[] dateBytes = BitConverter.GetBytes(nWert1);
                                        Array.Copy(dateBytes, 0, Regler.aDatentraegerabbild, dbn.nPos, 2);
                                        break;
                                    case DataType.Text:
                                        // The string is ASCII-encoded, with characters outside
                                        // ASCII becoming ?, and exactly nStelleEinesBytes bytes
                                        // are written: shorter text is padded with 0 bytes, longer
                                        // text is cut.
                                        byte[] res = System.Text.Encoding.ASCII.GetBytes(itemToBeCopied.Value);
                                        for (int i = 0; i < nStelleEinesBytes; i++) Regler.aDatentraegerabbild[dbn.nPos + i] = (i < res.Length) ? res[i] : (byte)0;
                                        break;
                                    case DataType.ByteArray: // TROVIS-2620: MAC ist als String abgelegt und wird in Bytes gespeichert
                                        // The hex string is padded on the right with 0 to two
                                        // digits per byte and parsed pair by pair, so with six
                                        // bytes 001A2B becomes 00 1A 2B 00 00 00; digits beyond
                                        // that length are ignored. A pair that is not hex throws
                                        // after the earlier bytes were already written.
                                        int length = itemToBeCopied.Value.Length;
                                        string hex = itemToBeCopied.Value;

                                        for (int i = length; i < nStelleEinesBytes * 2; i++)
                                        {
                                            hex += "0";
                                        }

                                        for (int i = 0; i < nStelleEinesBytes; i++)
                                        {
                                            Regler.aDatentraegerabbild[dbn.nPos + i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
		/// Diese Funktion schreibt die Parameter in ein altes Reglerabbild
		/// </summary>
		/// <param name="a_data">aktuell dargestellte Daten</param>
		/// <param name="Olda_data">alte Daten beim Laden</param>
		/// <param name="liEditierteWerteLautDatei">bearbeitete Werte aus der Datei</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">Daten aus der XML Datenbank-Datei</param>
		public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            List<ParameterEntry> lisNormaleParameter = new List<ParameterEntry>();
            // Entries whose id is in the edited list are collected here and written again after
            // the first loop, so their values win over any earlier write at the same position.
            List<ParameterEntry> liEditierteWerteImOfflineFile = new List<ParameterEntry>();
            for (int k = 0; k < Olda_data.Count; k++)
            {
                try
                {
                    // The value is taken from the current parameter table by the entry's Id, not
                    // from the ParameterEntry; a missing or non-numeric id throws and the entry is
                    // skipped.
                    string strTempValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(Olda_data[k].Id)]).Value;
                    string strTempValueOriginal = strTempValue;
                    // Values with a decimal point are cut to the integer part, except that text
                    // containing .999 rounds up: 4.5 gives 4, 4.999 gives 5. strTempValueOriginal
                    // keeps the unchanged text for the types that need it.
                    if (strTempValue.Contains("."))
                    {
                        //Falls .9  dann in die nächste Zahl umwandeln
                        if (strTempValue.Contains(".999"))
                        {
                            strTempValue = (Int32.Parse(strTempValue.Substring(0, strTempValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strTempValue = strTempValue.Substring(0, strTempValue.IndexOf("."));
                        }
                    }
                    int iIDEntry = Int32.Parse(Olda_data[k].Id);
                    // Hier kommen die Konsitenten Flags
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[k].Id))
                    {
                        continue; // Die Flags sollen nich editiert werden, weil die im Offline Fall nicht konsitent sind
                    }
                    else if (iIDEntry > 300 && iIDEntry < 324) // Minute 0-23:=> 4 + 23/8=2 (Byte Addresse)
                    {
                        // Ids 301 to 323 set one bit each in bytes 4 to 6: offset n = id - 300
                        // selects byte 4 + n/8 and bit n%8, e.g. id 310 gives n 10, byte 5, bit 2.
                        // The value is shifted and ORed in, so only the caller's zeroing of these
                        // bytes lets a 0 stay 0.
                        int iIDNew = iIDEntry - 300;
                        int iByteAddr = 4 + (iIDNew / 8);
                        int iBitAddr = iIDNew % 8;
                        Regler.aDatentraegerabbild[iByteAddr] |= (byte)(Int32.Parse(strTempValue) << iBitAddr);
                    }
                    else if (iIDEntry > 400 && iIDEntry < 424) //Hour 0-23:=> 7 + 23/8=9 (Byte Addresse)
                    {
                        // The following ranges work the same way with other bases: 401-423 into
                        // bytes 7-9, 601-623 into 10-12, 701-723 into 13-15, 801-823 into 16-18,
                        // 901-923 into 19-21 and 1001-1023 into 22-24; the strict comparison
                        // excludes the id equal to each base.
                        int iIDNew = iIDEntry - 400;
                        int iByteAddr = 7 + (iIDNew / 8);
                        int iBitAddr = iIDNew % 8;
                        Regler.aDatentraegerabbild[iByteAddr] |= (byte)(Int32.Parse(strTempValue) << iBitAddr);
                    }
                    else if (iIDEntry > 600 && iIDEntry < 624) //Month 0-23:=> 10 + 23/8=12(Byte Addresse)
                    {
                        int iIDNew = iIDEntry - 600;
                        int iByteAddr = 10 + (iIDNew / 8);
                        int iBitAddr = iIDNew % 8;
                        Regler.aDatentraegerabbild[iByteAddr] |= (byte)(Int32.Parse(strTempValue) << iBitAddr);
                    }
                    else if (iIDEntry > 700 && iIDEntry < 724) //DayOfMonth 0-23:=> 13 + 23/8=15 (Byte Addresse)
                    {
                        int iIDNew = iIDEntry - 700;
                        int iByteAddr = 13 + (iIDNew / 8);
                        int iBitAddr = iIDNew % 8;
                        Regler.aDatentraegerabbild[iByteAddr] |= (byte)(Int32.Parse(strTempValue) << iBitAddr);
                    }
                    else if (iIDEntry > 800 && iIDEntry < 824) //DayOfWeek 0-23:=> 16 + 23/8=18 (Byte Addresse)
                    {
                        int iIDNew = iIDEntry - 800;
                        int iByteAddr = 16 + (iIDNew / 8);
                        int iBitAddr = iIDNew % 8;
                        Regler.aDatentraegerabbild[iByteAddr] |= (byte)(Int32.Parse(strTempValue) << iBitAddr);
                    }
                    else if (iIDEntry > 900 && iIDEntry < 924) //DayOfYear 0-23:=> 19 + 23/8=21 (Byte Addresse)
                    {
                        int iIDNew = iIDEntry - 900;
                        int iByteAddr = 19 + (iIDNew / 8);
                        int iBitAddr = iIDNew % 8;
                        Regler.aDatentraegerabbild[iByteAddr] |= (byte)(Int32.Parse(strTempValue) << iBitAddr);
                    }
                    else if (iIDEntry > 1000 && iIDEntry < 1024) //Mode 0-23:=> 22 + 23/8=24 (Byte Addresse)
                    {
                        int iIDNew = iIDEntry - 1000;
                        int iByteAddr = 22 + (iIDNew / 8);
                        int iBitAddr = iIDNew % 8;
                        Regler.aDatentraegerabbild[iByteAddr] |= (byte)(Int32.Parse(strTempValue) << iBitAddr);
                    }
                    else if (iIDEntry > 2412 && iIDEntry < 2436) //EventC1-C23 2412-2435:=> 323 + 23/8=325 (Byte Addresse)
                    {
                        // Ids 2413 to 2435 set bits in bytes 323 to 325, e.g. 2420 gives offset 8,
                        // byte 324, bit 0.
                        int iIDNew = iIDEntry - 2412;
                        int iByteAddr = 323 + (iIDNew / 8);
                        int iBitAddr = iIDNew % 8;
                        Regler.aDatentraegerabbild[iByteAddr] |= (byte)(Int32.Parse(strTempValue) << iBitAddr);
                    }
                    else // Hier kommen die normalen edierten Parameter
                    {
                        // An edited id is remembered for the second pass but still written now
                        // through the branch below.
                        if (liEditierteWerteLautDatei.Contains(iIDEntry.ToString()))
                        {
                            liEditierteWerteImOfflineFile.Add(Olda_data[k]);
                        }
                        // 3815: Da die XML-Database auch die Attribute OfflineRead= und OfflineWrite = besitzt, damit der QC4000 Multiparameter im Single Import auslesen kann, darf hier
                        // der Check auf false entfallen
                        if (dbSPPTabelle.ContainsKey(Olda_data[k].communicationItem))
                        {
                            DB_ENTRY DBEntry = dbSPPTabelle[Olda_data[k].communicationItem];
                            // In this first pass an entry is written when its table entry allows
                            // offline writing or offline reading.
                            if ((DBEntry.bOfflineWrite) || (DBEntry.bOfflineRead)) // Prüfung für QC4000-Geraet
                            {
                                String sIndex = Olda_data[k].communicationItem;
                                DB_ENTRY dbn = dbSPPTabelle[sIndex];
                                DataType nDatentyp = (DataType)Int32.Parse(dbn.strType);
                                // ByteRoomRef and Text get the unchanged text, so 20.5 stays 20.5
                                // and text keeps its dots; all other types get the integer text
                                // prepared above.
                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strTempValueOriginal : strTempValue, dbn, Regler, Olda_data[k]);
                            }
                        }
                        else
                        {
                            // Entries whose communicationItem is not a table key are only
                            // collected in lisNormaleParameter here.
                            lisNormaleParameter.Add(Olda_data[k]);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // prüfen, ob flags in der Offline Datei mit ausgelesen wurden
            var lisFlag = (from c in lisKonsistenteFlagVar
                           select String.Format("&{0}", c)).ToList();

            // Second pass over the edited entries: only bOfflineWrite counts now, and entries
            // whose communicationItem is & followed by an id from lisKonsistenteFlagVar, such as
            // &10, are left out.
            for (int i = 0; i < liEditierteWerteImOfflineFile.Count; i++)
            {
                try
                {
                if (!lisFlag.Contains(liEditierteWerteImOfflineFile[i].communicationItem))
                {
                    // Same value lookup and rounding as in the first pass.
                    string strTempValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(liEditierteWerteImOfflineFile[i].Id)]).Value;
                    string strTempValueOriginal = strTempValue;
                    if (strTempValue.Contains("."))
                    {
                        //Falls .9  dann in die nächste Zahl umwandeln
                        if (strTempValue.Contains(".999"))
                        {
                            strTempValue = (Int32.Parse(strTempValue.Substring(0, strTempValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strTempValue = strTempValue.Substring(0, strTempValue.IndexOf("."));
                        }
                    }

                    if (dbSPPTabelle.ContainsKey(liEditierteWerteImOfflineFile[i].communicationItem))
                    {
                        DB_ENTRY DBEntry = dbSPPTabelle[liEditierteWerteImOfflineFile[i].communicationItem];
                        if (DBEntry.bOfflineWrite)
                        {
                            string sIndex = liEditierteWerteImOfflineFile[i].communicationItem;
                            DB_ENTRY dbn = dbSPPTabelle[sIndex];
                            DataType nDatentyp = (DataType)Int32.Parse(dbn.strType);
                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strTempValueOriginal : strTempValue, dbn, Regler, liEditierteWerteImOfflineFile[i]);
                        }
                    }
                    else    // Parameters ohne SDC
                    {
                        // A communicationItem that is not a table key is read as a reference to
                        // another entry: every & is removed and the rest is matched against the
                        // Ids in Olda_data, e.g. &12 refers to the entry with Id 12, whose SDC
                        // then decides position and type while the value stays this entry's.
                        string strAncestorCoId = liEditierteWerteImOfflineFile[i].communicationItem.Replace("&", "");

                        for (int k = 0; k < Olda_data.Count; k++)
                        {
                            if (Olda_data[k].Id == strAncestorCoId)
                            {
                                string strSDC = Olda_data[k].communicationItem;

                                if (dbSPPTabelle.ContainsKey(strSDC))
                                {
                                    DB_ENTRY DBEntry = dbSPPTabelle[strSDC];
                                    if (DBEntry.bOfflineWrite)
                                    {
                                        DataType nDatentyp = (DataType)Int32.Parse(DBEntry.strType);
                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strTempValueOriginal : strTempValue, DBEntry, Regler, liEditierteWerteImOfflineFile[i]);
                                    }
                                }
                                // Only the first entry with a matching Id is used, whether or not
                                // its SDC allowed a write.
                                break;
                            }
                        }
                    }
                }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
		/// Diese Funktion schreibt einen Wert gemäß Datentyp in das alte Reglerabbild
		/// </summary>
		/// <param name="nDatentyp">Datentyp des Eintrags</param>
		/// <param name="sValue">zu schreibender Wert</param>
		/// <param name="dbEntry">Eintrag aus der XML Datenbank-Datei</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="Olda_data">alter Parametereintrag</param>
		private static void InsertItemToOldAbbild(DataType nDatentyp,
			                                      string sValue,
		                                          DB_ENTRY dbEntry,
		                                          Reglerabbild Regler,
		                                          ParameterEntry Olda_data)
		{
			// Writes one text value: unlike the tree-based writers it parses the string itself and
			// takes the bit number or byte length straight from the table entry.
			byte bVal = 0;
			int nStelle, stelleMasked;
			double fVal = 0;
			switch (nDatentyp)
			{
				case DataType.Byte:
				case DataType.ByteNoOffset:
					// Text containing any of the letters a to f is parsed as hex, everything else
					// as decimal, so 1A gives 26 while 10 gives 10, not 16.
					if (sValue.IndexOfAny("abcdefABCDEF".ToCharArray()) == -1)
					{
						bVal = Convert.ToByte(sValue);
					}
					else
					{
						bVal = Convert.ToByte(sValue, 16);
					}
					Regler.aDatentraegerabbild[dbEntry.nPos] = bVal;
					break;

				case DataType.BitsInByte:
					// Same bit handling as the tree-based writer, with the bit number parsed from
					// strSubType here.
					nStelle = int.Parse(dbEntry.strSubType);
					stelleMasked = (1 << nStelle);
					if (nStelle > 7)
					{
						int nInWert = 0;
						bVal = Convert.ToByte(sValue);
						nInWert = Regler.aDatentraegerabbild[dbEntry.nPos];
						nInWert += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
						nInWert = nInWert & (~stelleMasked);
						nInWert = nInWert | ((int)bVal << nStelle);
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nInWert);
						Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nInWert >> 8);
					}
					else
					{
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (~stelleMasked));
						bVal = Convert.ToByte(sValue);
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | ((int)bVal << nStelle));
					}
					break;

				case DataType.ByteWMZ1ModeOrTariff:
					// For this type the target bits depend on the entry's Id: 832 keeps the top
					// bit and ORs the value into the rest, 856 keeps the low seven bits and ORs
					// the value; any other Id leaves the byte unchanged.
					if (Olda_data.Id == "832")
					{
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
					}
					if (Olda_data.Id == "856")
					{
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f);
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
					}
					break;

				case DataType.Int16Intel:
				case DataType.Int16IntelMDBReg:
					// Parsed as unsigned 16 bits, so the text must be 0 to 65535; only the first
					// two bytes of the int are copied.
					int nWert = Convert.ToUInt16(sValue);
					byte[] valueBytes = BitConverter.GetBytes(nWert);
					Array.Copy(valueBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
					break;
				case DataType.ByteTemp:
					int nTemperaturWert = Convert.ToInt16(sValue);
					// Same mapping as the tree-based writer: -30 to 204 add 30, all other values
					// add 285.
					int nWert1 = !((-30 <= nTemperaturWert) && (nTemperaturWert <= 204)) ? nTemperaturWert + 285 : nTemperaturWert + 30;
					Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nWert1);
					break;
				case DataType.ByteRoomRef:
					// Parsed with the invariant culture, so the text must use a dot, e.g. 20.5
					// gives 41.
					fVal = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
					nWert1 = (int)(fVal * 2);
					Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nWert1);
					break;
				case DataType.DayOfYear:
					// The text is a day of year, which GetDate converts to month and day.
					nWert1 = GetDate(sValue);
					byte[] dateBytes = BitConverter.GetBytes(nWert1);
					Array.Copy(dateBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
					break;
				case DataType.Text:
					// The byte length comes from strSubType; the text is padded with 0 bytes or
					// cut to that length.
					int nLength = int.Parse(dbEntry.strSubType);
					byte[] res = Encoding.ASCII.GetBytes(sValue);
					for (int i = 0; i < nLength; i++) Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < res.Length) ? res[i] : (byte)0;
					break;
				case DataType.ByteArray:
					// Hex pairs are written as in the tree-based writer, after right-padding the
					// text with 0.
					int sLength = int.Parse(dbEntry.strSubType);
					int len = sValue.Length;
					string hex = sValue;

					for (int i = len; i < sLength * 2; i++)
					{
						hex += "0";
					}

					for (int i = 0; i < sLength; i++)
					{
						Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
					}
					break;
			}
		}

        /// <summary>
		/// Diese Funktion schreibt einen einzelnen Parameter in ein Reglerabbild
		/// </summary>
		/// <param name="a_data">zu schreibender Parameter</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">Daten aus der XML Datenbank-Datei</param>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data,
                                                                        Reglerabbild Regler,
                                                                        Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Writes one item with the same per-type encoding as
            // ParameterWerteInReglerabbildKopieren, but without the duplicate-SDC handling and
            // without the overflow split; an exception stops the write at that point and is
            // swallowed.
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY dbn = new DB_ENTRY();
                    dbn = GetXMLData(a_data, dbSPPTabelle);
                    int nSDCNumber = int.Parse(a_data.communicationItem);
                    // Nothing in this method clears it, so every item with an SDC reaches the
                    // switch.
                    bool bCopyToRegler = true;
                    DataType nDatentyp = (DataType)Int32.Parse(dbn.strType);

                    int nStelleEinesBytes = 0;
                    int nStelle = 0;
                    int stelleMasked = 0;
                    int tmpDay = 0;
                    double fVal = 0;
                    int nDateLow = 99999;

                    if (dbn.strSubType != "")
                    {
                        if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                        {
                            nStelleEinesBytes = int.Parse(dbn.strSubType);
                        }
                        else
                        {
                            if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                tmpDay = int.Parse(dbn.strSubType);
                            }
                            else
                            {
                                if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nStelleEinesBytes = dbn.strSubType.IndexOf(',');
                                    nDateLow = int.Parse(dbn.strSubType.Substring(nStelleEinesBytes + 1));
                                    nStelle = int.Parse(dbn.strSubType.Substring(0, nStelleEinesBytes));
                                    stelleMasked = (1 << nStelle);
                                }
                                else
                                {
                                    nStelle = int.Parse(dbn.strSubType);
                                    stelleMasked = (1 << nStelle);
                                }
                            }
                        }
                    }

                    byte bVal = 0;

                    if (bCopyToRegler == true)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // A value outside 0 to 255 throws here and nothing is written,
                                // whereas the list writer writes 0 in that case.
                                bVal = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[dbn.nPos] = bVal;
                                break;

                            case DataType.BitsInByte:
                                if (nStelle > 7)
                                {
                                    int nInWert = 0;
                                    bVal = Convert.ToByte(a_data.intValue);
                                    nInWert = Regler.aDatentraegerabbild[dbn.nPos];
                                    nInWert += Regler.aDatentraegerabbild[dbn.nPos + 1] << 8;
                                    nInWert = nInWert & (~stelleMasked);
                                    nInWert = nInWert | ((int)bVal << nStelle);
                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(nInWert);
                                    Regler.aDatentraegerabbild[dbn.nPos + 1] = (byte)(nInWert >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] & (~stelleMasked));
                                    bVal = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] | ((int)bVal << nStelle));
                                }
                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                int nHelp1 = 0;
                                int nHelp2 = 0;

                                if (System.Convert.ToByte(a_data.intValue) == 2)
                                {
                                    nHelp1 = 0;
                                    nHelp2 = 0;
                                }
                                if (System.Convert.ToByte(a_data.intValue) == 1)
                                {
                                    nHelp1 = 1;
                                    nHelp2 = 1;
                                }
                                if (System.Convert.ToByte(a_data.intValue) == 0)
                                {
                                    nHelp1 = 0;
                                    nHelp2 = 1;
                                }

                                if (nStelle > 7)
                                {
                                    int nInWert = 0;

                                    nInWert = Regler.aDatentraegerabbild[dbn.nPos];
                                    nInWert += Regler.aDatentraegerabbild[dbn.nPos + 1] << 8;
                                    int nInWert2 = 0;
                                    nInWert2 = Regler.aDatentraegerabbild[nDateLow];
                                    nInWert2 += Regler.aDatentraegerabbild[nDateLow + 1] << 8;

                                    nInWert = nInWert & (~stelleMasked);
                                    nInWert2 = nInWert2 & (~stelleMasked);

                                    nInWert = nInWert | (nHelp1 << nStelle);
                                    nInWert2 = nInWert2 | (nHelp2 << nStelle);

                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(nInWert);
                                    Regler.aDatentraegerabbild[dbn.nPos + 1] = (byte)(nInWert >> 8);
                                    Regler.aDatentraegerabbild[nDateLow] = (byte)(nInWert2);
                                    Regler.aDatentraegerabbild[nDateLow + 1] = (byte)(nInWert2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] & (~stelleMasked));
                                    Regler.aDatentraegerabbild[nDateLow] = (byte)(Regler.aDatentraegerabbild[nDateLow] & (~stelleMasked));

                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] | (nHelp1 << nStelle));
                                    Regler.aDatentraegerabbild[nDateLow] = (byte)(Regler.aDatentraegerabbild[nDateLow] | (nHelp2 << nStelle));
                                }

                                break;

                            case DataType.ByteWMZ1ModeOrTariff:
                                if (tmpDay == 1)
                                {
                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] | System.Convert.ToByte(a_data.intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] & 0x7f);
                                    Regler.aDatentraegerabbild[dbn.nPos] = (byte)(Regler.aDatentraegerabbild[dbn.nPos] | System.Convert.ToByte(a_data.intValue));
                                }
                                break;

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                int nWert = System.Convert.ToUInt16(a_data.intValue);
                                byte[] valueBytes = BitConverter.GetBytes(nWert);
                                Array.Copy(valueBytes, 0, Regler.aDatentraegerabbild, dbn.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                int nTemperaturWert = System.Convert.ToInt16(a_data.intValue);
                                int nWert1 = !((-30 <= nTemperaturWert) && (nTemperaturWert <= 204)) ? nTemperaturWert + 285 : nTemperaturWert + 30;
                                Regler.aDatentraegerabbild[dbn.nPos] = System.Convert.ToByte(nWert1);
                                break;
                            case DataType.ByteRoomRef:
                                fVal = a_data.doubleValue;
                                nWert1 = (int)(fVal * 2);
                                Regler.aDatentraegerabbild[dbn.nPos] = System.Convert.ToByte(nWert1);
                                break;
                            case DataType.DayOfYear:
                                nWert1 = GetDate(a_data.Value);
                                byte[] dateBytes = BitConverter.GetBytes(nWert1);
                                Array.Copy(dateBytes, 0, Regler.aDatentraegerabbild, dbn.nPos, 2);
                                break;
                            case DataType.Text:
                                byte[] res = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                for (int i = 0; i < nStelleEinesBytes; i++) Regler.aDatentraegerabbild[dbn.nPos + i] = (i < res.Length) ? res[i] : (byte)0;
                                break;
                            case DataType.ByteArray: // TROVIS-2620: MAC ist als String abgelegt und wird in Bytes gespeichert
                                int length = a_data.Value.Length;
                                string hex = a_data.Value;

                                for (int i = length; i < nStelleEinesBytes * 2; i++)
                                {
                                    hex += "0";
                                }

                                for (int i = 0; i < nStelleEinesBytes; i++)
                                {
                                    Regler.aDatentraegerabbild[dbn.nPos + i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
		/// Diese Funktion sucht den CommunicationItemProperty im dbSPPTabelle und gibt dessen Struktur zurück
		/// </summary>
		/// <param name="stTreeItem">Parameter, dessen SDC gesucht wird</param>
		/// <param name="dbSPPTabelle">Daten aus der XML Datenbank-Datei</param>
		/// <returns>Struktur mit Daten</returns>
		private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY dbn = new DB_ENTRY();
            // The communicationItem text becomes the key; non-numeric text throws FormatException,
            // and a key not in the table makes the indexer throw KeyNotFoundException.
            int sdcNumber = System.Convert.ToInt32(stTreeItem.communicationItem);
            dbn = dbSPPTabelle[sdcNumber];
            return dbn;
        }

        /// <summary>
		/// Diese Funktion berechnet aus Monat und Tag den Tag im Jahr
		/// </summary>
		/// <param name="nMonth">Monat</param>
		/// <param name="nDay">Tag im Monat</param>
		/// <param name="strDatex">Tag im Jahr als Text</param>
		/// <returns>immer 0</returns>
		private static int SetDayOfYear(int nMonth, int nDay, ref String strDatex)
        {
            int i;
            int nDaysOfMonth;
            int nDayTmp;

            nDaysOfMonth = 0;
            i = 1;
            // Adds the lengths of all months before nMonth in the current year, then the day:
            // month 3, day 5 gives 31 + 28 + 5 = 64, or 65 in a leap year. Month 0 or 1 gives the
            // day itself, and a month of 14 or more makes DaysInMonth throw
            // ArgumentOutOfRangeException.
            while (i < nMonth)
            {
                nDaysOfMonth = nDaysOfMonth + DateTime.DaysInMonth(DateTime.Now.Year, i);
                i++;
            }
            nDayTmp = nDaysOfMonth;
            nDayTmp = nDayTmp + nDay;
            // The result leaves only through strDatex; the return value is 0 in every case.
            strDatex = nDayTmp.ToString();

            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);

            return 0;
        }

        /// <summary>
		/// Diese Funktion berechnet aus dem Tag im Jahr Monat und Tag
		/// </summary>
		/// <param name="strDatum">Tag im Jahr</param>
		/// <returns>Monat im oberen, Tag im unteren Byte</returns>
		private static int GetDate(String strDatum)
        {
            int nDateTmp = 0;
            int nMonth;
            int nDay;
            int nDaysOfMonth;
            int nDayTmp;

            nMonth = 1;
            nDay = 0;
            nDaysOfMonth = 0;

            // Walks the months of the current year until the running total reaches the day: 64
            // passes January (31) and February (59) and stops in March at 90; subtracting March
            // gives 59 again, so the day is 5 and the result (3 << 8) + 5 = 773. A day of 0 or
            // less yields month 1 with that day, and a day past the year's end reaches month 13
            // and throws.
            nDayTmp = Convert.ToInt32(strDatum);
            do
            {
                nDaysOfMonth = nDaysOfMonth + DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
                if (nDaysOfMonth >= nDayTmp)
                {
                    break;
                }
                nMonth = nMonth + 1;
            } while (true);

            // Removes the found month again, so nDaysOfMonth becomes the total of the months
            // before it.
            nDaysOfMonth = nDaysOfMonth - DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
            nDay = nDayTmp - nDaysOfMonth;

            nDateTmp = (nMonth << 8) + nDay;   // Return Wert => Tag/Monat

            return nDateTmp;
        }

        /// <summary>
		/// Diese Funktion liest die Verriegelungsinformationen aus dem Reglerabbild
		/// </summary>
		/// <param name="a_data">aktuell dargestellte Daten</param>
		/// <param name="Regler">Reglerabbild</param>
		private static void VerriegelungenAuslesen(IList<ITreeItem> a_data,
                                                   Reglerabbild Regler)
        {
            // ni is the running index into a_data; every block below advances it, so the
            // visibility structures and the item list must describe the same items in the same
            // order.
            int ni = 0;
            int j2 = 0;
            int nAnzahlParameter = 0;
            int i = 0;
            int j1 = 0;
            int nSperreBlockAdr = 0;
            int nPAAdr = 0;

            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // A copy of the struct whose arrays are shared with Regler; the method only reads
            // them.
            Verriegelungen stSichtbarkeit = Regler.stSichtbarkeit;
            while (a_data[ni++].name != "STARTREGLERABBILD") ; // Ende des vorhanden Seiten(Parameterblocks suchen)
            // The loop before this leaves ni on the item just after STARTREGLERABBILD; without
            // that marker the index runs past the list and throws.
            try
            {
                // Each CO block is expected as a directory item, an item whose name is the block
                // address, then per FB a header item, one more item, the FB's parameters and one
                // closing item. The CO's bSichtbar sets or clears the visible flag on the
                // directory and on every item of its FBs, and the FB's own bSichtbar sets or
                // clears the hide flag on the header.
                for (i = 0; i < stSichtbarkeit.nCOAnzahl; i++)
                {
                    COStruct c = stSichtbarkeit.astCOs[i];

                    // Seite
                    if ((c.bSichtbar) == 1)
                    {
                        a_data[ni].directoryFlags = a_data[ni].directoryFlags | TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[ni].directoryFlags = a_data[ni].directoryFlags & (~TDirectoryFlags.FlagVisible);
                    }
                    // Verzeichnis Name
                    ni++;
                    // The item's name must be a number; it is kept as nSperreBlockAdr for the
                    // special case below.
                    nSperreBlockAdr = System.Convert.ToInt32(a_data[ni].name);
                    ni++;
                    // Parameterblock
                    for (j2 = 0; j2 < c.nFBAnzahl; j2++)
                    {
                        // Parameterblock 'Sichtbarkeit'
                        if ((c.bSichtbar) == 1)
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~TParameterFlags.FlagVisible);
                        }
                        FBStruct stFB = c.astFBs[j2];
                        if ((stFB.bSichtbar) == 1)
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~TParameterFlags.FlagHide);
                        }
                        else
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagHide;
                        }

                        // Parameterblock 'Name'  und 'Doku-Link'
                        ni += 2;
                        // An FB with a parameter count of 0 hides every item up to FBPARAMETERENDE
                        // and then steps past that marker; with a count, the items are handled one
                        // by one from aFBParameterSichtbar, which holds at most 30 entries.
                        if (stFB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[ni].name != "FBPARAMETERENDE")
                            {
                                if ((c.bSichtbar) == 1)
                                {
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~TParameterFlags.FlagVisible);
                                }
                                a_data[ni++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            ni++;
                        }
                        else
                        {
                            for (j1 = 0; j1 < stFB.nFBParameterAnzahl; j1++)
                            {
                                if ((c.bSichtbar) == 1)
                                {

                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                                }
                                else
                                {

                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~TParameterFlags.FlagVisible);
                                }
                                // A 1 in aFBParameterSichtbar clears the hide flag, anything else
                                // sets it.
                                if (stFB.aFBParameterSichtbar[j1] == 1)
                                {
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~TParameterFlags.FlagHide);
                                }
                                else
                                {
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagHide;
                                }

                                ni = ni + 1;
                            }

                            // 86Hz-Anpassung: Output-Block 6 hat nur 3 FBs => und der 4. ist auf die Position als 5. FB also an Block 5!
                            // WRITE_ONLINE und WRITE_OFFLINE funktionieren korrekt, weil offset-Werte von diesen FBs eindeutig sind.
                            // Nur bei WRITE_OFFLINE_HEATING und WRITE_ONLINE_HEATING wird dieser Patch nötig, weil hier die FB-Anzahl = 5 ist und die 5. FB wieder von der 4. FB überschreiben wird und
                            // die richtige Werte für die 5. FB-Parameter dargestellt werden.
                            if (((j2 == 19) && (stFB.nFBParameterAnzahl == 3) && (nSperreBlockAdr == 9)) && a_data[ni].name != "FBPARAMETERENDE")
                            {
                                // When FB 19 of block 9 has three parameters and the end marker is
                                // not reached, the next five items are shown and unhidden; those
                                // carrying a lower or upper limit flag are set back to their
                                // default, with FlagRangeError and FlagLowerLimit cleared.
                                for (int ii = 0; ii < 5; ii++)
                                {
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~TParameterFlags.FlagHide);

                                    if (((a_data[ni].parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)) // Parameters im Error; Wert wird zurückgeschrieben
                                    {
                                        a_data[ni].Value = a_data[ni].defaultValue;
                                        a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit);
                                    }
                                    ni = ni + 1;
                                }
                            }

                            // Steps past the item closing the FB's parameter list without checking
                            // its name.
                            ni++;
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // Errors in the CO walk reach the caller instead of being swallowed, and the PA
                // walk below does not run.
                throw ee;
            }

            try
            {
                // Each PA block is a directory item, an address item and nParameterAnzahl
                // parameters, with no closing item.
                for (i = 0; i < stSichtbarkeit.nPAAnzahl; i++)
                {
                    PAStruct stPA = stSichtbarkeit.astPAs[i];

                    // Seite und Parameter
                    if ((stPA.bSichtbar) == 1)
                    {
                        a_data[ni].directoryFlags = a_data[ni].directoryFlags | TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[ni].directoryFlags = a_data[ni].directoryFlags & (~TDirectoryFlags.FlagVisible);
                    }
                    ni++;
                    nPAAdr = System.Convert.ToInt32(a_data[ni].name);
                    // Address 5 makes its directory visible even when bSichtbar cleared it just
                    // before.
                    if (nPAAdr == 5)
                    {
                        a_data[ni - 1].directoryFlags = a_data[ni - 1].directoryFlags | TDirectoryFlags.FlagVisible;
                    }
                    ni++;

                    for (j2 = 0; j2 < stPA.nParameterAnzahl; j2++)
                    {
                        // A parameter is shown only when both its page and its own entry are
                        // visible; otherwise it is hidden and made invisible.
                        if ((stPA.bSichtbar) == 1 && stPA.aPAParameterSichtbar[j2] == 1)
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~TParameterFlags.FlagHide);
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagHide;
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~TParameterFlags.FlagVisible);
                            TParameterFlags tPFMask = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // For a hidden parameter other than the PAPARAMETERDUMMY item whose
                            // SDC is in aDoppelteSDCEintraegeMitAndererRange, a pending range
                            // error is cleared: the limit and range error flags go and the value
                            // returns to its default.
                            if (a_data[ni].name != "PAPARAMETERDUMMY") // 4967: Sonderfall: bei Verstecken der Parameter erfolgte kein Resetting
                            {
                                // nAnzahlParameter holds the item's SDC number here; a non-numeric
                                // communicationItem throws and ends the walk through the rethrow
                                // below.
                                nAnzahlParameter = Int32.Parse(a_data[ni].communicationItem);
                                for (j1 = 0; j1 < aDoppelteSDCEintraegeMitAndererRange.Length; j1++)
                                {
                                    if (nAnzahlParameter == aDoppelteSDCEintraegeMitAndererRange[j1])
                                    {
                                        a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~TParameterFlags.FlagVisible;
                                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~tPFMask);
                                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~TParameterFlags.FlagRangeError;
                                            a_data[ni].Value = a_data[ni].defaultValue;
                                            // A default below minValue is raised to minValue, one
                                            // above maxValue lowered to maxValue, e.g. default 0
                                            // with minValue 5 gives 5.
                                            if (double.Parse(a_data[ni].Value) < a_data[ni].minValue)
                                                a_data[ni].doubleValue = a_data[ni].minValue;
                                            else if (double.Parse(a_data[ni].Value) > a_data[ni].maxValue)
                                                a_data[ni].doubleValue = a_data[ni].maxValue;
                                        }
                                    }
                                }
                            }
                        }

                        ni++;
                    }
                }
            }
            catch (Exception e1)
            {
                throw e1;
            }


            // Each time program is matched to the next item whose runtime type name contains
            // DIRECTORYTABLE in any case, skipping the items in between; aSichtbar has 10 entries,
            // so the count must not exceed 10.
            byte[] abSichtbareZPAr = Regler.stSichtbarkeit.stZPs.aSichtbar;

            for (i = 0; i < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; i++) // Erste Eintraegen zeigen nur die Tageszeitprogramme
            {
                // Hole die Zeitprogrammeeinträge
                while (!a_data[ni].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    ni++;
                }
                // A 1 shows the directory, anything else hides it.
                if (abSichtbareZPAr[i] == 1) a_data[ni].directoryFlags = a_data[ni].directoryFlags | TDirectoryFlags.FlagVisible; else a_data[ni].directoryFlags = a_data[ni].directoryFlags & (~TDirectoryFlags.FlagVisible);
                ni++;
            }

            // Handbetrieb
            byte[] anHandbetriebSichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // The items updated next follow the HANDBETRIEBANFANG marker; only nAnzahlItems - 1 of
            // them are handled, so a count of 0 or 1 changes none.
            while (a_data[ni].name != "HANDBETRIEBANFANG") // Ende des vorhanden Seiten(Parameterblocks suchen)
            {
                ni++;
            }

            // Steps past the HANDBETRIEBANFANG marker itself.
            ni++;
            for (i = 0; i < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; i++)
            {
                if (anHandbetriebSichtbar[i] == 1) a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible; else a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~TParameterFlags.FlagVisible);
                ni++;
            }

            // Reaching the end of a_data here, or while searching for ANFANGWMZCONVERSION, ends
            // the method without changing the items at the offsets below.
            if (ni >= a_data.Count) // Fall: Zeitmanager ist nicht vorhanden, somit ist auch der MHAP Parameter in der Tabelle ANFANGGLOBALSEDITABLE auch nicht vorhanden
                return;

            while (a_data[ni].name != "ANFANGWMZCONVERSION")
            {
                ni = ni + 1;
                if (ni >= a_data.Count)
                    return; // Fall: Einsparpaket ist nicht vorhanden, somit ist auch der MHAP Parameter in der Tabelle ANFANGGLOBALSEDITABLE auch nicht vorhanden
            }

            // The presence values are read at fixed offsets +1, +2, +5 and +6 from the
            // ANFANGWMZCONVERSION marker; any non-zero value counts as present.
            int nBWaermegenModuleVorhanden = a_data[ni + 1].intValue;                   // 3410
            bool bBWMVorhanden = true; if (nBWaermegenModuleVorhanden == 0) bBWMVorhanden = false;

            int nKWModuleVorhanden = a_data[ni + 2].intValue;                           // 3411
            bool bKWMVorhanden = true; if (nKWModuleVorhanden == 0) bKWMVorhanden = false;
            int nKaeltedipl1Vorhanden = a_data[ni + 5].intValue;                        // 3414
            bool bKaeltedipl1Vorhanden = true; if (nKaeltedipl1Vorhanden == 0) bKaeltedipl1Vorhanden = false;
            int nKaeltedipl2Vorhanden = a_data[ni + 6].intValue;                        // 3415
            bool bKaeltedipl2Vorhanden = true; if (nKaeltedipl2Vorhanden == 0) bKaeltedipl2Vorhanden = false;

            // Items +12 to +19 are hidden first, whatever the presence values.
            for (i = 0; i < 4; i++)
            {
                a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags | TParameterFlags.FlagHide;
                a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags & (~TParameterFlags.FlagVisible);
                a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags | TParameterFlags.FlagHide;
                a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags & (~TParameterFlags.FlagVisible);
            }

            if (bKWMVorhanden && bKaeltedipl1Vorhanden == false)
            {
                for (i = 0; i < 4; i++)
                {
                    a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags | TParameterFlags.FlagHide;
                    a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags & (~TParameterFlags.FlagVisible);
                    a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags | TParameterFlags.FlagHide;
                    a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags & (~TParameterFlags.FlagVisible);
                }
            }

            // With the value at +2 present and the one at +6 absent, items +16 to +19 first take
            // the flags of +8 to +11, then +8 to +11 are hidden and +16 to +19 are hidden as well.
            if (bKWMVorhanden && bKaeltedipl2Vorhanden == false)
            {
                for (i = 0; i < 4; i++)
                {
                    a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags;
                    a_data[ni + 8 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags | TParameterFlags.FlagHide;
                    a_data[ni + 8 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags & (~TParameterFlags.FlagVisible);

                    a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags | TParameterFlags.FlagHide;
                    a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags & (~TParameterFlags.FlagVisible);
                }
            }

            // With both present, +12 to +15 take the flags of +8 to +11 and are then hidden, and
            // +8 to +11 are hidden too.
            if (bKWMVorhanden && bKaeltedipl2Vorhanden)
            {
                for (i = 0; i < 4; i++)
                {
                    a_data[ni + 12 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags;
                    a_data[ni + 8 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags | TParameterFlags.FlagHide;
                    a_data[ni + 8 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags & (~TParameterFlags.FlagVisible);

                    a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags | TParameterFlags.FlagHide;
                    a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags & (~TParameterFlags.FlagVisible);
                }
            }
        }

        /// <summary>
		/// Diese Funktion setzt die Fehler-Flags der FB-Parameter ohne Range-Error zurück
		/// </summary>
		/// <param name="a_data">aktuell dargestellte Daten</param>
		/// <param name="ni">Index des Parameters</param>
		private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                // For SDC 117, 118 or 119 carrying a range error, the limit and range error flags
                // are cleared while the value stays as it is; a parse error is swallowed.
                int nSDCNumber = int.Parse(a_data[ni].communicationItem);
                TParameterFlags tPFMask = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (nSDCNumber == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~tPFMask;
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Diese Funktion liest die Default-Werte aus einem Reglerabbild aus
        /// </summary>
        /// <param name="a_data">aktuell dargestellte Daten</param>
        /// <param name="Regler">Reglerabbild</param>
        /// <param name="dbSPPTabelle">Daten aus der XML Datenbank-Datei</param>
        /// <param name="dcDefaults">ausgelesene Default-Werte je Parameter-Id</param>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data,
                                                Reglerabbild Regler,
                                                Dictionary<int, DB_ENTRY> dbSPPTabelle, 
                                                Dictionary<int, string> dcDefaults)
        {
            int nSDCId = -1;
            CBaseDatabase baseDatabase = (CBaseDatabase)a_data[0].database;
            bool bDatensatzvorhanden = false;
            Dictionary<int, string> dcConvertedParameters = null;

            // Unlike ParameterWerteAuslesen, the conversion map is used only when no protocol is
            // selected; items without a map entry are then skipped, and outside Convert mode every
            // parameter is skipped. With a protocol selected each item's own SDC is used and the
            // map is ignored.
            if (baseDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                var action = (baseDatabase.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
                if (action == TTV4Action.Convert)  // Um ggf. neue SDCs für einen RENVOTIX2xxx schreiben zu können
                {
                    dcConvertedParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                bDatensatzvorhanden = true;
            }

            // Decoded values go into dcDefaults under the parameter id, replacing earlier entries,
            // while the displayed items keep their values; a null dcDefaults makes every store
            // throw inside the per-item catch, so nothing is recorded.
            for (int k = 0; k < a_data.Count; k++)
            {
                try
                {
                    if (a_data[k] is IBaseParameter)
                    {
                        int id = ((IBaseParameter)a_data[k]).id;
                        if (!bDatensatzvorhanden)
                        {
                            if (dcConvertedParameters != null && dcConvertedParameters.ContainsKey(id) && dcConvertedParameters[id] != null)
                            {
                                nSDCId = Convert.ToInt32(dcConvertedParameters[id]); // Ziel-Parameter auslesen
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            nSDCId = ((ITreeItem)(a_data[k] as IBaseParameter)).communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[k] as IBaseParameter)).communicationItem) : -1;
                        }

                        if ((nSDCId != -1) || (a_data[k].communicationItem != null))
                        {
                            DB_ENTRY dbData;
                            if (nSDCId != -1)
                            {
                                dbData = Utility.GetXMLData(nSDCId, dbSPPTabelle);
                            }
                            else
                            {
                                dbData = GetXMLData(a_data[k], dbSPPTabelle);
                            }
                            DataType nDatentyp = (DataType)Int32.Parse(dbData.strType);

                            int nStelleEinesBytes = 0;
                            int nStelle = 0;
                            int stelleMasked = 0;
                            int tmpMasked = 0;
                            int tmp = 0;
                            int tmpDay = 0;
                            double fVal = 0;
                            int nDateLow = 99999;

                            if (dbData.strSubType != "")
                            {
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nStelleEinesBytes = int.Parse(dbData.strSubType);
                                }
                                else
                                {
                                    if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        tmpDay = int.Parse(dbData.strSubType);
                                    }
                                    else
                                    {
                                        if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                        {
                                            nStelleEinesBytes = dbData.strSubType.IndexOf(',');
                                            nDateLow = int.Parse(dbData.strSubType.Substring(nStelleEinesBytes + 1));
                                            nStelle = int.Parse(dbData.strSubType.Substring(0, nStelleEinesBytes));
                                            stelleMasked = (1 << nStelle);
                                        }
                                        else
                                        {
                                            nStelle = int.Parse(dbData.strSubType);
                                            stelleMasked = (1 << nStelle);
                                        }
                                    }
                                }
                            }

                            int nInWert = 0;
                            // The per-type decoding matches ParameterWerteAuslesen case by case,
                            // so a default read here has the same text format as a displayed
                            // value.
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    dcDefaults[((IBaseParameter)a_data[k]).id] = (Regler.aDatentraegerabbild[dbData.nPos]).ToString();
                                    break;
                                case DataType.BitsInByte:
                                    nInWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbData.nPos) & stelleMasked) >> nStelle;
                                    dcDefaults[((IBaseParameter)a_data[k]).id] = nInWert.ToString();
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    nInWert = 0;
                                    tmp = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbData.nPos) & stelleMasked) >> nStelle;
                                    tmpMasked = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nDateLow) & stelleMasked) >> nStelle;

                                    if (tmpMasked == 0x00)
                                    {
                                        nInWert = 2;
                                    }
                                    else
                                    {
                                        nInWert = tmp;
                                    }
                                    dcDefaults[((IBaseParameter)a_data[k]).id] = nInWert.ToString();
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (tmpDay == 1)
                                    {
                                        dcDefaults[((IBaseParameter)a_data[k]).id] = (Regler.aDatentraegerabbild[dbData.nPos] & 0x7f).ToString();    // Der Wert wird nur in der einfachen Range verwendet. Die optimale Startzeit braucht nur 0x7F
                                    }
                                    else
                                    {
                                        dcDefaults[((IBaseParameter)a_data[k]).id] = (Regler.aDatentraegerabbild[dbData.nPos] & 0x80).ToString();
                                    }
                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    nInWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbData.nPos);
                                    dcDefaults[((IBaseParameter)a_data[k]).id] = nInWert.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    tmp = Regler.aDatentraegerabbild[dbData.nPos];
                                    nInWert = (0 <= tmp) && (tmp <= 234) ? tmp - 30 : tmp - 285;
                                    dcDefaults[((IBaseParameter)a_data[k]).id] = nInWert.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    fVal = Regler.aDatentraegerabbild[dbData.nPos] / 2.0;
                                    dcDefaults[((IBaseParameter)a_data[k]).id] = fVal.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    tmp = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbData.nPos);
                                    var strDate = "";
                                    SetDayOfYear((tmp >> 8) & 0xff, tmp & 0xff, ref strDate);
                                    dcDefaults[((IBaseParameter)a_data[k]).id] = strDate;
                                    break;

                                case DataType.Text:
                                    string str = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbData.nPos, nStelleEinesBytes).Trim('\0');
                                    dcDefaults[((IBaseParameter)a_data[k]).id] = str;
                                    break;
                                case DataType.ByteArray: // TROVIS-2620: Darstellung der MAC als ein String und nicht als 6 einzelne Fragmente
                                    StringBuilder dbName = new StringBuilder(nStelleEinesBytes * 2);

                                    for (int i = 0; i < nStelleEinesBytes; i++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[i + dbData.nPos];
                                        dbName.Append(HEX_TABLE[b >> 4]);
                                        dbName.Append(HEX_TABLE[b & 0x0F]);
                                    }

                                    dcDefaults[((IBaseParameter)a_data[k]).id] = dbName.ToString();
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Ids that the old-format first pass writes like any other, but that the second pass
        /// leaves out when an entry refers to them as &amp; plus the id.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };
        /// <summary>
        /// Ids the old-format writer skips outright in its first pass.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };

        // Zusätzliche Leitparameter, die unterschiedliche SDCs und Ranges zueinander haben.
        // Diese Parameter müssen überprüft werden, ob sie die gleichen Werte haben und müssen ggf. auf den Leitparameter gesetzt werden
        private static int[] aDoppelteSDCEintraegeMitAndererRange =
        {
                5, 9, 10, 22, 23, 24, 28, 29, 39, 40
        };
        /// <summary>
        /// SDCs shared by several items; the list writer uses it to pick a deviating value among
        /// them and to decide which item takes over the other's value.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange =
        {
            3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101,  // Range-Error
            17,                // Range-Error
            7193, 
            36,                // Range-Error
            7195
        };

        /// <summary>
        /// Nibble-to-digit table for the ByteArray readers, indexed 0 to 15, uppercase.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[]
        {
            '0', '1', '2', '3', '4', '5', '6', '7',
            '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };

        /// <summary>
        /// Read only by ErrorFlagsFBParameterUeberpruefen.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError =
        {
            117,
            118,
            119,
        };

        /// <summary>
        /// Sequential layout with Pack 1 gives the marshaled form no padding: one byte, a four-byte
        /// int at offset 1, then 60 bytes, 65 bytes in all. nParameterAnzahl bounds the loop over
        /// aPAParameterSichtbar, so it must stay at or below 60.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            public byte bSichtbar;
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// The count parameter is a byte, so this constructor cannot set more than 255; it
            /// allocates the 60-entry array, which default(PAStruct) would leave null.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                this.aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Same pattern as PAStruct with 30 parameter flags, 35 bytes when marshaled;
        /// nFBParameterAnzahl must stay at or below 30.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                this.aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// Holds up to 48 FBs; the constructor fills every slot with an FBStruct whose array is
        /// allocated. nFBAnzahl must stay at or below 48.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                this.astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// A count plus ten visibility bytes, one per time program.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar; // 0 bis 9

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                this.aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// A count plus 50 visibility bytes; VerriegelungenAuslesen uses only the first
        /// nAnzahlItems - 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar; // 0 bis 49

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// Root of the visibility data, read by VerriegelungenAuslesen in this order: COs, PAs,
        /// time programs, then the items after HANDBETRIEBANFANG. Counts above 10 for COs or PAs
        /// run past the arrays.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Fills all ten CO and PA slots with constructed structs, so every nested array
            /// exists.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;

                this.astCOs = new COStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    astCOs[i] = new COStruct(0, 0);
                }
                this.astPAs = new PAStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    astPAs[i] = new PAStruct(0, 0);
                }

                this.stZPs = new ZeitprogrammeStruct(0);
                this.stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// Marshaled as 14 bytes followed by 256 bytes; the constructor allocates these fixed sizes
        /// whatever size is passed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            public GlobalsStruct(int size)
            {
                this.anAAInputList = new byte[14];
                this.anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// The byte array of Konstanten.cnGroesseDTAbbild bytes is the image itself; every table
        /// position is an offset into it, and the 16-bit cases also need position + 1 inside it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            /// <summary>
            /// The parameter is ignored; calling this constructor instead of default(Reglerabbild)
            /// is what allocates the image array and the nested structures.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                this.aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                this.stSichtbarkeit = new Verriegelungen(0, 0);
                this.stGlobals = new GlobalsStruct(0);
            }
        }
    }
}
