/*
 * Converts between a tree of parameter items (a_data) and a controller image, which is a 4096-byte
 * data-carrier array plus its visibility (lock) structures. Reading decodes each parameter's bytes
 * into its Value and then walks the tree in a fixed, marker-driven order to apply the lock flags.
 * DefaultWerteAuslesen decodes the same bytes into a dictionary instead. Writing first fills the
 * image with 0xFF and clears the flag bytes, then encodes each parameter, or a single one, at the
 * position, type and subtype its DB_ENTRY gives. An older path writes from ParameterEntry lists
 * keyed by string communication items, and a failure for one parameter is swallowed so the rest
 * still get processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.Trovis5573_TV4;
using static TrovisDllGemeinsameKlassen.CommonFunctions;
using System.Text;
using System.Xml;
using IXRIRIO.TV4Interfaces;
using System.Runtime.InteropServices;



namespace IXRIRIO.RENVOTIXAnbindung_200
{
	/// <summary>
	/// Holds no per-call state of its own; the static tables at the end of the class are only read,
	/// never modified.
	/// </summary>
	public static class RENVOTIXAnbindung
	{
		/// <summary>
		/// Liest die Parameter und die Verriegelungen aus dem Reglerdatenträgerabbild in die Datenstruktur ein
		/// </summary>
		// Protokoll Kommunikationsstell 5573_TV4
		public static void ReglerdatenImportieren( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int,DB_ENTRY> dbSPPTabelle)
		{
			// Values are decoded first because VerriegelungenAuslesen may then reset some hidden
			// doubled-range parameters to their default value, and that reset must win over the
			// decoded value.
			ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
			VerriegelungenAuslesen(a_data, Regler);
		}

		// Erstellen des gesamten Reglerabbild gemäss der ITreeItems,
		// bzw. gemäss den Buchstabenparameter.xml im IStreamableCoreDatabase gespeicherten Parametern
		// gemäss dem IXRIRIO Protokoll
		/// <summary>
		/// Kopiert die Parameter aus der Datenstruktur unter Verwendung der SPP Datentabelle in ein Reglerdatenträgerabbild
		/// </summary>
		// Protokoll Kommunikationsstell 5573_TV4
		public static void ReglerAbbildGenerieren( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			int i = 0;

			// Das ganze Reglerabbild ist FF zu setzen
			for (i=0; i< 4096; i++)
			{
				Regler.aDatentraegerabbild[i] = 255;
			}

			// Byte 4-6 Datum/Stunde des Sollwert Zeitprogrammes
			Regler.aDatentraegerabbild[4] = 0;				// Tag (max 31)
			Regler.aDatentraegerabbild[5] = 0;				// Monat (max 12)
			Regler.aDatentraegerabbild[6] = 0;				// Stunde (0-23)
			
			// Bytes 7 to 24, together with 4 to 6 above and 323 to 328 below, are the bytes into
			// which ParameterWerteInAltesReglerabbildKopieren ORs decimal-place flag bits;
			// starting from 0xFF those ORs would have no effect, so they are cleared here.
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
			
			Regler.aDatentraegerabbild[323] = 0;
			Regler.aDatentraegerabbild[324] = 0;
			Regler.aDatentraegerabbild[325] = 0;
			Regler.aDatentraegerabbild[326] = 0;
			Regler.aDatentraegerabbild[327] = 0;
			Regler.aDatentraegerabbild[328] = 0;
			
			// Only the first SDC protocol table of the first tree item's database is consulted;
			// its communication parameters name the XML device database and the device topic.
			IBaseSdcTable currentSDCTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
			// hier wird nicht der SDC Tabellen Name verwendet, sondern der Device Name
			string sDatabaseFilename = currentSDCTable.getCommunicationParameterValue("DatabaseFilename");
			// falls DatabaseFilename nicht existiert, dann DatabaseFile versuchen
			sDatabaseFilename = sDatabaseFilename ?? currentSDCTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
			string sDeviceName = currentSDCTable.getCommunicationParameterValue("Topic");

			
			XmlDocument XMLDoc = new XmlDocument();
			// The file is resolved relative to the parent of the ModuleDirectory value; a missing
			// or malformed file makes Load throw, and this method does not catch it.
			XMLDoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + sDatabaseFilename);
			// Dokument-Knoten holen
			XmlNode root = XMLDoc.DocumentElement;
			// in der Geraeteliste den Knoten des aktuellen Geräts finden
			XmlNode gerNode = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", sDeviceName));
			XmlNode selNode = gerNode.SelectSingleNode("./Tabelle");
			// The inner XML of Tabelle is spliced into the next XPath as an element name, so it
			// has to be a bare name, not markup.
			var innerXMLText = selNode.InnerXml;
			
			// Finds the entry with ID 130 in that table and takes its Position text as the byte
			// offset for parameter 130.
			string temp130 = root.SelectSingleNode(string.Format("descendant::{0}[ID='130']",innerXMLText)).SelectSingleNode("./Position").InnerXml;
			int el = int.Parse(temp130);
			// Convert.ToUInt16 throws OverflowException unless the value lies in 0..65535;
			// GetBytes then yields two bytes in machine order, little-endian on x86, so 300
			// becomes 0x2C at el and 0x01 at el+1.
			var var130 = Convert.ToUInt16(((ITreeItem) a_data[0].database.currentParameterTable.parameters[130]).intValue);
			byte[] temp = BitConverter.GetBytes(var130);
			Array.Copy(temp, 0, Regler.aDatentraegerabbild, el, 2);
			
			// Alle Parameter in den Reglerdatenträger kopieren
			ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
		}
		
		/// <summary>
		/// Erzeugt das Reglerdatenträgerabbild im alten Format aus den alten Parametereinträgen
		/// </summary>
		// Protokoll Kommunikationsstell 5573_TV4
		
		public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, 
			List<string> liEditierteWerteLautDatei, Reglerabbild Regler,
			Dictionary<string, DB_ENTRY> dbSPPTabelle)
		{
			int i = 0;

			// Das ganze Reglerabbild ist FF zu setzen
			for (i=0; i< 4096; i++)
			{
				Regler.aDatentraegerabbild[i] = 255;
			}

			// Byte 4-6 Datum/Stunde des Sollwert Zeitprogrammes
			Regler.aDatentraegerabbild[4]	= 0;	// Tag (max 31)
			Regler.aDatentraegerabbild[5]	= 0;	//Monat (max 12)
			Regler.aDatentraegerabbild[6]	= 0;	//Stunde (0-23)
			
			// Same initial layout as ReglerAbbildGenerieren: 0xFF everywhere except the cleared
			// flag bytes, which the old-format copy then fills bit by bit.
			Regler.aDatentraegerabbild[7]	= 0;
			Regler.aDatentraegerabbild[8]	= 0;
			Regler.aDatentraegerabbild[9]	= 0;
			Regler.aDatentraegerabbild[10]	= 0;
			Regler.aDatentraegerabbild[11]	= 0;
			Regler.aDatentraegerabbild[12]	= 0;
			Regler.aDatentraegerabbild[13]	= 0;
			Regler.aDatentraegerabbild[14]	= 0;
			Regler.aDatentraegerabbild[15]	= 0;
			Regler.aDatentraegerabbild[16]	= 0;
			Regler.aDatentraegerabbild[17]	= 0;
			Regler.aDatentraegerabbild[18]	= 0;
			Regler.aDatentraegerabbild[19]	= 0;
			Regler.aDatentraegerabbild[20]	= 0;
			Regler.aDatentraegerabbild[21]	= 0;
			Regler.aDatentraegerabbild[22]	= 0;
			Regler.aDatentraegerabbild[23]	= 0;
			Regler.aDatentraegerabbild[24]	= 0;
			
			Regler.aDatentraegerabbild[323] = 0;
			Regler.aDatentraegerabbild[324] = 0;
			Regler.aDatentraegerabbild[325] = 0;
			Regler.aDatentraegerabbild[326] = 0;
			Regler.aDatentraegerabbild[327] = 0;
			Regler.aDatentraegerabbild[328] = 0;
			
			// Alle Parameter in den Reglerdatenträger kopieren
			ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei,	Regler, dbSPPTabelle);
		}
		
		/// <summary>
		/// Extrahiert die Parameter aus dem geladenen Reglerdatenträgerabbild und trägt sie in den ITreeItem ein
		/// </summary>
		// Protokoll Kommunikationsstell 5573_TV4
		public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			int iCommunicationItem = -1;
			
			CBaseDatabase tmpDatabase = (CBaseDatabase)(a_data[0].database);

			bool sdcProtoCol = false;

			// in convertTab stehen entweder die modifizierten oder auch tatsächlich abgeänderten Parameter drin,
			// die man statt in den sdc-Tabellen nachschlagen muss.
			Dictionary<int, string> convertTab = null;
			// Decoding only happens when a current SDC protocol is selected; otherwise sdcProtoCol
			// stays false and the tree is left untouched.
			if (tmpDatabase.currentMainTable.sdcCurrentProtocolIndex != -1)
			{
				IDictionary<int, IBaseParameter> parameters = tmpDatabase.versionTableInternal.currentParameterTable.parameters;
				var pOpModAction = (tmpDatabase.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
				// In Convert mode the AppDomain slot "convertParameters" supplies a map from
				// parameter id to communication item string, used for parameters that have no
				// communication item of their own; the as-cast yields null if the slot holds
				// another type, which disables this fallback.
				if ((parameters != null) && (pOpModAction == TTV4Action.Convert))
				{
					// Daten aus einem gespeicherten Datensatz -> modifizierte Tabelle holen
					convertTab = System.AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
				}
				sdcProtoCol = true;
			}

			if (sdcProtoCol)
			{
				// jetzt Kommunikationsadressen auslesen
				for (int i = 0; i < a_data.Count; i++)
				{
					// Any exception for one parameter (missing table entry, malformed subtype,
					// position outside the image, parse failure) abandons only that parameter and
					// leaves its previous Value in place.
					try
					{
						// Only parameters are decoded; directory and marker items are skipped.
						if (!(a_data[i] is IBaseParameter))
							// die anderen hier brauchen ein darstellbares Feld weiter nicht
							continue;

						int tmphashCode = ((IBaseParameter)(a_data[i])).id;

						{
							// A null communication item gives -1, which is what triggers the
							// convertTab lookup just below.
							iCommunicationItem =
								(((IBaseParameter)(a_data[i])).communicationItem != null) ?
								Convert.ToInt32(((IBaseParameter)(a_data[i])).communicationItem) : -1;
							
							// wenn der Wert im Datensatz modifiziert oder editiert, dann ist er nun
							// unter der falschen Kommunikationsadresse angelegt
							if ((iCommunicationItem == -1) && (convertTab != null) && 
								(convertTab.ContainsKey(tmphashCode)) && (convertTab[tmphashCode] != null))
							{
								iCommunicationItem = Convert.ToInt32(convertTab[tmphashCode]);
							}
						}


						if ((iCommunicationItem != -1) || (a_data[i].communicationItem != null))
						{
							DB_ENTRY item;
							
							// A resolved number goes through the Trovis5578_2_TV4 lookup;
							// otherwise the local GetXMLData uses the item's own communication
							// item and throws KeyNotFoundException when the table has no entry.
							if (iCommunicationItem != -1)
								item = Trovis5578_2_TV4.Utility.GetXMLData(iCommunicationItem, dbSPPTabelle);
							else
								item = GetXMLData(a_data[i], dbSPPTabelle);
							
							
							// strType holds the numeric value of the DataType enum as text.
							DataType nDatentyp = (DataType)int.Parse(item.strType);
							
							int nStringlaenge				= 0;
							int nBitNummer					= 0;
							int nBit32Multiplikator			= 0;
							int nKommaTrenner				= 0;
							// Stays 99999 unless an ErrMsgCodeFrom2Reg subtype supplies the second
							// position; that value lies outside the 4096-byte image, so reading
							// with it throws and the parameter is skipped.
							int nUeberlaufDigitale			= 99999;
							int nVorzeichenbehaftetWert		= 0;
							double fValue					= 0;

							// Subtype formats: Text and ByteArray give a byte length;
							// ByteWMZ1ModeOrTariff gives 1 or another mode; ErrMsgCodeFrom2Reg
							// gives "bit,position", so "3,200" means bit 3, mask 8, second word at
							// byte 200; any other type gives a bit number, so "9" means mask
							// 0x200.
							if (item.strSubType != "")
							{
								if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
								{
									nStringlaenge = int.Parse(item.strSubType);
								}
								else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
								{
									nVorzeichenbehaftetWert = int.Parse(item.strSubType);
								}
								else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
								{
									nKommaTrenner = item.strSubType.IndexOf(',');
									nUeberlaufDigitale = int.Parse(item.strSubType.Substring(nKommaTrenner + 1).ToString());
									nBitNummer = int.Parse(item.strSubType.Substring(0, nKommaTrenner).ToString());

									nBit32Multiplikator = 1 << nBitNummer;
								}
								else
								{
									nBitNummer = int.Parse(item.strSubType);
									nBit32Multiplikator = ( 1 << nBitNummer );
								}
							}


							int nValue = 0;
							int nValueDef = 0;
							
							//lese Inhalt des Datenträgerabbildes auf Basis der Informationen in den DB_Entries
							//und trage Inhalt in die Datentabelle ein
							switch (nDatentyp)
							{
								case DataType.Byte:
								case DataType.ByteNoOffset:
									ITreeItem currentItem = a_data[i];
									// Byte and ByteNoOffset are read the same way here: the raw
									// byte as a decimal string.
									int aDatentraegerabbildnPos = Regler.aDatentraegerabbild[item.nPos];
									currentItem.Value = aDatentraegerabbildnPos.ToString();
									break;
								case DataType.BitsInByte:
									// Bits come from a little-endian 16-bit word at nPos, so bit
									// numbers 8 to 15 address the following byte; bytes 0x00,0x02
									// with bit 9 give (0x0200 & 0x0200) >> 9 = 1.
									nValue = (Convert.ToInt16(BitConverter.ToInt16(Regler.aDatentraegerabbild, item.nPos)) & nBit32Multiplikator) >> nBitNummer;
									a_data[i].Value = nValue.ToString();
									break;
								case DataType.ErrMsgCodeFrom2Reg:
									nValue = 0;
									int nLowBitTmp = (Convert.ToInt16(BitConverter.ToInt16(Regler.aDatentraegerabbild, item.nPos)) & nBit32Multiplikator) >> nBitNummer;
									// The same bit is read from a second word at
									// nUeberlaufDigitale. If that second bit is 0 the value is 2
									// whatever the first bit is; otherwise the first bit (0 or 1)
									// is the value. The encoders store 2 as 0/0, 1 as 1/1 and 0 as
									// 0/1, so each written code reads back unchanged.
									int nHighBitTmp = (Convert.ToInt16(BitConverter.ToInt16(Regler.aDatentraegerabbild, nUeberlaufDigitale)) & nBit32Multiplikator) >> nBitNummer;
									if (nHighBitTmp == 0)
									{
										nValue = 2;
									}
									else
									{
										nValue = nLowBitTmp;
									}
									a_data[i].Value = nValue.ToString();
									break;
								case DataType.ByteWMZ1ModeOrTariff:
									// Subtype 1 yields the low seven bits (0x85 gives 5); any
									// other subtype yields only bit 7, i.e. 0 or 128 (0x85 gives
									// 128).
									if(nVorzeichenbehaftetWert == 1)
									{
										//vorzeichenlos
										a_data[i].Value = ((Regler.aDatentraegerabbild[item.nPos] &  127)).ToString();
									}
									else
									{
										//vorzeichenbehaftet
										a_data[i].Value = ((Regler.aDatentraegerabbild[item.nPos] &  128)).ToString();
									}
									break;
								case DataType.Int16Intel:
								case DataType.Int16IntelMDBReg:
									// Unsigned 16-bit little-endian value, 0 to 65535.
									nValue = (int)(BitConverter.ToUInt16(Regler.aDatentraegerabbild, item.nPos));
									a_data[i].Value = nValue.ToString();
									break;
								case DataType.ByteTemp:
									nValueDef = Regler.aDatentraegerabbild[item.nPos];
									// Bytes 0..234 map to -30..204 by subtracting 30, and bytes
									// 235..255 map to -50..-30 by subtracting 285; 100 gives 70
									// and 250 gives -35. The encoders apply the inverse.
									nValue = ((nValueDef >= 0) && (nValueDef <= 234)) ? (nValueDef - 30) : (nValueDef - 285);
									a_data[i].Value = nValue.ToString();
									break;
								case DataType.ByteRoomRef:
									// The byte holds half units, so 41 gives 20.5; ToString uses
									// the current culture, so the decimal separator may be a
									// comma.
									fValue = Convert.ToDouble(Regler.aDatentraegerabbild[item.nPos]) / 2;
									a_data[i].Value = fValue.ToString();
									break;
								case DataType.DayOfYear:
									nValue = (int)(BitConverter.ToInt16(Regler.aDatentraegerabbild, item.nPos));
									string strDatex = "";
									// The high byte is the month and the low byte the day;
									// SetDayOfYear turns 0x0305 into 64 (31+28+5) when the current
									// year is not a leap year, and 65 when it is.
									SetDayOfYear(((nValue >> 8) & 255),(nValue &  255), ref strDatex);
									a_data[i].Value = strDatex;
									break;
								case DataType.Text:	// als Text
								{
									// Reads exactly nStringlaenge ASCII bytes and trims NUL
									// characters from both ends; other padding bytes stay in the
									// string.
									string stringValue =
										System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, item.nPos, nStringlaenge).Trim((char) 0);
									a_data[i].Value = stringValue;
									break;
								}
								case DataType.ByteArray:
								{
									// Two uppercase hex digits per byte, high nibble first: 0x3A
									// becomes "3A".
									var buffer = new StringBuilder(nStringlaenge * 2);
									for (int n = 0; n < nStringlaenge; n++)
									{
										byte nByte = Regler.aDatentraegerabbild[n + item.nPos];
										buffer.Append(HEX_TABLE[nByte >> 4]);
										buffer.Append(HEX_TABLE[nByte & 0x0F]);
									}
									a_data[i].Value = buffer.ToString();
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
		}


		/// <summary>
		/// Encodes each parameter that has a communication item into the image at its DB_ENTRY
		/// position, but only while an SDC protocol is selected. Before encoding it resolves
		/// doubled communication items: for aDoppelteSDCEintraegeMitAndererRange the first flagged
		/// occurrence is held back and later ones are written, and for both doubled tables the
		/// written value may be taken from another parameter with the same communication item. It
		/// can also change tree values, namely doubled defaults and parameter 8.
		/// </summary>
		public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			IBaseParameter paramToBeCopied;

			// One row per entry of aDoppelteSDCEintraegeMitAndererRange: column 0 becomes 1 once a
			// flagged occurrence was seen, and column 1 holds that occurrence's index in a_data.
			int[,]	aiDoubleItems = new int[aDoppelteSDCEintraegeMitAndererRange.Length,2];
			// The operating mode's action decides below whether an oversized value of parameter 6
			// is split across two parameters.
			IOperatingMode tmpOpModeObj = (IOperatingMode)(a_data[0].database.getAdditionalValue("OperatingMode"));
			var tmpAction = tmpOpModeObj.getAction();

			if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex != -1)
			{
				for (int i = 0; i < a_data.Count; i++)
				{
					try
					{
						if (a_data[i] is IBaseParameter)
						{
							if (a_data[i].communicationItem != null)
							{
								DB_ENTRY item		= new DB_ENTRY();
								item = GetXMLData(a_data[i], dbSPPTabelle);

								int nCommunicationItem = int.Parse(a_data[i].communicationItem);

								bool bkopiereInDatentraegerabbild = true;

								DataType nDatentyp = (DataType)int.Parse(item.strType);
								int nStringlaenge				= 0;
								int nBitNummer					= 0;
								int nBit32Multiplikator			= 0;
								int nKommaTrenner				= 0;
								int nVorzeichenbehaftetWert		= 0;
								double nValue						= 0;
								int nValuex						= 0;
								int nValueDef						= 0;
								
								int nUeberlaufDigitale = 99999;

								// s. auch oben (ParameterWerteAuslesen)
								if (item.strSubType != "")
								{
									if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
									{
										nStringlaenge = int.Parse(item.strSubType);
									}
									else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
									{
										nVorzeichenbehaftetWert = int.Parse(item.strSubType);
									}
									else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
									{
										nKommaTrenner = item.strSubType.IndexOf(',');
										nUeberlaufDigitale = int.Parse(item.strSubType.Substring(nKommaTrenner + 1));
										nBitNummer = int.Parse(item.strSubType.Substring(0, nKommaTrenner));
										nBit32Multiplikator = (1 << nBitNummer);
									}
									else
									{
										nBitNummer = int.Parse(item.strSubType);
										nBit32Multiplikator = (1 << nBitNummer);
									}
								}

								paramToBeCopied = (IBaseParameter)(a_data[i]);

								// Prüfen ob es zweifache Einträge in der SDC-Tabelle gibt die im Gerät nur einmal vorhanden sind
								// In diesem Fall wird der erste Eintrag ins Gerät kopiert
								if (((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide)
								|| ((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
								{

									for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
									{
										if (nCommunicationItem == aDoppelteSDCEintraegeMitAndererRange[j])
										{
											bkopiereInDatentraegerabbild = false;

											if (aiDoubleItems[j,0] == 0)
											{
												aiDoubleItems[j,0] = 1;
												aiDoubleItems[j,1] = i;
											}
											else
											{
												// Hat der zweite Eintrag noch seinen Defaultwert, so wird der Wert
												// des ersten Eintrags übernommen
												bkopiereInDatentraegerabbild = true;
												if ((a_data[i].intValue != a_data[aiDoubleItems[j,1]].intValue) &&
													(a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue)))
												{
													a_data[i].intValue = a_data[aiDoubleItems[j,1]].intValue;
												}
											}
										}
									}
								}

								byte nDummy = 0;
								
								nDummy = 0;
								
								if (bkopiereInDatentraegerabbild)
								{
									// For communication items in either doubled table that several
									// parameters share, the source switches to the first other
									// parameter with a different Value that has any flag besides
									// FlagHide. For example, with entries "5" and "7" for 3041,
									// the "5" item writes "7" if that entry qualifies. With no
									// candidate, First throws and the empty catch keeps the
									// current parameter. Position and type still come from this
									// item's DB_ENTRY, which all of them share.
									if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(nCommunicationItem) ||
										aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nCommunicationItem))
									{
										var params5573 = a_data.Where(c => (c is IBaseParameter) &&
																((IBaseParameter)(c)).communicationItem ==
																paramToBeCopied.communicationItem);
										if (params5573.Count() > 1)
										{
											var params5573_neustwerte = params5573.Where(x => ((IBaseParameter)x).Value != paramToBeCopied.Value);
											var valuecount = params5573_neustwerte.Count();
											if (valuecount > 0)
											{
												var params5573_neuset = params5573_neustwerte.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
												var valuecount_neustset = params5573_neuset.Count();
												try
												{
													paramToBeCopied = (IBaseParameter)params5573_neuset.First();
												}
												catch
												{
												}
											}
										}
									}

									switch (nDatentyp)
									{
									case DataType.Byte:
									case DataType.ByteNoOffset:
										try
										{
											// Convert.ToByte throws OverflowException for values
											// outside 0..255, which the handler below deals with.
											nDummy = Convert.ToByte(paramToBeCopied.intValue);
											Regler.aDatentraegerabbild[item.nPos] = nDummy;
										}
										catch(System.OverflowException)
										{
											// besondere Behandlung von LB-Code > 255
											if ((tmpAction == TTV4Action.LoadFile) &&
												(paramToBeCopied.id == 6) &&
												(paramToBeCopied.intValue > 255))
											{
												// Only in LoadFile mode, for parameter id 6 above
												// 255, is the value split: the low byte is stored
												// and the higher bits go to parameter id 8. So 564
												// (0x234) stores 0x34 and sets 8 to 2, and 4660
												// (0x1234) stores 0x34 and sets 8 to 1. Parameter
												// 8's own image byte reflects this only if that
												// parameter is encoded later in a_data.
												int newDgMode12bitVal = 0;
												if (paramToBeCopied.intValue >= 4096)
												{
													// LB-Code ab 4096
													nDummy = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
													newDgMode12bitVal = (paramToBeCopied.intValue & ~0xFFF) >> 12;
												}
												else
												{
													// LB-Code 256 bis 4095
													// -> Umsetzung beim Kopieren in den Datenträger
													nDummy = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
													newDgMode12bitVal = (paramToBeCopied.intValue & ~0xFF) >> 8;
												}
												// auch die Datenträgerbetriebsart ggf. umsetzen
												var diParam = a_data.Where(c => (c is IBaseParameter) &&
																	((IBaseParameter)(c)).id == 8);
												if (diParam.Count() > 0)
													diParam.First().intValue = newDgMode12bitVal;
											}

											// Outside the parameter 6 case nDummy is still 0 here,
											// so an out-of-range byte value is stored as 0.
											Regler.aDatentraegerabbild[item.nPos] = nDummy;
										}
										break;
									case DataType.BitsInByte:
										// Bits above 7 use a read-modify-write of the
										// little-endian 16-bit word at nPos and nPos+1; otherwise
										// only the one byte is changed. The value is shifted in
										// without a mask, so only 0 or 1 leaves the neighbouring
										// bits intact.
										if (nBitNummer > 7)
										{
											int nTemp = 0;
											nDummy = Convert.ToByte(paramToBeCopied.intValue);
											nTemp = Regler.aDatentraegerabbild[item.nPos];
											nTemp += Regler.aDatentraegerabbild[item.nPos + 1] << 8;

											nTemp &= ~nBit32Multiplikator;
											nTemp |= nDummy << nBitNummer;

											Regler.aDatentraegerabbild[item.nPos] = (byte)(nTemp);
											Regler.aDatentraegerabbild[item.nPos+1] = (byte)(nTemp >> 8);
										}
										else
										{
											Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] & ~(nBit32Multiplikator));
											nDummy = Convert.ToByte(paramToBeCopied.intValue);
											Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] | nDummy << nBitNummer);
										}
										break;
									case DataType.ErrMsgCodeFrom2Reg:
										{
											byte nDummya = 0;
											byte nDummyb = 0;
											// The code is mapped to the two bits as 2 → 0/0, 1 →
											// 1/1, 0 → 0/1; any other byte value leaves both at 0
											// and reads back as 2, and a negative value makes
											// Convert.ToByte throw.
											if (Convert.ToByte(paramToBeCopied.intValue) == 2)
											{
												nDummya = 0;
												nDummyb = 0;
											}
											if (Convert.ToByte(paramToBeCopied.intValue) == 1)
											{
												nDummya = 1;
												nDummyb = 1;
											}
											if (Convert.ToByte(paramToBeCopied.intValue) == 0)
											{
												nDummya = 0;
												nDummyb = 1;
											}
											// The same bit position is cleared and then set in
											// both words, the one at nPos and the one at
											// nUeberlaufDigitale.
											if (nBitNummer > 7)
											{
												int nTempa  = 0;
												int nTempb = 0;
												nTempa = Regler.aDatentraegerabbild[item.nPos];
												nTempa += Regler.aDatentraegerabbild[item.nPos+1] << 8;
												nTempb = Regler.aDatentraegerabbild[nUeberlaufDigitale];
												nTempb += Regler.aDatentraegerabbild[nUeberlaufDigitale+1] << 8;

												nTempa &=  ~(nBit32Multiplikator);
												nTempb &=  ~(nBit32Multiplikator);

												nTempa |= nDummya << nBitNummer;
												nTempb |= nDummyb << nBitNummer;

												Regler.aDatentraegerabbild[item.nPos] = (byte)(nTempa);
												Regler.aDatentraegerabbild[item.nPos+1] = (byte)(nTempa >> 8);
												Regler.aDatentraegerabbild[nUeberlaufDigitale] = (byte)(nTempb);
												Regler.aDatentraegerabbild[nUeberlaufDigitale+1] = (byte)(nTempb >> 8);
											}
											else
											{
												Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] & ~(nBit32Multiplikator));
												Regler.aDatentraegerabbild[nUeberlaufDigitale] = (byte)(Regler.aDatentraegerabbild[nUeberlaufDigitale] & ~(nBit32Multiplikator));

												Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] | nDummya << nBitNummer);
												Regler.aDatentraegerabbild[nUeberlaufDigitale] = (byte)(Regler.aDatentraegerabbild[nUeberlaufDigitale] | nDummyb << nBitNummer);
											}
										}
										break;
									case DataType.ByteWMZ1ModeOrTariff:
										// Subtype 1 keeps bit 7 and ORs the value into the low
										// bits, so a stored 0x85 with value 3 becomes 0x83;
										// otherwise the low seven bits are kept and the value,
										// which the decoder reports as 0 or 128, is ORed in.
										if (nVorzeichenbehaftetWert == 1)
										{
											// vorzeichenlos
											Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] & 128);
											Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] | Convert.ToByte(paramToBeCopied.intValue));
										}
										else
										{
											// vorzeichenbehaftet
											Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] &  127);
											Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] | Convert.ToByte(paramToBeCopied.intValue));
										}
										break;
									case DataType.Int16Intel:
									case DataType.Int16IntelMDBReg:
										// Convert.ToUInt16 checks the range, but nValuex is an
										// int, so GetBytes returns four bytes; only the first two,
										// the low half on little-endian machines, are copied.
										nValuex = Convert.ToUInt16(paramToBeCopied.intValue);
										byte[] temp16 = BitConverter.GetBytes(nValuex);
										Array.Copy(temp16, 0, Regler.aDatentraegerabbild, item.nPos, 2);
										break;
									case DataType.ByteTemp:
										nValueDef = Convert.ToInt16(paramToBeCopied.intValue);
										// Inverse of the ByteTemp decode: -30..204 get 30 added,
										// other values get 285 added, so 70 gives 100 and -35
										// gives 250. A result outside 0..255 (above 204 or below
										// -285) makes Convert.ToByte throw, and the parameter is
										// skipped.
										nValuex		= ((-30 <= nValueDef) && (nValueDef <= 204)) ? (nValueDef + 30) : (nValueDef + 285);
										Regler.aDatentraegerabbild[item.nPos] = Convert.ToByte(nValuex);
										break;
									case DataType.ByteRoomRef:
										nValue = paramToBeCopied.doubleValue;
										// Doubles the value and truncates toward zero: 20.5 gives
										// 41, and 20.7 also gives 41.
										nValuex = (int) ( nValue * 2);
										Regler.aDatentraegerabbild[item.nPos]	= Convert.ToByte(nValuex);
										break;
									case DataType.DayOfYear:
										// GetDate turns a day-of-year string into (month << 8) +
										// day; 64 gives 0x0305 in a non-leap current year, stored
										// as 0x05 followed by 0x03.
										nValuex = GetDate(paramToBeCopied.Value);
										byte[] temp = BitConverter.GetBytes(nValuex);
										Array.Copy(temp, 0, Regler.aDatentraegerabbild, item.nPos, 2);
										break;
									case DataType.Text:	// als Text
										// Writes exactly nStringlaenge bytes: longer text is cut
										// off, shorter text is padded with NUL.
										byte[] tempX	= Encoding.ASCII.GetBytes(paramToBeCopied.Value);
										for (int j = 0; j < nStringlaenge; j++)
											Regler.aDatentraegerabbild[item.nPos + j] = j < tempX.Length ? tempX[j] : (byte)0;
										break;
									case DataType.ByteArray:
									{
										// The hex text is padded on the right with '0' to two
										// digits per byte and then parsed pair by pair; "ABC" with
										// length 2 gives 0xAB, 0xC0, and digits beyond twice the
										// length are ignored.
										int nLength			= paramToBeCopied.Value.Length;
										
										var strHex		= paramToBeCopied.Value;
										for (int j = nLength; j < nStringlaenge * 2; j++)
											strHex += "0";
										
										for (int j = 0; j < nStringlaenge; j++)
											Regler.aDatentraegerabbild[item.nPos + j] = Convert.ToByte(strHex.Substring(j * 2, 2), 16);
										break;
									}
									default:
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
		}



		/// <summary>
		/// Builds the old-format image from ParameterEntry records whose communication items are
		/// string keys. A first pass takes each entry's current value from the parameter table and
		/// sets the decimal-place flag bits for the listed id ranges. It also writes the other
		/// entries that are marked offline-read or offline-write, and collects the entries the file
		/// lists as edited. A second pass writes those edited entries again, now requiring offline
		/// write, so they overwrite anything the first pass put at the same positions.
		/// </summary>
		public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei,
			Reglerabbild Regler,Dictionary<string, DB_ENTRY> dbSPPTabelle)
		{
			// sortiere Liste in konsistente und inkonsistente Einträge
			List<ParameterEntry> lisKnownEntries = new List<ParameterEntry>();
			List<ParameterEntry> lisChangedEntries = new List<ParameterEntry>();

			for (int i = 0; i < Olda_data.Count; i++)
			{
				try
				{
					string strValue = a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)].Value;
					string strValueOriginal = strValue;
					// Values become integer text for most types: a ".999" fraction rounds the
					// integer part up ("4.999" gives "5"), and any other fraction is cut off
					// ("4.5" gives "4"); strValueOriginal keeps the full text for ByteRoomRef and
					// Text.
					if (strValue.Contains("."))
					{
						if (strValue.Contains(".999"))
						{
							//<---- Strings mit 999 aufrunden ** dirty
							strValue = (int.Parse(strValue.Substring(0, strValue.IndexOf(".")))+1).ToString();
						}
						else
						{
							//abschneiden, nachkommastellen weg
							strValue = strValue.Substring(0, strValue.IndexOf("."));
						}
					}
					
					int id			= int.Parse(Olda_data[i].Id);
					// Ids in lisInKonsistenteFlagVar are skipped entirely, with nothing written.
					if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
					{
					}
					else if ((id > 300) && (id < 324)) // Flag für Nachkomastelle Sollwert 1-5
					{
						// Each range numbers its flag bits from 1 relative to a base byte: id 301
						// sets bit 1 of byte 4, id 309 bit 1 of byte 5, and id 323 bit 7 of byte
						// 6. The value is ORed in, so it has to be 0 or 1 and the byte must start
						// cleared.
						int nBitNr		= id - 300;
						// Datenträgerabbild ist immer 4096 Byte groß.
						int nByteNr		= 4 + nBitNr/8;
						int nBitNrx		= nBitNr % 8;
						Regler.aDatentraegerabbild[nByteNr] |= (byte) ( int.Parse(strValue) << nBitNrx);
					}
					else if ((id > 400) && (id < 424)) // Flag für Nachkomastelle Sollwert 6-8
					{
						int nBitNr		= id - 400;
						int nByteNr		= 7 + nBitNr / 8;
						int nBitNrx		= nBitNr % 8;
						Regler.aDatentraegerabbild[nByteNr] |= (byte)(int.Parse(strValue) << nBitNrx);
					}
					else if ((id > 600) && (id < 624)) // Flag für Nachkomastelle AP 1-8
					{
						int nBitNr		= id - 600;
						int nByteNr		= 10 + nBitNr / 8;
						int nBitNrx		= nBitNr % 8;
						Regler.aDatentraegerabbild[nByteNr] |= (byte)(int.Parse(strValue) << nBitNrx);
					}
					else if ((id > 700) && (id < 724)) // Flag für Nachkomastelle X1-8
					{
						int nBitNr		= id - 700;
						int nByteNr		= 13 + nBitNr / 8;
						int nBitNrx		= nBitNr % 8;
						Regler.aDatentraegerabbild[nByteNr] |= (byte)(int.Parse(strValue) << nBitNrx);
					}
					else if ((id > 800) && (id < 824)) // Flag für Nachkomastelle y1-8
					{
						int nBitNr		= id - 800;
						int nByteNr		= 16 + nBitNr / 8;
						int nBitNrx		= nBitNr % 8;
						Regler.aDatentraegerabbild[nByteNr] |= (byte)(int.Parse(strValue) << nBitNrx);
					}
					else if ((id > 900) && (id < 924)) // Flag für Nachkomastelle y1b-8b
					{
						int nBitNr		= id - 900;
						int nByteNr		= 19 + nBitNr / 8;
						int nBitNrx		= nBitNr % 8;
						Regler.aDatentraegerabbild[nByteNr] |= (byte)(int.Parse(strValue) << nBitNrx);
					}
					else if ((id > 1000) && (id < 1024)) // Flag für Nachkomastelle x1b-8b
					{
						int nBitNr		= id - 1000;
						int nByteNr		= 22 + nBitNr / 8;
						int nBitNrx		= nBitNr % 8;
						Regler.aDatentraegerabbild[nByteNr] |= (byte)(int.Parse(strValue) << nBitNrx);
					}
					else if ((id > 2412) && (id < 2436)) // Flag für Nachkomastelle StatBws
					{
						int nBitNr		= id - 2412;
						// The StatBws flags use the same numbering on bytes 323 to 325: id 2413
						// sets bit 1 of byte 323.
						int nByteNr = 323 + nBitNr / 8;
						int nBitNrx		= nBitNr % 8;
						Regler.aDatentraegerabbild[nByteNr] |= (byte)(int.Parse(strValue) << nBitNrx);
					}
					else
					{
						// Edited ids are queued for the second pass but still go through the
						// normal write below in this pass.
						if (liEditierteWerteLautDatei.Contains(id.ToString()))
						{
							// bearbeitete Werte werden hinterher zugewiesen
							lisChangedEntries.Add(Olda_data[i]);
						}
						
						// Entries marked offline-read or offline-write are written now; a
						// communication item missing from the table is only added to
						// lisKnownEntries.
						if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
						{
							var item		= dbSPPTabelle[Olda_data[i].communicationItem];
							bool bIsOff	= (item.bOfflineWrite) || (item.bOfflineRead);
							if (bIsOff)
							{
								var sValue = Olda_data[i].communicationItem;

								var item_ = dbSPPTabelle[sValue];
								
								DataType nDatentyp	= (DataType)int.Parse(item_.strType);
								// ByteRoomRef and Text receive the unrounded text; every other
								// type receives the integer form.
								InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strValueOriginal : strValue, item_, Regler, Olda_data[i]);
							}
							
						}
						else
						{
							lisKnownEntries.Add(Olda_data[i]);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			 
			// editierte Werte, die lt. Datei nicht bearbeitet wurden...
			var communicationItems = new List<string>();

			// Changed entries whose communication item is "&" followed by one of the consistent
			// flag ids are left out of the second pass.
			for (int i = 0;i < lisKonsistenteFlagVar.Count;i++)
			{
				communicationItems.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));
			}

			for (int i = 0; i < lisChangedEntries.Count; i++)
			{
				try
				{
				// wenn die bearbeitet wurden, wurden sie schon abgearbeitet...
				if (!communicationItems.Contains(lisChangedEntries[i].communicationItem))
				{
					// The value is read and rounded again exactly as in the first pass.
					string strValue = a_data[0].database.currentParameterTable.parameters[int.Parse(lisChangedEntries[i].Id)].Value;
					string strValueOriginal = strValue;
					if (strValue.Contains("."))
					{
						if (strValue.Contains(".999"))
						{
							//<---- Strings mit 999 aufrunden ** dirty
							strValue = (int.Parse(strValue.Substring(0, strValue.IndexOf(".")))+1).ToString();
						}
						else
						{
							//abschneiden, nachkommastellen weg
							strValue = strValue.Substring(0, strValue.IndexOf("."));
						}
					}

					if (dbSPPTabelle.ContainsKey(lisChangedEntries[i].communicationItem))
					{
						var item		= dbSPPTabelle[lisChangedEntries[i].communicationItem];
						// Unlike the first pass, only entries marked for offline write are written
						// here.
						bool bIsOff	= item.bOfflineWrite;
						if (bIsOff)
						{
							var sValue = lisChangedEntries[i].communicationItem;

							var item_ = dbSPPTabelle[sValue];
								
							DataType nDatentyp	= (DataType)int.Parse(item_.strType);
							InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strValueOriginal : strValue, item_, Regler, lisChangedEntries[i]);
						}
				
					}
					else
					{
						// A communication item missing from the table acts as a reference: with
						// "&" removed, it names the Id of another old entry, whose communication
						// item supplies position and type, while the value stays this entry's.
						// Only the first matching Id is used.
						string searchForItem = lisChangedEntries[i].communicationItem.Replace("&", "");
						for (int namedItems = 0; namedItems < Olda_data.Count; namedItems++)
						{
							if (Olda_data[namedItems].Id == searchForItem)
							{
								var sValue = Olda_data[namedItems].communicationItem;
								if (dbSPPTabelle.ContainsKey(sValue))
								{
									var item		= dbSPPTabelle[sValue];
									bool bIsOff	= item.bOfflineWrite;
									if (bIsOff)
									{
										DataType nDatentyp	= (DataType)int.Parse(item.strType);
										InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strValueOriginal : strValue, item, Regler, lisChangedEntries[i]);
									}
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
		/// Encodes one string value into the image at dbEntry's position. It mirrors the new-format
		/// encoders, but it parses strings, reads the subtype itself and leaves ErrMsgCodeFrom2Reg
		/// and the remaining listed types unwritten.
		/// </summary>
		private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler,
			ParameterEntry Olda_data)
		{
			byte cValue = 0x00;
			int nValue;
			uint nUintValue;
			double fValue;
			byte[] temp;

			switch (nDatentyp)
			{
				case DataType.Byte:
				case DataType.ByteNoOffset:
					// A string containing any hex letter is parsed as hexadecimal, otherwise as
					// decimal: "1F" gives 31, but "10" gives 10.
					if (sValue.IndexOfAny(new[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
					{
						cValue = Convert.ToByte(sValue, 16);
					}
					else
					{
						cValue = Convert.ToByte(sValue);
					}
					Regler.aDatentraegerabbild[dbEntry.nPos] = cValue;
					break;
				case DataType.BitsInByte:
					int nBitNummer = int.Parse(dbEntry.strSubType);
					int nBit32Multiplikator = 1 << nBitNummer;

					if (nBitNummer > 7)
					{
						int nTemp = 0;
						cValue = Convert.ToByte(sValue);
						nTemp = Regler.aDatentraegerabbild[dbEntry.nPos];
						nTemp += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

						nTemp &= ~nBit32Multiplikator;
						nTemp |= cValue << nBitNummer;

						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nTemp;
						Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nTemp >> 8);
					}
					else
					{
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~(nBit32Multiplikator));
						cValue = Convert.ToByte(sValue);
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | cValue << nBitNummer);
					}
					break;
				case DataType.ByteWMZ1ModeOrTariff:
					// Which part of the byte is written depends on the old entry Id, not on the
					// subtype: Id 832 keeps bit 7 and fills the low bits, Id 856 keeps the low
					// bits, and for any other Id the byte stays unchanged.
					if ((Olda_data.Id == "832"))
					{
						//vorzeichenlos
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 128);
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
					}
					if ((Olda_data.Id == "856"))
					{
						//vorzeichenbehaftet
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] &  127);
						Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
					}
					break;
				case DataType.Int16Intel:
				case DataType.Int16IntelMDBReg:
					// GetBytes of the uint yields four bytes; only the first two, the low half on
					// little-endian machines, are copied.
					nUintValue = Convert.ToUInt16(sValue);
					temp = BitConverter.GetBytes(nUintValue);
					Array.Copy(temp, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
					break;
				case DataType.ByteTemp:
				{
					int nValueDef = Convert.ToInt16(sValue);
					nValue = ((-30 <= nValueDef) && (nValueDef <= 204)) ? (nValueDef + 30) : (nValueDef + 285);
					Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
				}
				break;
				case DataType.ByteRoomRef:
					// Parsed with the invariant culture, so "20.5" is the expected form; it is
					// stored as 41.
					fValue = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
					nValue = (int)(fValue * 2);
					Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
					break;
				case DataType.DayOfYear:
					nValue = GetDate(sValue);
					temp	= BitConverter.GetBytes(nValue);
					Array.Copy(temp, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
					break;
				case DataType.Text:	// als Text
					int nStringlaenge = int.Parse(dbEntry.strSubType);
					byte[] tempX = Encoding.ASCII.GetBytes(sValue);
					for (int j = 0; j < nStringlaenge; j++)
						Regler.aDatentraegerabbild[dbEntry.nPos + j] = j < tempX.Length ? tempX[j] : (byte)0;
					break;
				case DataType.ByteArray:
				{
					nStringlaenge = int.Parse(dbEntry.strSubType);

					int nLength = sValue.Length;

					var strHex = sValue;
					for (int j = nLength; j < nStringlaenge * 2; j++)
						strHex += "0";
					
					for (int j = 0; j < nStringlaenge; j++)
						Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(strHex.Substring(j * 2, 2), 16);
				}
					break;
				// These types are not written in the old format; their bytes keep whatever the
				// image already holds.
				case DataType.ErrMsgCodeFrom2Reg:
					break;
				case DataType.Int16IntelMDBSollIst:
					break;
				case DataType.Int16IntelElement:
					break;
				case DataType.ArrayOf12Bytes:
					break;
				case DataType.CoilByte:
					break;
				case DataType.Int16IntelMDBRegArray:
					break;
				case DataType.TypeUnknown:
					break;
			}
		}

		//Diese Funktion benutzt man, wenn man einen einzelnen Parameter aktualisiert hat
		/// <summary>
		/// Kopiert einen Parameter unter Verwendung der SPP Datentabelle in ein Reglerdatenträgerabbild
		/// </summary>
		// Protokoll Kommunikationsstell 5573_TV4
		public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// Same encoding as the bulk copy, applied to one item, but without doubled-entry
			// resolution or the parameter 6 split. An exception such as an out-of-range value ends
			// the method silently, and bytes already changed before the failing conversion stay
			// changed.
			try
			{
				if (a_data.communicationItem != null)
				{

					DB_ENTRY item		= new DB_ENTRY();
					item = GetXMLData(a_data, dbSPPTabelle);


					int nCommunicationItem = int.Parse(a_data.communicationItem);

					bool bkopiereInDatentraegerabbild = true;

					DataType nDatentyp = (DataType)int.Parse(item.strType);
					int nStringlaenge				= 0;
					int nBitNummer					= 0;
					int nBit32Multiplikator			= 0;
					int nKommaTrenner				= 0;
					int nVorzeichenbehaftetWert		= 0;
					double nValue						= 0;
					int nValuex						= 0;
					int nValueDef						= 0;
					
					int nUeberlaufDigitale = 99999;

					if (item.strSubType != "")
					{
						// siehe oben (ParameterWerteAuslesen)
						if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
						{
							nStringlaenge = int.Parse(item.strSubType);
						}
						else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
						{
							nVorzeichenbehaftetWert = int.Parse(item.strSubType);
						}
						else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
						{
							nKommaTrenner = item.strSubType.IndexOf(',');
							nUeberlaufDigitale = int.Parse(item.strSubType.Substring(nKommaTrenner + 1));
							nBitNummer = int.Parse(item.strSubType.Substring(0, nKommaTrenner));
							nBit32Multiplikator = (1 << nBitNummer);
						}
						else
						{
							nBitNummer = int.Parse(item.strSubType);
							nBit32Multiplikator = ( 1 << nBitNummer);
						}
					}

					byte nDummy = 0;

					if (bkopiereInDatentraegerabbild)
					{
						switch (nDatentyp)
						{
						case DataType.Byte:
						case DataType.ByteNoOffset:
							nDummy = Convert.ToByte(a_data.intValue);
							Regler.aDatentraegerabbild[item.nPos] = nDummy;
							break;
						case DataType.BitsInByte:
							if (nBitNummer > 7)
							{
								int nTemp = 0;
								nDummy = Convert.ToByte(a_data.intValue);
								nTemp = Regler.aDatentraegerabbild[item.nPos];
								nTemp += Regler.aDatentraegerabbild[item.nPos + 1] << 8;

								nTemp &= ~nBit32Multiplikator;
								nTemp |= nDummy << nBitNummer;

								Regler.aDatentraegerabbild[item.nPos] = (byte)(nTemp);
								Regler.aDatentraegerabbild[item.nPos+1] = (byte)(nTemp >> 8);
							}
							else
							{
								Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] & ~(nBit32Multiplikator));
								nDummy = Convert.ToByte(a_data.intValue);
								Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] | nDummy << nBitNummer);
							}
							break;
						case DataType.ErrMsgCodeFrom2Reg:
							byte nDummya = 0;
							byte nDummyb = 0;
							if (Convert.ToByte(a_data.intValue) == 2)
							{
								nDummya = 0;
								nDummyb = 0;
							}
							if (Convert.ToByte(a_data.intValue) == 1)
							{
								nDummya = 1;
								nDummyb = 1;
							}
							if (Convert.ToByte(a_data.intValue) == 0)
							{
								nDummya = 0;
								nDummyb = 1;
							}
							if (nBitNummer > 7)
							{
								int nTempa  = 0;
								int nTempb = 0;
								nTempa = Regler.aDatentraegerabbild[item.nPos];
								nTempa += Regler.aDatentraegerabbild[item.nPos+1] << 8;
								nTempb = Regler.aDatentraegerabbild[nUeberlaufDigitale];
								nTempb += Regler.aDatentraegerabbild[nUeberlaufDigitale+1] << 8;

								nTempa &=  ~(nBit32Multiplikator);
								nTempb &=  ~(nBit32Multiplikator);

								nTempa |= nDummya << nBitNummer;
								nTempb |= nDummyb << nBitNummer;

								Regler.aDatentraegerabbild[item.nPos] = (byte)(nTempa);
								Regler.aDatentraegerabbild[item.nPos+1] = (byte)(nTempa >> 8);
								Regler.aDatentraegerabbild[nUeberlaufDigitale] = (byte)(nTempb);
								Regler.aDatentraegerabbild[nUeberlaufDigitale+1] = (byte)(nTempb >> 8);

							}
							else
							{
								Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] & ~(nBit32Multiplikator));
								Regler.aDatentraegerabbild[nUeberlaufDigitale] = (byte)(Regler.aDatentraegerabbild[nUeberlaufDigitale] & ~(nBit32Multiplikator));

								Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] | nDummya << nBitNummer);
								Regler.aDatentraegerabbild[nUeberlaufDigitale] = (byte)(Regler.aDatentraegerabbild[nUeberlaufDigitale] | nDummyb << nBitNummer);
							}
							break;
						case DataType.ByteWMZ1ModeOrTariff:
							if (nVorzeichenbehaftetWert == 1)
							{
								Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] & 128);
								Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] | Convert.ToByte(a_data.intValue));
							}
							else
							{
								Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] &  127);
								Regler.aDatentraegerabbild[item.nPos] = (byte)(Regler.aDatentraegerabbild[item.nPos] | Convert.ToByte(a_data.intValue));
							}
							break;
						case DataType.Int16Intel:
						case DataType.Int16IntelMDBReg:

							nValuex = Convert.ToUInt16(a_data.intValue);
							byte[] temp = BitConverter.GetBytes(nValuex);
							Array.Copy(temp, 0, Regler.aDatentraegerabbild, item.nPos, 2);
							break;
						case DataType.ByteTemp:
							
							nValueDef = Convert.ToInt16(a_data.intValue);
							nValuex = ((-30 <= nValueDef) && (nValueDef <= 204)) ? (nValueDef + 30) : (nValueDef + 285);
							Regler.aDatentraegerabbild[item.nPos] = Convert.ToByte(nValuex);
							break;
						case DataType.ByteRoomRef:
							
							// Uses doubleValue, so a half step survives: 20.5 gives 41.
							nValue = a_data.doubleValue;
							nValuex = (int) ( nValue * 2);
							Regler.aDatentraegerabbild[item.nPos]	= Convert.ToByte(nValuex);
							break;
						case DataType.DayOfYear:
							
							nValuex = GetDate(a_data.Value);
							byte[] temp2 = BitConverter.GetBytes(nValuex);
							Array.Copy(temp2, 0, Regler.aDatentraegerabbild, item.nPos, 2);
							break;
						case DataType.Text:	// als Text
							byte[] tempX	= Encoding.ASCII.GetBytes(a_data.Value);
							for (int i = 0; i < nStringlaenge; i++)
								Regler.aDatentraegerabbild[item.nPos + i] = i < tempX.Length ? tempX[i] : (byte)0;
							break;
						case DataType.ByteArray:
						{
							int nLength			= a_data.Value.Length;
							var strHex		= a_data.Value;
							for (int j = nLength; j < nStringlaenge * 2; j++)
								strHex += "0";
							
							for (int j = 0; j < nStringlaenge; j++)
								Regler.aDatentraegerabbild[item.nPos + j] = Convert.ToByte(strHex.Substring(j * 2, 2), 16);
							break;
						}
						default:
							break;
						}
					}
				} // if (a_data.communicationItem != null)
			}
			catch (Exception)
			{
			}
		}
		
		// Monat und Tag in den Tag des Jahres umrechnen
		private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
		{
			// Adds the lengths of the months before nMonth in the current year to the day. Month 0
			// or 1 just gives the day, and a month of 14 or more makes DaysInMonth throw. The
			// return value is always 0; the result is delivered through the ref string.
			int nNumberOfDaysToSubstract = 1;
			int nOffsetDaysInMonth = 0;
			while (nNumberOfDaysToSubstract < nMonth)
			{
				nOffsetDaysInMonth += DateTime.DaysInMonth(DateTime.Now.Year, nNumberOfDaysToSubstract);
				nNumberOfDaysToSubstract++;
			}
			nOffsetDaysInMonth += nDay;
			strDatex = nOffsetDaysInMonth.ToString();
			// Each conversion is also written to the trace output.
			System.Diagnostics.Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
			return (0);
		}
		
		/// <summary>
		/// Tag des Jahres in das Trovis-Format (Monat im oberen, Tag im unteren Byte) umsetzen
		/// </summary>
		/// <param name="strDatum">Tag des Jahres</param>
		/// <returns>(Monat &lt;&lt; 8) + Tag</returns>
		private static int GetDate(string strDatum)
		{
			// Adds up the month lengths of the current year until the total reaches the day
			// number, then subtracts the last month: 64 reaches 90 in March, leaving 64 - 59 = 5,
			// which gives 0x0305. Day 0 gives 256 (month 1, day 0); a day beyond the year's last
			// day makes DaysInMonth throw at month 13, and non-numeric text makes ToInt32 throw.
			int strMonthDay = 0;
			
			int monthIndex = 1;
			int nOffsetDaysInMonth = 0;
			int nNumberOfDaysToSubstract = System.Convert.ToInt32(strDatum);
			
			while (true)
			{
				nOffsetDaysInMonth +=
					DateTime.DaysInMonth(DateTime.Now.Year, monthIndex);
				if (nOffsetDaysInMonth >= nNumberOfDaysToSubstract)
					break;
				monthIndex++;
			}
			
			nOffsetDaysInMonth -= DateTime.DaysInMonth(DateTime.Now.Year, monthIndex);
			
			int finalDay = nNumberOfDaysToSubstract - nOffsetDaysInMonth;
			
			strMonthDay = (monthIndex << 8) + finalDay;

			return strMonthDay;
		}

		/// <summary>
		/// Liest die Verriegelungstruktur aus Reglerabbild in die Datenstruktur ein
		/// </summary>
		// Protokoll Kommunikationsstell (5573_TV4) Ok
		private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
		{
			// Applies stSichtbarkeit to the tree with a single cursor that starts just after the
			// STARTREGLERABBILD marker. The tree must hold exactly the items the counts describe,
			// in CO, PA, time program, manual mode and WMZ conversion order, or the flags land on
			// the wrong items. A missing marker runs the index past the end and throws to the
			// caller.
			int dataIn = 0;

			if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex != -1)
			{
				Verriegelungen SichtbarkeitsSoll = Regler.stSichtbarkeit;
			
				// Den Anfang der Verriegelungen finden...
				while (a_data[dataIn++].name != "STARTREGLERABBILD")
				{
					// ... und danach noch zusätzlich eine Iteration weiter springen
				}
			
				int nVerriegelungsCount;

				try
				{
					// Per CO: its directory item, then a count item that must be numeric, then one
					// block per function block.
					for (int i = 0; i < SichtbarkeitsSoll.nCOAnzahl; i++)
					{

						// CO-Verriegelung als sichtbar/unsichtbar setzen
						if (SichtbarkeitsSoll.astCOs[i].bSichtbar == 1)
						{
							a_data[dataIn].directoryFlags |= TDirectoryFlags.FlagVisible;
						}
						else
						{
							a_data[dataIn].directoryFlags &= ~TDirectoryFlags.FlagVisible;
						}

						dataIn++;

						nVerriegelungsCount = int.Parse(a_data[dataIn].name);
						dataIn++;

						// alle Funktionsbausteine einlesen
						for (int j = 0; j < SichtbarkeitsSoll.astCOs[i].nFBAnzahl; j++) 
						{
							// FB-Verriegelung als sichtbar/unsichtbar setzen
							if (SichtbarkeitsSoll.astCOs[i].bSichtbar == 1)
							{
								a_data[dataIn].parameterFlags |= TParameterFlags.FlagVisible;
							}
							else
							{
								a_data[dataIn].parameterFlags &= ~TParameterFlags.FlagVisible;
							}

							FBStruct tmpFB = SichtbarkeitsSoll.astCOs[i].astFBs[j];
							if (tmpFB.bSichtbar == 1)
							{
								a_data[dataIn].parameterFlags &= ~TParameterFlags.FlagHide;
							}
							else
							{
								a_data[dataIn].parameterFlags |= TParameterFlags.FlagHide;
							}

							// erste (Art) und zweite(ID) Info interessiert nicht
							dataIn += 2;
						
							// alle Parameter in Funktionsbausteinen einlesen
							if (tmpFB.nFBParameterAnzahl == 0)
							{
								// wenn keine Parameter drin sind, als gesperrt markieren
								// und bis zum Ende weitermachen
								while (a_data[dataIn].name != "FBPARAMETERENDE")
								{
									if (SichtbarkeitsSoll.astCOs[i].bSichtbar == 1)
									{
										a_data[dataIn].parameterFlags |= TParameterFlags.FlagVisible;
									}
									else
									{
										a_data[dataIn].parameterFlags &= ~TParameterFlags.FlagVisible;
									}
									
									a_data[dataIn++].parameterFlags |= TParameterFlags.FlagHide;
								}
								dataIn++;	// FB-Ende überspringen
							}
							else
							{
								for (int k = 0; k < tmpFB.nFBParameterAnzahl; k++)
								{
									if (SichtbarkeitsSoll.astCOs[i].bSichtbar == 1)
									{
										a_data[dataIn].parameterFlags |= TParameterFlags.FlagVisible;
									}
									else
									{
										a_data[dataIn].parameterFlags &= ~TParameterFlags.FlagVisible;
									}

									if (tmpFB.aFBParameterSichtbar[k] == 1)
									{
										a_data[dataIn].parameterFlags &= ~TParameterFlags.FlagHide;
									}
									else
									{
										a_data[dataIn].parameterFlags |= TParameterFlags.FlagHide;
									}
									dataIn++;
								}
								dataIn++; // FB-Ende überspringen
							}
						}
					} 
				}
				catch(Exception ex)
				{
					// Rethrown so that a tree which does not match the structure surfaces to the
					// caller; throw ex restarts the stack trace at this point.
					throw ex;
				}


				try
				{
					//C-Punkt-Verriegelung
					for (int i = 0; i < SichtbarkeitsSoll.nPAAnzahl; i++)
					{
						//Verriegelung setzen

						if (SichtbarkeitsSoll.astPAs[i].bSichtbar == 1)
						{
							a_data[dataIn].directoryFlags |= TDirectoryFlags.FlagVisible;
						}
						else
						{
							a_data[dataIn].directoryFlags &= ~TDirectoryFlags.FlagVisible;
						}

						dataIn++;

						nVerriegelungsCount = int.Parse(a_data[dataIn].name);
						
						// A count item of 5 forces the PA directory visible even when the PA
						// itself is locked.
						if (nVerriegelungsCount == 5)
						{
							a_data[dataIn - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
						}
						
						dataIn++;

						for (int j = 0; j < SichtbarkeitsSoll.astPAs[i].nParameterAnzahl; j++)
						{

							// A PA parameter is shown only when both the PA and the parameter
							// itself are visible.
							if ((SichtbarkeitsSoll.astPAs[i].bSichtbar == 1) &&
								(SichtbarkeitsSoll.astPAs[i].aPAParameterSichtbar[j] == 1))
							{
								a_data[dataIn].parameterFlags &= ~TParameterFlags.FlagHide;
								a_data[dataIn].parameterFlags |= TParameterFlags.FlagVisible;
							}
							else
							{
								a_data[dataIn].parameterFlags |= TParameterFlags.FlagHide;
								a_data[dataIn].parameterFlags &= ~TParameterFlags.FlagVisible;

								TParameterFlags limitFlags = TParameterFlags.FlagLowerLimit |
														 TParameterFlags.FlagUpperLimit;
								// For hidden non-dummy parameters whose communication item is in
								// aDoppelteSDCEintraegeMitAndererRange, FlagVisible is cleared. If
								// the range-error flag is set, it is cleared together with both
								// limit flags, and the value is reset to the default and clamped
								// to the range, so a default of "150" with max 120 ends as 120.
								if (a_data[dataIn].name != "PAPARAMETERDUMMY")
								{
									// sind in der SDC-Liste 2x die gleichen Parameter aufgeführt
									int communicationItem = int.Parse(a_data[dataIn].communicationItem);

									for (int i2 = 0; i2 < aDoppelteSDCEintraegeMitAndererRange.Length; i2++)
									{
										if (communicationItem == aDoppelteSDCEintraegeMitAndererRange[i2])
										{
											a_data[dataIn].parameterFlags &= ~TParameterFlags.FlagVisible;

											// wenn das range-error-bit gesetzt ist, den Defaultwert als Aktivmessbereich holen
											if (((a_data[dataIn].parameterFlags &
												 TParameterFlags.FlagRangeError) ==
												 TParameterFlags.FlagRangeError))
											{
												a_data[dataIn].parameterFlags &= ~(limitFlags);
												a_data[dataIn].parameterFlags &= ~(TParameterFlags.FlagRangeError);
												a_data[dataIn].Value = a_data[dataIn].defaultValue;
												
												if (double.Parse(a_data[dataIn].Value) < a_data[dataIn].minValue)
													a_data[dataIn].doubleValue = a_data[dataIn].minValue;
												else if (double.Parse(a_data[dataIn].Value) > a_data[dataIn].maxValue)
													a_data[dataIn].doubleValue = a_data[dataIn].maxValue;
											}
										}
									}
								}
							}
							dataIn ++;
						}
					} 
				}
				catch(Exception ex)
				{
					throw ex;
				}

				// Zeitprogramme Sichtbarkeiten einlesen
				byte[] nVerriegelungSW = SichtbarkeitsSoll.stZPs.aSichtbar;
				// Each time program advances to the next item whose runtime type name contains
				// DIRECTORYTABLE, ignoring case, and sets its visibility from aSichtbar[i];
				// running past the end throws.
				for (int i = 0; i < SichtbarkeitsSoll.stZPs.nAnzahlZeitprogramme; i++)
				{

					// Verzeichnistabelle finden
					while (!a_data[dataIn].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
					{
						dataIn ++;
					}

					// Verriegelung setzen
					if (nVerriegelungSW[i] == 1)
					{
						a_data[dataIn].directoryFlags |= TDirectoryFlags.FlagVisible;
					}
					else
					{
						a_data[dataIn].directoryFlags &= ~TDirectoryFlags.FlagVisible;
					}

					dataIn++;
				}
			
				// Handbetrieb Sichtbarkeiten einlesen
				byte[] aHandbetriebSW = SichtbarkeitsSoll.stHandbetrieb.aSichtbar;

				// Anfang der HB-Sachen suchen
				while (a_data[dataIn].name != "HANDBETRIEBANFANG")
				{
					dataIn ++;
				}
				dataIn ++;
			
				for (int i = 0; i < SichtbarkeitsSoll.stHandbetrieb.nAnzahlItems; i++)
				{
					if (aHandbetriebSW[i] == 1)
					{
						a_data[dataIn].parameterFlags |= TParameterFlags.FlagVisible;
					}
					else
					{
						a_data[dataIn].parameterFlags &= ~TParameterFlags.FlagVisible;
					}
					dataIn++;
				}
			
				//prüfen, ob wir am Ende sind.
				if (dataIn >= a_data.Count)
					return;

				// Finde die Umrechnungen
				while (a_data[dataIn].name != "ANFANGWMZCONVERSION")
				{
					dataIn ++;

					if (dataIn >= a_data.Count)
						return;
				}

				// in der Reihenfolge SetzenAnfangWMZUmrechnung, SetzenEndeWMZUmrechnung, SetzenAnfangEndeWMZUmrechnung, SetzenWMZPunkte
				bool comu4, comu5, comu2, comu3;
				int u4, u5, u2, u3;

				// After the marker, items +1 to +4 are switches (non-zero means on) and +5 to +7
				// are counts; three groups of four items follow at +8, +12 and +16.
				u4				= a_data[dataIn + 1].intValue;
				comu4			= true; if (u4 == 0) comu4 = false;
				u5				= a_data[dataIn + 2].intValue;
				comu5			= true; if (u5 == 0) comu5 = false;
				u2				= a_data[dataIn + 3].intValue;
				comu2			= true; if (u2 == 0) comu2 = false;
				u3				= a_data[dataIn + 4].intValue;
				comu3			= true; if (u3 == 0) comu3 = false;

				int nrw1		= a_data[dataIn + 5].intValue;
				int nrw2		= a_data[dataIn + 6].intValue;
				int nrw3		= a_data[dataIn + 7].intValue;

				// The groups at +12 and +16 are hidden first, so only the blocks below can make
				// them visible, by copying the flags of the +8 group.
				for (int i = 0; i < 4; i++)
				{
					a_data[dataIn + 12 + i].parameterFlags	|= TParameterFlags.FlagHide;
					a_data[dataIn + 12 + i].parameterFlags	&= ~TParameterFlags.FlagVisible;

					a_data[dataIn + 12 + 4 + i].parameterFlags	|= TParameterFlags.FlagHide;
					a_data[dataIn + 12 + 4 + i].parameterFlags	&= ~TParameterFlags.FlagVisible;
				}


				if (comu4 && comu2 && (nrw2 == 0))
				{
					for (int i = 0; i < 4; i++)	// Zeiten 1-4
					{
						a_data[dataIn + 12 + i].parameterFlags	|= TParameterFlags.FlagHide;
						a_data[dataIn + 12 + i].parameterFlags	&= ~TParameterFlags.FlagVisible;

						a_data[dataIn + 12 + 4 + i].parameterFlags	|= TParameterFlags.FlagHide;
						a_data[dataIn + 12 + 4 + i].parameterFlags	&= ~TParameterFlags.FlagVisible;

					}
				}

				if (comu4 && comu5 && (nrw1 == 0))
				{
					for (int i = 0; i < 4; i++)	// Zeiten 5-8
					{
						// Moves the +8 group's flags to the +12 group, then hides the +8 and +16
						// groups.
						a_data[dataIn + 12 + i].parameterFlags	= a_data[dataIn + 8 + i].parameterFlags;
				    
						a_data[dataIn + 8 + i].parameterFlags	|= TParameterFlags.FlagHide;
						a_data[dataIn + 8 + i].parameterFlags	&= ~TParameterFlags.FlagVisible;

						a_data[dataIn + 12 + 4 + i].parameterFlags	|= TParameterFlags.FlagHide;
						a_data[dataIn + 12 + 4 + i].parameterFlags	&= ~TParameterFlags.FlagVisible;
					}
				}

				// This block also copies from the +8 group, after the block above may already have
				// hidden it; in that case the +16 group receives hidden flags.
				if (comu4 && comu3 && (nrw3 == 0))
				{
					for (int i = 0; i < 4; i++) // Positionen 1-4
					{
						a_data[dataIn + 12 + 4 + i].parameterFlags	= a_data[dataIn + 8 + i].parameterFlags;

						a_data[dataIn + 8 + i].parameterFlags	|= TParameterFlags.FlagHide;
						a_data[dataIn + 8 + i].parameterFlags	&= ~TParameterFlags.FlagVisible;
						
						a_data[dataIn + 12 + i].parameterFlags	|= TParameterFlags.FlagHide;
						a_data[dataIn + 12 + i].parameterFlags	&= ~TParameterFlags.FlagVisible;
					}
				}
			}
		}

		/// <summary>
		/// prüft, ob ein Fehlerflag für die Verfügbarkeit gesetzt ist und löscht es gegebenenfalls.
		/// </summary>
		private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
		{
			// For communication items 117, 118 and 119, clears a set range-error flag together
			// with both limit flags; other items are left as they are, and a non-numeric
			// communication item is ignored through the catch.
			try
			{
				int tmpComu = System.Convert.ToInt32(a_data[ni].communicationItem);
				TParameterFlags limitFlags		= TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

				for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
				{
					if (tmpComu == aSDCEintraegeFBParameterOhneRangeError[i])
					{
						if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
						{
							a_data[ni].parameterFlags &= ~(limitFlags);
							a_data[ni].parameterFlags &= ~(TParameterFlags.FlagRangeError);
						}
					}
				}
			}
			catch(Exception)
			{
			}
		}
		
		#region Defaulteinlesung
		
		public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler,
			Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
		{
			// Decodes the image like ParameterWerteAuslesen, but stores the strings in dcDefaults
			// keyed by parameter id, overwriting existing keys, and leaves the tree unchanged.
			// Unlike that method it also runs without an SDC protocol; then only parameters found
			// in convertTab during a Convert action are read.
			int iCommunicationItem = -1;
			
			CBaseDatabase tmpDatabase = (CBaseDatabase)(a_data[0].database);

			bool sdcProtoCol = false;
			
			// in convertTab stehen entweder die modifizierten oder auch tatsächlich abgeänderten Parameter drin,
			// die man statt in den sdc-Tabellen nachschlagen muss.
			Dictionary<int,string> convertTab = null;
			// Without an SDC protocol the convert table is the only source of communication items;
			// if it is absent, every parameter is skipped.
			if (tmpDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
			{
				var pOpModAction = (tmpDatabase.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
				if (pOpModAction == TTV4Action.Convert)
				{
					// Daten aus einem gespeicherten Datensatz -> modifizierte Tabelle holen
					convertTab = System.AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
				}
			}
			else
			{
				sdcProtoCol = true;
			}


			for (int i = 0; i < a_data.Count; i++)
			{
				try
				{
					if ((a_data[i] is IBaseParameter))
					{
						var tmpID	= ((IBaseParameter)(a_data[i])).id;

						// wenn es kein SDC-Protokoll ist, nur auslesen, wenn der Parameter
						// in der Umsetzungstabelle steht
						if (!sdcProtoCol)
						{
							if ((convertTab != null) &&
								(convertTab.ContainsKey(tmpID)) &&
								(convertTab[tmpID] != null))
							{
								iCommunicationItem	= System.Convert.ToInt32(convertTab[tmpID]);
							}
							else
							{
								continue;
							}
						}
						else
						{
							iCommunicationItem =
								(((IBaseParameter)(a_data[i])).communicationItem != null) ?
								Convert.ToInt32(((IBaseParameter)(a_data[i])).communicationItem) : -1;
						}

						
						if ((iCommunicationItem != -1) || (a_data[i].communicationItem != null))
						{
							DB_ENTRY item;
							
							if (iCommunicationItem != -1)
								item = Trovis5578_2_TV4.Utility.GetXMLData(iCommunicationItem, dbSPPTabelle);
							else
								item = GetXMLData(a_data[i], dbSPPTabelle);

							
							
							DataType nDatentyp				= (DataType)int.Parse(item.strType);

							int nStringlaenge				= 0;
							int nBitNummer					= 0;
							int nBit32Multiplikator			= 0;
							int nKommaTrenner				= 0;
							int nVorzeichenbehaftetWert		= 0;
							double fValue					= 0;
							int nUeberlaufDigitale			= 99999;

							if (item.strSubType != "")
							{
								if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
								{	//Bytezahl/Anzahl Zeichen
									nStringlaenge			= int.Parse(item.strSubType);
								}
								else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
								{
									//vorzeichenlos/vorzeichenbehaftet
									nVorzeichenbehaftetWert	= int.Parse(item.strSubType);
								}
								else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
								{
									//Bitnummer, Position des zweiten Bits
									nKommaTrenner			= item.strSubType.IndexOf(',');
									nUeberlaufDigitale		= int.Parse(item.strSubType.Substring(nKommaTrenner + 1));
									nBitNummer				= int.Parse(item.strSubType.Substring(0, nKommaTrenner));
									nBit32Multiplikator		= 1 << nBitNummer;
								}
								else
								{	//Bitnummer
									nBitNummer = int.Parse(item.strSubType);
									nBit32Multiplikator		= (1 << nBitNummer);
								}
							}

							switch (nDatentyp)
							{
								case DataType.Byte:
								case DataType.ByteNoOffset:
									dcDefaults[((IBaseParameter)(a_data[i])).id] = Regler.aDatentraegerabbild[item.nPos].ToString();
									break;
								case DataType.BitsInByte:
									int check_16 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, item.nPos) &
										nBit32Multiplikator) >> nBitNummer;
									dcDefaults[((IBaseParameter)(a_data[i])).id] = check_16.ToString();
									break;
								case DataType.ErrMsgCodeFrom2Reg:
									int check_16x = 0;
									int LowBit = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, item.nPos) & nBit32Multiplikator) >> nBitNummer);
									int HighBit = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, nUeberlaufDigitale) & nBit32Multiplikator) >> nBitNummer);
									if (HighBit == 0)
									{
										check_16x = 2;
									}
									else
									{
										check_16x = LowBit;
									}
									dcDefaults[((IBaseParameter)(a_data[i])).id] = check_16x.ToString();
									break;
								case DataType.ByteWMZ1ModeOrTariff:
									if (nVorzeichenbehaftetWert == 1)
									{
										//vorzeichenlos
										dcDefaults[((IBaseParameter)(a_data[i])).id] = ((Regler.aDatentraegerabbild[item.nPos] & 127)).ToString();
									}
									else
									{
										//vorzeichenbehaftet
										dcDefaults[((IBaseParameter)(a_data[i])).id] = ((Regler.aDatentraegerabbild[item.nPos] & 128)).ToString();
									}
									break;
								case DataType.Int16Intel:
								case DataType.Int16IntelMDBReg:
									uint check_16_u = (uint)(BitConverter.ToUInt16(Regler.aDatentraegerabbild, item.nPos));
									dcDefaults[((IBaseParameter)(a_data[i])).id] =	check_16_u.ToString();
									break;
								case DataType.ByteTemp:
									int nValueDef = Regler.aDatentraegerabbild[item.nPos];
									// Same ByteTemp mapping as in ParameterWerteAuslesen: byte 250
									// gives -35.
									int nByte = ((nValueDef >= 0) && (nValueDef <= 234)) ? (nValueDef - 30) : (nValueDef - 285);
									dcDefaults[((IBaseParameter)(a_data[i])).id] = nByte.ToString();
									break;
								case DataType.ByteRoomRef:
									// Dividing by 2d keeps the half step: 41 gives 20.5.
									fValue = Regler.aDatentraegerabbild[item.nPos] / 2d;
									dcDefaults[((IBaseParameter)(a_data[i])).id] = fValue.ToString();
									break;
								case DataType.DayOfYear:
									// Monat im oberen, Tag im unteren Byte
									int check16_s_strMonthDay = BitConverter.ToInt16(Regler.aDatentraegerabbild, item.nPos);

									string strDatex = "";
									SetDayOfYear(
										((check16_s_strMonthDay >> 8) & 255),
										(check16_s_strMonthDay & 255),
										ref strDatex);
									dcDefaults[((IBaseParameter)(a_data[i])).id] = strDatex;
									break;
								case DataType.Text:	// als Text
									string check16_a = 
										System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild,
											item.nPos, nStringlaenge).Trim((char)0);
									dcDefaults[((IBaseParameter)(a_data[i])).id] = check16_a;
									break;
								case DataType.ByteArray:
									// Byte-Länge in Zeichen-Länge umgewandelt
									var hexBuilder = new StringBuilder(nStringlaenge * 2);
									{
										for (int n = 0; n < nStringlaenge; n++)
										{
											var cByte = Regler.aDatentraegerabbild[n + item.nPos];

											hexBuilder.Append(HEX_TABLE[cByte >> 4]);
											hexBuilder.Append(HEX_TABLE[cByte & 0x0F]);
										}
										dcDefaults[((IBaseParameter)(a_data[i])).id] = hexBuilder.ToString();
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
		}
		
		#endregion

		private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// Uses the tree item's communication item as an integer key; a missing key throws
			// KeyNotFoundException and a non-numeric one FormatException, and the callers' catch
			// blocks turn either into skipping the item.
			DB_ENTRY				item	= new DB_ENTRY();

			var tmpCommunicationItem = Convert.ToInt32(stTreeItem.communicationItem);
			item = dbSPPTabelle[tmpCommunicationItem];

			return item;
		}

		#region feste_tabellen
		// spezielle Flagvariablen, die im Datenträgerabbild konsistent sind
		public static List<string> lisKonsistenteFlagVar 
			= new List<string>(){"10", "11", "12", "100", "101", "111", "131", "132"};

		// Variablen im Datenträger sind z.T. inkonsistent.
		public static List<string> lisInKonsistenteFlagVar 
			= new List<string>(){"9", "13", "15", "16", "17"};

		/// <summary>
		/// Communication items that appear twice in the SDC table with different ranges: the first
		/// flagged occurrence is held back when copying, and these items get the range-error reset
		/// when the locks are read.
		/// </summary>
		private static int[]	aDoppelteSDCEintraegeMitAndererRange
			= new int[]
		{
			5, 9, 10, 22, 23, 24, 28, 29, 39, 40
		};
		/// <summary>
		/// Further doubled communication items that take part only in choosing which parameter's
		/// value gets written.
		/// </summary>
		private static int[]	aDoppelteSDCEintraegeOhneAndererRange
			= new int[]
		{
			3041, 3042,
			3050, 3051, 3052,
			3099, 3100, 3101
		};

		#endregion feste_tabellen
		/// <summary>
		/// Nibble-to-digit table for the uppercase hex text of ByteArray values.
		/// </summary>
		private static readonly char[]	HEX_TABLE
			= { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

		/// <summary>
		/// Communication items whose range-error flag ErrorFlagsFBParameterUeberpruefen clears.
		/// </summary>
		private static int[]	aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };

		#region Strukturen

		/// <summary>
		/// Jede einzelne PA-Verriegelungseinheit
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct PAStruct
		{
			/// <summary>
			/// With Pack = 1 the marshalled layout is 1 + 4 + 60 = 65 bytes per PA, and
			/// nParameterAnzahl must not exceed 60 when the flags are indexed.
			/// </summary>
			public byte		bSichtbar;
			public int		nParameterAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
			public byte[]	aPAParameterSichtbar;

			/// <summary>
			/// The constructor allocates the array, which default(PAStruct) leaves null; its count
			/// argument is a byte, so at most 255 can be passed.
			/// </summary>
			public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
			{
				bSichtbar				= bSichtbarPar;
				nParameterAnzahl		= nParameterAnzahlPar;
				aPAParameterSichtbar	= new byte[60];
			}
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct FBStruct
		{
			/// <summary>
			/// Marshalled as 1 + 4 + 30 = 35 bytes, and nFBParameterAnzahl must not exceed 30.
			/// </summary>
			public byte bSichtbar;
			public int nFBParameterAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
			public byte[] aFBParameterSichtbar;

			public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
			{
				bSichtbar = bSichtbarPar;
				nFBParameterAnzahl = nFBParameterAnzahlPar;
				aFBParameterSichtbar = new byte[30];
			}
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct COStruct
		{
			/// <summary>
			/// Marshalled as 1 + 4 + 24 × 35 = 845 bytes; the constructor fills all 24 FBs so their
			/// flag arrays exist.
			/// </summary>
			public byte bSichtbar;
			public int nFBAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
			public FBStruct[] astFBs;

			public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
			{
				bSichtbar = bSichtbarPar;
				nFBAnzahl = nFBAnzahlPar;
				astFBs = new FBStruct[24];
				for (int i = 0; i < 24; i++)
				{
					astFBs[i] = new FBStruct(0, 0);
				}
			}
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct ZeitprogrammeStruct
		{
			/// <summary>
			/// Marshalled as 4 + 10 = 14 bytes, and at most 10 time programs can carry a flag.
			/// </summary>
			public int nAnzahlZeitprogramme;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public byte[] aSichtbar;

			public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
			{
				nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
				aSichtbar = new byte[10];
			}
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct HandbetriebStruct
		{
			/// <summary>
			/// Marshalled as 4 + 50 = 54 bytes, and nAnzahlItems must not exceed 50.
			/// </summary>
			public int nAnzahlItems;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
			public byte[] aSichtbar;

			public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
			{
				nAnzahlItems = nAnzahlHandbetriebItems;
				aSichtbar = new byte[50];
			}
		}

		/// <summary>
		/// Verriegelungen der COs, PAs, Zeitprogramme und des Handbetriebs
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct Verriegelungen
		{
			/// <summary>
			/// Marshalled as 4 + 8450 + 4 + 650 + 14 + 54 = 9176 bytes; nCOAnzahl and nPAAnzahl
			/// must not exceed 10.
			/// </summary>
			public int nCOAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public COStruct[] astCOs;

			public int nPAAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public PAStruct[] astPAs;

			public ZeitprogrammeStruct stZPs;

			public HandbetriebStruct stHandbetrieb;

			public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
			{
				nCOAnzahl = nCOAnzahlPar;
				nPAAnzahl = nPAAnzahlPar;
				astCOs = new COStruct[10];
				for (int i = 0; i < 10; i++)
				{
					astCOs[i] = new COStruct(0, 0);
				}
				astPAs = new PAStruct[10];
				for (int i = 0; i < 10; i++)
				{
					astPAs[i] = new PAStruct(0, 0);
				}
				stZPs = new ZeitprogrammeStruct(0);
				stHandbetrieb = new HandbetriebStruct(0);
			}
		}

		/// <summary>
		/// Reglerabbild: Datenträgerabbild zusammen mit den Verriegelungen
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct Reglerabbild
		{
			/// <summary>
			/// Together with stSichtbarkeit the marshalled struct is 4096 + 9176 = 13272 bytes.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
			public byte[] aDatentraegerabbild;

			public Verriegelungen stSichtbarkeit;

			/// <summary>
			/// The byte argument is ignored; the constructor is what allocates the 4096-byte array
			/// and all nested arrays, which the default value leaves null.
			/// </summary>
			public Reglerabbild(byte dummy)
			{
				aDatentraegerabbild		= new byte[4096];
				stSichtbarkeit			= new Verriegelungen(0, 0);
			}
		}

		#endregion Strukturen
	}
}
