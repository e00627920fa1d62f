/*
 * Translates between a controller's memory image and a list of parameter tree items. The image is
 * a fixed byte block plus marshalable structs that say which plant objects, function blocks,
 * parameters, time programs and manual-mode items are unlocked. Importing decodes bytes into item
 * values, then turns the lock structs into visibility flags. Generating resets the image, writes
 * parameter 130 at a position read from the XML data-set description and encodes every item back.
 * Each value is located through a DB_ENTRY keyed by the item's communication index; its strType
 * picks the encoding and its strSubType gives a length, bit or selector.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;


namespace IXRIRIO.RENVOTIXAnbindung_310
{
	/// <summary>
	/// Holds no instance state; every method works only on the item list, image and lookup table it
	/// is given, plus the static index arrays at the end of the class.
	/// </summary>
	public static  class RENVOTIXAnbindung
	{
		#region "Typen"
		// Verriegelungen
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public  struct PAStruct
		{
			/// <summary>
			/// With Pack = 1 the marshaled PAStruct is 65 bytes: this flag byte, a 4-byte count and
			/// 60 per-parameter flag bytes. A count above 60 makes VerriegelungenAuslesen index
			/// past the array.
			/// </summary>
			public byte bSichtbar;
			public int nParameterAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
			public byte[] aPAParameterSichtbar;
			/// <summary>
			/// The count arrives as a byte although the field is an int. The array is always
			/// allocated at its SizeConst length, whereas a default(PAStruct) would leave it null.
			/// </summary>
			public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
			{ bSichtbar = bSichtbarPar; nParameterAnzahl = nParameterAnzahlPar;  aPAParameterSichtbar = new byte[60];}
		}
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public  struct FBStruct
		{
			/// <summary>
			/// Marshals to 35 bytes: flag byte, 4-byte parameter count and 30 per-parameter flag
			/// bytes, which VerriegelungenAuslesen reads for counts up to 30.
			/// </summary>
			public byte bSichtbar;
			public int nFBParameterAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
			public byte[] aFBParameterSichtbar;
			public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0) 
			{ bSichtbar = bSichtbarPar; nFBParameterAnzahl = nFBParameterAnzahlPar; aFBParameterSichtbar = new byte[30]; }
		}
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public  struct COStruct
		{
			/// <summary>
			/// Marshals to 1685 bytes: flag byte, 4-byte function-block count and 48 embedded
			/// FBStruct blocks of 35 bytes each.
			/// </summary>
			public byte bSichtbar;
			public int nFBAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
			public FBStruct[] astFBs;
			public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0) 
			{ bSichtbar = bSichtbarPar; nFBAnzahl = nFBAnzahlPar; astFBs = new FBStruct[48]; 
				// Each element is built through its constructor so every nested flag array exists;
				// a default FBStruct would carry a null array.
				for(int i = 0; i < 48; i++) {astFBs[i] = new FBStruct(0, 0);}
			}
		}
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct ZeitprogrammeStruct
		{
			/// <summary>
			/// 14 bytes: the number of time programs followed by one visibility byte per program,
			/// ten at most.
			/// </summary>
			public int nAnzahlZeitprogramme;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public byte[] aSichtbar;
			public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0) {nAnzahlZeitprogramme = nAnzahlZeitprogrammePar; aSichtbar = new byte[10];}
		}
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public  struct HandbetriebStruct
		{
			/// <summary>
			/// 54 bytes: item count and 50 visibility bytes; VerriegelungenAuslesen applies one
			/// entry fewer than the count.
			/// </summary>
			public int nAnzahlItems;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
			public byte[] aSichtbar;
			public HandbetriebStruct(int nAnzahlHandbetriebItems = 0) { nAnzahlItems = nAnzahlHandbetriebItems; aSichtbar = new byte[50]; }
		}
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public  struct Verriegelungen
		{
			/// <summary>
			/// Marshals to 22826 bytes: 4 + 13 × 1685 for the CO block, 4 + 13 × 65 for the PA
			/// block, then 14 and 54 bytes for the time-program and manual-mode structs. The counts
			/// decide how many array entries VerriegelungenAuslesen walks, so each must stay at or
			/// below 13.
			/// </summary>
			public int nCOAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
			public COStruct[] astCOs;
			public int nPAAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
			public PAStruct[] astPAs;
			public ZeitprogrammeStruct stZPs;
			public HandbetriebStruct stHandbetrieb;
			
			public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
			{ nCOAnzahl = nCOAnzahlPar; nPAAnzahl = nPAAnzahlPar;  astCOs = new COStruct[13]; 
				// All nested structs are built through their constructors so the whole tree of
				// fixed arrays is allocated before any marshaling or indexing.
				for(int i = 0; i < 13; i++) {astCOs[i] = new COStruct(0, 0);}
				astPAs = new PAStruct[13];
				for(int i = 0; i < 13; i++) {astPAs[i] = new PAStruct(0, 0);}
				stZPs = new ZeitprogrammeStruct(0);
				stHandbetrieb = new HandbetriebStruct(0);
			}
		}
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public  struct GlobalsStruct
		{
			/// <summary>
			/// Marshals to 273 bytes, 17 followed by 256.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
			public byte[] anAAInputList;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
			public byte[] anInUseSensors;
			public GlobalsStruct(int size) { anAAInputList = new byte[17]; anInUseSensors = new byte[256]; }
		}
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public  struct Reglerabbild
		{
			/// <summary>
			/// The raw image has Konstanten.cnGroesseDTAbbild bytes and is followed by the
			/// 22826-byte lock block and the 273-byte globals block. Reglerabbild is a struct and
			/// is passed by value, but its arrays are references. Methods that write
			/// Regler.aDatentraegerabbild[...] therefore change the caller's bytes, while replacing
			/// the array inside a method would not reach the caller.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
			public byte[] aDatentraegerabbild;
			public Verriegelungen stSichtbarkeit;
			public GlobalsStruct stGlobals;
			/// <summary>
			/// The byte argument only picks this constructor; all nested arrays are allocated and
			/// the image starts as zeros.
			/// </summary>
			public Reglerabbild(byte dummy) 
				{ aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild]; stSichtbarkeit = new Verriegelungen(0, 0); stGlobals = new GlobalsStruct(0); }
		}
		#endregion "Typen"
		#region Reglerdaten importieren
		/*Reglerdaten importieren vom SDC in die Datenbank*/
		public static void ReglerdatenImportieren( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// Values are decoded before the lock structs are applied. VerriegelungenAuslesen reads
			// intValue of parameter 20802 and of the items after ANFANGWMZCONVERSION to decide
			// visibility, and it may reset some PA parameters to their defaults after they were
			// read.
			try
			{
				ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
				VerriegelungenAuslesen(a_data, Regler);
			}
			catch (Exception ex) {throw ex;}
		}
		public static void ReglerAbbildGenerieren( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			int nIndex = 0;
			// Every byte starts as 0xff and only the three ranges below are cleared; everything
			// else stays 0xff unless the parameter copy at the end writes it. A DayOfYear entry
			// left at 0xff reads back as an empty string, because month 255 makes SetDayOfYear
			// fail.
			for(nIndex = 0; nIndex < Konstanten.cnGroesseDTAbbild; nIndex++) {Regler.aDatentraegerabbild[nIndex] = 0xff;}
			// Initialisierung Zeitprogramme Alarm-Pfeil
			Regler.aDatentraegerabbild[0x4] = 0x0;
			Regler.aDatentraegerabbild[0x5] = 0x0;
			Regler.aDatentraegerabbild[0x6] = 0x0;
			Regler.aDatentraegerabbild[0x7] = 0x0;
			Regler.aDatentraegerabbild[0x8] = 0x0;
			Regler.aDatentraegerabbild[0x9] = 0x0;
			Regler.aDatentraegerabbild[0xa] = 0x0;
			Regler.aDatentraegerabbild[0xb] = 0x0;
			Regler.aDatentraegerabbild[0xc] = 0x0;
			Regler.aDatentraegerabbild[0xd] = 0x0;
			Regler.aDatentraegerabbild[0xe] = 0x0;
			Regler.aDatentraegerabbild[0xf] = 0x0;
			Regler.aDatentraegerabbild[0x10] = 0x0;
			Regler.aDatentraegerabbild[0x11] = 0x0;
			Regler.aDatentraegerabbild[0x12] = 0x0;
			Regler.aDatentraegerabbild[0x13] = 0x0;
			Regler.aDatentraegerabbild[0x14] = 0x0;
			Regler.aDatentraegerabbild[0x15] = 0x0;
			Regler.aDatentraegerabbild[0x16] = 0x0;
			Regler.aDatentraegerabbild[0x17] = 0x0;
			Regler.aDatentraegerabbild[0x18] = 0x0;
			Regler.aDatentraegerabbild[0x19] = 0x0;
			Regler.aDatentraegerabbild[0x1a] = 0x0;
			Regler.aDatentraegerabbild[0x1b] = 0x0;
			// Second cleared range, 0x143 through 0x151, 15 bytes; the first covered 0x4 through
			// 0x1b, 24 bytes.
			Regler.aDatentraegerabbild[0x143] = 0x0;
			Regler.aDatentraegerabbild[0x144] = 0x0;
			Regler.aDatentraegerabbild[0x145] = 0x0;
			Regler.aDatentraegerabbild[0x146] = 0x0;
			Regler.aDatentraegerabbild[0x147] = 0x0;
			Regler.aDatentraegerabbild[0x148] = 0x0;
			Regler.aDatentraegerabbild[0x149] = 0x0;
			Regler.aDatentraegerabbild[0x14a] = 0x0;
			Regler.aDatentraegerabbild[0x14b] = 0x0;
			Regler.aDatentraegerabbild[0x14c] = 0x0;
			Regler.aDatentraegerabbild[0x14d] = 0x0;
			Regler.aDatentraegerabbild[0x14e] = 0x0;
			Regler.aDatentraegerabbild[0x14f] = 0x0;
			Regler.aDatentraegerabbild[0x150] = 0x0;
			Regler.aDatentraegerabbild[0x151] = 0x0;
			// Third cleared range, 0x172 through 0x195, 36 bytes.
			Regler.aDatentraegerabbild[0x172] = 0x0;
			Regler.aDatentraegerabbild[0x173] = 0x0;
			Regler.aDatentraegerabbild[0x174] = 0x0;
			Regler.aDatentraegerabbild[0x175] = 0x0;
			Regler.aDatentraegerabbild[0x176] = 0x0;
			Regler.aDatentraegerabbild[0x177] = 0x0;
			Regler.aDatentraegerabbild[0x178] = 0x0;
			Regler.aDatentraegerabbild[0x179] = 0x0;
			Regler.aDatentraegerabbild[0x17a] = 0x0;
			Regler.aDatentraegerabbild[0x17b] = 0x0;
			Regler.aDatentraegerabbild[0x17c] = 0x0;
			Regler.aDatentraegerabbild[0x17d] = 0x0;
			Regler.aDatentraegerabbild[0x17e] = 0x0;
			Regler.aDatentraegerabbild[0x17f] = 0x0;
			Regler.aDatentraegerabbild[0x180] = 0x0;
			Regler.aDatentraegerabbild[0x181] = 0x0;
			Regler.aDatentraegerabbild[0x182] = 0x0;
			Regler.aDatentraegerabbild[0x183] = 0x0;
			Regler.aDatentraegerabbild[0x184] = 0x0;
			Regler.aDatentraegerabbild[0x185] = 0x0;
			Regler.aDatentraegerabbild[0x186] = 0x0;
			Regler.aDatentraegerabbild[0x187] = 0x0;
			Regler.aDatentraegerabbild[0x188] = 0x0;
			Regler.aDatentraegerabbild[0x189] = 0x0;
			Regler.aDatentraegerabbild[0x18a] = 0x0;
			Regler.aDatentraegerabbild[0x18b] = 0x0;
			Regler.aDatentraegerabbild[0x18c] = 0x0;
			Regler.aDatentraegerabbild[0x18d] = 0x0;
			Regler.aDatentraegerabbild[0x18e] = 0x0;
			Regler.aDatentraegerabbild[0x18f] = 0x0;
			Regler.aDatentraegerabbild[0x190] = 0x0;
			Regler.aDatentraegerabbild[0x191] = 0x0;
			Regler.aDatentraegerabbild[0x192] = 0x0;
			Regler.aDatentraegerabbild[0x193] = 0x0;
			Regler.aDatentraegerabbild[0x194] = 0x0;
			Regler.aDatentraegerabbild[0x195] = 0x0;
			
			// Adresse von Parameter 130 im Reglerabbild aus der Datensatzbeschreibung ermitteln
			IBaseSdcTable stTreeItem = a_data[0].database.currentMainTable.sdcProtcolTables[0];
			// Datenbankpfad
			string datensatzFilename = stTreeItem.getCommunicationParameterValue("DatabaseFilename");
			// When the communication parameters have no DatabaseFilename, the file name is built
			// from DatabaseFile plus the .xml extension.
			if(datensatzFilename == null) {datensatzFilename = stTreeItem.getCommunicationParameterValue("DatabaseFile") + ".xml";}
			string topic = stTreeItem.getCommunicationParameterValue("Topic");
			XmlDocument xmlDocument = new XmlDocument();
			// The description file is resolved one directory above ModuleDirectory. A missing file
			// or malformed XML throws out of this method after the image has already been reset
			// and before any parameter is copied.
			xmlDocument.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + datensatzFilename);
			XmlElement root = xmlDocument.DocumentElement;
			// Finds the Geraeteliste whose Topic child equals the topic string and takes the text
			// of its Tabelle child as the name of the element type listing positions. If nothing
			// matches, SelectSingleNode returns null and the chained call throws.
			XmlNode xmlNode = root.SelectSingleNode(String.Format("descendant::Geraeteliste[Topic='{0}']", topic)).SelectSingleNode("./Tabelle");
			// Among elements of that type, the one with ID 130 supplies Position, parsed as the
			// byte offset of parameter 130 in the image.
			int itemAdresse = Int32.Parse(root.SelectSingleNode(String.Format("descendant::{0}[ID='130']", xmlNode.InnerXml)).SelectSingleNode("./Position").InnerXml);
			// Writes the two bytes of parameter 130's value at that offset in BitConverter order,
			// low byte first on little-endian hosts; Convert.ToUInt16 throws below 0 or above
			// 65535. Example: 300 at offset 0x20 puts 0x2C at 0x20 and 0x01 at 0x21.
			Array.Copy(BitConverter.GetBytes( Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue) ), 0, Regler.aDatentraegerabbild, itemAdresse, 2);
			// Runs last, so any parameter mapped onto the same bytes overwrites the value written
			// above.
			ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
		}
		/*Parameter im Regler aktualisieren*/
		public static void ParameterWerteAuslesen( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// index in Reglerabbild
			int nIndex = -1;
			// reference of ctrl database object
			CBaseDatabase pDb = (CBaseDatabase)a_data[0].database;
			/* vars array to store parameter names */
			Dictionary<int, string> convertParameters = null;
			// Wenn noch kein Protokoll ausgewählt wurde, dann gibt es auch kein TableInternal.
			if (pDb.currentMainTable.sdcCurrentProtocolIndex == -1)
				return;
			// Hole parameter table
			IDictionary<int, IBaseParameter> parameterTable = pDb.versionTableInternal.currentParameterTable.parameters;
			// Werden konvertierte Werte beim Lesen benötigt?
			TTV4Action action = ((pDb.getAdditionalValue("OperatingMode") as IOperatingMode).getAction());
			// Nur, wenn eine Parametertabelle vorhanden ist und die Operation passt
			if (parameterTable != null && action == (TTV4Action.Convert))
			{
				// Hole die konvertierte Parameter-liste
				convertParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
			}
			// Each item is decoded on its own. Any exception from lookup, parsing or array access
			// is caught at the end of the loop body, the item keeps its previous Value and the
			// next item is processed.
			for(int i = 0; i < a_data.Count; i++) 
			{
				try
				{
					
				// Directory items and marker items are not parameters and are passed over.
				if( a_data[i] is IBaseParameter)
				{
					
					int parameterId = ((IBaseParameter)a_data[i]).id;
					// The communication index is the numeric communicationItem; -1 marks an item
					// without one.
					nIndex = (((IBaseParameter)a_data[i]).communicationItem != null) ? Convert.ToInt32(((IBaseParameter)a_data[i]).communicationItem) : -1;
						
					// kein Index? versuchen konvertierte Liste abzufragen
					if ( (nIndex == -1) && (convertParameters != null)
                        && convertParameters.ContainsKey(parameterId)
					    && convertParameters[parameterId] != null)
					{
						// In Convert mode an item without its own index can borrow one from the
						// conversion map stored in the AppDomain, keyed by parameter id.
						nIndex = Convert.ToInt32( convertParameters[parameterId] );
					}
					
					// Items with neither their own index nor a mapped one are not tied to the
					// image and are left untouched.
					if(nIndex == -1 && a_data[i].communicationItem == null){continue;}
					DB_ENTRY stDbEintrag;
					// With a resolved index the entry comes from
					// Trovis5578_2_TV4.Utility.GetXMLData; otherwise the local GetXMLData converts
					// communicationItem itself.
					if(nIndex != -1){stDbEintrag = Trovis5578_2_TV4.Utility.GetXMLData(nIndex, dbSPPTabelle);}
					else {stDbEintrag = GetXMLData(a_data[i], dbSPPTabelle);}
					// strType holds the numeric DataType; a non-numeric string throws
					// FormatException and the item is skipped.
					DataType type = (DataType)int.Parse(stDbEintrag.strType);
					int upperLimit = 0, lowerLimit = 0, shiftValue = 0, realNPos = 0, xorRealPos = 0, unknownLength = 99999;
					// strSubType is read per type. It is a byte length for Text and ByteArray, a
					// selector for ByteWMZ1ModeOrTariff, a bit number for the bit types and
					// "bit,position" for ErrMsgCodeFrom2Reg. An empty subtype leaves all of them
					// at zero and unknownLength at 99999.
					if(stDbEintrag.strSubType != "")
					{
						if(type == DataType.Text || type == DataType.ByteArray) {upperLimit = int.Parse(stDbEintrag.strSubType);}
						else if(type == DataType.ByteWMZ1ModeOrTariff) {lowerLimit = int.Parse(stDbEintrag.strSubType);}
						else if(type == DataType.ErrMsgCodeFrom2Reg)
						{
							// Example: "10,220" gives shiftValue 10, mask realNPos 0x400 and 220
							// as the byte position of the second register.
							int xorPos = stDbEintrag.strSubType.IndexOf(',');
							unknownLength = int.Parse(stDbEintrag.strSubType.Substring(xorPos+1));
							shiftValue = int.Parse(stDbEintrag.strSubType.Substring(0, xorPos));
							realNPos = 1 << shiftValue;
						}
						else
						{
							// Example: "3" gives shiftValue 3 and mask 8.
							shiftValue = int.Parse(stDbEintrag.strSubType);
							realNPos = 1 << shiftValue;
						}
					}
					int dValue = 0;
					switch (type)
					{
						// Plain bytes become their decimal string, 0 to 255.
						case DataType.Byte:
						case DataType.ByteNoOffset:
							a_data[i].Value = Regler.aDatentraegerabbild[stDbEintrag.nPos].ToString();
							break;
						case DataType.BitsInByte:
							// Reads two bytes from nPos as a little-endian word, so nPos + 1 must
							// lie inside the image even when the bit is in the low byte. Example:
							// shift 10 tests bit 2 of byte nPos + 1 and yields 0 or 1.
							dValue = (BitConverter.ToInt16( Regler.aDatentraegerabbild, stDbEintrag.nPos ) & realNPos) >> shiftValue;
							a_data[i].Value = dValue.ToString();
							break;
						case DataType.ErrMsgCodeFrom2Reg:
							dValue = 0;
							// The state comes from the same bit in two words: a second bit of 0
							// gives 2, otherwise the first bit gives 0 or 1. Pairs (first, second)
							// map as (0,1) to 0, (1,1) to 1, and (0,0) or (1,0) to 2, the inverse
							// of the encoding in the copy methods.
							int firstBit = (BitConverter.ToInt16( Regler.aDatentraegerabbild, stDbEintrag.nPos ) & realNPos) >> shiftValue;
							int secondBit = (BitConverter.ToInt16( Regler.aDatentraegerabbild, unknownLength ) & realNPos) >> shiftValue;
							if(secondBit == 0) {dValue = 2;} else {dValue = firstBit;}
							a_data[i].Value = dValue.ToString();
							break;
						case DataType.ByteWMZ1ModeOrTariff:
							// Selector 1 returns the low seven bits, 0 to 127. Any other selector
							// returns the top bit unshifted, so the result is 0 or 128.
							if(lowerLimit == 1) {a_data[i].Value = (Regler.aDatentraegerabbild[stDbEintrag.nPos] & 0x7f).ToString();}
							else {a_data[i].Value = (Regler.aDatentraegerabbild[stDbEintrag.nPos] & 0x80).ToString();}
							break;
						case DataType.Int16Intel:
						case DataType.Int16IntelMDBReg:
							// Unsigned 16-bit little-endian, 0 to 65535.
							int iValue = BitConverter.ToUInt16( Regler.aDatentraegerabbild, stDbEintrag.nPos );
							a_data[i].Value = iValue.ToString();
							break;
					   case DataType.ByteTemp:
							int byteValue = Regler.aDatentraegerabbild[stDbEintrag.nPos];
							// Bytes 0 to 234 map to -30 to 204, and bytes 235 to 255 map to -50 to
							// -30. Example: byte 50 gives 20 and byte 250 gives -35; bytes 0 and
							// 255 both give -30.
							iValue = ((0 <= byteValue) && (byteValue <= 234)) ? byteValue - 30 : byteValue - 285;
							a_data[i].Value = iValue.ToString();
							break;
						case DataType.ByteRoomRef:
							// Stored in half steps: byte 41 gives 20.5.
							double dblValue = (((int)Regler.aDatentraegerabbild[stDbEintrag.nPos]) / 2.0);
							a_data[i].Value = dblValue.ToString();
							break;
						case DataType.DayOfYear:
							// The high byte is the month and the low byte the day. SetDayOfYear
							// turns them into a day number of the current year, e.g. 0x0301 gives
							// 60 in a common year and 61 in a leap year.
							iValue = BitConverter.ToInt16( Regler.aDatentraegerabbild, stDbEintrag.nPos );
							string time = "";
							SetDayOfYear( (iValue >> 8) & 0x00FF, iValue & 0x00FF, ref time);
							a_data[i].Value = time;
							break;
						case DataType.Text:
							// Reads exactly subtype bytes as ASCII and trims NUL characters from
							// both ends; a subtype of 0 yields an empty string.
							string outputString = Encoding.ASCII.GetString( Regler.aDatentraegerabbild, stDbEintrag.nPos, upperLimit ).Trim('\0');
							a_data[i].Value = outputString;
							break;
						case DataType.ByteArray:
							// Two uppercase hex digits per byte from HEX_TABLE, high nibble first:
							// bytes 0xAB, 0x05 give "AB05".
							StringBuilder strOutputBuilder = new StringBuilder(upperLimit*2);
							for( int j = 0; j < upperLimit; j++ ) 
							{
								byte refHexByte = Regler.aDatentraegerabbild[j+stDbEintrag.nPos];
								strOutputBuilder.Append(HEX_TABLE[refHexByte >> 4]);
								strOutputBuilder.Append(HEX_TABLE[refHexByte & 0xf]);
							}
							a_data[i].Value = strOutputBuilder.ToString();
							break;
					}
				}
				}catch (Exception ex) {string strEx = ex.Message;}
			}
		}
		/*Parameter in Reglerabbild kopieren*/
		public static void ParameterWerteInReglerabbildKopieren( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// Holds the group member whose value is actually written; for an index no other item
			// shares, it is the current item.
			IBaseParameter paramToBeCopied;
			int userModus = ((IOperatingMode)(a_data[0].database.getAdditionalValue("OperatingMode"))).getUserLevel();
			TTV4Action operMode = ((IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode")).getAction();
			// Items carrying any of these three flags count as erroneous when choosing which
			// duplicate to write.
			TParameterFlags fehlerFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit | TParameterFlags.FlagRangeError;
			// Communication indexes whose whole duplicate group has been handled. Later members of
			// such a group are skipped, so the image gets one value per index.
			List<int> verarbeiteteParameter = new List<int>();
			// The first failure is remembered and the loop goes on, so one bad item does not stop
			// the others from being written; the exception is raised after all items are
			// processed.
			Exception ersterFehler = null;
			for(int i = 0; i < a_data.Count;  i++) 
			{
				try
				{
					// Kompletten Parameter in Regler-Abbild kopieren
					if( a_data[i] is IBaseParameter && !string.IsNullOrEmpty(((IBaseParameter)a_data[i]).communicationItem))
					{
						DB_ENTRY stDbEintrag = new DB_ENTRY();
						stDbEintrag = GetXMLData(a_data[i], dbSPPTabelle);
						// Int32.Parse throws for a non-numeric communicationItem, and the item is
						// then counted as failed.
						int iIndex = Int32.Parse(a_data[i].communicationItem);
						if(verarbeiteteParameter.Contains(iIndex))
						{
							continue;
						}
						DataType type = (DataType)int.Parse(stDbEintrag.strType);
						int upperLimit = 0, lowerLimit = 0, shiftValue = 0, realNPos = 0, xorRealPos = 0, unknownLength = 99999;
						if(stDbEintrag.strSubType != "")
						{
							if(type == DataType.Text || type == DataType.ByteArray) {upperLimit = int.Parse(stDbEintrag.strSubType); }
							else if(type == DataType.ByteWMZ1ModeOrTariff) {lowerLimit = int.Parse(stDbEintrag.strSubType);}
							else if(type == DataType.ErrMsgCodeFrom2Reg)
							{
								int xorPos = stDbEintrag.strSubType.IndexOf(',');
								unknownLength = int.Parse(stDbEintrag.strSubType.Substring(xorPos+1));
								shiftValue = int.Parse(stDbEintrag.strSubType.Substring(0, xorPos));
								realNPos = 1 << shiftValue;
							}
							else
							{
								shiftValue = int.Parse(stDbEintrag.strSubType);
								realNPos = 1 << shiftValue;
							}
						}
						bool okValue = true;
						paramToBeCopied = (IBaseParameter)a_data[i];
						// Ein Parameter mehrfach unter anderen Modus-Bedingungen
						IEnumerable<ITreeItem> communicationParameter = a_data.Where(c => (c is IBaseParameter) && c.communicationItem == a_data[i].communicationItem);
						communicationParameter = communicationParameter.Distinct();
						// Only groups with more than one member go through the selection below. A
						// single item writes its own value and is not recorded in
						// verarbeiteteParameter.
						if(communicationParameter.Count() > 1){
							communicationParameter.Count();
							// For indexes in aDoppelteSDCEintraegeMitAndererRange, Convert and
							// ImportExport prefer a member without error flags; other modes write
							// the first member.
							if(aDoppelteSDCEintraegeMitAndererRange.Contains(iIndex))
							{
								IEnumerable<ITreeItem> communicationValueEnumerabe = communicationParameter.Where(x => x.Value == paramToBeCopied.Value);
								IEnumerable<ITreeItem> modusEnumerable1 = communicationParameter.Where(x => (int)(x.parameterFlags & fehlerFlags) == 0);
								IEnumerable<ITreeItem> modusEnumerable2 = communicationParameter.Where(x => (int)(x.parameterFlags & TParameterFlags.FlagHide) == 0);
								IEnumerable<ITreeItem> modusEnumerable3 = communicationParameter.Where(x => (int)(x.parameterFlags & TParameterFlags.FlagVisible) == (int)(TParameterFlags.FlagVisible));
								if(operMode == TTV4Action.Convert || operMode == TTV4Action.ImportExport)
								{
									// Beim Importieren werden die doppelten xml-Werte auf die gleiche im Datensatz gesetzt
									if(modusEnumerable1.Count() == communicationParameter.Count()) 
									{
										// Every member is error-free here, so the first member
										// without FlagHide is written, or the first member when
										// all are hidden.
										if(modusEnumerable2.Count() == 0	)
										{
											paramToBeCopied = (IBaseParameter)modusEnumerable1.First();
										}
										else {paramToBeCopied = (IBaseParameter)modusEnumerable2.First();}
									}
									else
									{
										// Fehlerhafte Parameter auf den Vorgabewert zurücksetzen
										try {paramToBeCopied = (IBaseParameter)modusEnumerable1.First();} catch {}
										// The first error-free member was chosen just above, and
										// the current item stays chosen if none exists. Each
										// member still carrying an error flag is now reset to its
										// defaultValue and has those flags cleared.
										foreach (ITreeItem tItem in communicationParameter)
										{
											IBaseParameter itbase = tItem as IBaseParameter;
											if((int)(itbase.parameterFlags & fehlerFlags) != 0)
											{
												// Vorgabewert setzen
												itbase.Value = itbase.defaultValue;
												// Fehlerflags löschen
												itbase.parameterFlags &= ~fehlerFlags;
											}
										}
									}
								}
								else
								{
									// Outside Convert and ImportExport the first group member is
									// written unchanged.
									paramToBeCopied = (IBaseParameter)communicationParameter.First();
								}
								verarbeiteteParameter.Add(iIndex);
							}
							else if( (iIndex == 1830) || (iIndex == 15) ||	(iIndex == 16) || (iIndex == 34) || (iIndex == 35) ||(iIndex == 37)	||	(iIndex == 49) || (iIndex == 54) || (iIndex == 55)
								|| (iIndex == 56)	||	(iIndex == 60)	||	(iIndex == 70)	||	(iIndex == 76) ||	(iIndex == 83) || (iIndex == 121)	||	(iIndex == 139) || (iIndex == 140) 
						    || (iIndex == 1831) || (iIndex == 1833) || (iIndex == 1839)|| (iIndex == 3041)|| (iIndex == 3042)|| (iIndex == 3051)|| (iIndex == 3052)
						    || (iIndex == 3053)|| (iIndex == 3099)|| (iIndex == 3100)|| (iIndex == 3101)|| (iIndex == 3153)|| (iIndex == 3154)	|| (iIndex == 3241)	|| (iIndex == 3310)
						    || (iIndex == 3370)|| (iIndex == 3392))
							{	// abzugleichen
								// These indexes are exactly the numbers in
								// aDoppelteSDCEintraegeOhneAndererRange, written out inline; a
								// change to one list has to be made in the other as well.
								IEnumerable<ITreeItem> communicationValueEnumerabe = communicationParameter.Where(x => x.Value == paramToBeCopied.Value);
								IEnumerable<ITreeItem> modusEnumerable1 = communicationParameter.Where(x => (int)(x.parameterFlags & fehlerFlags) == 0);
								IEnumerable<ITreeItem> modusEnumerable2 = communicationParameter.Where(x => (int)(x.parameterFlags & TParameterFlags.FlagHide) == 0);
								IEnumerable<ITreeItem> modusEnumerable3 = communicationParameter.Where(x => (int)(x.parameterFlags & TParameterFlags.FlagVisible) == (int)(TParameterFlags.FlagVisible));
								// In Convert mode the first member without FlagHide, or else the
								// first member, supplies the value. That value is then copied into
								// every member so the duplicates agree in the tree too.
								if(operMode == TTV4Action.Convert)
								{
									// Doppelten Parameter verarbeiten
									paramToBeCopied = (modusEnumerable2.Count() != 0) ? (IBaseParameter)modusEnumerable2.First() : (IBaseParameter)communicationParameter.First();
									// Parameterwert für alle gleichen Parameter setzen
									foreach (ITreeItem tItem in communicationParameter){tItem.Value = paramToBeCopied.Value;}
								}
								else
								{
									// In every other mode the first member is written and the
									// others are left as they are.
									paramToBeCopied = (IBaseParameter)communicationParameter.First();
								}
								verarbeiteteParameter.Add(iIndex);
							}// Ende doppelte Parameter ohne andere Range
							else
							{
								// Prüfung nach currentValue
								IEnumerable<ITreeItem> communicationValueEnumerabe = communicationParameter.Where(x => x.Value == paramToBeCopied.Value);
								// Prüfung nach Fehlerflags
								IEnumerable<ITreeItem> modusEnumerable1 = communicationParameter.Where(x => (int)(x.parameterFlags & fehlerFlags) == 0);
								IEnumerable<ITreeItem> modusEnumerable2 = communicationParameter.Where(x => (int)(x.parameterFlags & TParameterFlags.FlagHide) == 0);
								IEnumerable<ITreeItem> modusEnumerable3 = communicationParameter.Where(x => (int)(x.parameterFlags & TParameterFlags.FlagVisible) == (int)(TParameterFlags.FlagVisible));
								// Groups on neither list always write their first member.
								paramToBeCopied = (IBaseParameter)communicationParameter.First();
								verarbeiteteParameter.Add(iIndex);
							}
						}
						Byte invProtAlarm00 = 0;
						if(okValue)
						{
							// Each case encodes the chosen member's value into the image at
							// stDbEintrag.nPos, the inverse of the decoding in
							// ParameterWerteAuslesen.
							switch (type)
							{
								case DataType.Byte:
								case DataType.ByteNoOffset:
									try 
									{
										// Convert.ToByte throws OverflowException for values below
										// 0 or above 255, which is handled below.
										invProtAlarm00 = Convert.ToByte(paramToBeCopied.intValue);
										Regler.aDatentraegerabbild[stDbEintrag.nPos] = invProtAlarm00;
									}
									catch (OverflowException e) 
									{ 
										/* Codierten Parameter mit Wert über einem Byte aufteilen */
										if(operMode == TTV4Action.LoadFile && paramToBeCopied.id == 6 && paramToBeCopied.intValue > 0xff) 
										{ int decompChannel6Value = 0;
											// The value is split only in LoadFile mode, for
											// parameter id 6, above 0xff: the low byte goes into
											// the image and the upper part becomes parameter id
											// 9's value. From 0x1000 up, the upper part is bits 12
											// and above, e.g. 0x2034 gives byte 0x34 and 2. Below
											// that it is bits 8 and above, e.g. 0x0305 gives byte
											// 0x05 and 3.
											if(paramToBeCopied.intValue >= 0x1000)
											{
												invProtAlarm00 = Convert.ToByte(paramToBeCopied.intValue & 0x00ff);
												decompChannel6Value = (paramToBeCopied.intValue & ~0x0fff) >> 12;
											}
											else
											{
												invProtAlarm00 = Convert.ToByte(paramToBeCopied.intValue & 0xff);
												decompChannel6Value = (paramToBeCopied.intValue & ~0xff) >> 8;
											}
											// The id 9 item receives the new intValue in the tree
											// only; it reaches the image if the loop gets to that
											// item later in this call.
											IEnumerable<ITreeItem> sameParametersWiseId9 = a_data.Where(c => (c is IBaseParameter) && (c as IBaseParameter).id == 9);
											if(sameParametersWiseId9.Count() > 0)
											{
												sameParametersWiseId9.First().intValue = decompChannel6Value;
											}
										}
										// In every other overflow case invProtAlarm00 is still 0,
										// so the byte is written as 0 and no error is recorded.
										Regler.aDatentraegerabbild[stDbEintrag.nPos] = invProtAlarm00;
									}
									break;
								case DataType.BitsInByte:
									// Bit numbers above 7 live in the second byte, so the word is
									// read, its bit cleared, the value shifted in and both bytes
									// written back. Example: shift 10, value 1 turns bytes 0x00
									// 0x00 into 0x00 0x04. The value is shifted without masking,
									// so it is expected to be 0 or 1.
									if(shiftValue > 7)
									{	/* 16-Bit */
										int tempCodedWert = 0;
										invProtAlarm00 = Convert.ToByte(paramToBeCopied.intValue);
										tempCodedWert  = Regler.aDatentraegerabbild[stDbEintrag.nPos];
										tempCodedWert += ((Regler.aDatentraegerabbild[stDbEintrag.nPos + 1]) << 8);
										tempCodedWert &= ~realNPos;
										tempCodedWert |= invProtAlarm00 << shiftValue;
										Regler.aDatentraegerabbild[stDbEintrag.nPos] = (byte)tempCodedWert;
										Regler.aDatentraegerabbild[stDbEintrag.nPos + 1] = (byte)(tempCodedWert >> 8);
									}
									else /* 8-Bit */
									{
										// Bits 0 to 7: clear the bit in the single byte, then OR
										// in the shifted value.
										Regler.aDatentraegerabbild[stDbEintrag.nPos] = (byte)(Regler.aDatentraegerabbild[stDbEintrag.nPos] & ~realNPos);
										invProtAlarm00 = Convert.ToByte(paramToBeCopied.intValue);
										Regler.aDatentraegerabbild[stDbEintrag.nPos] |= (byte)(invProtAlarm00 << shiftValue);
									}
									break;
								case DataType.ErrMsgCodeFrom2Reg:
									/*          -1: unbekannter Zustand
									 *           0: Geschlossen 
									 *           1: Offen
									 *           2: Gesperrt (nicht in Datensatz, da ansteuerung über Arealänge)
									 */
									int b1Value = 0, b2Value = 0;
									// Input 2 clears both bits, 1 sets both and 0 sets only the
									// second register's bit. Any other byte value leaves both at
									// 0, the same as 2, and values above 255 throw.
									if(Convert.ToByte(paramToBeCopied.intValue) == 2)
									{
										b1Value = 0;
										b2Value = 0;
									}
									if(Convert.ToByte(paramToBeCopied.intValue) == 1)
									{
										b1Value = 1;
										b2Value = 1;
									}
									if(Convert.ToByte(paramToBeCopied.intValue) == 0)
									{
										b1Value = 0;
										b2Value = 1;
									}
									
									// The second register at the subtype's position
									// (unknownLength) is patched with the same bit number and mask
									// as the first, one or two bytes as for the first.
									if(shiftValue > 7)
									{	/* 16-Bit */
										int tempCodedWert1 = 0, tempCodedWert2 = 0;
										tempCodedWert1  = Regler.aDatentraegerabbild[stDbEintrag.nPos];
										tempCodedWert1 += ((Regler.aDatentraegerabbild[stDbEintrag.nPos + 1]) << 8);
										
										tempCodedWert2  = Regler.aDatentraegerabbild[unknownLength];
										tempCodedWert2 += ((Regler.aDatentraegerabbild[unknownLength + 1]) << 8);
										
										tempCodedWert1 &= ~realNPos;
										tempCodedWert2 &= ~realNPos;
										
										tempCodedWert1 |= b1Value << shiftValue;
										tempCodedWert2 |= b2Value << shiftValue;
										
										Regler.aDatentraegerabbild[stDbEintrag.nPos] = (byte)tempCodedWert1;
										Regler.aDatentraegerabbild[stDbEintrag.nPos + 1] = (byte)(tempCodedWert1 >> 8);
										
										Regler.aDatentraegerabbild[unknownLength] = (byte)tempCodedWert2;
										Regler.aDatentraegerabbild[unknownLength + 1] = (byte)(tempCodedWert2 >> 8);
									}
									else /* 8-Bit */
									{
										Regler.aDatentraegerabbild[stDbEintrag.nPos] = (byte)(Regler.aDatentraegerabbild[stDbEintrag.nPos] & ~realNPos);
										Regler.aDatentraegerabbild[unknownLength] = (byte)(Regler.aDatentraegerabbild[unknownLength] & ~realNPos);
										
										Regler.aDatentraegerabbild[stDbEintrag.nPos] |= (byte)(b1Value << shiftValue);
										Regler.aDatentraegerabbild[unknownLength] |= (byte)(b2Value << shiftValue);
									}
									break;
								case DataType.ByteWMZ1ModeOrTariff:
									// Selector 1 keeps bit 7 and ORs the value over the cleared
									// low seven bits. Any other selector keeps the low seven bits
									// and ORs the value over the cleared bit 7, matching the 0 or
									// 128 the reader returns.
									if(lowerLimit == 1)
									{
										Regler.aDatentraegerabbild[stDbEintrag.nPos] &= 0x80;
										Regler.aDatentraegerabbild[stDbEintrag.nPos] |= Convert.ToByte(paramToBeCopied.intValue);
									}
									else
									{
										Regler.aDatentraegerabbild[stDbEintrag.nPos] &= 0x7f;
										Regler.aDatentraegerabbild[stDbEintrag.nPos] |= Convert.ToByte(paramToBeCopied.intValue);
									}
									break;
								case DataType.Int16Intel:
								case DataType.Int16IntelMDBReg:
									// Values outside 0 to 65535 make Convert.ToUInt16 throw; the
									// two bytes go low byte first on little-endian hosts.
									UInt16 invProtAlarm01 = Convert.ToUInt16(paramToBeCopied.intValue);
									Array.Copy( BitConverter.GetBytes(invProtAlarm01), 0, Regler.aDatentraegerabbild, stDbEintrag.nPos, 2);
									break;
							   case DataType.ByteTemp:
									int invProtTemp = Convert.ToInt16(paramToBeCopied.intValue);
									// Inverse of the reader: -30 to 204 add 30, giving 0 to 234,
									// and other values add 285, so -50 to -31 give 235 to 254.
									// Example: -35 becomes 250. Values above 204 exceed a byte and
									// Convert.ToByte throws.
									int codeTemp = ((-30 <= invProtTemp) && (invProtTemp <= 204)) ? invProtTemp + 30 : invProtTemp + 285;
									Regler.aDatentraegerabbild[stDbEintrag.nPos] = Convert.ToByte(codeTemp);
									break;
								case DataType.ByteRoomRef:
									// The double is doubled and truncated toward zero: 20.5 gives
									// 41, and 20.7 gives 41 as well. Results outside 0 to 255 make
									// Convert.ToByte throw.
									int wholeSteps = (int)(paramToBeCopied.doubleValue * 2.0);
									Regler.aDatentraegerabbild[stDbEintrag.nPos] = Convert.ToByte(wholeSteps);
									break;
								case DataType.DayOfYear:
									// GetDate puts the month in the high byte and the day in the
									// low byte; only the first two bytes of the 4-byte int are
									// copied.
									int datensatzFormat = GetDate( paramToBeCopied.Value );
									Array.Copy( BitConverter.GetBytes(datensatzFormat), 0, Regler.aDatentraegerabbild, stDbEintrag.nPos, 2);
									break;
								case DataType.Text:
									// Encoding.ASCII replaces characters outside ASCII with '?'.
									// The field always takes exactly subtype bytes, so shorter
									// text is padded with 0 and longer text is cut.
									Byte[] tempByteOutput = Encoding.ASCII.GetBytes(paramToBeCopied.Value);
									int n;
									for( n = 0; n < upperLimit; n++ ) {
										Regler.aDatentraegerabbild[stDbEintrag.nPos+n] = (n < tempByteOutput.Length) ? tempByteOutput[n] : (byte)0;
									}
									break;
								case DataType.ByteArray:
									int k = paramToBeCopied.Value.Length;
									string hexString = paramToBeCopied.Value;
									// Pads the hex text on the right with '0' to two digits per
									// byte, then parses each pair; digits beyond the field are
									// ignored. Example: length 2 and "AB1" give "AB10", bytes 0xAB
									// and 0x10. A non-hex digit throws FormatException.
									for( ; k < upperLimit*2; k++) { hexString += "0"; }
									for( k = 0; k < upperLimit; k++) {Regler.aDatentraegerabbild[stDbEintrag.nPos+k] = Convert.ToByte(hexString.Substring(k*2, 2), 16);}
									break;
							}
						}
					}
				} 
				catch (Exception ex) {if (ersterFehler == null) ersterFehler = ex;}
			}
			// All items have been tried and the image holds every value that could be written. The
			// first failure is raised wrapped, with the caught exception as InnerException.
			if (ersterFehler != null)
				throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);
		}
		/// <summary>
		/// Writes one item's value with the same encodings as ParameterWerteInReglerabbildKopieren,
		/// but with no duplicate-group selection and no splitting of parameter 6 on overflow. Any
		/// exception is caught and dropped, so a failed item leaves its bytes unchanged or partly
		/// written and the caller gets no signal.
		/// </summary>
		public static void EinzelnenParameterWertInReglerabbildKopieren( ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			try
			{
				// Kompletten Parameter in Regler-Abbild kopieren
				if(a_data.communicationItem != null)
				{
					DB_ENTRY stDbEintrag = new DB_ENTRY();
					stDbEintrag = GetXMLData(a_data, dbSPPTabelle);
					int iIndex = Int32.Parse(a_data.communicationItem);
					DataType type = (DataType)int.Parse(stDbEintrag.strType);
					int upperLimit = 0, lowerLimit = 0, shiftValue = 0, realNPos = 0, xorRealPos = 0, unknownLength = 99999;
					if(stDbEintrag.strSubType != "")
					{
						if(type == DataType.Text || type == DataType.ByteArray) {upperLimit = int.Parse(stDbEintrag.strSubType); }
						else if(type == DataType.ByteWMZ1ModeOrTariff) {lowerLimit = int.Parse(stDbEintrag.strSubType);}
						else if(type == DataType.ErrMsgCodeFrom2Reg)
						{
							int xorPos = stDbEintrag.strSubType.IndexOf(',');
							unknownLength = int.Parse(stDbEintrag.strSubType.Substring(xorPos+1));
							shiftValue = int.Parse(stDbEintrag.strSubType.Substring(0, xorPos));
							realNPos = 1 << shiftValue;
						}
						else
						{
							shiftValue = int.Parse(stDbEintrag.strSubType);
							realNPos = 1 << shiftValue;
						}
					}
					byte invProtAlarm00 = 0;
					bool okValue = true;
					if(okValue)
					{
						switch (type)
						{
							case DataType.Byte:
							case DataType.ByteNoOffset:
								// A value outside 0 to 255 throws here and is swallowed by the
								// outer catch, so the byte keeps its old content.
								invProtAlarm00 = Convert.ToByte(a_data.intValue);
								Regler.aDatentraegerabbild[stDbEintrag.nPos] = invProtAlarm00;
								break;
							case DataType.BitsInByte:
								if(shiftValue > 7)
								{	/* 16-Bit */
									int tempCodedWert = 0;
									invProtAlarm00 = Convert.ToByte(a_data.intValue);
									tempCodedWert = Regler.aDatentraegerabbild[stDbEintrag.nPos];
									tempCodedWert += ((Regler.aDatentraegerabbild[stDbEintrag.nPos + 1]) << 8);
									tempCodedWert &= ~realNPos;
									tempCodedWert |= invProtAlarm00 << shiftValue;
									Regler.aDatentraegerabbild[stDbEintrag.nPos] = (byte)tempCodedWert;
									Regler.aDatentraegerabbild[stDbEintrag.nPos+1] = (byte)(tempCodedWert>>8);
								}
								else /* 8-Bit */
								{
									Regler.aDatentraegerabbild[stDbEintrag.nPos] = (byte)(Regler.aDatentraegerabbild[stDbEintrag.nPos] & ~realNPos);
									invProtAlarm00 = Convert.ToByte(a_data.intValue);
									Regler.aDatentraegerabbild[stDbEintrag.nPos] |= (byte)(invProtAlarm00 << shiftValue);
								}
								break;
							case DataType.ErrMsgCodeFrom2Reg:
								/*          -1: unbekannter Zustand
								 *           0: Geschlossen 
								 *           1: Offen
								 *           2: Gesperrt (nicht in Datensatz, da ansteuerung über Arealänge)
								 */
								int b1Value = 0, b2Value = 0;
								if(Convert.ToByte(a_data.intValue) == 2)
								{
									b1Value = 0;
									b2Value = 0;
								}
								if(Convert.ToByte(a_data.intValue) == 1)
								{
									b1Value = 1;
									b2Value = 1;
								}
								if(Convert.ToByte(a_data.intValue) == 0)
								{
									b1Value = 0;
									b2Value = 1;
								}
								
								if(shiftValue > 7)
								{	/* 16-Bit */
									int tempCodedWert1 = 0, tempCodedWert2 = 0;
									tempCodedWert1  = Regler.aDatentraegerabbild[stDbEintrag.nPos];
									tempCodedWert1 += ((Regler.aDatentraegerabbild[stDbEintrag.nPos + 1]) << 8);
									
									tempCodedWert2  = Regler.aDatentraegerabbild[unknownLength];
									tempCodedWert2 += ((Regler.aDatentraegerabbild[unknownLength + 1]) << 8);
									
									tempCodedWert1 &= ~realNPos;
									tempCodedWert2 &= ~realNPos;
									
									tempCodedWert1 |= b1Value << shiftValue;
									tempCodedWert2 |= b2Value << shiftValue;
									
									Regler.aDatentraegerabbild[stDbEintrag.nPos] = (byte)tempCodedWert1;
									Regler.aDatentraegerabbild[stDbEintrag.nPos + 1] = (byte)(tempCodedWert1 >> 8);
									
									Regler.aDatentraegerabbild[unknownLength] = (byte)tempCodedWert2;
									Regler.aDatentraegerabbild[unknownLength + 1] = (byte)(tempCodedWert2 >> 8);
								}
								else /* 8-Bit */
								{
									Regler.aDatentraegerabbild[stDbEintrag.nPos] = (byte)(Regler.aDatentraegerabbild[stDbEintrag.nPos] & ~realNPos);
									Regler.aDatentraegerabbild[unknownLength] = (byte)(Regler.aDatentraegerabbild[unknownLength] & ~realNPos);
									
									Regler.aDatentraegerabbild[stDbEintrag.nPos] |= (byte)(b1Value << shiftValue);
									Regler.aDatentraegerabbild[unknownLength] |= (byte)(b2Value << shiftValue);
								}
								break;
							case DataType.ByteWMZ1ModeOrTariff:
								if(lowerLimit == 1)
								{
									Regler.aDatentraegerabbild[stDbEintrag.nPos] &= 0x80;
									Regler.aDatentraegerabbild[stDbEintrag.nPos] |= Convert.ToByte(a_data.intValue);
								}
								else
								{
									Regler.aDatentraegerabbild[stDbEintrag.nPos] &= 0x7f;
									Regler.aDatentraegerabbild[stDbEintrag.nPos] |= Convert.ToByte(a_data.intValue);
								}
								break;
							case DataType.Int16Intel:
							case DataType.Int16IntelMDBReg:
								UInt16 invProtAlarm01 = Convert.ToUInt16(a_data.intValue);
								Array.Copy( BitConverter.GetBytes(invProtAlarm01), 0, Regler.aDatentraegerabbild, stDbEintrag.nPos, 2);
								break;
						   case DataType.ByteTemp:
								int invProtTemp = Convert.ToInt16(a_data.intValue);
								int codeTemp = ((-30 <= invProtTemp) && (invProtTemp <= 204)) ? invProtTemp + 30 : invProtTemp + 285;
								Regler.aDatentraegerabbild[stDbEintrag.nPos] = Convert.ToByte(codeTemp);
								break;
							case DataType.ByteRoomRef:
								int wholeSteps = (int)(a_data.doubleValue * 2.0);
								Regler.aDatentraegerabbild[stDbEintrag.nPos] = Convert.ToByte( wholeSteps );
								break;
							case DataType.DayOfYear:
								int datensatzFormat = GetDate( a_data.Value );
								Array.Copy( BitConverter.GetBytes(datensatzFormat), 0, Regler.aDatentraegerabbild, stDbEintrag.nPos, 2);
								break;
							case DataType.Text:
								Byte[] tempByteOutput = Encoding.ASCII.GetBytes(a_data.Value);
								int n;
								for( n = 0; n < upperLimit; n++ ) {
									Regler.aDatentraegerabbild[stDbEintrag.nPos+n] = (n < tempByteOutput.Length) ? tempByteOutput[n] : (byte)0;
								}
								break;
							case DataType.ByteArray:
								// Same padding and pair parsing as in the list version; the
								// variable i serves first as the length counter and then as the
								// byte index.
								int i = a_data.Value.Length;
								string hexString = a_data.Value;
								for( ; i < upperLimit*2; i++) { hexString += "0"; }
								for( i = 0; i < upperLimit; i++) {Regler.aDatentraegerabbild[stDbEintrag.nPos+i] = Convert.ToByte(hexString.Substring(i*2, 2), 16);}
								break;
						}
					}
				}
			} 
			catch (Exception ex) {string strException = ex.Message;}
		}
		/// <summary>
		/// Looks the entry up by the numeric communicationItem. Convert.ToInt32 maps a null string
		/// to 0, so a null item looks up key 0. A missing key raises KeyNotFoundException and a
		/// non-numeric string FormatException, and both pass on to the caller.
		/// </summary>
		private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			DB_ENTRY mEntry = new DB_ENTRY();
			try
			{
				int appCommItem = Convert.ToInt32(stTreeItem.communicationItem);
				return dbSPPTabelle[appCommItem];
			}
			catch(Exception ex){throw;}
		}
		/// <summary>
		/// Adds the lengths of all months before nMonth in the current calendar year, then nDay,
		/// and stores the sum as a string in strDatex. Example: month 3, day 1 gives 31 + 28 + 1 =
		/// 60, or 61 in a leap year; month 0 or 1 gives the day itself. From month 14 on,
		/// DaysInMonth throws for month 13, the exception is swallowed and strDatex keeps its
		/// incoming value. The return value is always 0.
		/// </summary>
		private static int SetDayOfYear( int nMonth, int nDay, ref string strDatex)
		{
			try {
				int m = 1, daysYear = 0;
				while(m < nMonth) {
					daysYear += DateTime.DaysInMonth(System.DateTime.Now.Year, m);
					m++;
				}
				daysYear += nDay;
				strDatex = daysYear.ToString();
			}
			catch (Exception E) 
			{
			}
			Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
			return 0;
		}
		/// <summary>
		/// Inverse of SetDayOfYear: it walks the current year's months until the running total
		/// reaches the day number, steps back one month and takes the remainder as the day. Example
		/// in a common year: 60 passes 31 and 59 and stops at 90 in March; 31 is subtracted to give
		/// 59, so day 1 and result (3 &lt;&lt; 8) + 1 = 0x0301. Numbers above the year's length
		/// reach month 13 and DaysInMonth throws; 0 or a null string give month 1, day 0.
		/// </summary>
		private static int GetDate(string strDatum)
		{
			int monat = 1, tag = 0, tageGesamt = 0, tageZahl = Convert.ToInt32(strDatum);
			while(true){
				tageGesamt += DateTime.DaysInMonth(System.DateTime.Now.Year, monat);
				if(tageGesamt >= tageZahl) {break;}
				monat++;
			}
			tageGesamt -= DateTime.DaysInMonth(System.DateTime.Now.Year, monat);
			tag = (tageZahl) - tageGesamt;
			return (monat << 8) + tag;
		}
		/*setze den aktuellen Sichtbarkeitszustand der CO-Parameter*/
		private static void VerriegelungenAuslesen( IList<ITreeItem> a_data, Reglerabbild Regler)
		{
			int anzpacos = 0, anzfbs = 0, anzparams = 0, parameterId = 0;
			int[] wertecheck = new int[4];
			ITreeItem parameterProtAusg00;
			int appIndex = 0, nIndex = 0, nIndexSMMX24 = 0;
			// Parameter 20802 must be in the list, or First throws InvalidOperationException
			// before any flag is changed. Its intValue, already decoded by ParameterWerteAuslesen,
			// drives the CO type 6 case below.
			parameterProtAusg00 = a_data.First(c => (c is IBaseParameter) && (c as IBaseParameter).id == 20802);
			Verriegelungen stCOPAVerriegelungen = Regler.stSichtbarkeit;
			// an den Start des Reglerabbild in SDC-Verriegelung fahren
			while(a_data[appIndex].name != "STARTREGLERABBILD"){appIndex++;}
			// The walk starts on the item after STARTREGLERABBILD and relies on the list following
			// the lock structs item by item. Per CO come a directory item, a type item, then per
			// function block its item, one more item and its parameters with a closing item; the
			// PA objects follow. A missing marker makes the search run past the end and throw.
			appIndex++;
			try
			{//-------------------------------------------------------------------------------
				for(anzpacos = 0; anzpacos < stCOPAVerriegelungen.nCOAnzahl; anzpacos++)
				{
					// prüfe Anlagenobjekt
					COStruct stCOVerriegelung = stCOPAVerriegelungen.astCOs[anzpacos];
					// A CO directory is shown only when its flag byte is exactly 1; any other
					// value clears FlagVisible.
					if(stCOVerriegelung.bSichtbar == 1) {a_data[appIndex].directoryFlags |= TDirectoryFlags.FlagVisible;}
					else {a_data[appIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;}
					appIndex++;
					// prüfe Verriegelungen
					nIndex = Convert.ToInt32(a_data[appIndex].name);	// CO-Typ
					appIndex++;
					// Each function-block item gets FlagVisible from the CO's flag, and its
					// FlagHide is cleared only when its own flag is 1.
					for(anzfbs = 0; anzfbs < stCOVerriegelung.nFBAnzahl; anzfbs++)
					{
						// prüfe Funktionsbausteine
						if(stCOVerriegelung.bSichtbar == 1) {a_data[appIndex].parameterFlags |= TParameterFlags.FlagVisible;}
						else {a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagVisible;}
						FBStruct stFBVerriegelung = stCOVerriegelung.astFBs[anzfbs];				
						if(stFBVerriegelung.bSichtbar == 1) 
						{
							a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagHide;
						}
						else 
						{
							a_data[appIndex].parameterFlags |= TParameterFlags.FlagHide;
						}
						// Skips the function-block item and the item after it; the parameters
						// start from there.
						appIndex += 2;
						// prüfe FB-Parameter
						if(stFBVerriegelung.nFBParameterAnzahl == 0)
						{
							// With a count of 0 the parameters run up to the FBPARAMETERENDE
							// marker and are all hidden, except in CO type 6 at zero-based block
							// 26, the 27th block. There the items are taken eight at a time and
							// shown only when parameter 20802 is 1. The marker itself is skipped
							// afterwards.
							while(a_data[appIndex].name != "FBPARAMETERENDE")
							{
								if(stCOVerriegelung.bSichtbar == 1) {a_data[appIndex].parameterFlags |= TParameterFlags.FlagVisible;}
								else {a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagVisible;}
								// Sonderfall CO-Typ 6, FB 27: 8 Parameter abhängig von Parameter 20802
								if(nIndex == 6 && anzfbs == 26) 
								{
									for(int i = 0; i < 8; i++) {
										if(parameterProtAusg00.intValue == 1) {a_data[appIndex++].parameterFlags &= ~TParameterFlags.FlagHide;}
										else {a_data[appIndex++].parameterFlags |= TParameterFlags.FlagHide;}
									}
								}
								else {a_data[appIndex++].parameterFlags |= TParameterFlags.FlagHide;}
							}
							appIndex++;
						}
						else
						{
							// With a known count, each parameter's FlagHide follows its own byte
							// in aFBParameterSichtbar and FlagVisible follows the CO; one closing
							// item is skipped after the last parameter.
							for(anzparams = 0; anzparams < stFBVerriegelung.nFBParameterAnzahl; anzparams++)
							{
								if(stCOVerriegelung.bSichtbar == 1) {a_data[appIndex].parameterFlags |= TParameterFlags.FlagVisible;}
								else {a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagVisible;}
								//----
								if(stFBVerriegelung.aFBParameterSichtbar[anzparams] == 1) {a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagHide;}
								else
								{
									// In CO type 4 at zero-based block 12, a hidden parameter
									// whose id is among the listed output-limit ids also loses
									// FlagVisible; the cast assumes the item is an IBaseParameter.
									if(nIndex == 4 && anzfbs == 12) 
									{
										// Ausgangsbegrenzerwerte für diesen CO-Typ
										List<int> alleAusgangParameter = new List<int>(new int[]{635,636,637,638,639,640,641,670,671,672,673});
										if(alleAusgangParameter.Contains((a_data[appIndex] as IBaseParameter).id))
										{
											a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
										}
									}
									a_data[appIndex].parameterFlags |= TParameterFlags.FlagHide;
								}
								appIndex++;
							}
							appIndex++;
						}
					}
				}
			}
			catch (Exception e) {throw e;}
			//-------------------------------------------------------------------------------
			try
			{//-------------------------------------------------------------------------------
				// PA objects follow the COs: a directory item, a type item and nParameterAnzahl
				// parameter items, with no closing item.
				for(anzpacos = 0; anzpacos < stCOPAVerriegelungen.nPAAnzahl; anzpacos++)
				{
					// prüfe Anlagenobjekt
					PAStruct stPAVerriegelung = stCOPAVerriegelungen.astPAs[anzpacos];
					if(stPAVerriegelung.bSichtbar == 1) {a_data[appIndex].directoryFlags |= TDirectoryFlags.FlagVisible;}
					else {a_data[appIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;}
					appIndex++;
					//very special case: Verteiler
					if(Convert.ToInt32(a_data[appIndex].name) == 5)
					{
						// Type 5 always forces the preceding directory visible, whatever its own
						// flag said.
						a_data[appIndex - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
					}
					appIndex++;
					// prüfe Verriegelungen
					for(anzparams = 0; anzparams < stPAVerriegelung.nParameterAnzahl; anzparams++)
					{
						// A parameter is shown only when both the PA's flag and its own flag are
						// 1; otherwise it is hidden and loses FlagVisible.
						if(stPAVerriegelung.bSichtbar == 1 && stPAVerriegelung.aPAParameterSichtbar[anzparams] == 1)
						{
							a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagHide;
							a_data[appIndex].parameterFlags |= TParameterFlags.FlagVisible;
						}
						else
						{
							a_data[appIndex].parameterFlags |= TParameterFlags.FlagHide;
							a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
							TParameterFlags errorOutOfRangeFlag = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
							if(a_data[appIndex].name != "PAPARAMETERDUMMY")
							{
								// For non-dummy items the communicationItem must parse as an int,
								// and those listed in aDoppelteSDCEintraegeMitAndererRange get the
								// extra handling below.
								nIndex = Int32.Parse(a_data[appIndex].communicationItem);
								for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++) 
								{
									if(nIndex == aDoppelteSDCEintraegeMitAndererRange[i])
									{
										a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
										// When the lowest flag bit is set, the hidden item loses
										// its limit and range-error flags, is reset to
										// defaultValue and clamped into minValue..maxValue through
										// doubleValue. Example: default 5 with range 10 to 20 ends
										// as 10.
										if(((int)(a_data[appIndex].parameterFlags) & 0x1) == 1)
										{
											a_data[appIndex].parameterFlags &= ~errorOutOfRangeFlag;
											a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagRangeError;
											a_data[appIndex].Value = a_data[appIndex].defaultValue;
											if( Double.Parse(a_data[appIndex].Value) < a_data[appIndex].minValue) 
											{
												a_data[appIndex].doubleValue = a_data[appIndex].minValue;
											}
											else if( Double.Parse(a_data[appIndex].Value) > a_data[appIndex].maxValue) 
											{
												a_data[appIndex].doubleValue = a_data[appIndex].maxValue;
											}
										}
									}
								}
							}
						}
						appIndex++;
					}
				}
			}
			catch (Exception e) {throw e;}
			//-------------------------------------------------------------------------------
			byte[] aSichtZPs = Regler.stSichtbarkeit.stZPs.aSichtbar;
			// Each time program moves to the next item whose runtime type name contains
			// DIRECTORYTABLE in any letter case and sets that directory's visibility from
			// aSichtbar. With no such item left, indexing runs past the end and throws.
			for(nIndex = 0; nIndex < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; nIndex++)
			{
				while(!(a_data[appIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))){appIndex++;}
				if(aSichtZPs[nIndex] == 1) {a_data[appIndex].directoryFlags |= TDirectoryFlags.FlagVisible;}
				else {a_data[appIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;}
				appIndex++;
			}
			//---------------------------------------
			//prüfe Handbetriebsmodus
			byte[] aSichtHBs = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
			// Anfang HBs
			while(a_data[appIndex].name != "HANDBETRIEBANFANG"){appIndex++;}
			// Manual-mode items follow the HANDBETRIEBANFANG marker, whose search throws if the
			// marker is absent.
			appIndex++;
			// Sichbarkeit eintragen
			for(nIndex = 0; nIndex < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems-1; nIndex++)
			{
				// Only nAnzahlItems - 1 entries are applied, so the last counted item keeps its
				// flags; a count of 0 or 1 applies none.
				if(aSichtHBs[nIndex] == 1) {a_data[appIndex].parameterFlags |= TParameterFlags.FlagVisible;}
				else {a_data[appIndex].parameterFlags &= ~TParameterFlags.FlagVisible;}
				appIndex++;
			}
			// wandlung
			if(appIndex >= a_data.Count){return;}
			// The conversion block is optional: reaching the end before ANFANGWMZCONVERSION
			// returns with the earlier flags already set. After the marker at least 19 items must
			// follow.
			while(a_data[appIndex].name != "ANFANGWMZCONVERSION")
			{
				appIndex++;
				if(appIndex >= a_data.Count){return;}
			}
			// Items 1 to 7 after the marker are switches read as ints. Items 1 to 4 count as on
			// when non-zero, while items 5, 6 and 7 are compared with 0 directly below.
			int icalcvalue = a_data[appIndex+1].intValue;
			bool bcalcvalue = true;if(icalcvalue == 0){bcalcvalue = false;}
			int itempMWM = a_data[appIndex + 2].intValue;
			bool btempMWM = true;
			if(itempMWM == 0)
			{
				btempMWM = false;
				
			} 						
			int iconvertB = a_data[appIndex + 3].intValue;
			bool bconvertB = true;
			if(iconvertB == 0){bconvertB = false;}
			int ictlintern = a_data[appIndex + 4].intValue;
			bool bctlintern = true;
			if(ictlintern == 0) {bctlintern = false;}
			int ireverse = a_data[appIndex + 5].intValue;
			int ipackcorrect = a_data[appIndex + 6].intValue;
			int i24Mix = a_data[appIndex + 7].intValue;
			// Items 8 to 11 form the source group, 12 to 15 group A and 16 to 19 group B; A and B
			// start hidden.
			for(int i = 0; i < 4; i++)
			{
				a_data[appIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
				a_data[appIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				a_data[appIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
				a_data[appIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
			}
			//
			// ################################ calc invisibility #####################################################
			//
			if(bcalcvalue && bconvertB && ipackcorrect == 0)
			{
				for(int i = 0; i < 4; i++)
				{
					a_data[appIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[appIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
					a_data[appIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[appIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}
			// make setpoint-parameter visible	
			if(bcalcvalue && btempMWM && ireverse == 0)
			{
				// With switches 1 and 2 on and item 5 at 0, group A takes the source group's flags
				// one for one, and the source group and B are hidden.
				for(int i = 0; i < 4; i++)
				{
					a_data[appIndex + 12 + i].parameterFlags = a_data[appIndex + 8 + i].parameterFlags;
					a_data[appIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[appIndex + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
					a_data[appIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[appIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}
			// make setpoint revers-parameter visible
			if(bcalcvalue && bctlintern && i24Mix == 0)
			{
				// With switches 1 and 4 on and item 7 at 0, group B takes the source flags and the
				// source group and A are hidden. This runs after the previous block, so when both
				// apply B copies source flags that are already hidden and A is hidden again,
				// leaving all twelve items hidden.
				for(int i = 0; i < 4; i++)
				{
					a_data[appIndex + 12 + 4 + i].parameterFlags = a_data[appIndex + 8 + i].parameterFlags;
					a_data[appIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[appIndex + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
					a_data[appIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[appIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}
		}
		
		/// <summary>
		/// For the item at ni, clears the limit and range-error flags when its communication index
		/// is 117, 118 or 119 and the lowest flag bit is set. Any exception, such as a non-numeric
		/// communicationItem or ni out of range, is swallowed and leaves the flags as they were.
		/// </summary>
		private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
		{
			try
			{
				int pn = int.Parse(a_data[ni].communicationItem);
				TParameterFlags errorOutOfRangeFlag = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
				foreach(int sdcEntry in aSDCEintraegeFBParameterOhneRangeError)
				{
					if(pn == sdcEntry && (((int)(a_data[ni].parameterFlags) & 0x1) == 1)) 
					{
						a_data[ni].parameterFlags &= ~errorOutOfRangeFlag;
						a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
					}
				}			
			}
			catch (Exception e) {}
		}
		//--------------
		/* read current device parameter values */
		public static void DefaultWerteAuslesen( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle,
                                                 Dictionary<int, string> dcDefaults )
		{
			// index in Reglerabbild
			int nIndex = -1;
			// reference of ctrl database object
			CBaseDatabase pDb = (CBaseDatabase)a_data[0].database;
			/* is device directly connected (TurboVision table) or we are operator guide app */
			bool devDirectlyConnected = false;
			/* vars array to store parameter names */
			Dictionary<int, string> convertParameters = null;
			// Without a selected protocol the image is read only in Convert mode, and then only
			// through the conversion map; any other mode returns without touching dcDefaults.
			if (pDb.currentMainTable.sdcCurrentProtocolIndex == -1)
			{
				TTV4Action operatingMode =
					((IOperatingMode)pDb.getAdditionalValue("OperatingMode")).getAction();
				if ( operatingMode == TTV4Action.Convert )
				{
					/* Try to get registered conversion parameters */
					convertParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
				}
				else return;
			}
			else
			{
				// With a protocol selected, each item's own communicationItem is the only source
				// of the index.
				devDirectlyConnected = true;
			}
			for(int i = 0; i < a_data.Count; i++) 
			{
				try
				{
					if( a_data[i] is IBaseParameter)
					{
						int parameterId = ((IBaseParameter)a_data[i]).id;
						// In the conversion case, items without a map entry are skipped.
						if ( !devDirectlyConnected )
						{
							/* Get correspondent parameter via registered conversion */
							if ( (convertParameters != null) && convertParameters.ContainsKey(parameterId)
								&& convertParameters[parameterId] != null )
							{
								nIndex = Convert.ToInt32( convertParameters[parameterId] );
							}
							else continue;
						}
						else
						{
							nIndex = (((IBaseParameter)a_data[i]).communicationItem != null) ? Convert.ToInt32(((IBaseParameter)a_data[i]).communicationItem) : -1;
						}
						/* kein Index? */
						if(nIndex == -1 && a_data[i].communicationItem == null){continue;}
						DB_ENTRY stDbEintrag;
						if(nIndex != -1){stDbEintrag = Trovis5578_2_TV4.Utility.GetXMLData(nIndex, dbSPPTabelle);}
						else { stDbEintrag = GetXMLData(a_data[i], dbSPPTabelle); }
						DataType type = (DataType)int.Parse(stDbEintrag.strType);
						int upperLimit = 0, lowerLimit = 0, shiftValue = 0, realNPos = 0, xorRealPos = 0, unknownLength = 99999;
						if(stDbEintrag.strSubType != "") {
							if(type == DataType.Text || type == DataType.ByteArray) {upperLimit = int.Parse(stDbEintrag.strSubType);}
							else if(type == DataType.ByteWMZ1ModeOrTariff) {lowerLimit = int.Parse(stDbEintrag.strSubType);}
							else if(type == DataType.ErrMsgCodeFrom2Reg) {
								int xorPos = stDbEintrag.strSubType.IndexOf(',');
								unknownLength = int.Parse(stDbEintrag.strSubType.Substring(xorPos+1));
								shiftValue = int.Parse(stDbEintrag.strSubType.Substring(0, xorPos));
								realNPos = 1 << shiftValue;
							}
								else {
								shiftValue = int.Parse(stDbEintrag.strSubType);
								realNPos = 1 << shiftValue;
							}
						}
						int dValue = 0;
						// Same decoding as ParameterWerteAuslesen, but the result goes into
						// dcDefaults under the parameter id instead of the item's Value. An
						// existing key is overwritten, a new one is added, and per-item failures
						// are dropped.
						switch (type) {
							case DataType.Byte:
							case DataType.ByteNoOffset:
								dcDefaults[((IBaseParameter)a_data[i]).id] = Regler.aDatentraegerabbild[stDbEintrag.nPos].ToString();
								break;
							case DataType.BitsInByte:
								dValue = (BitConverter.ToInt16( Regler.aDatentraegerabbild, stDbEintrag.nPos ) & realNPos) >> shiftValue;
								dcDefaults[((IBaseParameter)a_data[i]).id] = dValue.ToString();
								break;
							case DataType.ErrMsgCodeFrom2Reg:
								dValue = 0;
								int firstBit = (BitConverter.ToInt16( Regler.aDatentraegerabbild, stDbEintrag.nPos ) & realNPos) >> shiftValue;
								int secondBit = (BitConverter.ToInt16( Regler.aDatentraegerabbild, unknownLength ) & realNPos) >> shiftValue;
								if(secondBit == 0) {dValue = 2;} else {dValue = firstBit;}
								dcDefaults[((IBaseParameter)a_data[i]).id] = dValue.ToString();
								break;
							case DataType.ByteWMZ1ModeOrTariff:
								if(lowerLimit == 1) {dcDefaults[((IBaseParameter)a_data[i]).id] = (Regler.aDatentraegerabbild[stDbEintrag.nPos] & 0x7f).ToString();}
								else {dcDefaults[((IBaseParameter)a_data[i]).id] = (Regler.aDatentraegerabbild[stDbEintrag.nPos] & 0x80).ToString();}
								break;
							case DataType.Int16Intel:
							case DataType.Int16IntelMDBReg:
								int iValue = BitConverter.ToUInt16( Regler.aDatentraegerabbild, stDbEintrag.nPos );
								dcDefaults[((IBaseParameter)a_data[i]).id] = iValue.ToString();
								break;
						   case DataType.ByteTemp:
								int byteValue = Regler.aDatentraegerabbild[stDbEintrag.nPos];
								iValue = ((0 <= byteValue) && (byteValue <= 234)) ? byteValue - 30 : byteValue - 285;
								dcDefaults[((IBaseParameter)a_data[i]).id] = iValue.ToString();
								break;
							case DataType.ByteRoomRef:
								double dblValue = (((int)Regler.aDatentraegerabbild[stDbEintrag.nPos]) / 2.0);
								dcDefaults[((IBaseParameter)a_data[i]).id] = dblValue.ToString();
								break;
							case DataType.DayOfYear:
								iValue = BitConverter.ToInt16( Regler.aDatentraegerabbild, stDbEintrag.nPos );
								string time = "";
								SetDayOfYear( (iValue >> 8) & 0x00FF, iValue & 0x00FF, ref time);
								dcDefaults[((IBaseParameter)a_data[i]).id] = time;
								break;
							case DataType.Text:
								string outputString = Encoding.ASCII.GetString( Regler.aDatentraegerabbild, stDbEintrag.nPos, upperLimit ).Trim('\0');
								dcDefaults[((IBaseParameter)a_data[i]).id] = outputString;
								break;
							case DataType.ByteArray:
								StringBuilder strOutputBuilder = new StringBuilder(upperLimit*2);
								for( int j = 0; j < upperLimit; j++ ) {
									byte refHexByte = Regler.aDatentraegerabbild[j+stDbEintrag.nPos];
									strOutputBuilder.Append(HEX_TABLE[refHexByte >> 4]);
									strOutputBuilder.Append(HEX_TABLE[refHexByte & 0xf]);
								}
								dcDefaults[((IBaseParameter)a_data[i]).id] = strOutputBuilder.ToString();
								break;
						}
					}
				} catch (Exception ex) {string strEx = ex.Message;}
			}
		}
		/// <summary>
		/// 33 communication indexes. When writing, their duplicate items are chosen by error flags,
		/// and VerriegelungenAuslesen resets their hidden PA items to defaults.
		/// </summary>
		static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5,9,10,22,23,24,28,29,39,40,117,118,119,129,133,134,144,145,3220,3221,3280,3281,3301,3313,3340,3341,
															  			3361,3369,3372,3373,3391,3394,3395};
		/// <summary>
		/// The same 34 indexes appear inline in ParameterWerteInReglerabbildKopieren, where in
		/// Convert mode their duplicates are given one common value; the writer tests the inline
		/// copy.
		/// </summary>
		static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 15,16,34,35,37,49,54,55,56,60,70,76,83,121,139,140,1830,1831,1833,1839,3041,3042,3051,3052,3053,
																			3099,3100,3101,3153,3154,3241,3310,3370,3392};
		/// <summary>
		/// Uppercase digits indexed by nibble value, used to build the ByteArray hex text.
		/// </summary>
		static readonly char[] HEX_TABLE = new char[] {'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'};
		/// <summary>
		/// Indexes checked by ErrorFlagsFBParameterUeberpruefen; all three also appear in
		/// aDoppelteSDCEintraegeMitAndererRange.
		/// </summary>
		static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117,118,119 };
		#endregion
	} // class RENVOTIXAnbindung
} // namespace IXRIRIO.RENVOTIXAnbindung_310
