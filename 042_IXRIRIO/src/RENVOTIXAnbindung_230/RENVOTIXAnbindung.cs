/*
 * Converts between a flat tree of parameter items and a fixed 4096-byte device image, plus a
 * marshalled visibility table. ReglerdatenImportieren reads values out of the image into the tree,
 * then applies the visibility table to the tree's flags. ReglerAbbildGenerieren and
 * AltesReglerAbbildGenerieren go the other way: they pre-fill the image with 0xFF, zero the
 * visibility bit bytes, then encode each parameter at the position its DB_ENTRY gives. Each
 * DB_ENTRY supplies a position, a numeric DataType and a subtype string, and the read and write
 * switches use matching per-type encodings. The image array is a reference shared by every
 * Reglerabbild copy passed in, so all writes land in the caller's buffer.
 */
using System;
using System.Runtime.InteropServices;
using static TrovisDllGemeinsameKlassen.CommonFunctions;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace IXRIRIO.RENVOTIXAnbindung_230
{
	/// <summary>
	/// Zusammenfassungsbeschreibung für RENVOTIXAnbindung.
	/// </summary>
	public static class RENVOTIXAnbindung
	{
		/// <summary>
		/// With Pack=1 and the 60-byte inline array this marshals to 65 bytes (1 + 4 + 60), with no
		/// padding after bSichtbar. The field order and SizeConst values together define the byte
		/// layout of one PA entry in the visibility table.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct PAStruct
		{
			public byte bSichtbar;
			public int nParameterAnzahl;
			/// <summary>
			/// default(PAStruct) leaves this array null. The constructor allocates all 60 entries
			/// so that a struct built that way always has a full-length array for marshalling and
			/// indexing.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=60)]
			public byte[] aPAParameterSichtbar;

			/// <summary>
			/// nParameterAnzahlPar is a byte that widens into the int field, so counts built
			/// through this constructor stay within 0..255. VerriegelungenAuslesen indexes
			/// aPAParameterSichtbar by this count, and that array has only 60 entries.
			/// </summary>
			public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
			{

				this.bSichtbar = bSichtbarPar;
				this.nParameterAnzahl = nParameterAnzahlPar;
				this.aPAParameterSichtbar = new byte[60];
			}
		}

		/// <summary>
		/// Marshals to 35 bytes (1 + 4 + 30) with Pack=1. COStruct embeds 48 of these inline.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct FBStruct
		{
			public byte bSichtbar;
			public int nFBParameterAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=30)]
			public byte[] aFBParameterSichtbar;

			/// <summary>
			/// Allocates the 30-entry visibility array; VerriegelungenAuslesen reads
			/// aFBParameterSichtbar[q] for q below nFBParameterAnzahl, so that count must stay
			/// within 30.
			/// </summary>
			public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
			{

				this.bSichtbar = bSichtbarPar;
				this.nFBParameterAnzahl = nFBParameterAnzahlPar;
				this.aFBParameterSichtbar = new byte[30];
			}
		}

		/// <summary>
		/// Marshals to 1 + 4 + 48 × 35 = 1685 bytes, because the FB structs are laid out inline by
		/// ByValArray rather than as references.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct COStruct
		{
			public byte bSichtbar;
			public int nFBAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=48)]
			public FBStruct[] astFBs;
			
			public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
			{

				this.bSichtbar = bSichtbarPar;
				this.nFBAnzahl = nFBAnzahlPar;
				this.astFBs = new FBStruct[48];

				// Each element is built through the FBStruct constructor so every nested
				// aFBParameterSichtbar is allocated. A default FBStruct element would carry a null
				// array.
				for (int i = 0; i < 48; i++)
				{
					astFBs[i] = new FBStruct(0,0);
				}


			}
		}

		/// <summary>
		/// Marshals to 14 bytes (4 + 10). VerriegelungenAuslesen reads aSichtbar[o] for o below
		/// nAnzahlZeitprogramme, so the count must stay within 10.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct ZeitprogrammeStruct
		{
			public int nAnzahlZeitprogramme;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
			public byte[] aSichtbar;

			public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
			{

				this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
				this.aSichtbar = new byte[10];
			}
		}

		/// <summary>
		/// Marshals to 54 bytes (4 + 50). nAnzahlItems counts the leading aSichtbar entries applied
		/// to manual-mode items, up to 50.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct HandbetriebStruct
		{
			public int nAnzahlItems;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=50)]
			public byte[] aSichtbar;

			public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
			{

				this.nAnzahlItems = nAnzahlHandbetriebItems;
				this.aSichtbar = new byte[50];

			}
		}

		/// <summary>
		/// Marshals to 4 + 10 × 1685 + 4 + 10 × 65 + 14 + 54 = 17576 bytes. nCOAnzahl and nPAAnzahl
		/// tell VerriegelungenAuslesen how many leading astCOs and astPAs entries to walk, so
		/// neither may exceed 10.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct Verriegelungen
		{
			public int nCOAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
			public COStruct[] astCOs;
			public int nPAAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
			public PAStruct[] astPAs;
			public ZeitprogrammeStruct stZPs;
			public HandbetriebStruct stHandbetrieb;

			public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
			{

				this.nCOAnzahl = nCOAnzahlPar;
				this.nPAAnzahl = nPAAnzahlPar;

				this.astCOs = new COStruct[10];
				// Every CO and PA slot is built through its constructor so all nested arrays
				// exist, even for slots beyond the counts.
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
		/// Marshals to 4096 + 17576 = 21672 bytes. Because the struct holds arrays, copying it
		/// copies only the references, so a method receiving Regler by value still writes into the
		/// caller's aDatentraegerabbild.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct Reglerabbild
		{

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
			public byte[] aDatentraegerabbild;

			public Verriegelungen stSichtbarkeit;

			/// <summary>
			/// The byte argument is not read. It only gives the struct a constructor that allocates
			/// the 4096-byte image and a fully built visibility table.
			/// </summary>
			public Reglerabbild(byte dummy)
			{
				aDatentraegerabbild = new byte[4096];
				this.stSichtbarkeit = new Verriegelungen(0, 0);
			}
		}


		#region Regler Datenimport /Datenexport/ Abbild generieren

		/// <summary>
		/// Ids whose '&amp;'-prefixed form blocks the second write pass of
		/// ParameterWerteInAltesReglerabbildKopieren. An edited entry whose communicationItem is,
		/// for example, "&amp;10" is not written in that pass.
		/// </summary>
		public static List<string> lisKonsistenteFlagVar = new List<string> { "10", "11", "12", "100", "101", "111", "131", "132" };
		/// <summary>
		/// Ids listed here are skipped entirely by ParameterWerteInAltesReglerabbildKopieren,
		/// before any bit or value handling. The match is on the Id string, so "9" matches but "09"
		/// does not.
		/// </summary>
		public static List<string> lisInKonsistenteFlagVar = new List<string> { "9", "13", "15", "16", "17" };

		#region ReglerdatenImportieren

		/// <summary>
		/// Import der Daten aus RENVOTIX-Anbindung in TV4-Parametertabelle und Controllogic-Tabelle 
		/// </summary>
		/// <param name="a_data">Parameterboom (1. Struktur-Eintrag)</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">SPP-Tabelle</param>
		public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// Values are read first and visibility second. VerriegelungenAuslesen resets certain
			// hidden items that have a range error to their default values, so reversing the calls
			// would let the image values replace those resets.
			ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);

			VerriegelungenAuslesen(a_data, Regler);
		}


		#endregion ReglerdatenImportieren

		#region ReglerAbbildGenerieren

		/// <summary>
		/// Erstellen eines Reglerabbildes auf Basis der übergebenen Parameterdaten
		/// </summary>
		/// <param name="a_data">Parameterboom (1. Struktur-Eintrag)</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">SPP-Tabelle</param>
		public static void ReglerAbbildGenerieren(IList<IXRIRIO.CoreObjects.ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
		{

			// Builds the image from scratch in four steps: fill, clear the visibility bytes, write
			// the mode word for parameter 130, then encode all mapped parameters. The parameter
			// copy runs last, so any parameter mapped onto one of the earlier bytes overwrites it.
			int i = 0;

			// Datenträgerabbild initialisieren
			for (i = 0; i < 4096; i++)
			{
				// Bytes that no parameter writes keep 0xFF in the finished image.
				Regler.aDatentraegerabbild[i] = 0xFF;
			}

			// Sichtbarkeits-Einträge
			Regler.aDatentraegerabbild[0x004] = 0x00;
			// Bytes 0x004 through 0x018 and 0x143 through 0x148 start at zero instead of 0xFF.
			// Bit-wise writes into them then set only the bits they own, and bits nobody writes
			// read as 0.
			Regler.aDatentraegerabbild[0x005] = 0x00;
			Regler.aDatentraegerabbild[0x006] = 0x00;
			Regler.aDatentraegerabbild[0x007] = 0x00;
			Regler.aDatentraegerabbild[0x008] = 0x00;
			Regler.aDatentraegerabbild[0x009] = 0x00;
			Regler.aDatentraegerabbild[0x00A] = 0x00;
			Regler.aDatentraegerabbild[0x00B] = 0x00;
			Regler.aDatentraegerabbild[0x00C] = 0x00;
			Regler.aDatentraegerabbild[0x00D] = 0x00;
			Regler.aDatentraegerabbild[0x00E] = 0x00;
			Regler.aDatentraegerabbild[0x00F] = 0x00;
			Regler.aDatentraegerabbild[0x010] = 0x00;
			Regler.aDatentraegerabbild[0x011] = 0x00;
			Regler.aDatentraegerabbild[0x012] = 0x00;
			Regler.aDatentraegerabbild[0x013] = 0x00;
			Regler.aDatentraegerabbild[0x014] = 0x00;
			Regler.aDatentraegerabbild[0x015] = 0x00;
			Regler.aDatentraegerabbild[0x016] = 0x00;
			Regler.aDatentraegerabbild[0x017] = 0x00;
			Regler.aDatentraegerabbild[0x018] = 0x00;

			Regler.aDatentraegerabbild[0x143] = 0x00;
			Regler.aDatentraegerabbild[0x144] = 0x00;
			Regler.aDatentraegerabbild[0x145] = 0x00;
			Regler.aDatentraegerabbild[0x146] = 0x00;
			Regler.aDatentraegerabbild[0x147] = 0x00;
			Regler.aDatentraegerabbild[0x148] = 0x00;

			// Only the first protocol table of the current main table supplies the database file
			// and topic. a_data must be non-empty, and its first item must reach the database.
			IBaseSdcTable SDCTabelle = a_data[0].database.currentMainTable.sdcProtcolTables[0];

			string dbFile = string.Empty;

			var tDatabaseFilename = SDCTabelle.getCommunicationParameterValue("DatabaseFilename");
			// DatabaseFilename wins when present. Otherwise DatabaseFile gets ".xml" appended, so
			// "abc" becomes "abc.xml", and a missing DatabaseFile leaves just ".xml".
			if (tDatabaseFilename == null)
			{
				var tDatabaseFile = SDCTabelle.getCommunicationParameterValue("DatabaseFile");

				dbFile = tDatabaseFile + ".xml";
			}
			else
			{
				dbFile = tDatabaseFilename;
			}
			var version = SDCTabelle.getCommunicationParameterValue("Topic");

			XmlDocument document = new XmlDocument();
			// The XML file is looked up one directory above ModuleDirectory. Load throws if the
			// file is missing or malformed, and nothing in this method catches that.
			document.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + @"\..\" + dbFile);

			XmlNode rootNode = document.DocumentElement;
			// Selects the Geraeteliste element whose Topic child equals the Topic parameter and
			// takes its Tabelle child; that child's text is used as an element name in the next
			// query. If nothing matches, SelectSingleNode returns null and the chained call
			// throws.
			XmlNode SPP_TableNode = rootNode.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", version)).SelectSingleNode("./Tabelle");

			// Finds the element of that name with ID 130 and reads its Position text, which is the
			// byte offset of the two-byte mode word in the image.
			String strSPPPModus = rootNode.SelectSingleNode(string.Format("descendant::{0}[ID='130']", SPP_TableNode.InnerXml)).SelectSingleNode("./Position").InnerXml;
			int nPosSPPPModus = Int32.Parse(strSPPPModus);

			// Parameter 130's intValue must lie in 0..65535, otherwise Convert.ToUInt16 throws
			// OverflowException.
			UInt16 intSPPPModus = Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);

			byte[] bytesSPPPMOdus = BitConverter.GetBytes(intSPPPModus);
			// The two bytes are copied in BitConverter order. On a little-endian host, a value of
			// 0x0102 at Position 300 gives byte 300 = 0x02 and byte 301 = 0x01.
			System.Array.Copy(bytesSPPPMOdus, 0, Regler.aDatentraegerabbild, nPosSPPPModus, 2);



			// Parameterwerte in das Reglerabbild übernehmen
			ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);

		}

		/// <summary>
		/// Erstellen eines Reglerabbildes auf Basis der übergebenen Parameter- und Userdefine-Daten
		/// </summary>
		/// <param name="a_data">Parameterboom (1. Struktur-Eintrag)</param>
		/// <param name="Olda_data">alte Parametereinträge</param>
		/// <param name="liEditierteWerteLautDatei">laut Datei editierte Werte</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">SPP-Tabelle</param>
		public static void AltesReglerAbbildGenerieren(IList<IXRIRIO.CoreObjects.ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string,DB_ENTRY> dbSPPTabelle)
		{

			// Same fill and clearing as ReglerAbbildGenerieren, without the XML mode word. The
			// cleared ranges are essential here because ParameterWerteInAltesReglerabbildKopieren
			// only ORs visibility bits into bytes 0x004..0x018 and from 0x143 on, and never clears
			// them first.
			int i = 0;

			// Datenträgerabbild initialisieren
			for (i = 0; i < 4096; i++)
			{
				Regler.aDatentraegerabbild[i] = 0xFF;
			}

			// Sichtbarkeits-Einträge
			Regler.aDatentraegerabbild[0x004] = 0x00;
			Regler.aDatentraegerabbild[0x005] = 0x00;
			Regler.aDatentraegerabbild[0x006] = 0x00;
			Regler.aDatentraegerabbild[0x007] = 0x00;
			Regler.aDatentraegerabbild[0x008] = 0x00;
			Regler.aDatentraegerabbild[0x009] = 0x00;
			Regler.aDatentraegerabbild[0x00A] = 0x00;
			Regler.aDatentraegerabbild[0x00B] = 0x00;
			Regler.aDatentraegerabbild[0x00C] = 0x00;
			Regler.aDatentraegerabbild[0x00D] = 0x00;
			Regler.aDatentraegerabbild[0x00E] = 0x00;
			Regler.aDatentraegerabbild[0x00F] = 0x00;
			Regler.aDatentraegerabbild[0x010] = 0x00;
			Regler.aDatentraegerabbild[0x011] = 0x00;
			Regler.aDatentraegerabbild[0x012] = 0x00;
			Regler.aDatentraegerabbild[0x013] = 0x00;
			Regler.aDatentraegerabbild[0x014] = 0x00;
			Regler.aDatentraegerabbild[0x015] = 0x00;
			Regler.aDatentraegerabbild[0x016] = 0x00;
			Regler.aDatentraegerabbild[0x017] = 0x00;
			Regler.aDatentraegerabbild[0x018] = 0x00;

			Regler.aDatentraegerabbild[0x143] = 0x00;
			Regler.aDatentraegerabbild[0x144] = 0x00;
			Regler.aDatentraegerabbild[0x145] = 0x00;
			Regler.aDatentraegerabbild[0x146] = 0x00;
			Regler.aDatentraegerabbild[0x147] = 0x00;
			Regler.aDatentraegerabbild[0x148] = 0x00;


			// Parameterwerte in das Reglerabbild übernehmen
			ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);


		}


		
		#endregion ReglerAbbildGenerieren

		#region ParameterWerteAuslesen

		/// <summary>
		/// In Parameterboom neu eingelesene Werte aus Reglerabbild übernehmen
		/// </summary>
		/// <param name="a_data">Parameterboom (1. Struktur-Eintrag)</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">SPP-Tabelle</param>
		public static void ParameterWerteAuslesen(IList<IXRIRIO.CoreObjects.ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
		{
			// nModbusID is declared outside the loop but is reassigned for every parameter item
			// before it is used.
			int nModbusID = -1;

			CBaseDatabase tmpDb = (CBaseDatabase)a_data[0].database;
			bool bSDCArray = false;
			Dictionary<int, string> dicConvertParameters = null;

			// With no current protocol (index -1) the method does nothing. bSDCArray stays false
			// and the loop below is skipped.
			if (tmpDb.currentMainTable.sdcCurrentProtocolIndex == -1)
			{

			}
			else
			{
				IDictionary<int, IBaseParameter> idBaseParAusstattung = tmpDb.versionTableInternal.currentParameterTable.parameters;
				// The conversion map comes from AppDomain data under "convertParameters". It is
				// fetched only during a Convert action with an equipment parameter table present,
				// and it is null if that slot is empty or holds another type.
				TTV4Action action = (tmpDb.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();

				// TV4-Upgradedialog
				if (idBaseParAusstattung != null && action == TTV4Action.Convert)
				{
					dicConvertParameters = (System.AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>);
				}

				bSDCArray = true;
			}

			#region Typen: DT_CHARPAIR,DT_UINT8,DT_UINT16,DT_TEMP,DT_TIMESPAN,DT_SHORTTIME,DT_DATE; SZ,SP,SA,SALARM,ASDCSP,ASPECIAL,SSP,ZP,TAB; ARRAY_FLAGS; CONSISTENCY

			if (bSDCArray == true)
			{
				for (int i = 0; i < a_data.Count; i++)
				{
					// Each item has its own try/catch. A missing table entry, a parse failure or
					// an out-of-range position skips only that item and leaves its Value
					// unchanged.
					try
					{
						// Parameter
						if (a_data[i] is IBaseParameter)
						{
							int id = (a_data[i] as IBaseParameter).id;

							if (a_data[i] is IBaseParameter)
							{
								// communicationItem is the address text. When it is null, -1 marks
								// the item as having no address of its own.
								nModbusID = (a_data[i] as IBaseParameter).communicationItem == null ? -1 : Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem);
							}

							// The conversion map is consulted only when the item has no address of
							// its own, which lets a converted parameter id borrow an address from
							// the map.
							if (nModbusID == -1 && dicConvertParameters != null && dicConvertParameters.ContainsKey(id) &&
								dicConvertParameters[id] != null)
							{
								nModbusID = Convert.ToInt32((dicConvertParameters[id]));
							}


							if (nModbusID != -1 || a_data[i].communicationItem != null)
							{
								DB_ENTRY dbEntry;
								if (nModbusID != -1)
								{
									dbEntry = Utility.GetXMLData(nModbusID, dbSPPTabelle);
								}
								else
								{
									dbEntry = GetXMLData(a_data[i], dbSPPTabelle);
								}

								// strType holds the numeric DataType as text. Non-numeric text
								// throws, and the catch below skips the item.
								DataType nDatentyp = (DataType)(Int32.Parse(dbEntry.strType));

								int nBit = 0;
								int nMask = 0;
								int nPos = 0;
								int nSubTypeLen = 0;
								int nSubTypeMask = 0;
								int nDay = 0;
								double dSDCVal = 0;
								// nFlagSec is replaced from the subtype only for
								// ErrMsgCodeFrom2Reg, the only case that reads it.
								int nFlagSec = 99999;

								// The subtype is read per type: a byte length for ByteArray and
								// Text, a half selector for ByteWMZ1ModeOrTariff, "bit,offset" for
								// ErrMsgCodeFrom2Reg, and a plain bit number otherwise. For
								// example, "3,120" gives bit 3, mask 0x08 and a second word at
								// byte 120.
								if (dbEntry.strSubType != "")
								{
									if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
									{
										nSubTypeLen = Int32.Parse(dbEntry.strSubType);
									}
									else
									{
										// DT_BYTE_HILO: Auswahl unterer oder oberer Teil des Bytes
										if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
										{
											nMask = Int32.Parse(dbEntry.strSubType);
										}
										else
										{
											// BOOLEAN_BITTWO
											if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
											{
												// bit position
												int nIndex = dbEntry.strSubType.IndexOf(',');
												nFlagSec = Int32.Parse(dbEntry.strSubType.Substring(nIndex + 1));
												nBit = Int32.Parse(dbEntry.strSubType.Substring(0, nIndex));
												nSubTypeMask = 1 << nBit;
											}
											else
											{
												// (bitfield, shortdate, date, time, float, dword, int, short, short_uint)
												nBit = Int32.Parse(dbEntry.strSubType);
												nSubTypeMask = 1 << nBit;
											}
										}
									}
								}

								#region Datentypen auslesen
								Int32 n23_16bit = 0;
								switch (nDatentyp)
								{
									case DataType.Byte:
									case DataType.ByteNoOffset:
										{
											ITreeItem s_data = a_data[i];
											// Raw byte with no scaling: 0x2A becomes "42".
											int nPAWert = Regler.aDatentraegerabbild[dbEntry.nPos];
											s_data.Value = nPAWert.ToString();
										}
										break;
									case DataType.BitsInByte:
										{
											// Reads two bytes as Int16 so that bit numbers 8..15
											// reach the following byte; nBit 9, for example, tests
											// bit 1 of byte nPos+1. The result is 0 or 1, and bit
											// 15 also yields 1 despite the sign extension.
											n23_16bit = (((Int32)(BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos)) & (1 << nBit)) >> nBit);
											a_data[i].Value = n23_16bit.ToString();
										}
										break;
									case DataType.ErrMsgCodeFrom2Reg:
										{
											// The three states live in the same bit of two words.
											// A second bit of 0 reads as 2; otherwise the main bit
											// gives 0 or 1. This mirrors the encoding used when
											// writing.
											Int32 nBool = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nSubTypeMask) >> nBit;
											Int32 nBool2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nFlagSec) & nSubTypeMask) >> nBit;

											int nItem = 0;
											if (nBool2 == 0)
											{
												nItem = 2;
											}
											else
											{
												nItem = nBool;
											}
											a_data[i].Value = nItem.ToString();
										}
										break;
									case DataType.ByteWMZ1ModeOrTariff:
										{
											// Subtype 1 returns the low seven bits (0..127). Any
											// other subtype returns bit 7 masked in place, so the
											// text is "0" or "128", not 0 or 1.
											if (nMask == 1)
											{
												a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F).ToString();
											}
											else
											{
												a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();
											}
										}
										break;
									case DataType.Int16Intel:
									case DataType.Int16IntelMDBReg:
										{
											// Unsigned two-byte value in BitConverter order, range
											// 0..65535.
											Int32 nPAWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
											a_data[i].Value = nPAWert.ToString();
										}
										break;
									case DataType.ByteTemp:
										{
											// Bytes 0..234 mean -30..204 (byte minus 30), and
											// bytes 235..255 mean -50..-30 (byte minus 285). For
											// example, 50 reads as 20 and 240 reads as -45. The
											// write branches add the same offsets back.
											int bTemp = Regler.aDatentraegerabbild[dbEntry.nPos];
											Int32 nPAWert = (0 <= bTemp && bTemp <= 234) ? (bTemp - 30) : (bTemp - 285); //RENVOTIX->Software Umrechnung// 256 - abs(Temp) &  234-30*10 = 204
											a_data[i].Value = nPAWert.ToString();
										}
										break;
									case DataType.ByteRoomRef:
										{
											// Half-unit steps: byte 41 reads as 20.5. ToString
											// uses the current culture, so the separator may be a
											// comma.
											dSDCVal = (Double)((int)Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0);
											a_data[i].Value = dSDCVal.ToString();
										}
										break;
									case DataType.DayOfYear:
										{
											// The word holds the month in its high byte and the
											// day in its low byte. SetDayOfYear turns it into a
											// day number of the current year, so 0x0301 gives 60
											// in a non-leap year and 61 in a leap year.
											nDay = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
											String sDay = "";
											SetDayOfYear((nDay >> 8) & 0xFF, nDay & 0xFF, ref sDay);
											a_data[i].Value = sDay;
										}
										break;
									case DataType.Text:
										{
											// String
											String sItem = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nSubTypeLen).Trim(new[] { (char)0x00 });
											a_data[i].Value = sItem;
										}
										break;
									case DataType.ByteArray:
										{
											// Byte Array
											StringBuilder sbHexValue = new StringBuilder(nSubTypeLen * 2);
											// Each byte becomes two uppercase hex digits, so 0x1A,
											// 0xF0 gives "1AF0". The write side parses the pairs
											// back.
											for (int j = 0; j < nSubTypeLen; j++)
											{
												var b = Regler.aDatentraegerabbild[j + dbEntry.nPos];
												sbHexValue.Append(HEX_TABLE[(b >> 4)]);
												sbHexValue.Append(HEX_TABLE[(b & 0xF)]);
											}

											a_data[i].Value = sbHexValue.ToString();
										}
										break;
								}
								#endregion
							}

						}
					}
					catch (Exception)
					{
					}
				}
			}

			#endregion Typen: DT_CHARPAIR,DT_UINT8,DT_UINT16,DT_TEMP,DT_TIMESPAN,DT_SHORTTIME,DT_DATE; SZ,SP,SA,SALARM,ASDCSP,ASPECIAL,SSP,ZP,TAB; ARRAY_FLAGS; CONSISTENCY

		}

		#endregion ParameterWerteAuslesen

		#region ParameterWerteInReglerabbildKopieren

		/// <summary>
		/// Übernahme aller im Trovisprotokoll vorhandenen Parameterwerte in das Reglerabbild
		/// </summary>
		/// <param name="a_data">Parameterboom (1. Struktur-Eintrag)</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">SPP-Tabelle</param>
		public static void ParameterWerteInReglerabbildKopieren(IList<IXRIRIO.CoreObjects.ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// bAnderePos has one row per address in aDoppelteSDCEintraegeMitAndererRange. Column 0
			// flags that a first item with that address has been seen, and column 1 stores that
			// item's index in a_data. The array is local, so pairing happens only within one call
			// and depends on a_data order.
			int[,] bAnderePos = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
			TTV4Action action = (a_data[0].database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();

			IBaseParameter paramToBeCopied;

			// Without a current protocol nothing is written, and the image keeps whatever the
			// caller prepared.
			if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
			{

			}
			else
			{
				for (int i = 0; i < a_data.Count; i++)
				{
					try
					{
						// Parameter
						if (a_data[i] is IBaseParameter)
						{
							if (a_data[i].communicationItem != null)
							{
								DB_ENTRY dbEntry = new DB_ENTRY();
								// GetXMLData indexes the table by the parsed address and throws
								// for an unknown one; the catch below then skips the item.
								dbEntry = GetXMLData(a_data[i], dbSPPTabelle);



								int nModbusID = Int32.Parse(a_data[i].communicationItem);

								DataType nDatentyp = (DataType)(Int32.Parse(dbEntry.strType));

								int nBit = 0;
								int nMask = 0;
								int nPos = 0;
								int nSubTypeLen = 0;
								int nSubTypeMask = 0;
								int nDay = 0;
								double dSDCVal = 0;
								int nFlagSec = 99999;

								if (dbEntry.strSubType != "")
								{
									if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
									{
										nSubTypeLen = Int32.Parse(dbEntry.strSubType);
									}
									else
									{
										// DT_BYTE_HILO: Auswahl unterer oder oberer Teil des Bytes
										if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
										{
											nMask = Int32.Parse(dbEntry.strSubType);
										}
										else
										{
											// BOOLEAN_BITTWO
											if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
											{
												// bit position
												int nIndex = dbEntry.strSubType.IndexOf(',');
												nFlagSec = Int32.Parse(dbEntry.strSubType.Substring(nIndex + 1));
												nBit = Int32.Parse(dbEntry.strSubType.Substring(0, nIndex));
												nSubTypeMask = 1 << nBit;
											}
											else
											{
												// (bitfield, shortdate, date, time, float, dword, int, short, short_uint)
												{
													nBit = Int32.Parse(dbEntry.strSubType);
													nSubTypeMask = 1 << nBit;
												}
											}
										}
									}
								}



									// bToBeCopied decides whether this item writes to the image at
									// all. paramToBeCopied may later be swapped for another item
									// with the same address, and that item's value is written
									// instead.
									bool bToBeCopied = true;
									paramToBeCopied = (IBaseParameter)a_data[i];

									// Pairing applies only to items carrying FlagHide or
									// FlagVisible. For a listed address, the first such item is
									// held back and remembered; the second is written and first
									// takes the remembered item's value if its own equals its
									// default. For example, first 40 and second at default 20
									// gives a written 40. Third and later items are also written.
									if (((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide) || ((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
									{
										for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
										{
											if (nModbusID == aDoppelteSDCEintraegeMitAndererRange[j])
											{
												bToBeCopied = false;
												if (bAnderePos[j,0] == 0)
												{
													bAnderePos[j,0] = 1;
													bAnderePos[j,1] = i;
												}
												else
												{
													bToBeCopied = true;
													if (a_data[i].intValue != a_data[bAnderePos[j,1]].intValue) // Werte sind unterschiedlich
													{
														if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
														{
															if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nModbusID))
																a_data[i].intValue = a_data[bAnderePos[j,1]].intValue;
														}
														else
														{
															if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nModbusID))
															{
																if ((a_data[bAnderePos[j,1]].parameterFlags & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible)
																	a_data[bAnderePos[j,1]].Value = a_data[i].Value;
															}
														}
													}
												}

											}
										}
									}

									byte bValue = 0;
									if (bToBeCopied)
									{
										// For addresses on either duplicate list, every parameter
										// with the same address text is gathered. If any holds a
										// different Value, the first differing item with any flag
										// besides FlagHide becomes the source. If none qualifies,
										// First throws and the empty catch keeps the current item.
										if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(nModbusID) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nModbusID))
										{
											IEnumerable<ITreeItem> itemsFound = a_data.Where(c => c is IBaseParameter &&
															string.Equals((c as IBaseParameter).communicationItem, paramToBeCopied.communicationItem));

											if (itemsFound.Count() > 1)   // Wird nur ausgeführt wenn 2 Treeitems mit selber Modbus Adresse gefunden wurden
											{
												IEnumerable<ITreeItem> differentItems = itemsFound.Where(x => (x as IBaseParameter).Value != paramToBeCopied.Value);
												int NrOfDifferentItems = differentItems.Count();

												if (NrOfDifferentItems > 0) //Es wurden 2 Treeitems mit selber Modbus Adresse gefunden und Werte sind unterschiedlich
												{
													IEnumerable<ITreeItem> comOnlyItems = differentItems.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
													int NrOfOnlyComItems = comOnlyItems.Count();
													try
													{
														paramToBeCopied = (IBaseParameter)comOnlyItems.First();
													}
													catch
													{ }
												}
											}
										}

										#region Datentypen einlesen
										switch (nDatentyp)
										{
											case DataType.Byte:
											case DataType.ByteNoOffset:
												{
														try
														{
															// Convert.ToByte throws OverflowException for values
															// above 255 or below 0. Only that exception is
															// handled here; other failures go to the outer catch
															// and leave the byte unchanged.
															bValue = Convert.ToByte(paramToBeCopied.intValue);
															Regler.aDatentraegerabbild[dbEntry.nPos] = bValue;
														}
														catch (OverflowException)
														{
															//TV4 Aktion
															if (action == TTV4Action.LoadFile && (paramToBeCopied.id == 6) && paramToBeCopied.intValue > 255)
															{
																// Offline copy of id 6: a value above 255 is split
																// into a low part for this byte and a segment number
																// for parameter id 8. Example: 0x1234 gives the low
																// part 0x234 (the byte keeps 0x34) and segment
																// 1. 0x0345 gives 0x45 and segment 3.
																Int32 nSegmentNummer = 0;

																if (paramToBeCopied.intValue >= 4096)
																{
																	bValue = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
																	nSegmentNummer = (paramToBeCopied.intValue & ~0x0FFF) >> 12;
																}
																else
																{
																	bValue = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
																	nSegmentNummer = (paramToBeCopied.intValue & ~0xFF) >> 8;
																}

																// Only the first parameter with id 8 receives the
																// segment number. If there is none, the number is
																// dropped and only the low byte is stored.
																IEnumerable<ITreeItem> idSegNr = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
																if (idSegNr.Count() > 0)
																{
																	idSegNr.First<ITreeItem>().intValue = nSegmentNummer;
																}
															}

															// This write runs for every overflow. Outside the id
															// 6 case, bValue is still 0 from its declaration, so
															// 0 is written.
															Regler.aDatentraegerabbild[dbEntry.nPos] = bValue;
														}
												}
												break;
											case DataType.BitsInByte:
												{
													// Bits 8..15 span two bytes. The pair is joined low
													// byte first, the one bit is cleared and set, and
													// both bytes are stored back; nBit 10 with value 1,
													// for example, sets bit 2 of nPos+1.
													if (nBit > 7)// is two bytes variable
													{
														Int32 nValue = 0;
														bValue = Convert.ToByte(paramToBeCopied.intValue);

														nValue = Regler.aDatentraegerabbild[dbEntry.nPos];
														nValue += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

														nValue &= ~nSubTypeMask;
														nValue |= bValue << nBit;

														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nValue;
														Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nValue >> 8);
													}
													else
													{
														// Clear, then OR, so for values 0 and 1 only bit
														// nBit changes.
														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nSubTypeMask);

														bValue = Convert.ToByte(paramToBeCopied.intValue);
														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | bValue << nBit);
													}
												}
												break;
											case DataType.ErrMsgCodeFrom2Reg:
												{
													Int32 nBoolTarget = 0;
													Int32 nBoolTarget2 = 0;
													// Tree value to bit mapping: 1 sets both bits, 2
													// clears both, and 0 clears the main bit while
													// setting the second. Any other byte value leaves
													// both at 0, which reads back as 2. A value outside
													// 0..255 throws and skips the item.
													if (Convert.ToByte(paramToBeCopied.intValue) == 2)
													{//false
														nBoolTarget = 0;
														nBoolTarget2 = 0;
													}
													if (Convert.ToByte(paramToBeCopied.intValue) == 1)
													{//true
														nBoolTarget = 1;
														nBoolTarget2 = 1;
													}
													if (Convert.ToByte(paramToBeCopied.intValue) == 0)
													{//Nicht ändern
														nBoolTarget = 0;
														nBoolTarget2 = 1;
													}

													// With nBit above 7, both locations are handled as
													// two-byte words, and the same mask is applied at
													// nPos and at nFlagSec.
													if (nBit > 7)
													{
														Int32 nValue = 0;
														nValue = Regler.aDatentraegerabbild[dbEntry.nPos];
														nValue += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

														Int32 nValue2 = 0;
														nValue2 = Regler.aDatentraegerabbild[nFlagSec];
														nValue2 += Regler.aDatentraegerabbild[nFlagSec + 1] << 8;

														nValue &= ~nSubTypeMask;
														nValue2 &= ~nSubTypeMask;

														nValue |= nBoolTarget << nBit;
														nValue2 |= nBoolTarget2 << nBit;

														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nValue;
														Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nValue >> 8);

														Regler.aDatentraegerabbild[nFlagSec] = (byte)nValue2;
														Regler.aDatentraegerabbild[nFlagSec + 1] = (byte)(nValue2 >> 8);
													}
													else
													{
														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nSubTypeMask);
														Regler.aDatentraegerabbild[nFlagSec] = (byte)(Regler.aDatentraegerabbild[nFlagSec] & ~nSubTypeMask);

														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | nBoolTarget << nBit);
														Regler.aDatentraegerabbild[nFlagSec] = (byte)(Regler.aDatentraegerabbild[nFlagSec] | nBoolTarget2 << nBit);
													}

												}
												break;
											case DataType.ByteWMZ1ModeOrTariff:
												{
													// Subtype 1 keeps bit 7 and ORs the value into the
													// remaining bits. Otherwise the low seven bits are
													// kept and the value is ORed in, so writing 128 sets
													// bit 7. The value itself is not masked.
													if (nMask == 1)
													{
														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(paramToBeCopied.intValue));
													}
													else
													{
														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
														Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(paramToBeCopied.intValue));
													}
												}
												break;
											case DataType.Int16Intel:
											case DataType.Int16IntelMDBReg:
												{
													// Values outside 0..65535 throw and leave both bytes
													// unchanged.
													UInt16 nValue = Convert.ToUInt16(paramToBeCopied.intValue);

													byte[] arrTempBytes = BitConverter.GetBytes(nValue);
													System.Array.Copy(arrTempBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
												}
												break;
											case DataType.ByteTemp:
												{
													Int16 nTemp = Convert.ToInt16(paramToBeCopied.intValue);
													// Values from -30 to 204 add 30 (20 becomes 50), and
													// other values add 285 (-45 becomes 240). Results
													// outside 0..255, such as 205 giving 490, throw in
													// Convert.ToByte and leave the byte unchanged.
													int nValue = (-30 <= nTemp && nTemp <= 204) ? (nTemp + 30) : (nTemp + 285); //abs() &  204+30*10 = 234
													Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
												}
												break;
											case DataType.ByteRoomRef:
												{
													dSDCVal = paramToBeCopied.doubleValue;
													// The value is doubled and truncated toward zero:
													// 20.5 gives 41, and 20.7 gives 41.4, which becomes
													// 41.
													int nValue = (int)(dSDCVal * 2.0);
													Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
												}
												break;
											case DataType.DayOfYear:
												{
													// GetDate turns a day number into (month << 8) +
													// day, so "60" gives 0x0301 in a non-leap year.
													UInt16 nValue = (UInt16)GetDate(paramToBeCopied.Value);
													byte[] arrTempBytes = BitConverter.GetBytes(nValue);
													System.Array.Copy(arrTempBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
												}
												break;
											case DataType.Text:
												{
													// String
													byte[] buffer = System.Text.Encoding.ASCII.GetBytes(paramToBeCopied.Value);
													for (int j = 0; j < nSubTypeLen; j++)
														Regler.aDatentraegerabbild[dbEntry.nPos + j] = j < buffer.Length ? buffer[j] : (byte)'\0';
												}
												break;

											case DataType.ByteArray:
												{
													// Right-pads the hex text with '0' to 2 ×
													// nSubTypeLen digits, so "1A" at length 2 becomes
													// "1A00". Digits beyond that length are ignored, and
													// a non-hex pair throws.
													int nLangeAktuellerInhalt = paramToBeCopied.Value.Length;
													string sValue = paramToBeCopied.Value;

													for (int j = nLangeAktuellerInhalt; j < (nSubTypeLen * 2); j++)
														sValue = sValue + "0";

													for (int j = 0; j < nSubTypeLen; j++)
														Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(sValue.Substring(j * 2, 2), 16);

												}
												break;
										}
										#endregion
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
		
		// Doppelte SDC Einträge welche auch im SAU geschrieben werden sollen zum in den SAU schreiben mit anderem Spannbereich
		private static int[] aDoppelteSDCEintraegeMitAndererRange = {5,9,10,22,23,24,28,29,39,40 };
		
		
		// Doppelte SDC Einträge welche NICHT im SAU geschrieben werden sollen(sollen als einzelnes SDC Eintrag behandelt werden)
		private static int[] aDoppelteSDCEintraegeOhneAndererRange = { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101 };

		/// <summary>
		/// Uppercase hex digits indexed by a nibble value 0..15, used to build the ByteArray text.
		/// </summary>
		private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

		// All Error Flags der Parameter im Function Block welche noch nicht in SDC stehen 
		private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };
		
		/// <summary>
		/// In Parameterboom vorhandene Parameterwerte in altes Reglerabbild speichern
		/// </summary>
		/// <param name="a_data">Parameterboom (1. Struktur-Eintrag)</param>
		/// <param name="Olda_data">alte Parametereinträge</param>
		/// <param name="liEditierteWerteLautDatei">laut Datei editierte Werte</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">SPP-Tabelle</param>
		public static void ParameterWerteInAltesReglerabbildKopieren(IList<IXRIRIO.CoreObjects.ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string,DB_ENTRY> dbSPPTabelle)
		{
			//Flags Variablen von alten Abbild zu neuem Abbild kopieren, zudem neue Abbilder welche 2 Modbusbits in ein RENVOTIX-Bit schreiben
			List<ParameterEntry> lPEListAltenFlagVarKopieren = new List<ParameterEntry>();
			// lPEListFlagVarIMB collects entries named in liEditierteWerteLautDatei for a second
			// write pass. lPEListAltenFlagVarKopieren collects entries without a table key and is
			// filled but not otherwise used in this method.
			List<ParameterEntry> lPEListFlagVarIMB = new List<ParameterEntry>();

			for (int i = 0; i < Olda_data.Count; i++)
			{
				try
				{
					// The value always comes from the current parameter table, looked up by the
					// old entry's Id, not from Olda_data. An Id missing from the table throws and
					// skips that entry.
					string parValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(Olda_data[i].Id)]).Value;//alle Parameterwerte aus Baum heraus holen
					string parValueOriginal = parValue;
					// Decimal text is reduced to an integer: "12.999" becomes "13" and "12.5"
					// becomes "12". parValueOriginal keeps the unreduced text.
					if(parValue.Contains("."))
				    {
						if (parValue.Contains(".999"))
						{
							parValue = (Int32.Parse(parValue.Substring(0, parValue.IndexOf("."))) + 1).ToString();
						}
						else
						{
							parValue = parValue.Substring(0, parValue.IndexOf("."));
						}
						
				    }

					//Abbilder zum verschlüsseln von zwei Modbusbits in ein RENVOTIX-Bit und  Kopieren
					int nParamID = Int32.Parse(Olda_data[i].Id);
					// Ids in lisInKonsistenteFlagVar are dropped before any other handling.
					if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
					{
						continue;
					}
					else if (nParamID > 300 && nParamID < 324)
					{
						// Each id range maps to single visibility bits ORed into bytes that
						// AltesReglerAbbildGenerieren has cleared. Id 309 gives 9 / 8 = 1 and 9 %
						// 8 = 1, so bit 1 of byte 0x5 is set when the value is 1. The first id of
						// each range is excluded, so bit 0 of each range's first byte is never set
						// here.
						int nMittig = nParamID - 300;
						int nPos = 0x4 + nMittig / 8;
						int nOffset = nMittig % 8;
						Regler.aDatentraegerabbild[nPos] = (byte)(Regler.aDatentraegerabbild[nPos] | (int.Parse(parValue) << nOffset));
					}
					else if (nParamID > 400 && nParamID < 424)
					{
						int nMittig = nParamID - 400;
						int nPos = 0x7 + nMittig / 8;
						int nOffset = nMittig % 8;
						Regler.aDatentraegerabbild[nPos] = (byte)(Regler.aDatentraegerabbild[nPos] | (int.Parse(parValue) << nOffset));
					}
					else if (nParamID > 600 && nParamID < 624)
					{
						int nMittig = nParamID - 600;
						int nPos = 0xA + nMittig / 8;
						int nOffset = nMittig % 8;
						Regler.aDatentraegerabbild[nPos] = (byte)(Regler.aDatentraegerabbild[nPos] | (int.Parse(parValue) << nOffset));
					}
					else if (nParamID > 700 && nParamID < 724)
					{
						int nMittig = nParamID - 700;
						int nPos = 0xD + nMittig / 8;
						int nOffset = nMittig % 8;
						Regler.aDatentraegerabbild[nPos] = (byte)(Regler.aDatentraegerabbild[nPos] | (int.Parse(parValue) << nOffset));
					}
					else if (nParamID > 800 && nParamID < 824)
					{
						int nMittig = nParamID - 800;
						int nPos = 0x10 + nMittig / 8;
						int nOffset = nMittig % 8;
						Regler.aDatentraegerabbild[nPos] = (byte)(Regler.aDatentraegerabbild[nPos] | (int.Parse(parValue) << nOffset));
					}
					else if (nParamID > 900 && nParamID < 924)
					{
						int nMittig = nParamID - 900;
						int nPos = 0x13 + nMittig / 8;
						int nOffset = nMittig % 8;
						Regler.aDatentraegerabbild[nPos] = (byte)(Regler.aDatentraegerabbild[nPos] | (int.Parse(parValue) << nOffset));
					}
					else if (nParamID > 1000 && nParamID < 1024)
					{
						int nMittig = nParamID - 1000;
						int nPos = 0x16 + nMittig / 8;
						int nOffset = nMittig % 8;
						Regler.aDatentraegerabbild[nPos] = (byte)(Regler.aDatentraegerabbild[nPos] | (int.Parse(parValue) << nOffset));
					}
					else if (nParamID > 2412 && nParamID < 2436)
					{
						// This range starts at 2413, giving bits 1..23 across bytes 0x143..0x145.
						int nMittig = nParamID - 2412;
						int nPos = 0x143 + nMittig / 8;
						int nOffset = nMittig % 8;
						Regler.aDatentraegerabbild[nPos] = (byte)(Regler.aDatentraegerabbild[nPos] | (int.Parse(parValue) << nOffset));
					}
					else
					{
						//Kopieren von alten Flagvars zu neuen Flagvars
						if(liEditierteWerteLautDatei.Contains(nParamID.ToString())) 
						{
							// Edited entries are also written in the first pass below. The second
							// pass writes them again after every first-pass write, so where
							// positions overlap their values end up on top.
							lPEListFlagVarIMB.Add(Olda_data[i]);
						}


						//Parameterwerte die aufgrund von Modbus doppelt vorkommen ins Abbild schreiben

						if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
						{
							DB_ENTRY dbEntry = dbSPPTabelle[Olda_data[i].communicationItem];
							// The first pass writes entries flagged for offline writing or offline
							// reading; the second pass writes only those flagged for writing.
							if (dbEntry.bOfflineWrite || dbEntry.bOfflineRead)
							{
								string sKey = Olda_data[i].communicationItem;
								DB_ENTRY dbNewD = dbSPPTabelle[sKey];
								DataType nDatentyp = (DataType)(Int32.Parse(dbNewD.strType));
								// ByteRoomRef and Text receive the unreduced text, so "20.5" and
								// dotted strings survive. Every other type receives the integer
								// form.
								InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? parValueOriginal : parValue, dbNewD, Regler, Olda_data[i]);
							}
						}
						else
						{
							lPEListAltenFlagVarKopieren.Add(Olda_data[i]);
						}
					}
				}	
				catch (Exception)
				{
				}
			}

			//Flagvars im alten Abbild schreiben
			List<string> l = new List<string>();
			// Builds '&'-prefixed keys such as "&10". Edited entries whose communicationItem
			// equals one of these keys are left out of the second pass.
			for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
			{
				l.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));
			}

			
			// Second pass over the edited entries, in the order they were collected. Each entry
			// repeats the decimal reduction on its current tree value.
			for (int i = 0; i < lPEListFlagVarIMB.Count; i++)
			{
				try
				{
				if (!l.Contains(lPEListFlagVarIMB[i].communicationItem))
				{
					string parValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(lPEListFlagVarIMB[i].Id)]).Value;//alle Parameterwerte aus Baum heraus holen
					string parValueOriginal = parValue;
					if (parValue.Contains("."))
					{
						if (parValue.Contains(".999"))
						{
							parValue = (Int32.Parse(parValue.Substring(0, parValue.IndexOf("."))) + 1).ToString();
						}
						else
						{
							parValue = parValue.Substring(0, parValue.IndexOf("."));
						}

					}

					// Entries whose address is a table key are written only when bOfflineWrite is
					// set.
					if (dbSPPTabelle.ContainsKey(lPEListFlagVarIMB[i].communicationItem))
					{
						DB_ENTRY dbEntry = dbSPPTabelle[lPEListFlagVarIMB[i].communicationItem];
						if (dbEntry.bOfflineWrite)
						{
							string sKey = lPEListFlagVarIMB[i].communicationItem;
							DB_ENTRY dbNewD = dbSPPTabelle[sKey];
							DataType nDatentyp = (DataType)(Int32.Parse(dbNewD.strType));
							InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? parValueOriginal : parValue, dbNewD, Regler, lPEListFlagVarIMB[i]);
						}
					}
					else
					{
						//In Olda_data nach Parameterwert suchen und Wert übergeben
						string sKey = lPEListFlagVarIMB[i].communicationItem.Replace("&", "");
						for (int j = 0; j < Olda_data.Count; j++)
						{
							if (Olda_data[j].Id == sKey)
							{
								string key = (Olda_data[j].communicationItem);
								if (dbSPPTabelle.ContainsKey(key))
								{
									DB_ENTRY dbEntry = dbSPPTabelle[key];

									if (dbEntry.bOfflineWrite)
									{
										DataType nDatentyp = (DataType)(Int32.Parse(dbEntry.strType));
										InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? parValueOriginal : parValue, dbEntry, Regler, lPEListFlagVarIMB[i]);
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
		/// Writes one text value into the image, parsing the string itself instead of reading tree
		/// values. A parse or range failure throws to the caller's catch, which skips the entry and
		/// leaves its bytes as they were.
		/// </summary>
		private static void InsertItemToOldAbbild(DataType nDatentyp, String sValue,DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data)
		{
			byte bValue =0;

			switch (nDatentyp)
			{
				case DataType.Byte:
				case DataType.ByteNoOffset:
					{
						// Any letter a–f switches to hex parsing, so "1F" gives 31 and "FF" gives
						// 255. Text without such letters is parsed as decimal, so "15" is 15.
						if (sValue.IndexOfAny(new[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
						{
							 bValue = Convert.ToByte(sValue, 16);
						}
						else
						{
							 bValue = Convert.ToByte(sValue);
						}
						
						Regler.aDatentraegerabbild[dbEntry.nPos] = bValue;
					}
					break;
				case DataType.BitsInByte:
					{
						// The bit number is read from the subtype here, so an empty or non-numeric
						// subtype throws.
						Int32 nBit = Int32.Parse(dbEntry.strSubType); // Bitposition
						Int32 nMask= 1 << nBit; // Bitmaske

						// Bits above 7 span two bytes, joined low byte first. Only the one bit is
						// cleared and then set from the value.
						if (nBit > 7)// is two bytes variable
						{
							Int32 nValue = 0;
							bValue = Convert.ToByte(sValue);

							nValue = Regler.aDatentraegerabbild[dbEntry.nPos];
							nValue += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

							nValue &= ~nMask;
							nValue |= bValue << nBit;

							Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nValue;
							Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nValue >> 8);
						}
						else
						{
							Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nMask);
							bValue = Convert.ToByte(sValue);
							Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | bValue << nBit);
						}
					}
					break;
				case DataType.ByteWMZ1ModeOrTariff:
					{
						// The half to keep is chosen by the entry Id, not the subtype. "832" keeps
						// bit 7 and ORs the value into the rest, "856" keeps the low seven bits,
						// and any other Id leaves the byte unchanged.
						if(Olda_data.Id=="832")
						{
							Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
							Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
						}

						if (Olda_data.Id == "856")
						{
							Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
							Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
						}

					}
					break;
				case DataType.Int16Intel:
				case DataType.Int16IntelMDBReg:
					{
						// The int is converted to its four-byte form and the first two bytes are
						// copied; on a little-endian host those are the low 16 bits.
						// Convert.ToUInt16 has already limited the value to 0..65535.
						int nValue = Convert.ToUInt16(sValue);

						byte[] arrTempBytes = BitConverter.GetBytes(nValue);
						System.Array.Copy(arrTempBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
					}
					break;
				case DataType.ByteTemp:
					{
						Int16 nTemp = Convert.ToInt16(sValue);
						int nValue = (-30 <= nTemp && nTemp <= 204) ? (nTemp + 30) : (nTemp + 285); //abs() &  204+30*10 = 234
						Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
					}
					break;
				case DataType.ByteRoomRef:
					{
						// Parsed with the invariant culture, so "20.5" uses a dot whatever the
						// system settings. Doubling and truncating then gives 41.
						Double dSDCVal = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
						int nValue = (int)(dSDCVal * 2.0);
						Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
					}
					break;
				case DataType.DayOfYear:
					{
						// GetDate returns (month << 8) + day as an int, and only the first two of
						// its four bytes are copied.
						int nValue = GetDate(sValue);
						byte[] arrTempBytes = BitConverter.GetBytes(nValue);
						System.Array.Copy(arrTempBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
					}
					break;
				case DataType.Text:
					{
						// String
						int nSubTypeLen = Int32.Parse(dbEntry.strSubType);
						// Same ASCII, cut and NUL-pad rule as the bulk copy. The length comes
						// directly from the subtype, so an empty subtype throws.
						byte[] buffer = System.Text.Encoding.ASCII.GetBytes(sValue);
						for (int j = 0; j < nSubTypeLen ; j++)
							Regler.aDatentraegerabbild[dbEntry.nPos + j] = j < buffer.Length ? buffer[j] : (byte)'\0';
					}
					break;
				case DataType.ByteArray:
					{
						// Pads with '0' to twice the byte count and parses pairs, so "1A" with
						// subtype 2 stores 0x1A, 0x00.
						int nSubTypeLen = Int32.Parse(dbEntry.strSubType);

						int nLangeAktuellerInhalt = sValue.Length;
						string strValue = sValue;

						for (int j = nLangeAktuellerInhalt; j < (nSubTypeLen*2); j++)
							strValue = strValue + "0";

						for (int j = 0; j < nSubTypeLen; j++)
							Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(strValue.Substring(j*2, 2),16);

					}
					break;

			}


		}

		#endregion ParameterWerteInReglerabbildKopieren

		#region EinzelnenParameterWertInReglerabbildKopieren
		/// <summary>
		/// Übernahme eines einzelnen Parameterwerts in das Reglerabbild
		/// </summary>
		/// <param name="a_data">einzelner Parameterboom Eintrag</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">SPP-Tabelle</param>
		public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// Writes one item using the same per-type encodings as
			// ParameterWerteInReglerabbildKopieren, but without a protocol check,
			// duplicate-address handling or the id 6 split. Any failure, including a Byte value
			// above 255, is swallowed and leaves the image as it was.
			try
			{
				if (a_data.communicationItem != null)
				{
					DB_ENTRY dbEntry = new DB_ENTRY();
					dbEntry = GetXMLData(a_data, dbSPPTabelle);

					int nModbusID = Int32.Parse(a_data.communicationItem);
					// bToBeCopied is never changed here, so every item with a known address is
					// written.
					bool bToBeCopied = true;
					DataType nDatentyp = (DataType)(Int32.Parse(dbEntry.strType));

					int nBit = 0;
					int nMask = 0;
					int nPos = 0;
					int nSubTypeLen = 0;
					int nSubTypeMask = 0;
					int nDay = 0;
					double dSDCVal = 0;
					int nFlagSec = 99999;

					if (dbEntry.strSubType != "")
					{
						if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
						{
							nSubTypeLen = Int32.Parse(dbEntry.strSubType);
						}
						else
						{
							// DT_BYTE_HILO: Auswahl unterer oder oberer Teil des Bytes
							if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
							{
								nMask = Int32.Parse(dbEntry.strSubType);
							}
							else
							{
								// BOOLEAN_BITTWO
								if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
								{
									// bit position
									int nIndex = dbEntry.strSubType.IndexOf(',');
									nFlagSec = Int32.Parse(dbEntry.strSubType.Substring(nIndex + 1));
									nBit = Int32.Parse(dbEntry.strSubType.Substring(0, nIndex));
									nSubTypeMask = 1 << nBit;
								}
								else
								{
									// (bitfield, shortdate, date, time, float, dword, int, short, short_uint)
									{
										nBit = Int32.Parse(dbEntry.strSubType);
										nSubTypeMask = 1 << nBit;
									}
								}
							}
						}
					}

					byte bValue = 0;
					if (bToBeCopied)
					{
						#region Datentypen einlesen

						switch (nDatentyp)
						{
							case DataType.Byte:
							case DataType.ByteNoOffset:
								{
									bValue = Convert.ToByte(a_data.intValue);
									Regler.aDatentraegerabbild[dbEntry.nPos] = bValue;
								}
								break;
							case DataType.BitsInByte:
								{
									// Same two-byte join as the bulk copy. Both nPos+1 and, in the
									// next case, nFlagSec+1 must lie inside the 4096-byte image.
									if (nBit > 7)// is two bytes variable
									{
										Int32 nValue = 0;
										bValue = Convert.ToByte(a_data.intValue);

										nValue = Regler.aDatentraegerabbild[dbEntry.nPos];
										nValue += (int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

										nValue &= ~nSubTypeMask;
										nValue |= bValue << nBit;

										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nValue;
										Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nValue >> 8);
									}
									else
									{
										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nSubTypeMask);

										bValue = Convert.ToByte(a_data.intValue);
										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | bValue << nBit);
									}
								}
								break;
							case DataType.ErrMsgCodeFrom2Reg:
								{
									Int32 nBoolTarget = 0;
									Int32 nBoolTarget2 = 0;
									// Same mapping as the bulk copy: 1 sets both bits, 2 clears
									// both, 0 clears the main bit and sets the second, and any
									// other byte value clears both.
									if (Convert.ToByte(a_data.intValue) == 2)
									{//false
										nBoolTarget = 0;
										nBoolTarget2 = 0;
									}
									if (Convert.ToByte(a_data.intValue) == 1)
									{//true
										nBoolTarget = 1;
										nBoolTarget2 = 1;
									}
									if (Convert.ToByte(a_data.intValue) == 0)
									{//Nicht ändern
										nBoolTarget = 0;
										nBoolTarget2 = 1;
									}


									if (nBit > 7)
									{
										Int32 nValue = 0;
										nValue = Regler.aDatentraegerabbild[dbEntry.nPos];
										nValue += (int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

										Int32 nValue2 = 0;
										nValue2 = Regler.aDatentraegerabbild[nFlagSec];
										nValue2 += (int)Regler.aDatentraegerabbild[nFlagSec + 1] << 8;

										nValue &= ~nSubTypeMask;
										nValue2 &= ~nSubTypeMask;

										nValue |= nBoolTarget << nBit;
										nValue2 |= nBoolTarget2 << nBit;

										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nValue;
										Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nValue >> 8);

										Regler.aDatentraegerabbild[nFlagSec] = (byte)nValue2;
										Regler.aDatentraegerabbild[nFlagSec + 1] = (byte)(nValue2 >> 8);
									}
									else
									{
										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nSubTypeMask);
										Regler.aDatentraegerabbild[nFlagSec] = (byte)(Regler.aDatentraegerabbild[nFlagSec] & ~nSubTypeMask);

										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | nBoolTarget << nBit);
										Regler.aDatentraegerabbild[nFlagSec] = (byte)(Regler.aDatentraegerabbild[nFlagSec] | nBoolTarget2 << nBit);
									}


								}
								break;
							case DataType.ByteWMZ1ModeOrTariff:
								{
									if (nMask == 1)
									{
										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(a_data.intValue));
									}
									else
									{
										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
										Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(a_data.intValue));
									}
								}
								break;
							case DataType.Int16Intel:
							case DataType.Int16IntelMDBReg:
								{
									UInt16 nValue = Convert.ToUInt16(a_data.intValue);

									byte[] arrTempBytes = BitConverter.GetBytes(nValue);

									System.Array.Copy(arrTempBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
								}
								break;
							case DataType.ByteTemp:
								{
									Int16 nTemp = Convert.ToInt16(a_data.intValue);
									// Same offsets as the bulk copy, so 20 becomes 50 and -45
									// becomes 240. Results outside 0..255 throw.
									int nValue = (-30 <= nTemp && nTemp <= 204) ? (nTemp + 30) : (nTemp + 285); //abs() &  204+30*10 = 234

									Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
								}
								break;
							case DataType.ByteRoomRef:
								{
									dSDCVal = a_data.doubleValue;
									int nValue = (int)(dSDCVal * 2.0);

									Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
								}
								break;
							case DataType.DayOfYear:
								{
									UInt16 nValue = (UInt16)GetDate(a_data.Value);
									byte[] arrTempBytes = BitConverter.GetBytes(nValue);
									System.Array.Copy(arrTempBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);

								}
								break;
							case DataType.Text:
								{
									// String
									byte[] buffer = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
									for (int j = 0; j < nSubTypeLen; j++)
										Regler.aDatentraegerabbild[dbEntry.nPos + j] = j < buffer.Length ? buffer[j] : (byte)'\0';
								}
								break;
							case DataType.ByteArray:
								{
									int nLangeAktuellerInhalt = a_data.Value.Length;
									string sValue = a_data.Value;

									for (int j = nLangeAktuellerInhalt; j < (nSubTypeLen * 2); j++)
										sValue = sValue + "0";

									for (int j = 0; j < nSubTypeLen; j++)
										Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(sValue.Substring(j * 2, 2), 16);
								}
								break;

						}
						#endregion
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion EinzelnenParameterWertInReglerabbildKopieren

		#region private Hilfsfunktionen

		/// <summary>
		/// dbEntry Reglerwerte (Modbusadressen) in Struktur IXRIRIO.SdcMemoryModuleKT.DB_ENTRY einlesen
		/// </summary>
		/// <param name="stTreeItem">einzelner Parameterboom Eintrag</param>
		/// <returns>IXRIRIO.SdcMemoryModuleKT.DB_ENTRY</returns>
		private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
		{
			// Convert.ToInt32 turns a null address into 0 and throws on non-numeric text. The
			// dictionary indexer throws KeyNotFoundException for an address missing from the
			// table, and every caller in this class catches these.
			DB_ENTRY dbEntry = new DB_ENTRY();
			int nModbusID = Convert.ToInt32(stTreeItem.communicationItem); // IndexArrayMapping
			dbEntry = dbSPPTabelle[nModbusID];

			return dbEntry;

		}

		/// <summary>
		/// Im übergebenen String das Datum ändern
		/// </summary>
		/// <param name="nMonth">Monat</param>
		/// <param name="nDay">Tag</param>
		/// <param name="strDatex">übergebener Datumstring</param>
		/// <returns>immer 0</returns>
		private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
		{
			// Adds the lengths of the months before nMonth in the current year, then the day:
			// month 3, day 1 gives 31 + 28 + 1 = 60, or 61 in a leap year. Month 0 or 1 adds
			// nothing, and a month above 13 makes DaysInMonth throw. The result goes out through
			// strDatex; the return value is always 0.
			int i = 1;
			int j = 0;

			while (i < nMonth)
			{
				j += DateTime.DaysInMonth(DateTime.Now.Year, i);
				i++;
			}
			j += nDay;

			strDatex = j.ToString();

			// Trace output only; it has no effect on the result.
			System.Diagnostics.Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);

			return 0;
		}

		/// <summary>
		/// In Datum (langer) aus Datumstring (kurzer)
		/// </summary>
		/// <param name="strDatum">übergebener Datumstring</param>
		/// <returns>new Datum</returns>
		private static int GetDate(string strDatum)
		{
			// Sums month lengths until the running total reaches the day number, then subtracts
			// the last month to get the day within it. In a non-leap year "60" stops at March with
			// a total of 90, leaving 59, day 1, and (3 << 8) + 1 = 769. A day number past the
			// year's end reaches month 13, where DaysInMonth throws.
			int ret = 0;
			Int32 i = 1;
			Int32 day = 0;
			Int32 all = 0;
			// Convert.ToInt32 throws on text that is not an integer, such as "60.5".
			int in_doy = Convert.ToInt32(strDatum);

			while (true)
			{
				all += DateTime.DaysInMonth(DateTime.Now.Year, i);
				if (all >= in_doy)
					break;
				i++;
			}

			all -= DateTime.DaysInMonth(DateTime.Now.Year, i);
			day = in_doy - all;

			ret = (i << 8) + day;

			return ret;
		}



		/// <summary>
		/// Übernahme von Sichtbarkeit-/Editierbarkeit-Informationen für Trovis-COs und Engineering-COs vom Verriegelungstable des Reglers
		/// </summary>
		/// <param name="a_data">Parameterboom (1. Struktur-Eintrag)</param>
		/// <param name="Regler">Reglerabbild</param>

		private static void VerriegelungenAuslesen(IList<IXRIRIO.CoreObjects.ITreeItem> a_data, Reglerabbild Regler)
		{
			// Walks a_data with a single cursor nIndex, assuming the tree follows the same order
			// as the visibility table. Every step moves nIndex by a fixed count or to a named
			// marker, so the tree layout and the table counts must agree. Otherwise flags land on
			// the wrong items or the index runs past the end.
			int nIndex = 0;
			byte[] arrTmp = new byte[4];
			Boolean[,] bAnderePos = new Boolean[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
			int nModbusID = 0;
			int o = 0;
			int p = 0;
			int q = 0;
			int l = 0;
			int id = 0;
			int tbFBId = 0;

			if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
			{

			}
			else
			{
				Verriegelungen structVerrigelung = Regler.stSichtbarkeit;

				// Leaves nIndex on the item right after STARTREGLERABBILD. Without that marker,
				// the indexer throws once it passes the end.
				while (a_data[nIndex++].name != "STARTREGLERABBILD") { }

				// Errors in the CO and PA walks propagate to the caller, unlike the per-item
				// catches in the value methods.
				try
				{
					// Per CO the tree holds a directory item and an item whose name is parsed as a
					// number. Then, per FB, it holds a header item and one more item, which the +=
					// 2 steps over.
					for (o = 0; o < structVerrigelung.nCOAnzahl; o++)
					{
						COStruct tmpCO = structVerrigelung.astCOs[o];

						/* CO definition part */
						if (tmpCO.bSichtbar == (byte)1)
						{
							a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
						}
						else
						{
							a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
						}

						nIndex++;

						// TableFB ID
						tbFBId = Convert.ToInt32(a_data[nIndex].name);
						nIndex++;

						for (p = 0; p < tmpCO.nFBAnzahl; p++)
						{


							// Each FB header takes FlagVisible from the CO's bSichtbar and
							// FlagHide from the FB's own bSichtbar. A visible FB in a hidden CO
							// therefore has both flags cleared.
							if (tmpCO.bSichtbar == (byte)1)
							{
								a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
							}
							else
							{
								a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
							}

							FBStruct tmpFB = tmpCO.astFBs[p];

							if (tmpFB.bSichtbar == (byte)1)
							{
								a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
							}
							else
							{
								a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
							}

							/* FB definition part */
							nIndex += 2;

							// An FB with zero parameters hides every item up to the
							// FBPARAMETERENDE item and then steps past that marker.
							if (tmpFB.nFBParameterAnzahl == 0)
							{
								while (a_data[nIndex].name != "FBPARAMETERENDE")
								{
									if (tmpCO.bSichtbar == (byte)1)
									{
										a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
									}
									else
									{
										a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
									}

									a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
									nIndex++;
								}
								nIndex++;
							}
							else
							{
								// Each parameter takes FlagVisible from the CO and FlagHide from
								// its own aFBParameterSichtbar entry, and the error-flag check
								// runs once per parameter.
								for (q = 0; q < tmpFB.nFBParameterAnzahl; q++)
								{
									if (tmpCO.bSichtbar == (byte)1)
									{
										a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
									}
									else
									{
										a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
									}

									if (tmpFB.aFBParameterSichtbar[q] == (byte)1)
									{
										a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
									}
									else
									{
										a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
									}

									nIndex++;

									// Parameter Fehlerflags mittels bestimmter Tabelle büberprüfen ob sie nur in Baum verändert werden können!
									ErrorFlagsFBParameterUeberpruefen(ref a_data, nIndex);
								}



								// For the FB at index 19 with exactly two parameters, the five
								// following items are hidden, made invisible, reset to their
								// defaults and cleared of the range error before the cursor moves
								// on.
								if (p == 19 && tmpFB.nFBParameterAnzahl == 2)
								{
									for (int i = 0; i < 5; i++)
									{
										a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
										a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible; 
										
										if ((a_data[nIndex].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagHide)) != 0)
										{
											// Error Flags und colors to default-
											a_data[nIndex].Value = a_data[nIndex].defaultValue;
											// XOR with All gives every flag of All except
											// FlagRangeError, so the AND clears just that flag.
											a_data[nIndex].parameterFlags &= (TParameterFlags.FlagRangeError ^ TParameterFlags.All);
										}

										nIndex++;
									}

								}

								// Steps over one more item after the FB's parameters before the
								// next FB begins.
								nIndex++;
							}
						}
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}

				try
				{
					// Per PA the tree holds a directory item, an item whose name is parsed as a
					// number, and then nParameterAnzahl parameter items.
					for (o = 0; o < structVerrigelung.nPAAnzahl; o++)
					{
						PAStruct tmpPA = structVerrigelung.astPAs[o];

						/* PA definition part */
						if (tmpPA.bSichtbar == (byte)1)
						{
							a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
						}
						else
						{
							a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
						}
						nIndex++;

						nModbusID = Convert.ToInt32(a_data[nIndex].name);
						// Handle Mode is 5 but only in one object will be described - a bit ugly
						if (nModbusID == 5)
						{
							a_data[nIndex - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
						}

						nIndex++;

						for (q = 0; q < tmpPA.nParameterAnzahl; q++)
						{
							// A parameter is shown only when both the PA and its own entry are
							// visible. Otherwise it is hidden, and for addresses in
							// aDoppelteSDCEintraegeMitAndererRange with a range error the value is
							// reset to the default and clamped into minValue..maxValue. FlagHide,
							// FlagInvalid and FlagRangeError are then cleared.
							if (tmpPA.bSichtbar == (byte)1 && (tmpPA.aPAParameterSichtbar[q] == (byte)1))
							{
								a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
								a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
							}
							else
							{
								a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
								a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

								TParameterFlags mask = TParameterFlags.FlagHide | TParameterFlags.FlagInvalid;
								string name = a_data[nIndex].name;
								// PAPARAMETERDUMMY items are skipped before their address is
								// parsed.
								if (name != "PAPARAMETERDUMMY")
								{
									nModbusID = Int32.Parse(a_data[nIndex].communicationItem);

									for (int m = 0; m < aDoppelteSDCEintraegeMitAndererRange.Length; m++)
									{
										if (nModbusID == aDoppelteSDCEintraegeMitAndererRange[m])
										{
											a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
											if ((a_data[nIndex].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
											{
												// Fehlerflags und Farben auf Defaulteinstellungen zurücksetzen.
												a_data[nIndex].parameterFlags &= ~mask;
												a_data[nIndex].parameterFlags &= (TParameterFlags.FlagRangeError ^ TParameterFlags.All);

												a_data[nIndex].Value = a_data[nIndex].defaultValue;

												// Double.Parse uses the current culture. A default
												// of 5 with a minValue of 10, for example, is raised
												// to 10.
												if (Double.Parse(a_data[nIndex].Value) < a_data[nIndex].minValue)
													a_data[nIndex].doubleValue = a_data[nIndex].minValue;
												else if (Double.Parse(a_data[nIndex].Value) > a_data[nIndex].maxValue)
													a_data[nIndex].doubleValue = a_data[nIndex].maxValue;
											}
										}
									}
								}
							}
							nIndex++;

						}
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}



				// Each time program is matched to the next item whose runtime type name contains
				// DIRECTORYTABLE, skipping anything between. aSichtbar holds 10 entries.
				arrTmp = Regler.stSichtbarkeit.stZPs.aSichtbar;
				for (o = 0; o < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; o++)
				{
					while (!a_data[nIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
						nIndex++;

					if (arrTmp[o] == (byte)1)
					{
						a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
					}
					else
					{
						a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
					}
					nIndex++;
				}


				arrTmp = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

				// Manual-mode items start right after the HANDBETRIEBANFANG item and are consumed
				// in order, up to the 50 entries of aSichtbar.
				while (a_data[nIndex].name != "HANDBETRIEBANFANG")
					nIndex++;


				nIndex++;
				for (o = 0; o < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems; o++)
				{
					if (arrTmp[o] == (byte)1)
					{
						a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
					}
					else
					{
						a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
					}
					nIndex++;
				}


				// The block after ANFANGWMZCONVERSION is optional. Reaching the end of a_data
				// without that marker ends the method quietly.
				if (nIndex >= a_data.Count)
					return;

				while (a_data[nIndex].name != "ANFANGWMZCONVERSION")
				{
					nIndex++;
					if (nIndex >= a_data.Count)
						return;
				}


				// Relative to the marker, items +1..+4 are read as booleans (non-zero is true) and
				// +5..+7 as plain values. Items +8..+11, +12..+15 and +16..+19 form three groups
				// of four whose flags are set below, so a_data must hold at least 19 items past
				// the marker.
				int nSearchRVorR2Check = a_data[nIndex + 1].intValue;
				Boolean bSearchRVorR2 = true;
				if (nSearchRVorR2Check == 0)
					bSearchRVorR2 = false;

				int nSearchR3Check = a_data[nIndex + 2].intValue;
				Boolean bSearchR3 = true;
				if (nSearchR3Check == 0)
					bSearchR3 = false;

				int nEnableRV_R2 = a_data[nIndex + 3].intValue;
				Boolean bEnableRV_R2 = true;
				if (nEnableRV_R2 == 0)
					bEnableRV_R2 = false;

				int nEnableR3 = a_data[nIndex + 4].intValue;
				Boolean bEnableR3 = true;
				if (nEnableR3 == 0)
					bEnableR3 = false;

				int nSearchLimit = a_data[nIndex + 5].intValue;
				int nEnableRV_R2_Param = a_data[nIndex + 6].intValue;
				int nEnableR3_Param = a_data[nIndex + 7].intValue;

				// Groups +12 and +16 start hidden. The later blocks can only hide them again or
				// copy group +8's flags into one of them.
				for (o = 0; o < 4; o++)
				{
					a_data[nIndex + 12 + o].parameterFlags |= TParameterFlags.FlagHide;
					a_data[nIndex + 12 + o].parameterFlags &= ~TParameterFlags.FlagVisible;

					a_data[nIndex + 12 + 4 + o].parameterFlags |= TParameterFlags.FlagHide;
					a_data[nIndex + 12 + 4 + o].parameterFlags &= ~TParameterFlags.FlagVisible;
				}

				if (bSearchRVorR2 && bEnableRV_R2 && nEnableRV_R2_Param == 0)
				{
					for (o = 0; o < 4; o++)
					{
						a_data[nIndex + 12 + o].parameterFlags |= TParameterFlags.FlagHide;
						a_data[nIndex + 12 + o].parameterFlags &= ~TParameterFlags.FlagVisible;

						a_data[nIndex + 12 + 4 + o].parameterFlags |= TParameterFlags.FlagHide;
						a_data[nIndex + 12 + 4 + o].parameterFlags &= ~TParameterFlags.FlagVisible;
					}
				}

				// Moves group +8's flags into group +12, then hides groups +8 and +16.
				if (bSearchRVorR2 && bEnableR3 && nEnableR3_Param == 0)
				{
					for (o = 0; o < 4; o++)
					{//Suche Parameter Konv RV/R2 Limit Konv RV/R2
						a_data[nIndex + 12 + o].parameterFlags = a_data[nIndex + 8 + o].parameterFlags;

						a_data[nIndex + 8 + o].parameterFlags |= TParameterFlags.FlagHide;
						a_data[nIndex + 8 + o].parameterFlags &= ~TParameterFlags.FlagVisible;

						a_data[nIndex + 12 + 4 + o].parameterFlags |= TParameterFlags.FlagHide;
						a_data[nIndex + 12 + 4 + o].parameterFlags &= ~TParameterFlags.FlagVisible;
					}
				}

				// Copies group +8's flags into group +16 and hides +8 and +12. Order matters,
				// because this block reads group +8's flags after the previous block may already
				// have hidden them.
				if (bSearchRVorR2 && bSearchR3 && nSearchLimit == 0)
				{
					for (o = 0; o < 4; o++)
					{
						// wenn Rv/R2 und R3 Suche aktiv sind und nicht nach Limit gesucht wird
						a_data[nIndex + 12 + 4 + o].parameterFlags = a_data[nIndex + 8 + o].parameterFlags;

						a_data[nIndex + 8 + o].parameterFlags |= TParameterFlags.FlagHide;
						a_data[nIndex + 8 + o].parameterFlags &= ~TParameterFlags.FlagVisible;

						a_data[nIndex + 12 + o].parameterFlags |= TParameterFlags.FlagHide;
						a_data[nIndex + 12 + o].parameterFlags &= ~TParameterFlags.FlagVisible;
					}
				}
			}
		}

		/// <summary>
		/// Error Flags der Parameter im Function Block, welche noch nicht in SDC stehen, auf Defaulteinstellungen zurücksetzen.
		/// </summary>
		private static void ErrorFlagsFBParameterUeberpruefen(ref IList<IXRIRIO.CoreObjects.ITreeItem> a_data, Int32 ni)
		{
			try
			{
				// Items whose address is in aSDCEintraegeFBParameterOhneRangeError and that have a
				// range error lose FlagHide, FlagInvalid and FlagRangeError. A null or non-numeric
				// address, or an index past the end, is caught and ignored.
				Int32 nModbusID = Int32.Parse(a_data[ni].communicationItem);

				TParameterFlags mask = TParameterFlags.FlagHide | TParameterFlags.FlagInvalid;
				for (int m = 0; m < aSDCEintraegeFBParameterOhneRangeError.Length; m++)
				{
					if (nModbusID == aSDCEintraegeFBParameterOhneRangeError[m])
					{
						if ((a_data[ni].parameterFlags & (TParameterFlags.FlagRangeError)) == (TParameterFlags.FlagRangeError))
						{
							// Fehlerflags und Farben auf Defaulteinstellungen zurücksetzen.
							a_data[ni].parameterFlags &= ~mask;
							a_data[ni].parameterFlags &= (TParameterFlags.FlagRangeError ^ TParameterFlags.All);
						}
					}
				}
			}
			catch (Exception)
			{

			}
		}


		/// <summary>
		/// Defaultwerte aus dem Reglerabbild in dcDefaults übernehmen
		/// </summary>
		/// <param name="a_data">Parameterboom (1. Struktur-Eintrag)</param>
		/// <param name="Regler">Reglerabbild</param>
		/// <param name="dbSPPTabelle">SPP-Tabelle</param>
		/// <param name="dcDefaults">Defaultwerte je Parameter-ID</param>
		public static void DefaultWerteAuslesen(IList<IXRIRIO.CoreObjects.ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
		{
			// Uses the same per-type decoding as ParameterWerteAuslesen, but stores each result in
			// dcDefaults under the parameter id instead of changing the tree. An existing key is
			// overwritten.
			int nModbusID = -1;

			CBaseDatabase tmpDb = (CBaseDatabase)a_data[0].database;
			bool bSDCArray = false;
			Dictionary<int, string> dicConvertParameters = null;

			// Address choice is the reverse of ParameterWerteAuslesen's. Without a current
			// protocol, only items found in the conversion map are read and all others are
			// skipped; with a protocol, each item's own address is used and the map is not
			// fetched.
			if (tmpDb.currentMainTable.sdcCurrentProtocolIndex == -1)
			{
				TTV4Action action = (tmpDb.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();

				// TV4-Upgradedialog
				if (action == TTV4Action.Convert)
				{
					dicConvertParameters = (System.AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>);
				}
				
			}
			else
			{
				bSDCArray = true;
			}
			#region Typen: DT_CHARPAIR,DT_UINT8,DT_UINT16,DT_TEMP,DT_TIMESPAN,DT_SHORTTIME,DT_DATE; SZ,SP,SA,SALARM,ASDCSP,ASPECIAL,SSP,ZP,TAB; ARRAY_FLAGS; CONSISTENCY

			for (int i = 0; i < a_data.Count; i++)
			{
				try
				{
					// Parameter
					if (a_data[i] is IBaseParameter)
					{
						int id = (a_data[i] as IBaseParameter).id;

						if (!bSDCArray)
						{
							if (dicConvertParameters != null && dicConvertParameters.ContainsKey(id) &&
								dicConvertParameters[id] != null)
							{
								nModbusID = Convert.ToInt32((dicConvertParameters[id]));
							}
							else
							{
								continue;
							}
						}
						else
						{
							nModbusID = (a_data[i] as IBaseParameter).communicationItem == null ? -1 : Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem);
						}
						

						if (nModbusID != -1 || a_data[i].communicationItem != null)
						{
							DB_ENTRY dbEntry;
							if (nModbusID != -1)
							{
								dbEntry = Utility.GetXMLData(nModbusID, dbSPPTabelle);
							}
							else
							{
								dbEntry = GetXMLData(a_data[i], dbSPPTabelle);
							}

							DataType nDatentyp = (DataType)(Int32.Parse(dbEntry.strType));
						
							

							int nBit = 0;
							int nMask = 0;
							int nPos = 0;
							int nSubTypeLen = 0;
							int nSubTypeMask = 0;
							int nDay = 0;
							double dSDCVal = 0;
							int nFlagSec = 99999;

							// Same subtype parsing as on import: a length, a half selector,
							// "bit,offset" or a plain bit number, depending on the type.
							if (dbEntry.strSubType != "")
							{
								if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
								{
									nSubTypeLen = Int32.Parse(dbEntry.strSubType);
								}
								else
								{
									// DT_BYTE_HILO: Auswahl unterer oder oberer Teil des Bytes
									if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
									{
										nMask = Int32.Parse(dbEntry.strSubType);
									}
									else
									{
										// BOOLEAN_BITTWO
										if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
										{
											// bit position
											int nIndex = dbEntry.strSubType.IndexOf(',');
											nFlagSec = Int32.Parse(dbEntry.strSubType.Substring(nIndex + 1));
											nBit = Int32.Parse(dbEntry.strSubType.Substring(0, nIndex));
											nSubTypeMask = 1 << nBit;
										}
										else
										{
											// (bitfield, shortdate, date, time, float, dword, int, short, short_uint)
											{
												nBit = Int32.Parse(dbEntry.strSubType);
												nSubTypeMask = 1 << nBit;
											}
										}
									}
								}
							}

							#region Datentypen auslesen
							int n23_16bit = 0;
							switch (nDatentyp)
							{
								case DataType.Byte:
								case DataType.ByteNoOffset:
									{
										int nPAWert = Regler.aDatentraegerabbild[dbEntry.nPos];
										dcDefaults[(a_data[i] as IBaseParameter).id] = nPAWert.ToString();
									}
									break;
								case DataType.BitsInByte:
									{
										// Two-byte read so that bits 8..15 reach byte nPos+1; the
										// stored text is "0" or "1".
										n23_16bit = (((Int32)(BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos)) & (1 << nBit)) >> nBit);
										dcDefaults[(a_data[i] as IBaseParameter).id] = n23_16bit.ToString();
									}
									break;
								case DataType.ErrMsgCodeFrom2Reg:
									{
										Int32 nBool = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nSubTypeMask) >> nBit;
										Int32 nBool2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nFlagSec) & nSubTypeMask) >> nBit;

										if (nBool2 == 0)
										{
											// Same three-state decoding as on import: a second bit
											// of 0 gives 2, otherwise the main bit gives 0 or 1.
											n23_16bit = 2;
										}
										else
										{
											n23_16bit = nBool;
										}
										dcDefaults[(a_data[i] as IBaseParameter).id] = n23_16bit.ToString();
									}
									break;
								case DataType.ByteWMZ1ModeOrTariff:
									{
										if (nMask == 1)
										{
											// As on import, the low half yields 0..127 and the
											// other case stores "0" or "128".
											dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F).ToString();
										}
										else
										{
											dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();
										}
									}
									break;
								case DataType.Int16Intel:
								case DataType.Int16IntelMDBReg:
									{
										Int32 nPAWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
										dcDefaults[(a_data[i] as IBaseParameter).id] = nPAWert.ToString();
									}
									break;
								case DataType.ByteTemp:
									{
										int bTemp = Regler.aDatentraegerabbild[dbEntry.nPos];
										// Same offsets as on import: byte 240 gives -45 and byte
										// 50 gives 20.
										Int32 nPAWert = (0 <= bTemp && bTemp <= 234) ? (bTemp - 30) : (bTemp - 285); //RENVOTIX->Software Umrechnung// 256 - abs(Temp) &  234-30*10 = 204
										dcDefaults[(a_data[i] as IBaseParameter).id] = nPAWert.ToString();
									}
									break;
								case DataType.ByteRoomRef:
									{
										dSDCVal = (Double)((int)Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0);
										// Formatted with the current culture, so the result reads
										// "20.5" or "20,5".
										dcDefaults[(a_data[i] as IBaseParameter).id] = dSDCVal.ToString();
									}
									break;
								case DataType.DayOfYear:
									{
										nDay = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
										String sDay = "";
										// Month and day bytes become a day number of the current
										// year, so 0x0301 gives "60" or "61".
										SetDayOfYear((nDay >> 8) & 0xFF, nDay & 0xFF, ref sDay);
										dcDefaults[(a_data[i] as IBaseParameter).id] = sDay;
									}
									break;
								case DataType.Text:
									{
										// String
										String sItem = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nSubTypeLen).Trim(new[] { (char)0x00 });
										dcDefaults[(a_data[i] as IBaseParameter).id] = sItem;
									}
									break;
								case DataType.ByteArray:
									{
										// Byte Array
										StringBuilder sbHexValue = new StringBuilder(nSubTypeLen * 2);
										for (int j = 0; j < nSubTypeLen; j++)
										{
											var b = Regler.aDatentraegerabbild[j + dbEntry.nPos];
											sbHexValue.Append(HEX_TABLE[(b >> 4)]);
											sbHexValue.Append(HEX_TABLE[(b & 0xF)]);
										}

										dcDefaults[(a_data[i] as IBaseParameter).id] = sbHexValue.ToString();
									}
									break;
							}
							#endregion
						}
					}
				}
				catch (Exception)
				{
				}
			}
			#endregion Typen: DT_CHARPAIR,DT_UINT8,DT_UINT16,DT_TEMP,DT_TIMESPAN,DT_SHORTTIME,DT_DATE; SZ,SP,SA,SALARM,ASDCSP,ASPECIAL,SSP,ZP,TAB; ARRAY_FLAGS; CONSISTENCY
		}
		#endregion private Hilfsfunktionen

		#endregion Regler Datenimport /Datenexport/ Abbild generieren
	}
}
