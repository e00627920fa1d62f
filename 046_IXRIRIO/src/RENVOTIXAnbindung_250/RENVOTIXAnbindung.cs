/*
 * Converts between a controller's flat byte image (Reglerabbild.aDatentraegerabbild) and the
 * configuration tree held as a list of ITreeItem entries, using dbSPPTabelle to map each
 * parameter's communication item number to a DB_ENTRY that gives its byte position, data type and
 * subtype. Reading decodes the image into each parameter's Value and then walks the list in a
 * fixed order, applying the visibility data in Reglerabbild.stSichtbarkeit to directories and
 * parameters. Writing fills the image with 0xFF, clears some fixed byte ranges, places parameter
 * 130 at a position taken from an XML device table, and then encodes every parameter, first
 * choosing one representative when several parameters share a communication item.
 * DefaultWerteAuslesen decodes the same way into a dictionary keyed by parameter id. Reglerabbild
 * is a struct passed by value, but its arrays are references, so every write into
 * aDatentraegerabbild lands in the caller's array.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.SdcMemoryModuleKT;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;
using System.Diagnostics;

namespace IXRIRIO.RENVOTIXAnbindung_250
{
	/// <summary>
	/// Stateless helper; the only shared data are the read-only lookup arrays and the hex table
	/// declared further down.
	/// </summary>
	public static class RENVOTIXAnbindung
	{
		/// <summary>
		/// Entry point for reading a controller image into the tree: values first, then visibility
		/// and locking flags.
		/// </summary>
		public static void ReglerdatenImportieren( IList<ITreeItem> a_data,
			Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle )
		{
			try
			{
				// Must run before VerriegelungenAuslesen, because the heat meter conversion part
				// at the end of that method reads the intValue of items that this call has just
				// filled from the image.
				ParameterWerteAuslesen( a_data, Regler, dbSPPTabelle );
				VerriegelungenAuslesen( a_data, Regler );
			}
			catch ( Exception e )
			{
				throw e;
			}
		}

		/// <summary>
		/// Builds a complete image from the tree: background fill, zeroed ranges, the separately
		/// placed parameter 130, then the encoding of every parameter.
		/// </summary>
		public static void ReglerAbbildGenerieren( IList<ITreeItem> a_data, Reglerabbild Regler,
			Dictionary<int, DB_ENTRY> dbSPPTabelle )
		{
			int i;

			// Every byte that no later step writes stays 0xFF; the bit-field encoders only clear
			// and set their own bits and keep the rest, so this starting value also decides the
			// bits that no parameter owns.
			for ( i = 0; i < Konstanten.cnGroesseDTAbbild; i++ )
				Regler.aDatentraegerabbild[i] = 0xff;

			// Bytes 4 to 27 inclusive (24 bytes) start as zero instead of 0xFF; parameter encoding
			// may overwrite them later.
			Regler.aDatentraegerabbild[4] = 0x00;
			Regler.aDatentraegerabbild[5] = 0x00;
			Regler.aDatentraegerabbild[6] = 0x00;
			Regler.aDatentraegerabbild[7] = 0x00;
			Regler.aDatentraegerabbild[8] = 0x00;
			Regler.aDatentraegerabbild[9] = 0x00;
			Regler.aDatentraegerabbild[10] = 0x00;
			Regler.aDatentraegerabbild[11] = 0x00;
			Regler.aDatentraegerabbild[12] = 0x00;
			Regler.aDatentraegerabbild[13] = 0x00;
			Regler.aDatentraegerabbild[14] = 0x00;
			Regler.aDatentraegerabbild[15] = 0x00;
			Regler.aDatentraegerabbild[16] = 0x00;
			Regler.aDatentraegerabbild[17] = 0x00;
			Regler.aDatentraegerabbild[18] = 0x00;
			Regler.aDatentraegerabbild[19] = 0x00;
			Regler.aDatentraegerabbild[20] = 0x00;
			Regler.aDatentraegerabbild[21] = 0x00;
			Regler.aDatentraegerabbild[22] = 0x00;
			Regler.aDatentraegerabbild[23] = 0x00;
			Regler.aDatentraegerabbild[24] = 0x00;
			Regler.aDatentraegerabbild[25] = 0x00;
			Regler.aDatentraegerabbild[26] = 0x00;
			Regler.aDatentraegerabbild[27] = 0x00;

			// Bytes 323 to 337 inclusive (15 bytes) start as zero.
			Regler.aDatentraegerabbild[323] = 0x00;
			Regler.aDatentraegerabbild[324] = 0x00;
			Regler.aDatentraegerabbild[325] = 0x00;
			Regler.aDatentraegerabbild[326] = 0x00;
			Regler.aDatentraegerabbild[327] = 0x00;
			Regler.aDatentraegerabbild[328] = 0x00;
			Regler.aDatentraegerabbild[329] = 0x00;
			Regler.aDatentraegerabbild[330] = 0x00;
			Regler.aDatentraegerabbild[331] = 0x00;
			Regler.aDatentraegerabbild[332] = 0x00;
			Regler.aDatentraegerabbild[333] = 0x00;
			Regler.aDatentraegerabbild[334] = 0x00;
			Regler.aDatentraegerabbild[335] = 0x00;
			Regler.aDatentraegerabbild[336] = 0x00;
			Regler.aDatentraegerabbild[337] = 0x00;

			// Bytes 370 to 405 inclusive (36 bytes) start as zero.
			Regler.aDatentraegerabbild[370] = 0x00;
			Regler.aDatentraegerabbild[371] = 0x00;
			Regler.aDatentraegerabbild[372] = 0x00;
			Regler.aDatentraegerabbild[373] = 0x00;
			Regler.aDatentraegerabbild[374] = 0x00;
			Regler.aDatentraegerabbild[375] = 0x00;
			Regler.aDatentraegerabbild[376] = 0x00;
			Regler.aDatentraegerabbild[377] = 0x00;
			Regler.aDatentraegerabbild[378] = 0x00;
			Regler.aDatentraegerabbild[379] = 0x00;
			Regler.aDatentraegerabbild[380] = 0x00;
			Regler.aDatentraegerabbild[381] = 0x00;
			Regler.aDatentraegerabbild[382] = 0x00;
			Regler.aDatentraegerabbild[383] = 0x00;
			Regler.aDatentraegerabbild[384] = 0x00;
			Regler.aDatentraegerabbild[385] = 0x00;
			Regler.aDatentraegerabbild[386] = 0x00;
			Regler.aDatentraegerabbild[387] = 0x00;
			Regler.aDatentraegerabbild[388] = 0x00;
			Regler.aDatentraegerabbild[389] = 0x00;
			Regler.aDatentraegerabbild[390] = 0x00;
			Regler.aDatentraegerabbild[391] = 0x00;
			Regler.aDatentraegerabbild[392] = 0x00;
			Regler.aDatentraegerabbild[393] = 0x00;
			Regler.aDatentraegerabbild[394] = 0x00;
			Regler.aDatentraegerabbild[395] = 0x00;
			Regler.aDatentraegerabbild[396] = 0x00;
			Regler.aDatentraegerabbild[397] = 0x00;
			Regler.aDatentraegerabbild[398] = 0x00;
			Regler.aDatentraegerabbild[399] = 0x00;
			Regler.aDatentraegerabbild[400] = 0x00;
			Regler.aDatentraegerabbild[401] = 0x00;
			Regler.aDatentraegerabbild[402] = 0x00;
			Regler.aDatentraegerabbild[403] = 0x00;
			Regler.aDatentraegerabbild[404] = 0x00;
			Regler.aDatentraegerabbild[405] = 0x00;

			#region /**** c SDCFremdeinstellungenEintragen s ************/

			// Lesen der Device Table
			IBaseSdcTable dt = a_data[0].database.currentMainTable.sdcProtcolTables[0];
			// für die Communikation gibt es 2 verschiedene konstellationen , eine enthält nur databasefile 

			String DatabaseFile = dt.getCommunicationParameterValue( "DatabaseFilename" );

			// When the communication parameter "DatabaseFilename" is absent, the name comes from
			// "DatabaseFile" with ".xml" appended; if that is absent too, C# string concatenation
			// treats null as empty and the name becomes just ".xml".
			if ( DatabaseFile == null )
			{
				DatabaseFile = dt.getCommunicationParameterValue( "DatabaseFile" ) + ".xml";
			}
			// The Topic value selects which Geraeteliste element of the XML file applies to this
			// device.
			String Topic = dt.getCommunicationParameterValue( "Topic" );

			XmlDocument doc = new XmlDocument();

			// The XML file is expected in the parent of the module directory; XmlDocument.Load
			// throws if it is missing or malformed, and the exception leaves this method before
			// any parameter has been encoded.
			doc.Load( a_data[0].database.getAdditionalValue( "ModuleDirectory" ) + @"\..\" + DatabaseFile );

			XmlElement root = doc.DocumentElement;

			// Finds the first Geraeteliste with a Topic child equal to Topic and reads its Tabelle
			// child; if no such element exists, SelectSingleNode returns null and the following
			// member access throws.
			XmlNode XMLAttributeValue =
				( (XmlElement)root.SelectSingleNode( @"descendant::Geraeteliste[Topic='" + Topic + @"']" ) ).SelectSingleNode( "./Tabelle" );

			// The text of Tabelle is used as an element name: for example, a Tabelle of
			// "Parameter" gives the query descendant::Parameter[ID='130'], and that element's
			// Position child, parsed as an integer, is the byte offset.
			int i_NodePosition = Int32.Parse(((XmlElement)root.SelectSingleNode( @"descendant::" + XMLAttributeValue.InnerXml + @"[ID='130']" ))
				.SelectSingleNode("./Position").InnerXml);

			// Parameter 130 is written as two bytes at that offset in the platform byte order, low
			// byte first on little-endian machines, so 0x0102 gives 0x02 then 0x01;
			// Convert.ToUInt16 throws for values below 0 or above 65535.
			Array.Copy( BitConverter.GetBytes( Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue) ),
				0, Regler.aDatentraegerabbild, i_NodePosition, 2 );

			#endregion /**** c SDCFremdeinstellungenEintragen e ************/

			// Runs after the fixed fills, so any parameter mapped to the same bytes overwrites
			// them; it throws InvalidOperationException after its loop if any parameter failed.
			ParameterWerteInReglerabbildKopieren( a_data, Regler, dbSPPTabelle );
		}

		/// <summary>
		/// Reglerdaten (Parameterwerte) ins a_data schreiben
		/// </summary>
		public static void ParameterWerteAuslesen( IList<ITreeItem> a_data,
			Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle )
		{
			// Declared outside the loop, but every IBaseParameter recomputes it before use, so a
			// value left from an earlier item never reaches the decoding branch.
			int communicationItem = -1;

			CBaseDatabase db = (CBaseDatabase)a_data[0].database;
			Dictionary<int, String> dcConvertParam = null;

			// With no protocol selected (index -1) nothing is read and every Value stays as it
			// was.
			if ( db.currentMainTable.sdcCurrentProtocolIndex == -1 )
			{
				return;
			}

			IDictionary<int, IBaseParameter> params_dbCurrent = db.versionTableInternal.currentParameterTable.parameters;

			TTV4Action operatingMode = ((IOperatingMode)db.getAdditionalValue( "OperatingMode" )).getAction();

			// In Convert mode a map from parameter id to communication item number (as text) is
			// taken from the AppDomain slot "convertParameters"; if that slot was never set,
			// GetData returns null and no fallback is available.
			if ( params_dbCurrent != null && operatingMode == TTV4Action.Convert )
			{
				dcConvertParam = (Dictionary<int, String>)( AppDomain.CurrentDomain.GetData( "convertParameters" ) );
			}

			for ( int i = 0; i < a_data.Count; i++ )
			{
				try
				{
					if ( a_data[i] is IBaseParameter )
					{
						int paramID = ( a_data[i] as IBaseParameter ).id;
						// Convert.ToInt32 on a null string would give 0, so null is handled
						// explicitly as -1; an empty or non-numeric string throws FormatException
						// and the item is skipped by the catch below.
						communicationItem = ( (ITreeItem)( a_data[i] as IBaseParameter ) ).communicationItem != null ?
							Convert.ToInt32( ( (ITreeItem)( a_data[i] as IBaseParameter ) ).communicationItem ) : -1;

						// The convert map is consulted only for parameters that have no
						// communication item of their own.
						if ( communicationItem == -1 && dcConvertParam != null && dcConvertParam.ContainsKey( paramID ) &&
							dcConvertParam[paramID] != null )
						{
							communicationItem = Convert.ToInt32( dcConvertParam[paramID] );
						}
					}

					// Items that are not parameters, or parameters for which no communication item
					// was found (-1), are left untouched.
					if ( a_data[i] is IBaseParameter && ( communicationItem != -1 || a_data[i].communicationItem != null ) )
					{

						DB_ENTRY stDatenstruktur;
						// A number from either source is resolved through Utility.GetXMLData of
						// the neighbouring namespace; the local GetXMLData is reached only when
						// communicationItem is -1.
						if ( communicationItem != -1 )
							stDatenstruktur = Trovis5578_2_TV4.Utility.GetXMLData( communicationItem, dbSPPTabelle );
						else
							stDatenstruktur = GetXMLData( a_data[i], dbSPPTabelle );

						// strType holds the numeric DataType code as text; a non-numeric entry
						// throws and skips the item.
						DataType daType = (DataType)Int32.Parse( stDatenstruktur.strType );

						int stringLength = 0;
						int bitPosition = 0;
						int bitMask = 0;
						int flagAktiv = 0;
						int selector = 0;
						// nValue keeps 99999 unless the type is ErrMsgCodeFrom2Reg, the only type
						// that reads a second byte offset.
						int nValue = 99999;

						// The subtype is a byte length for Text and ByteArray, a selector for
						// ByteWMZ1ModeOrTariff, "bit,offset" for ErrMsgCodeFrom2Reg and a bit
						// number for all other types; for example "3,120" gives bitPosition 3,
						// bitMask 0x08 and a second register at byte 120.
						if ( stDatenstruktur.strSubType != "" )
						{
							if ( daType == DataType.Text || daType == DataType.ByteArray )
							{
								stringLength = Int32.Parse( stDatenstruktur.strSubType );
							}
							else if ( daType == DataType.ByteWMZ1ModeOrTariff )
								selector = Int32.Parse( stDatenstruktur.strSubType );
							else if ( daType == DataType.ErrMsgCodeFrom2Reg )
							{
								// Without a comma IndexOf returns -1; the whole string is then
								// parsed as nValue, Substring(0, -1) throws, and the item is
								// skipped.
								int len = stDatenstruktur.strSubType.IndexOf( ',' );

								nValue = Int32.Parse( stDatenstruktur.strSubType.Substring( len + 1 ) );
								bitPosition = Int32.Parse( stDatenstruktur.strSubType.Substring( 0, len ) );
								bitMask = ( 1 << bitPosition );
							}
							else
							{
								bitPosition = Int32.Parse( stDatenstruktur.strSubType );
								bitMask = ( 1 << bitPosition );
							}
						}

						int valueIn = 0;
						switch ( daType )
						{
							case DataType.Byte:
							case DataType.ByteNoOffset:
							{
								// The raw byte is shown as a decimal string, for example 0x2A
								// becomes "42".
								a_data[i].Value = Convert.ToString( Regler.aDatentraegerabbild[stDatenstruktur.nPos] );
								break;
							}
							case DataType.BitsInByte:
							{
								// Reads 16 bits from nPos in platform byte order, so bit positions
								// 8 to 15 address the following byte; with bytes 0x00, 0x02 and
								// bit 9 this gives (0x0200 & 0x0200) >> 9 = 1.
								valueIn = ( BitConverter.ToInt16( Regler.aDatentraegerabbild, stDatenstruktur.nPos ) & bitMask ) >> bitPosition;
								a_data[i].Value = Convert.ToString( valueIn );
								break;
							}
							case DataType.ErrMsgCodeFrom2Reg:
							{
								valueIn = 0;
								// The flag bit comes from nPos and the mask bit from the second
								// register at nValue; a cleared mask bit yields 2, otherwise the
								// flag bit (0 or 1) is returned, which is the inverse of the
								// three-way encoding in ParameterWerteInReglerabbildKopieren.
								flagAktiv = ( ( BitConverter.ToInt16( Regler.aDatentraegerabbild, stDatenstruktur.nPos ) & bitMask ) >> bitPosition );
								if ( ( ( BitConverter.ToInt16( Regler.aDatentraegerabbild, nValue ) & bitMask ) >> bitPosition ) == 0 )
								{
									valueIn = 2;
								}
								else
								{
									valueIn = flagAktiv;
								}

								a_data[i].Value = Convert.ToString( valueIn );
								break;
							}
							case DataType.ByteWMZ1ModeOrTariff:
							{
								if ( selector == 1 )
								{
									// Selector 1 yields the low seven bits and any other selector
									// yields only bit 7, which reads as 0 or 128 rather than 0 or
									// 1; a byte 0x85 gives 5 or 128.
									a_data[i].Value = Convert.ToString( ( Regler.aDatentraegerabbild[stDatenstruktur.nPos] ) & 0x7F );
								}
								else
								{
									a_data[i].Value = Convert.ToString( ( Regler.aDatentraegerabbild[stDatenstruktur.nPos] ) & 0x80 );
								}
								break;
							}
							case DataType.Int16Intel:
							case DataType.Int16IntelMDBReg:
							{
								// Unsigned, so 0xFFFF reads as 65535, not -1.
								valueIn = BitConverter.ToUInt16( Regler.aDatentraegerabbild, stDatenstruktur.nPos );
								a_data[i].Value = Convert.ToString( valueIn );
								break;
							}
							case DataType.ByteTemp:
							{
								int iSByteIn = Regler.aDatentraegerabbild[stDatenstruktur.nPos];
								// Bytes 0 to 234 map to -30 to 204 and bytes 235 to 255 map to -50
								// to -30; for example 80 gives 50 and 240 gives -45, matching the
								// encoder in ParameterWerteInReglerabbildKopieren.
								valueIn = ( ( 0 <= iSByteIn ) && ( iSByteIn <= 0xEA ) ? iSByteIn - 30 : iSByteIn - 285 );
								a_data[i].Value = Convert.ToString( valueIn );
								break;
							}
							case DataType.ByteRoomRef:
							{
								// Half-unit resolution: byte 41 gives 20.5; Convert.ToString
								// formats the double with the current culture, so the decimal
								// separator may be a comma.
								double doubleValue = ( Regler.aDatentraegerabbild[stDatenstruktur.nPos] ) / 2f;
								a_data[i].Value = Convert.ToString( doubleValue );
								break;
							}
							case DataType.DayOfYear:
							{
								// The high byte holds the month and the low byte the day;
								// SetDayOfYear turns 0x0305 into "64" in a non-leap year or "65"
								// in a leap year, judged by the current year.
								valueIn = BitConverter.ToInt16( Regler.aDatentraegerabbild, stDatenstruktur.nPos );

								string strValue = "";
								SetDayOfYear( ( ( valueIn >> 8 ) & 0xFF ), ( valueIn & 0xFF ), ref strValue );
								a_data[i].Value = strValue;
								break;
							}
							case DataType.Text:
							{
								// stringLength ASCII bytes are read, and NUL characters are
								// trimmed from both ends, so a short text padded with zeros comes
								// back without its padding.
								String strValue =
									Encoding.ASCII.GetString( Regler.aDatentraegerabbild, stDatenstruktur.nPos, stringLength ).Trim( '\0' );

								a_data[i].Value = strValue;

								break;
							}
							case DataType.ByteArray:
							{
								// Each byte becomes two uppercase hex digits, so bytes 0x1A, 0x05
								// give "1A05".
								StringBuilder hexString = new StringBuilder( stringLength * 2 );

								for ( int iByte = 0; iByte < stringLength; iByte++ )
								{
									Byte bByte = Regler.aDatentraegerabbild[iByte + stDatenstruktur.nPos];

									hexString.Append( HEX_TABLE[bByte >> 4] );
									hexString.Append( HEX_TABLE[bByte & 0xF] );
								}

								a_data[i].Value = hexString.ToString();
								break;
							}
						}
					}
				}
				catch ( System.Exception )
				{
				}
			}
		}

		/// <summary>
		/// alle Parameter Werte vom Device ins Reglerabbild und Controllerabbild schreiben
		/// </summary>
		public static void ParameterWerteInReglerabbildKopieren( IList<ITreeItem> a_data,
				Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle )
		{
			// The operating mode decides below how duplicate parameters are resolved and when the
			// byte overflow special case applies.
			IOperatingMode om = (IOperatingMode)a_data[0].database.getAdditionalValue( "OperatingMode" );
			om.getUserLevel();
			TTV4Action action = om.getAction();

			List<int> processedCommunicationItems = new List<int>();
			// Holds only the first failure; the loop goes on with the remaining parameters, and
			// the failure is rethrown as the inner exception once all have been tried.
			Exception ersterFehler = null;
			for ( int i = 0; i < a_data.Count; i++ )
			{
				try
				{
					// Unlike reading, no convert-map fallback applies: a parameter needs its own
					// non-empty communication item to be written.
					if ( ( a_data[i] is IBaseParameter ) && !string.IsNullOrEmpty( a_data[i].communicationItem ) )
					{
						DB_ENTRY stDatenstruktur = new DB_ENTRY();
						// The local GetXMLData throws KeyNotFoundException when the number is not
						// in dbSPPTabelle; that failure is recorded as an error.
						stDatenstruktur = GetXMLData( a_data[i], dbSPPTabelle );

						int communicationItem = Int32.Parse( a_data[i].communicationItem );

						DataType daType = (DataType)Int32.Parse( stDatenstruktur.strType );
						int stringLength = 0;
						int selector = 0;
						int bitposition = 0;
						int bitMask = 0;
						int nValue = 99999;

						if ( stDatenstruktur.strSubType != "" )
						{
							if ( daType == DataType.Text || daType == DataType.ByteArray )
							{
								stringLength = Int32.Parse( stDatenstruktur.strSubType );
							}
							else if ( daType == DataType.ByteWMZ1ModeOrTariff )
								selector = Int32.Parse( stDatenstruktur.strSubType );
							else if ( daType == DataType.ErrMsgCodeFrom2Reg )
							{
								int len = stDatenstruktur.strSubType.IndexOf( ',' );

								nValue = Int32.Parse( stDatenstruktur.strSubType.Substring( len + 1 ) );
								bitposition = Int32.Parse( stDatenstruktur.strSubType.Substring( 0, len ) );
								bitMask = ( 1 << bitposition );
							}
							else
							{
								bitposition = Int32.Parse( stDatenstruktur.strSubType );
								bitMask = ( 1 << bitposition );
							}
						}

						bool copyParameter = true;
						IBaseParameter paramToBeCopied = (IBaseParameter)a_data[i];
						// Collects every parameter whose communication item text equals this one,
						// the current item included; the query is lazy and is re-evaluated at each
						// Count or First call, so changes to flags in between alter the results.
						IEnumerable<ITreeItem> enumerable_ = a_data.Where( c => (c is IBaseParameter) &&
							( c.communicationItem == a_data[i].communicationItem ) );

						enumerable_ = enumerable_.Distinct();

						// Only groups with more than one member go through this selection; a
						// parameter with a unique communication item is encoded from itself.
						if ( enumerable_.Count() > 1 )
						{
							int count = enumerable_.Count();

							// Dieser Fall tritt auf bei allen vollständig gebrochenen SDC Eintraegen, bei denen bei allen PAParametern
							// auch immer hinterlegt ist, welcher FBParameter wirklich benutzt ist.
							// In diesem Fall wird eine Identifizierung des Parameter mit dem PAParameter bevorzugt, bei dem der
							// vorgegebene Defaultwert gesetzt ist. Wird im Regler ein solcher Parameter gefunden, wird er genommen, ansonsten
							// der erste Parameter mit passendem Wert genommen.
							if ( aDoppelteSDCEintraegeMitAndererRange.Contains( communicationItem ) )
							{
								// Of these filters, the one named DefaultColor keeps members
								// without range or limit flags, and the one named
								// NotEqualValueDefaultColor keeps members without FlagHide.
								IEnumerable<ITreeItem> enumerableVisibleEqualValue = enumerable_.Where( x => x.Value == ( (ITreeItem)paramToBeCopied ).Value );

								IEnumerable<ITreeItem> enumerableVisibleEqualValueDefaultColor =
									enumerable_.Where( x => ( x.parameterFlags & ( TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit ) ) == 0 );

								IEnumerable<ITreeItem> enumerableVisibleNotEqualValueDefaultColor
									= enumerable_.Where( x => ( x.parameterFlags & TParameterFlags.FlagHide ) == 0 );

								IEnumerable<ITreeItem> enumerableInvisible = enumerable_.Where( x => ( x.parameterFlags & TParameterFlags.FlagVisible ) == TParameterFlags.FlagVisible );

								// In ImportExport and Convert modes, when no member carries a
								// range or limit flag, the first member not hidden wins, or the
								// first member if all are hidden.
								if ( action == TTV4Action.ImportExport || action == TTV4Action.Convert )
								{
									if ( enumerableVisibleEqualValueDefaultColor.Count() == enumerable_.Count() )
									{
										if ( enumerableVisibleNotEqualValueDefaultColor.Count() != 0 )
										{
											paramToBeCopied = (IBaseParameter)enumerableVisibleNotEqualValueDefaultColor.First();
										}
										else
										{
											paramToBeCopied = (IBaseParameter)enumerable_.First();
										}
									}
									else
									{
										// When some member is flagged, the first unflagged member
										// is taken; if every member is flagged, First throws, the
										// exception is swallowed and the current item stays the
										// choice.
										try
										{
											paramToBeCopied = (IBaseParameter)enumerableVisibleEqualValueDefaultColor.First();
										}
										catch ( System.Exception )
										{
										}

										// Every flagged member is then reset to its default value
										// and its range and limit flags are cleared; the bytes
										// still come from the member chosen above.
										foreach ( ITreeItem param in enumerable_ )
										{
											IBaseParameter baseParam = param as IBaseParameter;

											if ( ( ( (ITreeItem)baseParam ).parameterFlags & ( TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit ) ) != 0 )
											{
												( (ITreeItem)baseParam ).Value = ( (ITreeItem)baseParam ).defaultValue;
												( (ITreeItem)baseParam ).parameterFlags &= ~( TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit );
											}
										}
									}
								}
								else
								{
									// In every other mode the first member in list order is
									// written.
									paramToBeCopied = (IBaseParameter)enumerable_.First();
								}
								processedCommunicationItems.Add( communicationItem );
							}
							// In diesem Fall handelt es sich um einen teilweise offenen Fall, da als SDC Eintrag dasgleiche angegeben ist,
							// wie schon oben. Nur fehlen hier die Vorgaben am PAParameterObjekt, welcher der korrekte FBParameter ist.
							// Der erste Parameter, bei dem aber auch der Wert im Regler gesetzt ist, wird verwendet.
							else if ( aDoppelteSDCEintraegeOhneAndererRange.Contains( communicationItem ) )
							{
								IEnumerable<ITreeItem> enumerableVisibleEqualValue = enumerable_.Where( x => x.Value == ( (ITreeItem)paramToBeCopied ).Value );
								IEnumerable<ITreeItem> enumerableVisibleEqualValueDefaultColor =
									enumerable_.Where( x => ( x.parameterFlags & ( TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit ) ) == 0 );

								IEnumerable<ITreeItem> enumerableVisibleNotEqualValueDefaultColor =
									enumerable_.Where( x => ( x.parameterFlags & TParameterFlags.FlagHide ) == 0 );

								IEnumerable<ITreeItem> enumerableInvisible = enumerable_.Where( x => ( x.parameterFlags & TParameterFlags.FlagVisible ) == TParameterFlags.FlagVisible );

								// In Convert mode the first member not hidden, or else the first
								// member, is chosen, and its Value is copied to every member so
								// the tree shows one consistent value.
								if ( action == TTV4Action.Convert )
								{
									if ( enumerableVisibleNotEqualValueDefaultColor.Count() != 0 )
									{
										paramToBeCopied = (IBaseParameter)enumerableVisibleNotEqualValueDefaultColor.First();
									}
									else
									{
										paramToBeCopied = (IBaseParameter)enumerable_.First();
									}

									foreach ( ITreeItem param in enumerable_ )
									{
										param.Value = ( (ITreeItem)paramToBeCopied ).Value;
									}
								}
								else
								{
									paramToBeCopied = (IBaseParameter)enumerable_.First();
								}

								processedCommunicationItems.Add( communicationItem );
							}
							// Alle brauchbaren FBParameter werden geholt, der Parameter mit passendem Wert im Reglerabbild wird als Referenz
							// für den SDC Eintrag genommem. 
							else
							{
								IEnumerable<ITreeItem> enumerableVisibleEqualValue = enumerable_.Where( x => x.Value == ( (ITreeItem)paramToBeCopied ).Value );
								IEnumerable<ITreeItem> enumerableVisibleEqualValueDefaultColor =
									enumerable_.Where( x => ( x.parameterFlags & ( TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit ) ) == 0 );

								IEnumerable<ITreeItem> enumerableVisibleNotEqualValueDefaultColor =
									enumerable_.Where( x => ( x.parameterFlags & TParameterFlags.FlagHide ) == 0 );

								IEnumerable<ITreeItem> enumerableInvisible = enumerable_.Where( x => ( x.parameterFlags & TParameterFlags.FlagVisible ) == TParameterFlags.FlagVisible );

								// For communication items in neither list, list order alone
								// decides.
								paramToBeCopied = (IBaseParameter)enumerable_.First();
								processedCommunicationItems.Add( communicationItem );
							}
						}

						byte byteWert = 0;

						if ( copyParameter )
						{
							switch ( daType )
							{
								case DataType.Byte:
								case DataType.ByteNoOffset:
								{
									try
									{
										// Convert.ToByte throws OverflowException for values above
										// 255 or below 0; only that exception is caught here, and
										// any other propagates to the loop's catch.
										byteWert = Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue );
										Regler.aDatentraegerabbild[stDatenstruktur.nPos] = byteWert;
									}
									catch ( OverflowException )
									{
										// In replace mode parameter id 6 may hold more than one
										// byte. The low part goes into this byte and the high part
										// goes to parameter id 9: 0x1234 gives byte 0x34 and id 9 =
										// 1; 0x0345 gives 0x45 and 3.
										if ( ( action == TTV4Action.LoadFile ) && ( paramToBeCopied.id == 6 ) && ( ( (ITreeItem)paramToBeCopied ).intValue > 0xFF ) )
										{
											int tempWert = 0;

											// In this branch bits 8 to 11 are dropped; below
											// 0x1000 the high part is bits 8 and up.
											if ( ( (ITreeItem)paramToBeCopied ).intValue >= 0x1000 )
											{
												byteWert = Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue & 0xFF );
												tempWert = ( ( (ITreeItem)paramToBeCopied ).intValue & ~0xFFF ) >> 12;
											}
											else
											{
												byteWert = Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue & 0xFF );
												tempWert = ( ( (ITreeItem)paramToBeCopied ).intValue & ~0xFF ) >> 8;
											}

											// Parameter 9 gets its new value only in the tree; it
											// reaches the image only if that parameter is encoded
											// after this point in the loop.
											IEnumerable<ITreeItem> enumerable_1 =
												a_data.Where( c => (c is IBaseParameter) && ( (IBaseParameter)c ).id == 9 );

											if ( enumerable_1.Count() > 0 )
											{
												ITreeItem titem = enumerable_1.First();
												titem.intValue = tempWert;
											}
										}

										// When the special case does not apply, byteWert is still
										// 0, so a value that does not fit a byte is written as
										// zero.
										Regler.aDatentraegerabbild[stDatenstruktur.nPos] = byteWert;
									}
									break;
								}
								case DataType.BitsInByte:
								{
									// Bits 8 to 15 are read and written as a 16-bit word in
									// low-byte-first order: with bytes 0x34, 0x12, bit 9 and value
									// 0, the word 0x1234 becomes 0x1034 and the bytes 0x34, 0x10.
									if ( bitposition > 7 )
									{
										int wert = 0;

										byteWert = Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue );

										wert = Regler.aDatentraegerabbild[stDatenstruktur.nPos];
										wert = wert + ( Regler.aDatentraegerabbild[stDatenstruktur.nPos + 1] << 8 );

										wert &= ~bitMask; // zu löschende Bits auf 0
												wert |= ( byteWert << bitposition );

										Regler.aDatentraegerabbild[stDatenstruktur.nPos] = (byte)wert;
										Regler.aDatentraegerabbild[stDatenstruktur.nPos + 1] = (byte)( wert >> 8 );
									}
									else
									{
										// zu löschende Bits auf 0
										Regler.aDatentraegerabbild[stDatenstruktur.nPos] &= (byte)~bitMask;

										byteWert = Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue );
										Regler.aDatentraegerabbild[stDatenstruktur.nPos] |= (byte)( byteWert << bitposition );
									}
									break;
								}
								case DataType.ErrMsgCodeFrom2Reg:
								{
									int iValue = 0;
									int iMask = 0;

									// The value 2 clears both bits, 1 sets both bits, and 0 clears
									// the flag bit but sets the mask bit; any other value in 0 to
									// 255 behaves like 2, and larger values throw.
									if ( Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue ) == 2 ) // inaktiv
									{
										iValue = 0;
										iMask = 0;
									}

									if ( Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue ) == 1 ) // aktiv ODER
									{
										iValue = 1;
										iMask = 1;
									}

									if ( Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue ) == 0 ) // nicht aktiv (UND)
									{
										iValue = 0;
										iMask = 1;
									}

									// Both registers get the same bit position; above 7 each is
									// updated as a 16-bit word at nPos and at nValue.
									if ( bitposition > 7 )
									{
										int wert = 0;

										wert = Regler.aDatentraegerabbild[stDatenstruktur.nPos];
										wert = wert + ( Regler.aDatentraegerabbild[stDatenstruktur.nPos + 1] << 8 );

										int wert2 = 0;

										wert2 = Regler.aDatentraegerabbild[nValue];
										wert2 = wert2 + ( Regler.aDatentraegerabbild[nValue + 1] << 8 );

										wert &= ~bitMask; // zu löschende Bits auf 0
												wert2 &= ~bitMask; // zu löschende Bits auf 0

										wert |= ( iValue << bitposition );
										wert2 |= ( iMask << bitposition );

										Regler.aDatentraegerabbild[stDatenstruktur.nPos] = (byte)wert;
										Regler.aDatentraegerabbild[stDatenstruktur.nPos + 1] = (byte)( wert >> 8 );

										Regler.aDatentraegerabbild[nValue] = (byte)wert2;
										Regler.aDatentraegerabbild[nValue + 1] = (byte)( wert2 >> 8 );
									}
									else
									{
										// zu löschende Bits auf 0
										Regler.aDatentraegerabbild[stDatenstruktur.nPos] &= (byte)~bitMask;
										Regler.aDatentraegerabbild[nValue] &= (byte)~bitMask;

										Regler.aDatentraegerabbild[stDatenstruktur.nPos] |= (byte)( iValue << bitposition );
										Regler.aDatentraegerabbild[nValue] |= (byte)( iMask << bitposition );
									}

									break;
								}
								case DataType.ByteWMZ1ModeOrTariff:
								{
									// Selector 1 keeps bit 7 and ORs in the value, so byte 0x85
									// with value 3 becomes 0x83; any other selector keeps the low
									// seven bits, so writing 128 sets bit 7.
									if ( selector == 1 )
									{
										Regler.aDatentraegerabbild[stDatenstruktur.nPos] = (byte)( Regler.aDatentraegerabbild[stDatenstruktur.nPos] & 0x80 );
										Regler.aDatentraegerabbild[stDatenstruktur.nPos] =
												(byte)( Regler.aDatentraegerabbild[stDatenstruktur.nPos] | Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue ) );
									}
									else
									{
										Regler.aDatentraegerabbild[stDatenstruktur.nPos] =
												(byte)( Regler.aDatentraegerabbild[stDatenstruktur.nPos] & 0x7F );
										Regler.aDatentraegerabbild[stDatenstruktur.nPos] =
												(byte)( Regler.aDatentraegerabbild[stDatenstruktur.nPos] | Convert.ToByte( ( (ITreeItem)paramToBeCopied ).intValue ) );
									}
									break;
								}
								case DataType.Int16Intel:
								case DataType.Int16IntelMDBReg:
								{
									// Values outside 0 to 65535 throw; the two bytes follow the
									// platform byte order, as on the reading side.
									UInt16 uint16_param = Convert.ToUInt16( ( (ITreeItem)paramToBeCopied ).intValue );
									Array.Copy( BitConverter.GetBytes( uint16_param ), 0, Regler.aDatentraegerabbild, stDatenstruktur.nPos, 2 );
									break;
								}
								case DataType.ByteTemp:
								{
									// Values from -30 to 204 add 30 and land in 0 to 234; other
									// values add 285, so -50 to -31 become 235 to 254, and any
									// result outside 0 to 255 makes Convert.ToByte throw.
									int sbyteValue = Convert.ToInt16( ( (ITreeItem)paramToBeCopied ).intValue );
									int wert7 = ( ( ( -30 <= sbyteValue ) && ( sbyteValue <= 0xCC ) ) ? ( sbyteValue + 30 ) : ( sbyteValue + 285 ) );
									Regler.aDatentraegerabbild[stDatenstruktur.nPos] = Convert.ToByte( wert7 );
									break;
								}
								case DataType.ByteRoomRef:
								{
									// The double is doubled and truncated toward zero, so 20.7
									// becomes 41; results outside 0 to 255 throw.
									int wert8 = (int)( ( (ITreeItem)paramToBeCopied ).doubleValue * 2f );
									Regler.aDatentraegerabbild[stDatenstruktur.nPos] =
										Convert.ToByte( wert8 );
									break;
								}
								case DataType.DayOfYear:
								{
									// GetDate returns (month << 8) + day; BitConverter.GetBytes of
									// an int yields four bytes, of which the first two are copied,
									// the low 16 bits on little-endian machines.
									int wert8 = GetDate( ( (ITreeItem)paramToBeCopied ).Value );

									Array.Copy( BitConverter.GetBytes( wert8 ), 0, Regler.aDatentraegerabbild, stDatenstruktur.nPos, 2 );
									break;
								}
								case DataType.Text:
								{
									// The text is cut or zero-padded to exactly stringLength
									// bytes: "AB" with length 4 gives 0x41, 0x42, 0x00, 0x00;
									// Encoding.ASCII turns characters outside ASCII into '?'.
									byte[] cStaticBuffer = Encoding.ASCII.GetBytes( ( (ITreeItem)paramToBeCopied ).Value );
									for ( int iByte = 0; iByte < stringLength; iByte++ )
									{
										Regler.aDatentraegerabbild[stDatenstruktur.nPos + iByte] =
											( iByte < cStaticBuffer.Length ) ? cStaticBuffer[iByte] : (byte)0;
									}
									break;
								}
								case DataType.ByteArray:
								{
									// The hex text is padded on the right with '0' up to two
									// digits per byte, so "1A0" with length 2 becomes 0x1A, 0x00;
									// surplus digits are ignored and non-hex digits throw
									// FormatException.
									int iFull = ( (ITreeItem)paramToBeCopied ).Value.Length;
									string tString = ( (ITreeItem)paramToBeCopied ).Value;
									for ( int i1 = iFull; i1 < stringLength * 2; i1++ )
									{
										tString += ( "0" );
									}
									for ( int i2 = 0; i2 < stringLength; i2++ )
									{
										Regler.aDatentraegerabbild[stDatenstruktur.nPos + i2] =
											Convert.ToByte( tString.Substring( i2 * 2, 2 ), 16 );
									}
									break;
								}
							}
						}
					}
				}
				catch ( System.Exception ex )
				{
					// Later failures are dropped; only the first one travels as the inner
					// exception.
					if ( ersterFehler == null )
						ersterFehler = ex;
				}
			}
			if ( ersterFehler != null )
				throw new InvalidOperationException( "At least one parameter value could not be written to the device image.", ersterFehler );
		}

		/// <summary>
		/// Writes one item into the image with the same encodings as the bulk copy but without
		/// duplicate resolution or the overflow special case; every exception is swallowed, so a
		/// failure leaves the image unchanged or partly changed without any signal to the caller.
		/// </summary>
		public static void EinzelnenParameterWertInReglerabbildKopieren( ITreeItem a_data,
				Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle )
		{
			try
			{
				// A null communication item skips the item; an empty one fails in Int32.Parse and
				// is swallowed.
				if ( ( a_data.communicationItem != null ) )
				{
					DB_ENTRY stDatenstruktur = new DB_ENTRY();
					stDatenstruktur = GetXMLData( a_data, dbSPPTabelle );

					int communicationItem = Int32.Parse( a_data.communicationItem );

					bool copyParameter = true;


					DataType daType = (DataType)Int32.Parse( stDatenstruktur.strType );
					int stringLength = 0;
					int selector = 0;
					int bitposition = 0;
					int bitMask = 0;
					int nValue = 99999;

					if ( stDatenstruktur.strSubType != "" )
					{
						if ( daType == DataType.Text || daType == DataType.ByteArray )
						{
							stringLength = Int32.Parse( stDatenstruktur.strSubType );
						}
						else if ( daType == DataType.ByteWMZ1ModeOrTariff )
							selector = Int32.Parse( stDatenstruktur.strSubType );
						else if ( daType == DataType.ErrMsgCodeFrom2Reg )
						{
							int len = stDatenstruktur.strSubType.IndexOf( ',' );

							nValue = Int32.Parse( stDatenstruktur.strSubType.Substring( len + 1 ) );
							bitposition = Int32.Parse( stDatenstruktur.strSubType.Substring( 0, len ) );
							bitMask = ( 1 << bitposition );
						}
						else
						{
							bitposition = Int32.Parse( stDatenstruktur.strSubType );
							bitMask = ( 1 << bitposition );
						}
					}

					byte byteWert = 0;
					if ( copyParameter )
					{
						switch ( daType )
						{
							case DataType.Byte:
							case DataType.ByteNoOffset:
							{
								// An out-of-range value throws before the assignment, so the byte
								// keeps its previous content.
								byteWert = Convert.ToByte( a_data.intValue );
								Regler.aDatentraegerabbild[stDatenstruktur.nPos] = byteWert;
								break;
							}
							case DataType.BitsInByte:
							{
								if ( bitposition > 7 )
								{
									int wert = 0;

									byteWert = Convert.ToByte( a_data.intValue );

									wert = Regler.aDatentraegerabbild[stDatenstruktur.nPos];
									wert = wert + ( Regler.aDatentraegerabbild[stDatenstruktur.nPos + 1] << 8 );

									wert &= ~bitMask; // zu löschende Bits auf 0
											wert |= ( byteWert << bitposition );

									Regler.aDatentraegerabbild[stDatenstruktur.nPos] = (byte)wert;
									Regler.aDatentraegerabbild[stDatenstruktur.nPos + 1] = (byte)( wert >> 8 );
								}
								else
								{
									Regler.aDatentraegerabbild[stDatenstruktur.nPos] &= (byte)~bitMask; // zu löschende Bits auf 0
											byteWert = Convert.ToByte( a_data.intValue );
									Regler.aDatentraegerabbild[stDatenstruktur.nPos] |= (byte)( byteWert << bitposition );
								}
								break;
							}
							case DataType.ErrMsgCodeFrom2Reg:
							{
								int iValue = 0;
								int iMask = 0;

								if ( Convert.ToByte( a_data.intValue ) == 2 ) // inaktiv
								{
									iValue = 0;
									iMask = 0;
								}

								if ( Convert.ToByte( a_data.intValue ) == 1 ) // aktiv ODER
								{
									iValue = 1;
									iMask = 1;
								}

								if ( Convert.ToByte( a_data.intValue ) == 0 ) // nicht aktiv (UND)
								{
									iValue = 0;
									iMask = 1;
								}

								if ( bitposition > 7 )
								{
									int wert = 0;

									wert = Regler.aDatentraegerabbild[stDatenstruktur.nPos];
									wert = wert + ( Regler.aDatentraegerabbild[stDatenstruktur.nPos + 1] << 8 );

									int wert2 = 0;

									wert2 = Regler.aDatentraegerabbild[nValue];
									wert2 = wert2 + ( Regler.aDatentraegerabbild[nValue + 1] << 8 );

									wert &= ~bitMask; // zu löschende Bits auf 0
											wert2 &= ~bitMask; // zu löschende Bits auf 0

									wert |= ( iValue << bitposition );
									wert2 |= ( iMask << bitposition );

									Regler.aDatentraegerabbild[stDatenstruktur.nPos] = (byte)wert;
									Regler.aDatentraegerabbild[stDatenstruktur.nPos + 1] = (byte)( wert >> 8 );

									Regler.aDatentraegerabbild[nValue] = (byte)wert2;
									Regler.aDatentraegerabbild[nValue + 1] = (byte)( wert2 >> 8 );
								}
								else
								{
									Regler.aDatentraegerabbild[stDatenstruktur.nPos] &= (byte)~bitMask; // zu löschende Bits auf 0
											Regler.aDatentraegerabbild[nValue] &= (byte)~bitMask; // zu löschende Bits auf 0

									Regler.aDatentraegerabbild[stDatenstruktur.nPos] |= (byte)( iValue << bitposition );
									Regler.aDatentraegerabbild[nValue] |= (byte)( iMask << bitposition );
								}

								break;
							}
							case DataType.ByteWMZ1ModeOrTariff:
							{
								if ( selector == 1 )
								{
									Regler.aDatentraegerabbild[stDatenstruktur.nPos] = (byte)( Regler.aDatentraegerabbild[stDatenstruktur.nPos] & 0x80 );
									Regler.aDatentraegerabbild[stDatenstruktur.nPos] =
											(byte)( Regler.aDatentraegerabbild[stDatenstruktur.nPos] | Convert.ToByte( a_data.intValue ) );
								}
								else
								{
									Regler.aDatentraegerabbild[stDatenstruktur.nPos] =
											(byte)( Regler.aDatentraegerabbild[stDatenstruktur.nPos] & 0x7F );
									Regler.aDatentraegerabbild[stDatenstruktur.nPos] =
											(byte)( Regler.aDatentraegerabbild[stDatenstruktur.nPos] | Convert.ToByte( a_data.intValue ) );
								}
								break;
							}
							case DataType.Int16Intel:
							case DataType.Int16IntelMDBReg:
							{
								UInt16 uint16_param = Convert.ToUInt16( a_data.intValue );
								Array.Copy( BitConverter.GetBytes( uint16_param ), 0, Regler.aDatentraegerabbild, stDatenstruktur.nPos, 2 );
								break;
							}
							case DataType.ByteTemp:
							{
								int sbyteValue = Convert.ToInt16( a_data.intValue );
								int wert7 = ( ( ( -30 <= sbyteValue ) && ( sbyteValue <= 0xCC ) ) ? ( sbyteValue + 30 ) : ( sbyteValue + 285 ) );
								Regler.aDatentraegerabbild[stDatenstruktur.nPos] = Convert.ToByte( wert7 );
								break;
							}
							case DataType.ByteRoomRef:
							{
								int wert8 = (int)( a_data.doubleValue * 2f );
								Regler.aDatentraegerabbild[stDatenstruktur.nPos] =
									Convert.ToByte( wert8 );
								break;
							}
							case DataType.DayOfYear:
							{
								int wert8 = GetDate( a_data.Value );
								Array.Copy( BitConverter.GetBytes( wert8 ), 0, Regler.aDatentraegerabbild, stDatenstruktur.nPos, 2 );
								break;
							}
							case DataType.Text:
							{
								byte[] cStaticBuffer = Encoding.ASCII.GetBytes( a_data.Value );
								for ( int iByte = 0; iByte < stringLength; iByte++ )
								{
									Regler.aDatentraegerabbild[stDatenstruktur.nPos + iByte] =
										( iByte < cStaticBuffer.Length ) ? cStaticBuffer[iByte] : (byte)0;
								}
								break;
							}
							case DataType.ByteArray:
							{
								int iFull = a_data.Value.Length;
								string tString = a_data.Value;
								for ( int i1 = iFull; i1 < stringLength * 2; i1++ )
								{
									tString += ( "0" );
								}
								for ( int i2 = 0; i2 < stringLength; i2++ )
								{
									Regler.aDatentraegerabbild[stDatenstruktur.nPos + i2] =
										Convert.ToByte( tString.Substring( i2 * 2, 2 ), 16 );
								}
								break;
							}
						}
					}
				}
			}
			catch ( System.Exception )
			{
			}
		}

		/// <summary>
		/// Resolves an item's communication item text to its table entry: "117" gives
		/// dbSPPTabelle[117], and a null text becomes key 0 through Convert.ToInt32; a missing key
		/// throws KeyNotFoundException, which is rethrown to the caller.
		/// </summary>
		static DB_ENTRY GetXMLData( ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle )
		{
			DB_ENTRY stDatenstruktur = new DB_ENTRY();
			try
			{
				int communicationItem = Convert.ToInt32( stTreeItem.communicationItem );
				stDatenstruktur = dbSPPTabelle[communicationItem];
				return stDatenstruktur;
			}
			catch ( System.Exception )
			{
				throw;
			}
		}

		/// <summary>
		/// Turns month and day into a day-of-year string using the month lengths of the current
		/// year: month 3 and day 5 give "64", or "65" in a leap year.
		/// </summary>
		private static int SetDayOfYear( int nMonth, int nDay, ref string strDatex )
		{
			try
			{
				int iLoop;
				int iSum = 0;

				// Month 0 or 1 adds nothing, so the result is just the day; a month above 12 makes
				// DaysInMonth throw, the exception is swallowed and strDatex keeps the value it
				// came with.
				for ( iLoop = 1; iLoop < nMonth; iLoop++ )
				{
					iSum = iSum + DateTime.DaysInMonth( DateTime.Now.Year, iLoop );
				}
				iSum = iSum + nDay;
				strDatex = iSum.ToString();
			}
			catch ( Exception )
			{
			}

			// Trace output only; it does not affect the result.
			Trace.WriteLine( "SetDayOfYear >> {0} ", strDatex );

			// The return value is constant; callers read the result through strDatex.
			return 0;
		}

		/// <summary>
		/// Inverse of SetDayOfYear: for 64 in a non-leap year the running sum reaches 31, 59, then
		/// 90 in March, so the month is 3, the day is 64 - 59 = 5, and the result is (3 &lt;&lt; 8)
		/// + 5 = 773.
		/// </summary>
		private static int GetDate( string strDatum )
		{
			int nRet, nMonth = 1, nDays;
			int nDays_ = 0;
			// A non-numeric string throws FormatException here, which the callers record as an
			// error or swallow.
			int nGiven = Convert.ToInt32( strDatum );

			for ( ; ; )
			{
				// A day number past the end of the current year reaches month 13, where
				// DaysInMonth throws ArgumentOutOfRangeException.
				nRet = DateTime.DaysInMonth( DateTime.Now.Year, nMonth );
				nDays_ = nDays_ + nRet;
				if ( nDays_ >= nGiven )
				{
					break;
				}
				nMonth++;
			}
			nDays_ = nDays_ - DateTime.DaysInMonth( DateTime.Now.Year, nMonth );
			nDays = nGiven - nDays_;
			return ( nMonth << 8 ) + nDays;
		}

		/// <summary>
		/// Communication item numbers handled by the first duplicate strategy in
		/// ParameterWerteInReglerabbildKopieren; VerriegelungenAuslesen also checks hidden PA
		/// parameters against this list.
		/// </summary>
		static int[] aDoppelteSDCEintraegeMitAndererRange =
		{
			5, 9, 10, 22, 23, 24, 28, 29, 39, 40, 117, 118, 119, 129, 133, 134, 144, 145,
			3220, 3221, 3280, 3281, 3301, 3313, 3340, 3341, 3361, 3369, 3372, 3373, 3391, 3394, 3395
		};

		/// <summary>
		/// Communication item numbers handled by the second duplicate strategy, which in Convert
		/// mode copies the chosen value to every member of the group.
		/// </summary>
		static int[] aDoppelteSDCEintraegeOhneAndererRange =
		{
			15, 16, 34, 35, 37, 49, 54, 55, 56, 60, 70, 76, 83, 121, 139, 140, 1830, 1831, 1833, 1839,
			3041, 3042, 3051, 3052, 3053, 3099, 3100, 3101, 3153, 3154, 3241, 3310, 3370, 3392
		};

		#region /**** c Verriegelungen Haendling s ************/

		/// <summary>
		/// With Pack = 1 the marshalled layout has no padding: 1 + 4 + 60 = 65 bytes.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		public struct PAStruct
		{
			public byte bSichtbar;
			public int nParameterAnzahl;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 60 )]
			public byte[] aPAParameterSichtbar;

			/// <summary>
			/// The array must be allocated with its declared length; default(PAStruct) leaves it
			/// null, and the marshaller rejects embedded arrays whose length does not match
			/// SizeConst.
			/// </summary>
			public PAStruct( byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0 )
			{
				bSichtbar = bSichtbarPar;
				nParameterAnzahl = nParameterAnzahlPar;
				aPAParameterSichtbar = new byte[60];
			}
		};

		/// <summary>
		/// Marshalled size 1 + 4 + 30 = 35 bytes; aFBParameterSichtbar holds one visibility byte
		/// per FB parameter, where 1 means visible.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		public struct FBStruct
		{
			public byte bSichtbar;
			public int nFBParameterAnzahl;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 30 )]
			public byte[] aFBParameterSichtbar;

			public FBStruct( byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0 )
			{
				bSichtbar = bSichtbarPar;
				nFBParameterAnzahl = nFBParameterAnzahlPar;
				aFBParameterSichtbar = new byte[30];
			}
		};

		/// <summary>
		/// Marshalled size 1 + 4 + 48 × 35 = 1685 bytes; all 48 FB slots are laid out even when
		/// nFBAnzahl is smaller.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		public struct COStruct
		{
			public byte bSichtbar;
			public int nFBAnzahl;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 48 )]
			public FBStruct[] astFBs;

			/// <summary>
			/// Fills every slot so each nested array exists with its declared length.
			/// </summary>
			public COStruct( byte bSichtbarPar = 0, int nFBAnzahlPar = 0 )
			{
				bSichtbar = bSichtbarPar;
				nFBAnzahl = nFBAnzahlPar;
				astFBs = new FBStruct[48];

				for ( int i = 0; i < 48; i++ )
				{
					astFBs[i] = new FBStruct( 0, 0 );
				}
			}
		};

		/// <summary>
		/// Marshalled size 4 + 10 = 14 bytes, one visibility byte per time program.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		public struct ZeitprogrammeStruct
		{
			public int nAnzahlZeitprogramme;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 10 )]
			public byte[] aSichtbar;

			public ZeitprogrammeStruct( int nAnzahlZeitprogrammePar = 0 )
			{
				nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
				aSichtbar = new byte[10];
			}
		};

		/// <summary>
		/// Marshalled size 4 + 50 = 54 bytes.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		public struct HandbetriebStruct
		{
			public int nAnzahlItems;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 50 )]
			public byte[] aSichtbar;

			public HandbetriebStruct( int nAnzahlHandbetriebItems = 0 )
			{
				nAnzahlItems = nAnzahlHandbetriebItems;
				aSichtbar = new byte[50];
			}
		};

		/// <summary>
		/// Marshalled size 4 + 13 × 1685 + 4 + 13 × 65 + 14 + 54 = 22826 bytes; nCOAnzahl and
		/// nPAAnzahl say how many of the 13 slots VerriegelungenAuslesen walks.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		public struct Verriegelungen
		{
			public int nCOAnzahl;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 13 )]
			public COStruct[] astCOs;
			public int nPAAnzahl;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 13 )]
			public PAStruct[] astPAs;
			public ZeitprogrammeStruct stZPs;
			public HandbetriebStruct stHandbetrieb;

			/// <summary>
			/// Builds every nested array so that the whole structure can be marshalled; both counts
			/// start at whatever the caller passes.
			/// </summary>
			public Verriegelungen( int nCOAnzahlPar = 0, int nPAAnzahlPar = 0 )
			{
				nCOAnzahl = nCOAnzahlPar;
				nPAAnzahl = nPAAnzahlPar;
				astCOs = new COStruct[13];

				for ( int i = 0; i < 13; i++ )
				{
					astCOs[i] = new COStruct( 0, 0 );
				}

				astPAs = new PAStruct[13];

				for ( int i = 0; i < 13; i++ )
				{
					astPAs[i] = new PAStruct( 0, 0 );
				}

				stZPs = new ZeitprogrammeStruct( 0 );
				stHandbetrieb = new HandbetriebStruct( 0 );

			}
		};

		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		public struct GlobalsStruct
		{
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 14 )]
			public byte[] anAAInputList;

			/// <summary>
			/// Always allocates 14 bytes, whatever size is passed.
			/// </summary>
			public GlobalsStruct( int size )
			{
				anAAInputList = new byte[14];
			}
		};

		/// <summary>
		/// Communication items for which ErrorFlagsFBParameterUeberpruefen clears range and limit
		/// flags.
		/// </summary>
		private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };

		/// <summary>
		/// Applies the visibility data to the tree by moving one cursor i through a_data in a fixed
		/// order: start marker, control object blocks, PA blocks, time programs, manual mode items,
		/// then the heat meter conversion block. Each step assumes the list matches the counts in
		/// stSichtbarkeit, so a list built differently sets flags on the wrong items or runs off
		/// the end with an index exception.
		/// </summary>
		private static void VerriegelungenAuslesen( IList<ITreeItem> a_data, Reglerabbild Regler )
		{
			int i = 0;
			int CO_position = -1;

			int communicationItem = 0;
			int j = 0;
			int x = 0;
			int FBParameterPos = 0;
			int position = 0;

			// A struct copy, but its arrays are shared with Regler; the method only reads them.
			Verriegelungen stVerriegelungen = Regler.stSichtbarkeit;

			// Leaves i one past the item named "STARTREGLERABBILD"; without that marker the index
			// runs past the end and the exception is not caught here.
			do
			{
				i++;
			}
			while ( a_data[i - 1].name != "STARTREGLERABBILD" );

			try
			{
				// Each control object block starts with its directory item, whose FlagVisible
				// follows the object's bSichtbar.
				for ( j = 0; j < stVerriegelungen.nCOAnzahl; j++ )
				{
					COStruct stCOs = stVerriegelungen.astCOs[j];

					if ( stCOs.bSichtbar == 1 )
					{
						a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
					}
					else
					{
						a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
					}

					i++;				// directory code in a_data[i] extrahieren

					// The second item's name is the object's number; a non-numeric name keeps the
					// previous CO_position, which is -1 before the first numeric one.
					if ( int.TryParse( a_data[i].name, out position ) )
					{
						CO_position = position;
					}
					i++;				// directory CO_Comment in a_data[i] extrahieren

					// Within a function block, FlagVisible comes from the control object and
					// FlagHide from the function block, so both are set independently.
					for ( x = 0; x < stCOs.nFBAnzahl; x++ ) // Über Funktionsblöcke
					{
						if ( stCOs.bSichtbar == 1 )
						{
							a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
						}
						else
						{
							a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
						}

						FBStruct stFBs = stCOs.astFBs[x];

						if ( stFBs.bSichtbar == 1 )
						{
							a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
						}
						else
						{
							a_data[i].parameterFlags |= TParameterFlags.FlagHide;
						}

						// Skips the two entries that follow the block item, leaving i on its first
						// parameter.
						i++;			// ParameterOrTable code in a_data[i] extrahieren
						i++;			// FBParameterCommentCode code in a_data[i] extrahieren

						// Without a parameter count the parameters run up to the item named
						// "FBPARAMETERENDE", and each gets FlagHide added; only for object 6,
						// block 26 does the block's own visibility decide.
						if ( stFBs.nFBParameterAnzahl == 0 ) // Keine FB Parameter Vorhanden
						{
							while ( a_data[i].name != "FBPARAMETERENDE" )
							{
								if ( stCOs.bSichtbar == 1 )
								{
									a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
								}
								else
								{
									a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
								}

								if ( ( CO_position == 6 ) && ( x == 26 ) ) //Wenn DA, dürfen die Parameter nicht verriegelt werden
								{
									a_data[i++].parameterFlags |= ( ( stFBs.bSichtbar == 1 ) ? TParameterFlags.NORMAL : TParameterFlags.FlagHide );
								}
								else
								{
									a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
								}
							}
							// Steps over the end marker.
							i++;
						}
						else
						{
							// With a count, each parameter's FlagHide follows its own byte in
							// aFBParameterSichtbar, and a visible byte clears an earlier FlagHide.
							for ( FBParameterPos = 0; FBParameterPos < stFBs.nFBParameterAnzahl; FBParameterPos++ ) // Über FB Parameter
							{
								if ( stCOs.bSichtbar == 1 )
								{
									a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
								}
								else
								{
									a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
								}
								// hier greifen Änderungen PAZeitsteuerung usw.
								if ( stFBs.aFBParameterSichtbar[FBParameterPos] == 1 )
								{
									a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
								}
								else
								{
									// im Trovis-Modell existieren aqber einige Parameter , die einen falschen wert liefern und andere, die
									// nicht in der sdc existieren , deshalb wird noch das Device berücksichtigt , und von den Params welche die nicht in der 
									// SDc , ihre Ansichtbarkeit nicht vom Regler übernommen

									if ( ( CO_position == 4 ) && ( x == 12 ) ) // DA
									{
										// For object 4, block 12 the listed parameter ids also
										// lose FlagVisible when hidden; an item here that is not
										// an IBaseParameter makes the as-cast null and throws.
										if ( new List<int>()
										{
											635, 636, 637, 638, 639, 640, 641, 670, 671, 672, 673
										}
										.Contains( ( a_data[i] as IBaseParameter ).id )  )

										a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;  
									}

									a_data[i].parameterFlags |= TParameterFlags.FlagHide;
								}
								i++;
							}
							// Steps over the block's end marker after the counted parameters.
							i++;
						}
					}
				}
			}
			catch ( System.Exception e )
			{
				throw e;
			}

			try
			{

				// PA blocks follow directly after the last control object block; each starts with
				// a directory item, followed by an item whose name must be numeric.
				for ( j = 0; j < stVerriegelungen.nPAAnzahl; j++ )
				{
					PAStruct stPAs = stVerriegelungen.astPAs[j];

					if ( stPAs.bSichtbar == 1 )
					{
						a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
					}
					else
					{
						a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
					}

					i++;
					// A name that cannot be converted throws FormatException; when it is 5, the
					// directory just handled is made visible whatever bSichtbar says.
					if ( Convert.ToInt32( a_data[i].name ) == 5 )
					{
						a_data[i - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
					}
					i++;

					// A parameter is shown only when both the PA block and its own byte are 1;
					// otherwise it is hidden and loses FlagVisible.
					for ( x = 0; x < stPAs.nParameterAnzahl; x++ ) // Über Parameter
					{
						if ( ( stPAs.bSichtbar == 1 ) && ( stPAs.aPAParameterSichtbar[x] == 1 ) )
						{
							a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
							a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
						}
						else
						{
							a_data[i].parameterFlags |= TParameterFlags.FlagHide;
							a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;

							TParameterFlags tempParameterFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

							// Dummy placeholders carry no communication item and are skipped; for
							// other items a null or non-numeric communication item throws and is
							// rethrown.
							if ( a_data[i].name != "PAPARAMETERDUMMY" )
							{
								communicationItem = Int32.Parse( a_data[i].communicationItem );

								for ( int ii = 0; ii < aDoppelteSDCEintraegeMitAndererRange.Length; ii++ )
								{
									if ( ( communicationItem == aDoppelteSDCEintraegeMitAndererRange[ii] ) )
									{
										a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
										// When this test holds, range and limit flags are cleared,
										// Value goes back to defaultValue, and that default is
										// then clamped to minValue or maxValue through
										// doubleValue.
										if ( ( ( int )a_data[i].parameterFlags & ( int )TParameterFlags.FlagRangeError ) == 1 )
										{
											a_data[i].parameterFlags &= ~( tempParameterFlags );
											a_data[i].parameterFlags &= ~TParameterFlags.FlagRangeError;

											a_data[i].Value = a_data[i].defaultValue;
											if ( double.Parse( a_data[i].Value ) < a_data[i].minValue )
											{
												a_data[i].doubleValue = a_data[i].minValue;
											}
											else if ( double.Parse( a_data[i].Value ) > a_data[i].maxValue )
											{
												a_data[i].doubleValue = a_data[i].maxValue;
											}
										}
									}
								}
							}
						}
						i++;
					}
				}
			}
			catch ( System.Exception e )
			{
				throw e;
			}

			byte[] aZPsSichtbar = stVerriegelungen.stZPs.aSichtbar;

			// Each time program moves i to the next item whose runtime type name, uppercased,
			// contains "DIRECTORYTABLE", sets that directory's visibility and steps past it.
			for ( j = 0; j < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; j++ )
			{
				while ( !( a_data[i] ).GetType().ToString().ToUpper().Contains( "DIRECTORYTABLE" ) )
				{
					i++;
				}

				if ( aZPsSichtbar[j] == 1 )
				{
					a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
				}
				else
				{
					a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
				}

				i++;
			}

			byte[] aHandbetriebSichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

			// Searches forward for "HANDBETRIEBANFANG" and starts on the item after it; without
			// that marker the index runs out of range.
			while ( a_data[i].name != "HANDBETRIEBANFANG" )
			{
				i++;
			}

			i++;

			// Covers nAnzahlItems - 1 items, so a count of 5 updates 4 items and a count of 0
			// updates none.
			for ( j = 0; j < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; j++ )
			{
				if ( aHandbetriebSichtbar[j] == 1 )
				{
					a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
				}
				else
				{
					a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
				}

				i++;
			}

			// The heat meter conversion block is optional: reaching the end of the list without
			// "ANFANGWMZCONVERSION" ends the method quietly.
			if ( i >= a_data.Count )
			{
				return;
			}

			while ( a_data[i].name != "ANFANGWMZCONVERSION" )
			{
				i++;

				if ( i >= a_data.Count )
				{
					return;
				}
			}

			// Überprüfen, ob WMZ-Konvertierung aktiv ist
			int i_WMZPulsumrechnungRuecklaufAktiv = a_data[i + 1].intValue;
			bool bWMZPulsumrechnungRuecklaufAktiv = true;
			if ( i_WMZPulsumrechnungRuecklaufAktiv == 0 )
				bWMZPulsumrechnungRuecklaufAktiv = false;

			int i_WMZPulsumrechnungVorlaufAktiv = a_data[i + 2].intValue;
			bool bWMZPulsumrechnungVorlaufAktiv = true;
			if ( i_WMZPulsumrechnungVorlaufAktiv == 0 )
				bWMZPulsumrechnungVorlaufAktiv = false;

			int i_WMZUmrechnungfuerRuecklaufAktiv = a_data[i + 3].intValue;
			bool bWMZUmrechnungfuerRuecklaufAktiv = true;
			if ( i_WMZUmrechnungfuerRuecklaufAktiv == 0 )
				bWMZUmrechnungfuerRuecklaufAktiv = false;

			int i_WMZUmrechnungfuerVorlaufAktiv = a_data[i + 4].intValue;
			bool bWMZUmrechnungfuerVorlaufAktiv = true;
			if ( i_WMZUmrechnungfuerVorlaufAktiv == 0 )
				bWMZUmrechnungfuerVorlaufAktiv = false;

			int i_UmrechnungfuerRuecklauf = a_data[i + 5].intValue;
			int i_UmrechnungfuerVorlauf = a_data[i + 6].intValue;
			int i_WerteentryUmrechnungfuerVorlauf = a_data[i + 7].intValue;

			// The eight items at offsets 12 to 19 after the marker are hidden and made invisible;
			// with the marker at index 500 these are items 512 to 519.
			for ( j = 0; j < 4; j++ )
			{
				a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
				a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

				a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
				a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
			}

			// Applies the same hide flags when return conversion and its pulse conversion are both
			// active and the return conversion value is 0.
			if ( bWMZUmrechnungfuerRuecklaufAktiv && bWMZPulsumrechnungRuecklaufAktiv && i_UmrechnungfuerRuecklauf == 0 )
			{
				for ( j = 0; j < 4; j++ )
				{
					// Umrechnung ist nicht verriegelt (aktiv)
					a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
					a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

					a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
					a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}

			// The same check for the flow side, using the three flow settings.
			if ( bWMZUmrechnungfuerVorlaufAktiv && bWMZPulsumrechnungVorlaufAktiv && i_UmrechnungfuerVorlauf == 0 )
			{
				// Umrechnung ist nicht verriegelt (aktiv)
				for ( j = 0; j < 4; j++ )
				{
					a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
					a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

					a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
					a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}
		}

		/// <summary>
		/// Clears range and limit flags on item i when its communication item is in the three-entry
		/// list and the range-error test holds; any parse failure is swallowed and leaves the flags
		/// as they were.
		/// </summary>
		private static void ErrorFlagsFBParameterUeberpruefen( ref IList<ITreeItem> a_data, int i )
		{
			try
			{
				int communicationItem = Int32.Parse( a_data[i].communicationItem );

				for ( int ii = 0; ii < aSDCEintraegeFBParameterOhneRangeError.Length; ii++ )
				{
					if ( ( communicationItem == aSDCEintraegeFBParameterOhneRangeError[ii] ) &&
						( ( ( int )a_data[i].parameterFlags & ( int )TParameterFlags.FlagRangeError ) == 1 ) )
					{
						TParameterFlags tempParameterFlags = ( TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit );

						a_data[i].parameterFlags &= ~( tempParameterFlags );
						a_data[i].parameterFlags &= ~TParameterFlags.FlagRangeError;
					}
				}
			}
			catch ( System.Exception )
			{
			}
		}

		#endregion /**** c Verriegelungen Haendling s ************/

		/// <summary>
		/// Decodes the image with the same type rules as ParameterWerteAuslesen, but stores the
		/// results in dcDefaults under each parameter's id instead of changing Value; existing
		/// entries are overwritten, and dcDefaults must not be null.
		/// </summary>
		public static void DefaultWerteAuslesen( IList<ITreeItem> a_data,
			Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults )
		{
			int communicationItem = -1;

			CBaseDatabase db = (CBaseDatabase)a_data[0].database;
			bool bGetParamsNow = false;
			Dictionary<int, String> dcConvertParam = null;

			// Without a selected protocol, values are read only in Convert mode through the
			// id-to-item map; with a protocol, every parameter uses its own communication item.
			if ( db.currentMainTable.sdcCurrentProtocolIndex == -1 )
			{
				if ( ( (IOperatingMode)db.getAdditionalValue( "OperatingMode" ) ).getAction() == TTV4Action.Convert )
				{
					dcConvertParam = (Dictionary<int, String>)( AppDomain.CurrentDomain.GetData( "convertParameters" ) );
				}
			}
			else
			{
				bGetParamsNow = true;
			}

			for ( int i = 0; i < a_data.Count; i++ )
			{
				try
				{
					if ( a_data[i] is IBaseParameter )
					{
						int paramID = ( a_data[i] as IBaseParameter ).id;

						// A parameter with a null communication item gets -1 here and is then
						// skipped by the check below.
						if ( bGetParamsNow )
						{
							communicationItem = ( (ITreeItem)( a_data[i] as IBaseParameter ) ).communicationItem != null ?
								Convert.ToInt32( ( (ITreeItem)( a_data[i] as IBaseParameter ) ).communicationItem ) : -1;
						}

						else if ( dcConvertParam != null && dcConvertParam.ContainsKey( paramID ) &&
							dcConvertParam[paramID] != null )
						{
							communicationItem = Convert.ToInt32( dcConvertParam[paramID] );
						}
						else
						{
							// Parameters that have neither a selected protocol nor a map entry are
							// skipped.
							continue;
						}
					}

					// Reaching this point with -1 means the parameter had no usable communication
					// item, so it is left out.
					if ( a_data[i] is IBaseParameter && ( communicationItem != -1 || a_data[i].communicationItem != null ) )
					{

						DB_ENTRY stDatenstruktur;
						if ( communicationItem != -1 )
							stDatenstruktur = Trovis5578_2_TV4.Utility.GetXMLData( communicationItem, dbSPPTabelle );
						else
							stDatenstruktur = GetXMLData( a_data[i], dbSPPTabelle );

						DataType daType = (DataType)Int32.Parse( stDatenstruktur.strType );

						int stringLength = 0;
						int bitPosition = 0;
						int bitMask = 0;
						int selector = 0;
						int nValue = 99999;

						if ( stDatenstruktur.strSubType != "" )
						{
							if ( daType == DataType.Text || daType == DataType.ByteArray )
							{
								stringLength = Int32.Parse( stDatenstruktur.strSubType );
							}
							else if ( daType == DataType.ByteWMZ1ModeOrTariff )
								selector = Int32.Parse( stDatenstruktur.strSubType );
							else if ( daType == DataType.ErrMsgCodeFrom2Reg )
							{
								int len = stDatenstruktur.strSubType.IndexOf( ',' );

								nValue = Int32.Parse( stDatenstruktur.strSubType.Substring( len + 1 ) );
								bitPosition = Int32.Parse( stDatenstruktur.strSubType.Substring( 0, len ) );
								bitMask = ( 1 << bitPosition );
							}
							else
							{
								bitPosition = Int32.Parse( stDatenstruktur.strSubType );
								bitMask = ( 1 << bitPosition );
							}
						}

						int valueIn = 0;
						switch ( daType )
						{
							case DataType.Byte:
							case DataType.ByteNoOffset:
							{
								// Every case writes to the same key, the parameter id, so a later
								// item with the same id replaces an earlier result.
								dcDefaults[( a_data[i] as IBaseParameter ).id] =
									Convert.ToString( Regler.aDatentraegerabbild[stDatenstruktur.nPos] );
								break;
							}
							case DataType.BitsInByte:
							{
								valueIn = ( BitConverter.ToInt16( Regler.aDatentraegerabbild, stDatenstruktur.nPos ) & bitMask ) >> bitPosition;
								dcDefaults[( a_data[i] as IBaseParameter ).id] = Convert.ToString( valueIn );
								break;
							}
							case DataType.ErrMsgCodeFrom2Reg:
							{
								valueIn = 0;
								int flagAktiv = ( ( BitConverter.ToInt16( Regler.aDatentraegerabbild, stDatenstruktur.nPos ) & bitMask ) >> bitPosition );
								if ( ( ( BitConverter.ToInt16( Regler.aDatentraegerabbild, nValue ) & bitMask ) >> bitPosition ) == 0 )
								{
									valueIn = 2;
								}
								else
								{
									valueIn = flagAktiv;
								}

								dcDefaults[( a_data[i] as IBaseParameter ).id] = Convert.ToString( valueIn );
								break;
							}
							case DataType.ByteWMZ1ModeOrTariff:
							{
								if ( selector == 1 )
								{
									dcDefaults[( a_data[i] as IBaseParameter ).id] =
										Convert.ToString( ( Regler.aDatentraegerabbild[stDatenstruktur.nPos] ) & 0x7F );
								}
								else
								{
									dcDefaults[( a_data[i] as IBaseParameter ).id] =
										Convert.ToString( ( Regler.aDatentraegerabbild[stDatenstruktur.nPos] ) & 0x80 );
								}
								break;
							}
							case DataType.Int16Intel:
							case DataType.Int16IntelMDBReg:
							{
								valueIn = BitConverter.ToUInt16( Regler.aDatentraegerabbild, stDatenstruktur.nPos );
								dcDefaults[( a_data[i] as IBaseParameter ).id] = Convert.ToString( valueIn );
								break;
							}
							case DataType.ByteTemp:
							{
								int iSByteIn = Regler.aDatentraegerabbild[stDatenstruktur.nPos];
								valueIn = ( ( 0 <= iSByteIn ) && ( iSByteIn <= 0xEA ) ? iSByteIn - 30 : iSByteIn - 285 );
								dcDefaults[( a_data[i] as IBaseParameter ).id] = Convert.ToString( valueIn );
								break;
							}
							case DataType.ByteRoomRef:
							{
								double doubleValue = ( Regler.aDatentraegerabbild[stDatenstruktur.nPos] ) / 2f;
								dcDefaults[( a_data[i] as IBaseParameter ).id] = Convert.ToString( doubleValue );
								break;
							}
							case DataType.DayOfYear:
							{
								valueIn = BitConverter.ToInt16( Regler.aDatentraegerabbild, stDatenstruktur.nPos );

								string strValue = "";
								SetDayOfYear( ( ( valueIn >> 8 ) & 0xFF ), ( valueIn & 0xFF ), ref strValue );
								dcDefaults[( a_data[i] as IBaseParameter ).id] = strValue;
								break;
							}
							case DataType.Text:
							{
								String strValue =
									Encoding.ASCII.GetString( Regler.aDatentraegerabbild, stDatenstruktur.nPos, stringLength ).Trim( '\0' );
								dcDefaults[( a_data[i] as IBaseParameter ).id] = strValue;

								break;
							}
							case DataType.ByteArray:
							{
								StringBuilder hexString = new StringBuilder( stringLength * 2 );

								for ( int iByte = 0; iByte < stringLength; iByte++ )
								{
									Byte bByte = Regler.aDatentraegerabbild[iByte + stDatenstruktur.nPos];

									hexString.Append( HEX_TABLE[bByte >> 4] );
									hexString.Append( HEX_TABLE[bByte & 0xF] );
								}
								dcDefaults[( a_data[i] as IBaseParameter ).id] = hexString.ToString();
								break;
							}
						}
					}
				}
				catch ( System.Exception )
				{
				}
			}
		}

		/// <summary>
		/// Maps a 4-bit value to its uppercase hex digit; index 10 gives 'A'.
		/// </summary>
		private static readonly char[] HEX_TABLE = new char[] {
		'0', '1', '2', '3',
		'4', '5', '6', '7',
		'8', '9', 'A', 'B',
		'C', 'D', 'E', 'F' };

		#region ReglerDaten - structs s ************/

		/// <summary>
		/// The complete image as marshalled: cnGroesseDTAbbild data bytes, then the 22826-byte
		/// visibility block, then 14 global bytes, all without padding.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		public struct Reglerabbild
		{
			/// <summary>
			/// Positions in dbSPPTabelle, the XML Position value and the fixed ranges above must
			/// all lie below this size, or the access throws IndexOutOfRangeException.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild )]
			public byte[] aDatentraegerabbild;
			/// <summary>
			/// Filled by whoever reads the device; VerriegelungenAuslesen only reads it.
			/// </summary>
			public Verriegelungen stSichtbarkeit;
			public GlobalsStruct stGlobals;

			public Reglerabbild( byte dummy )			// byte dummy, wenn Konstruktor ohne Argumente definiert sind, greift der Compiler auf seinen eigenen Standardkonstruktor zurück
			{
				aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
				stSichtbarkeit = new Verriegelungen( 0, 0 );
				stGlobals = new GlobalsStruct( 0 );
			}
		};

		#endregion	// ReglerDaten - structs e ************/
	}
}
