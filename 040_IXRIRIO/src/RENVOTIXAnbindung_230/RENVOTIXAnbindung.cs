/*
 * Converts between a controller's flat 4096-byte data-carrier image and a tree of parameter items,
 * in both directions. Reading decodes each parameter's bytes by the data type, position and
 * subtype of its DB_ENTRY, which is looked up by SDC number. It then walks the item list in a
 * fixed order between marker names and applies visibility flags from the Verriegelungen structure.
 * Writing fills the image with 0xFF, zeroes the visibility byte ranges and encodes every parameter
 * back, either from the live tree or from older parameter entries with a string-keyed table. All
 * paths share one layout rule: 16-bit values in machine byte order, bit fields at a bit number
 * that may reach into the next byte, and text or hex spans whose length is given by strSubType.
 */
using IXRIRIO.CoreObjects;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.Trovis5573_1_TV4;
using IXRIRIO.TV4Interfaces;
using System.Xml;
using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.RENVOTIXAnbindung_230
{
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// With sequential layout and Pack = 1, the marshalled size is 1 + 4 + 60 = 65 bytes with
        /// no padding, so the 4-byte count directly follows the flag byte. The constructor takes
        /// the count as a Byte, so a count set through it is at most 255. A struct made with
        /// default has a null array, and indexing it throws.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            public Byte bSichtbar;
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public Byte[] aPAParameterSichtbar;
            public PAStruct(Byte bSichtbarPar = (Byte)0, Byte nParameterAnzahlPar = (Byte)0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new Byte[60];
            }
        }
        /// <summary>
        /// Marshalled size is 1 + 4 + 30 = 35 bytes. VerriegelungenAuslesen reads
        /// aFBParameterSichtbar[u] for u below nFBParameterAnzahl, so a count above 30 ends that
        /// walk with an index exception.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public Byte bSichtbar;
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public Byte[] aFBParameterSichtbar;
            public FBStruct(Byte bSichtbarPar = (Byte)0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new Byte[30];
            }
        }
        /// <summary>
        /// Marshalled size is 1 + 4 + 48 * 35 = 1685 bytes. The constructor fills all 48 slots with
        /// constructed FBStructs so that every nested visibility array exists before it is indexed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public Byte bSichtbar;
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;
            public COStruct(Byte bSichtbarPar = (Byte)0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new RENVOTIXAnbindung.FBStruct((Byte)0, 0);
                }
            }
        }

        /// <summary>
        /// Marshalled size is 4 + 10 = 14 bytes. aSichtbar is read once per time program, so
        /// nAnzahlZeitprogramme must stay at 10 or less.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public Byte[] aSichtbar;
            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new Byte[10];
            }
        }
        /// <summary>
        /// Marshalled size is 4 + 50 = 54 bytes. aSichtbar is read once per manual-mode item, so
        /// nAnzahlItems must stay at 50 or less.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public Byte[] aSichtbar;
            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new Byte[50];
            }
        }
        /// <summary>
        /// Marshalled size is 4 + 10 * 1685 + 4 + 10 * 65 + 14 + 54 = 17576 bytes. nCOAnzahl and
        /// nPAAnzahl say how many of the ten slots VerriegelungenAuslesen walks; the remaining
        /// slots are never read.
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
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[10];
                for (int i = 0; i < 10; i++)
				{
                    astCOs[i] = new RENVOTIXAnbindung.COStruct((Byte)0, 0);
                }
                astPAs = new PAStruct[10];
                for (int i = 0; i < 10; i++)
				{
                    astPAs[i] = new RENVOTIXAnbindung.PAStruct((Byte)0, 0);
                }
                stZPs = new RENVOTIXAnbindung.ZeitprogrammeStruct(0);
                stHandbetrieb = new RENVOTIXAnbindung.HandbetriebStruct(0);
            }
        }
        /// <summary>
        /// Marshalled size is 4096 + 17576 = 21672 bytes. Methods take this struct by value and so
        /// get a copy, but the copy's array fields point at the same arrays, so every byte written
        /// into aDatentraegerabbild reaches the caller's image.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public Byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            /// <summary>
            /// The argument is never read. This constructor is what allocates the 4096-byte image
            /// and the whole nested visibility tree, so an image built without it has null arrays.
            /// </summary>
            public Reglerabbild(Byte dummy)
            {
                aDatentraegerabbild = new Byte[4096];
                stSichtbarkeit = new Verriegelungen(0, 0);
            }
        }
        /// <summary>
        /// Read only in the old-image copy. Each entry is prefixed with "&amp;", and an edited
        /// parameter whose communicationItem equals one of these references is skipped in the
        /// second pass.
        /// </summary>
        public static List<String> lisKonsistenteFlagVar = new List<string>()
        {
            "10", // QmComb
            "11", // QmQa
            "12", // QmTot
            "100", //QmDive.bit7
            "101", //QmDive.bit8
			"111", //SDC-Wert für FST entspricht Synchron zum Taktung
			"131", //FlwV
			"132" //FlwRq
		};
        /// <summary>
        /// The old-image copy skips these ids before any visibility bit or table lookup. Because
        /// they are never added to the edited list, neither pass writes them.
        /// </summary>
        public static List<String> lisInKonsistenteFlagVar = new List<string>()
        {
            "9", //Ueberlauf
            "13", //FlwTemp
            "15", //QmCOrInvThL
            "16", //QmCOrCOthL
            "17" //QmCOrCStL
		};

        /// <summary>
        /// SDC numbers carried by more than one parameter. The full copy defers the first
        /// hidden-or-visible occurrence, reconciles its value with the second and writes only once.
        /// VerriegelungenAuslesen resets range errors on hidden PA parameters that carry these
        /// numbers.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange =
        {
            5,	 // Normalstellung
			9,	 // Parallelbetrieb
			10,	 //QmComb
			22,	 //NeutrZone
			23,	 // Anfahren
			24,	 // Schliessen
			28,	 //EndOfTwTest
			29,	 //StartOfTwTest
			39,  // Normalstellung
			40,	 // Normalstellung
		};

        /// <summary>
        /// Along with the list above, these numbers start the search for other parameters with the
        /// same SDC number before a value is written. They also decide which side is overwritten
        /// when paired values differ.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange =
        {
            3041,
            3042,
            3052,
            3099,
            3100,
            3101

        };

        /// <summary>
        /// Read only by ErrorFlagsFBParameterUeberpruefen: for these SDC numbers a flagged range
        /// error is cleared instead of kept.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };

        /// <summary>
        /// Values are decoded first because the flag pass later reads intValue of the items after
        /// ANFANGWMZCONVERSION, and those hold image values only after decoding. Decoding skips
        /// items that fail, but exceptions from the CO and PA walks in the flag pass reach the
        /// caller.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            // Every byte starts as 0xFF, so any position that no parameter covers is sent as 0xFF.
            for (i = 0; i < Regler.aDatentraegerabbild.Length; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }

            // Bytes 4 to 24 form seven three-byte groups starting at 4, 7, 10, 13, 16, 19 and 22,
            // and 323 to 328 follow them. These are the start bytes the old-image copy fills bit
            // by bit, so they begin at 0 rather than 0xFF.
            Regler.aDatentraegerabbild[4] = 0;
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

            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;


			// The first SDC protocol table names the XML device database. When DatabaseFilename is
			// missing, DatabaseFile plus ".xml" is used, so a value "abc" gives "abc.xml". The
			// file is loaded from the parent folder of ModuleDirectory.
			IBaseSdcTable xbfData = a_data[0].database.currentMainTable.sdcProtcolTables[0];
			string strDBFilename = xbfData.getCommunicationParameterValue("DatabaseFilename");
			strDBFilename = (strDBFilename != null) ? strDBFilename : xbfData.getCommunicationParameterValue("DatabaseFile") + ".xml";
			string Topic = xbfData.getCommunicationParameterValue("Topic");
			XmlDocument XDoc = new XmlDocument();
			XDoc.Load((a_data[0].database.getAdditionalValue("ModuleDirectory")).ToString() + "/../" + strDBFilename);

			XmlElement XDocEl = XDoc.DocumentElement;
			// The first Geraeteliste element under the root whose Topic child equals the topic
			// gives, in its Tabelle text, the element name of the table rows. The next query takes
			// the row of that name with ID 130 and reads its Position as a byte offset. With no
			// try block here, a missing file or node throws to the caller before any parameter is
			// copied.
			XmlNode index = XDocEl.SelectSingleNode("descendant::" + "Geraeteliste" + "[" + "Topic" + "='" + Topic + "']").SelectSingleNode("./Tabelle");
			int nIndex = Int32.Parse(XDocEl.SelectSingleNode("descendant::" + index.InnerXml + "[ID='" + 130 + "']").SelectSingleNode("./Position").InnerXml);

			// Parameter 130's value is stored as two bytes at that offset. Convert.ToUInt16 throws
			// for values below 0 or above 65535, so its range is 0..65535. The generic copy runs
			// only after this write.
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue)),
								0,
								Regler.aDatentraegerabbild, nIndex, 2);

			ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Same 0xFF fill and zeroed visibility ranges as ReglerAbbildGenerieren, but without the
        /// XML lookup. The values come from the current parameter table by the ids in Olda_data and
        /// are placed through a table keyed by communicationItem strings.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<String> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<String, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            for (i = 0; i < Regler.aDatentraegerabbild.Length; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }

            Regler.aDatentraegerabbild[4] = 0;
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
            
            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;

            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Decodes each parameter's bytes into its Value string. The SDC number comes from the
        /// item's communicationItem or, in Convert mode, from a map stored in the application
        /// domain data under convertParameters. The method does nothing while no SDC protocol is
        /// selected (index -1).
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int nSDCNummer = -1;
            CBaseDatabase database = a_data[0].database as CBaseDatabase;
			Dictionary<int, string> convertParameters = null;
			if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
				return;
			IDictionary<int, IBaseParameter> parameters = database.versionTableInternal.currentParameterTable.parameters;
			TTV4Action action = (database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
			if (parameters != null && action == TTV4Action.Convert)
			{
				// The map holds parameter id to SDC number as text. It stays null outside Convert
				// mode; then an item without communicationItem keeps -1 and fails the test further
				// down.
				convertParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
			}

				foreach (ITreeItem stTreeItem in a_data)
            {
				try
				{
					if (stTreeItem is IBaseParameter)
					{
						int nID = (stTreeItem as IBaseParameter).id;
						nSDCNummer = ((stTreeItem as IBaseParameter).communicationItem != null) ? Convert.ToInt32((stTreeItem as IBaseParameter).communicationItem) : -1;
						// When an item has no number of its own but the map exists, an id missing
						// from the map or mapped to null skips the item.
						if (nSDCNummer == -1)
						{
							if (convertParameters != null)
							{
								if (convertParameters.ContainsKey(nID))
								{
									if (convertParameters[nID] != null)
										nSDCNummer = Convert.ToInt32(convertParameters[nID]);
									else
										continue;
								}
								else continue;
							}
						}
						if ((nSDCNummer != -1) || (stTreeItem.communicationItem != null))
						{
							DB_ENTRY dbDBEntry;
							// A known number is looked up through the shared utility. Otherwise
							// GetXMLData parses communicationItem, and a missing key there throws
							// KeyNotFoundException, which the catch turns into a skipped item.
							if (nSDCNummer != -1)
								dbDBEntry = Trovis5578_2_TV4.Utility.GetXMLData(nSDCNummer, dbSPPTabelle);
							else
								dbDBEntry = GetXMLData(stTreeItem, dbSPPTabelle);
							DataType nDatentyp = (DataType)Int32.Parse(dbDBEntry.strType);
							int nNrBytes = 0;
							int nBytePosition = 0;
							int nMaskByte = 0;
							int nDatenByte = 0;
							int nSubTypeDatenByte = 0;
							double nDatenDouble = 0.0;
							int nNachtSelArrNum = 99999;
							// strSubType means different things by type: a byte count for
							// ByteArray and Text, a selector for ByteWMZ1ModeOrTariff,
							// "bit,offset" for ErrMsgCodeFrom2Reg, and otherwise a bit number. For
							// example, "3,200" gives bit 3, mask 8 and a second table word at byte
							// 200. An empty subtype leaves all of these at their initial values.
							if (dbDBEntry.strSubType != "")
							{
								if ((nDatentyp == DataType.ByteArray) ||
									(nDatentyp == DataType.Text)
									)
								{
									nNrBytes = Int32.Parse(dbDBEntry.strSubType);
								}
								else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
								{
									nSubTypeDatenByte = Int32.Parse(dbDBEntry.strSubType);
								}
								else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
								{
									int nIndex = 0;
									nIndex = dbDBEntry.strSubType.IndexOf(',');
									nNachtSelArrNum = Int32.Parse(dbDBEntry.strSubType.Substring(nIndex + 1));
									nBytePosition = Int32.Parse(dbDBEntry.strSubType.Substring(0, nIndex));
									nMaskByte = 1 << nBytePosition;
								}
								else
								{
									nBytePosition = Int32.Parse(dbDBEntry.strSubType);
									nMaskByte = 1 << nBytePosition;
								}
							}
							Int32 nBitValue = 0;
							switch (nDatentyp)
							{
								case DataType.Byte:
								case DataType.ByteNoOffset:
									stTreeItem.Value = Regler.aDatentraegerabbild[dbDBEntry.nPos].ToString();
									break;
								case DataType.BitsInByte:
									// Two bytes are read as one little-endian word, so bit numbers
									// 8 to 15 reach into the next byte. For example, bit 10 at
									// position 50 gives (b[50] | b[51] << 8) >> 10 & 1, which is
									// bit 2 of b[51].
									nBitValue = (((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbDBEntry.nPos)) & nMaskByte) >> nBytePosition);
									stTreeItem.Value = nBitValue.ToString();
									break;
								// Two bits make three values. If the bit in the second table at
								// nNachtSelArrNum is 0, the result is 2; otherwise it is the bit
								// in the main table. So (main, second) = (0,1) gives 0, (1,1)
								// gives 1 and (any,0) gives 2, which is the inverse of the
								// encoding in the copy methods.
								case DataType.ErrMsgCodeFrom2Reg:
									nBitValue = 0;
									Int32 nBitValueUnabh = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbDBEntry.nPos)) & nMaskByte) >> nBytePosition;
									if ((((BitConverter.ToInt16(Regler.aDatentraegerabbild, nNachtSelArrNum)) & nMaskByte) >> nBytePosition) == 0)
									{
										nBitValue = 0x2;
									}
									else
									{
										nBitValue = nBitValueUnabh;
									}
									stTreeItem.Value = nBitValue.ToString();
									break;
								case DataType.ByteWMZ1ModeOrTariff:
									// Selector 1 returns the low seven bits. Any other selector
									// returns only the top bit, left in place, so the result is 0
									// or 128 and not 0 or 1.
									if (nSubTypeDatenByte == 1)
									{
										stTreeItem.Value = ((Regler.aDatentraegerabbild[dbDBEntry.nPos]) & 0x7f).ToString();
									}
									else
									{
										stTreeItem.Value = ((Regler.aDatentraegerabbild[dbDBEntry.nPos]) & 0x80).ToString();
									}
									break;
								case DataType.Int16Intel:
								case DataType.Int16IntelMDBReg:
									// Read as an unsigned 16-bit value, so the text is always in
									// 0..65535.
									nDatenByte = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbDBEntry.nPos);
									stTreeItem.Value = nDatenByte.ToString();
									break;
								case DataType.ByteTemp:
									Int32 nColdLimit = Regler.aDatentraegerabbild[dbDBEntry.nPos];

									// Bytes 0 to 234 map to -30..204, and bytes 235 to 255 map to
									// -50..-30. For example, 245 gives -40 and 0 gives -30.
									// Encoding -40 gives 245, so these values round-trip.
									nDatenByte = ((nColdLimit >= 0) && (nColdLimit <= 234)) ? nColdLimit - 30 : nColdLimit - 285;
									stTreeItem.Value = nDatenByte.ToString();
									break;
								case DataType.ByteRoomRef:
									// Half-degree steps: byte 41 reads as 20.5. The double is
									// formatted with the current culture, so the decimal separator
									// depends on it.
									nDatenDouble = Regler.aDatentraegerabbild[dbDBEntry.nPos] / (double)2;
									stTreeItem.Value = nDatenDouble.ToString();
									break;
								case DataType.DayOfYear:
									nDatenByte = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbDBEntry.nPos);
									String strDatum = "";
									// The word holds the month in its high byte and the day in its
									// low byte, and it is turned into a day number within the
									// current year. For example, 0x0301 (month 3, day 1) gives 60
									// in a common year and 61 in a leap year.
									SetDayOfYear((nDatenByte >> 8) & 0x00ff, nDatenByte & 0x00ff, ref strDatum);
									stTreeItem.Value = strDatum;
									break;
								case DataType.Text:
									// Exactly nNrBytes ASCII bytes are read, and NUL characters
									// are trimmed from both ends. Bytes above 0x7F decode as '?'.
									String sTemp = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbDBEntry.nPos, nNrBytes);
									sTemp = sTemp.Trim(new Char[] { (char)0 });
									stTreeItem.Value = sTemp;
									break;
								case DataType.ByteArray:
									// Each byte becomes two uppercase hex digits taken from
									// HEX_TABLE, high nibble first. For example, bytes 0x1F 0xA0
									// give "1FA0".
									StringBuilder sb = new StringBuilder(nNrBytes * 2);
									for (int nCount = 0; nCount < nNrBytes; ++nCount)
									{
										byte byteLanguage = Regler.aDatentraegerabbild[nCount + dbDBEntry.nPos];
										sb.Append(HEX_TABLE[byteLanguage >> 4]);
										sb.Append(HEX_TABLE[byteLanguage & 0xF]);
									}
									stTreeItem.Value = sb.ToString();
									break;
							}
						}
					}
				}
				catch (Exception e)
				{
					// Any failure while decoding one item leaves that item's Value unchanged and
					// moves on to the next.
					continue;
				}
            }
        }

        /// <summary>
        /// Encodes every parameter with a numeric communicationItem into the image, using the same
        /// type rules as the decoder. Parameters that share an SDC number are reconciled first, so
        /// one value is written per position. The method does nothing while no SDC protocol is
        /// selected.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            Boolean bCheck;
            Int32 nParameterWert;
            IBaseParameter paramToBeCopied;
            // For each duplicate number, column 0 marks that an occurrence was seen and column 1
            // keeps that occurrence's index in a_data.
            int[,] aDoppelteSDCEintraegeMitAndererRangeCheck = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
			// The operating mode is read only for the LoadFile handling of parameter 6 in the Byte
			// case.
			TTV4Action action = (a_data[0].database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
			if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
				return;
			for (int i = 0; i < a_data.Count; i++)
            {
				try
				{
					if ((a_data[i] is IBaseParameter) && (a_data[i].communicationItem != null))
                    {
                        DB_ENTRY dbDBEntry = new DB_ENTRY();
                        dbDBEntry = GetXMLData(a_data[i], dbSPPTabelle);
                        int n = int.Parse(a_data[i].communicationItem);
                        bCheck = true;
                        DataType nDatentyp = (DataType)Int32.Parse(dbDBEntry.strType);
                        int nNrBytes = 0;
                        int nBytePosition = 0;
                        int nMaskByte = 0;
                        int nParameterWertByte = 0;
                        int nSubTypeParameterWertByte = 0;
						int nNachtSelArrNum = 99999;

						if (dbDBEntry.strSubType != "")
                        {
                            if ((nDatentyp == DataType.ByteArray) ||
                                (nDatentyp == DataType.Text)
                            )
                            {
                                nNrBytes = Int32.Parse(dbDBEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nSubTypeParameterWertByte = Int32.Parse(dbDBEntry.strSubType);
                            }
							else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
							{
								int nIndex = 0;
								nIndex = dbDBEntry.strSubType.IndexOf(',');
								nNachtSelArrNum = Int32.Parse(dbDBEntry.strSubType.Substring(nIndex + 1));
								nBytePosition = Int32.Parse(dbDBEntry.strSubType.Substring(0, nIndex));
								nMaskByte = 1 << nBytePosition;
							}
							else
                            {
                                nBytePosition = Int32.Parse(dbDBEntry.strSubType);
                                nMaskByte = 1 << nBytePosition;
                            }
                        }

                        paramToBeCopied = a_data[i] as IBaseParameter;
                        // Only items flagged hidden or visible take part in pairing. The first
                        // item with a listed number is not written (bCheck false) and its index is
                        // stored. The second is written, because bCheck turns true again. For
                        // example, SDC 23 at indices 40 and 90 writes once, with index 90's value.
                        if ((((a_data[i] as IBaseParameter).parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide)
                        || (((a_data[i] as IBaseParameter).parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                        {
                            for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                            {
                                if (n == aDoppelteSDCEintraegeMitAndererRange[j])
                                {
                                    bCheck = false;
                                    if (aDoppelteSDCEintraegeMitAndererRangeCheck[j, 0] == 0)
                                    {
                                        aDoppelteSDCEintraegeMitAndererRangeCheck[j, 0] = 1;
                                        aDoppelteSDCEintraegeMitAndererRangeCheck[j, 1] = i;
                                    }
                                    else
                                    {
                                        bCheck = true;
                                        // When the pair's values differ and the later item still
                                        // holds its default, it takes the earlier item's value
                                        // unless the number is also in the second list. Otherwise,
                                        // for numbers in the second list, a non-visible earlier
                                        // item receives the later item's Value.
                                        if ((a_data[i] as IBaseParameter).intValue != (a_data[aDoppelteSDCEintraegeMitAndererRangeCheck[j, 1]] as IBaseParameter).intValue)
                                        {
                                            if ((a_data[i] as IBaseParameter).intValue == Convert.ToInt32((a_data[i] as IBaseParameter).defaultValue))
                                            {
                                                if (!(aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains<int>(n)))
                                                {
                                                    (a_data[i] as IBaseParameter).intValue = (a_data[aDoppelteSDCEintraegeMitAndererRangeCheck[j, 1]] as IBaseParameter).intValue;
                                                }
                                            }
                                            else
                                            {
                                                if ((aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains<int>(n)) && (((a_data[aDoppelteSDCEintraegeMitAndererRangeCheck[j, 1]] as IBaseParameter).parameterFlags & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible))
                                                {
                                                    (a_data[aDoppelteSDCEintraegeMitAndererRangeCheck[j, 1]] as IBaseParameter).Value = (a_data[i] as IBaseParameter).Value;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        nParameterWert = 0;
                        if (true == bCheck)
                        {
                            IEnumerable<ITreeItem> ParameterMitGleichererSdcNr;
                            // For any listed number, all parameters with the same
                            // communicationItem are collected. If one of them has a different
                            // Value string, the first such item with any flag besides FlagHide
                            // supplies the value to write. If there is none, First throws and the
                            // empty catch keeps the current item.
                            if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains<int>(n) || (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains<int>(n)))
                            {
                                ParameterMitGleichererSdcNr = a_data.Where<ITreeItem>(c => (c is IBaseParameter) && ((c as IBaseParameter).communicationItem == paramToBeCopied.communicationItem));
                                if (ParameterMitGleichererSdcNr.Count<ITreeItem>() > 1)
                                {
                                    IEnumerable<ITreeItem> ParameterMitUnterschiedlichemWert = ParameterMitGleichererSdcNr.Where(x => (x as IBaseParameter).Value != (paramToBeCopied as IBaseParameter).Value);
                                    if (ParameterMitUnterschiedlichemWert.Count<ITreeItem>() > 0)
                                    {
                                        IEnumerable<ITreeItem> NichtReadOnlyParameterMitUnterschiedlichemWert = ParameterMitUnterschiedlichemWert.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
                                        int nGibtEsNichtReadOnlyParameter = NichtReadOnlyParameterMitUnterschiedlichemWert.Count<ITreeItem>();
                                        try
                                        {
                                            paramToBeCopied = NichtReadOnlyParameterMitUnterschiedlichemWert.First<ITreeItem>() as IBaseParameter;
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
                                        // outside 0..255, which sends the Byte case to the handler
                                        // below.
                                        nParameterWert = Convert.ToByte(paramToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = ((Byte)nParameterWert);
                                    }
                                    catch (System.OverflowException ex)
                                    {
										if (   (action == TTV4Action.LoadFile)
											&&  (paramToBeCopied.id == 6)    // 6=WmzSollFpNachtK - mehr als 255K ist in /usr/sw/... nicht beschrieben
											&&  (paramToBeCopied.intValue > 255) )
										{
											Int32 uploadValue = 0;
											// Values of 4096 and above keep the low 8 bits here
											// and the bits above 12 as the high part. Smaller
											// values split at bit 8. For example, 300 gives 44
											// stored here and 1 for the high part.
											if (paramToBeCopied.intValue >= 4096)
											{
												nParameterWert = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
												uploadValue = (paramToBeCopied.intValue & ~0xFFF) >> 12;
											}
											else
											{
												nParameterWert = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
												uploadValue = (paramToBeCopied.intValue & ~0xFF) >> 8;
											}
											// .id : 5=AbsgProgK, 6=WmzSollFpNachtK, 7=WmzSollFpTagK, 8=AbsgProgK2
											IEnumerable<ITreeItem> nGetParameter = a_data.Where<ITreeItem>(c => ((c is IBaseParameter) && ((c as IBaseParameter).id == 8)));
											if (nGetParameter.Count<ITreeItem>() > 0)
											{
												IBaseParameter pAusgProgK2 = nGetParameter.First<ITreeItem>() as IBaseParameter;
												// Only the intValue of parameter 8 changes here. Its
												// image bytes are written only if the loop reaches
												// that item after this one.
												pAusgProgK2.intValue = uploadValue;
											}
										}
										// In any other overflow case nParameterWert still holds
										// the 0 set before the switch, so 0 is written at the
										// position.
										Regler.aDatentraegerabbild[dbDBEntry.nPos] = ((Byte)nParameterWert);
                                    }
                                    break;
                                case DataType.BitsInByte:
                                    // Bit numbers above 7 are written through a 16-bit word over
                                    // nPos and nPos + 1: the bit is cleared, then set from the
                                    // value. For example, bit 10 with value 1 sets bit 2 of nPos +
                                    // 1. The value is shifted unmasked, so only 0 and 1 leave
                                    // neighbouring bits untouched.
                                    if (nBytePosition > 7)
                                    {
                                        int nShort = 0;
                                        nParameterWert = Convert.ToByte(paramToBeCopied.intValue);
                                        nShort = Regler.aDatentraegerabbild[dbDBEntry.nPos];
                                        nShort += (Regler.aDatentraegerabbild[dbDBEntry.nPos + 1] << 8);
                                        nShort &= ~nMaskByte; // löschen
                                        nShort |= (nParameterWert << nBytePosition);
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = ((Byte)(nShort));
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos + 1] = (Byte)(nShort >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] & ~nMaskByte);
                                        nParameterWert = Convert.ToByte(paramToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] | (nParameterWert << nBytePosition));
                                    }
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    int nBitNormClosNachtWert2 = 0;
                                    int nBitNormClosTagWert2 = 0;
                                    //Bit in Normal/Nacht-Tabelle kopieren
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 2)
                                    {
                                        nBitNormClosTagWert2 = 0;
                                        nBitNormClosNachtWert2 = 0;
                                    }
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                                    {
                                        nBitNormClosTagWert2 = 1;
                                        nBitNormClosNachtWert2 = 1;
                                    }
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                                    {
                                        nBitNormClosTagWert2 = 0;
                                        nBitNormClosNachtWert2 = 1;
                                    }
                                    // Both tables use the same bit number and mask, so a bit
                                    // number above 7 also reaches into nNachtSelArrNum + 1.
                                    if (nBytePosition > 7)
                                    {
                                        int nShort = 0;
                                        nShort = Regler.aDatentraegerabbild[dbDBEntry.nPos];
                                        nShort += (Regler.aDatentraegerabbild[dbDBEntry.nPos + 1] << 8);
                                        int nShortNachtSel = 0;
                                        nShortNachtSel = Regler.aDatentraegerabbild[nNachtSelArrNum];
                                        nShortNachtSel += (Regler.aDatentraegerabbild[nNachtSelArrNum + 1] << 8);
                                        nShort &= ~nMaskByte; // löschen
                                        nShortNachtSel &= ~nMaskByte;
                                        nShort |= (nBitNormClosTagWert2 << nBytePosition);
                                        nShortNachtSel |= (nBitNormClosNachtWert2 << nBytePosition);
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = ((Byte)(nShort));
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos + 1] = (Byte)(nShort >> 8);
                                        Regler.aDatentraegerabbild[nNachtSelArrNum] = ((Byte)(nShortNachtSel));
                                        Regler.aDatentraegerabbild[nNachtSelArrNum + 1] = (Byte)(nShortNachtSel >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] & ~nMaskByte);
                                        Regler.aDatentraegerabbild[nNachtSelArrNum] = (Byte)(Regler.aDatentraegerabbild[nNachtSelArrNum] & ~nMaskByte);
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] | (nBitNormClosTagWert2 << nBytePosition));
                                        Regler.aDatentraegerabbild[nNachtSelArrNum] = (Byte)(Regler.aDatentraegerabbild[nNachtSelArrNum] | (nBitNormClosNachtWert2 << nBytePosition));
                                    }
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Selector 1 keeps the top bit and ORs the value into the low
                                    // seven bits. Any other selector keeps the low seven bits and
                                    // ORs the value as given, so only 0 or 128 lands in the top
                                    // bit alone.
                                    if (nSubTypeParameterWertByte == 1)
                                    {
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] & 0x80);
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] & 0x7F);
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // The value is stored as two bytes in machine byte order.
                                    // Values outside 0..65535 throw, and the item is skipped with
                                    // no bytes changed.
                                    nParameterWert = Convert.ToUInt16(paramToBeCopied.intValue);
                                    Array.Copy(BitConverter.GetBytes(nParameterWert), 0, Regler.aDatentraegerabbild, dbDBEntry.nPos, 2);
                                    break;
                                case DataType.ByteTemp:
                                    int nWert = Convert.ToInt16(paramToBeCopied.intValue);
                                    // Values from -30 to 204 add 30, giving 0..234. Other values
                                    // add 285: -40 gives 245, while 0 is not reached this way. A
                                    // result outside 0..255 throws in Convert.ToByte, and the item
                                    // is skipped.
                                    nParameterWert = ((nWert >= -30) && (nWert <= 204)) ? (nWert + 30) : (nWert + 285);
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = Convert.ToByte(nParameterWert);
                                    break;
                                case DataType.ByteRoomRef:
                                    // The double is doubled and truncated, so 20.5 gives 41 and
                                    // 20.7 also gives 41. Values above 127.5 overflow the byte and
                                    // the item is skipped.
                                    nParameterWert = (int)(paramToBeCopied.doubleValue*2);
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = Convert.ToByte(nParameterWert);
                                    break;
                                case DataType.DayOfYear:
                                    // GetDate turns a day number of the current year into month <<
                                    // 8 | day, and the low two bytes of that int are copied. For
                                    // example, 60 gives 0x0301 in a common year.
                                    nParameterWert = GetDate(paramToBeCopied.Value);
                                    Array.Copy(BitConverter.GetBytes(nParameterWert), 0, Regler.aDatentraegerabbild, dbDBEntry.nPos, 2);
                                    break;
                                case DataType.Text:
                                    Byte[] arrbuff = Encoding.ASCII.GetBytes(paramToBeCopied.Value);
                                    // Exactly nNrBytes bytes are always written: the text is cut
                                    // to that length or padded with zeros. Characters outside
                                    // ASCII become '?'.
                                    for (int j = 0; j < nNrBytes; j++)
                                    {
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos + j] = (j < arrbuff.Length) ? arrbuff[j] : (Byte)0;
                                    }
                                    break;
                                case DataType.ByteArray:
                                    Int32 nStringLength = paramToBeCopied.Value.Length;
                                    String newHexString = paramToBeCopied.Value;
                                    // The hex text is padded on the right with '0' to two digits
                                    // per byte, and any surplus digits are ignored. For example,
                                    // "ABC" for 2 bytes gives "ABC0", which writes 0xAB 0xC0. A
                                    // non-hex pair throws after the earlier bytes are already
                                    // written.
                                    for (int i1 = nStringLength; i1 < nNrBytes * 2; i1++) newHexString += "0";
                                    for (int j = 0; j < nNrBytes; j++)
                                    {
                                        Regler.aDatentraegerabbild[dbDBEntry.nPos + j] = Convert.ToByte(newHexString.Substring(j * 2, 2), 16);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
				catch (Exception e) 
				{
					// A failure on one parameter skips only that parameter; bytes it wrote before
					// the failure stay in the image.
					continue;
				}

            }
        }

        /// <summary>
        /// Writes old parameter entries with values from the current parameter table. A first pass
        /// sets visibility bits and writes every entry the table allows for offline read or write.
        /// A second pass writes the edited entries again, so their values win at positions that are
        /// also written by other entries.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<String> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<String, DB_ENTRY> dbSPPTabelle)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liEditierteParameter = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {
                    // Values are cut to their integer part, except that a ".999" fraction rounds
                    // up. For example, "12.999" gives "13" and "12.5" gives "12". sWertOriginal
                    // keeps the full text for the types that need it.
                    String sWert = a_data[0].database.currentParameterTable.parameters[Int32.Parse(Olda_data[i].Id)].Value;
                    String sWertOriginal = sWert;
                    if (sWert.Contains("."))
                    {
                        if (sWert.Contains(".999"))
                            sWert = (Int32.Parse(sWert.Substring(0, sWert.IndexOf("."))) + 1).ToString();
                        else
                            sWert = sWert.Substring(0, sWert.IndexOf("."));
                    }
                    int nID = Int32.Parse(Olda_data[i].Id);
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                        continue;

                    // Sichtbarkeitsbits: Startbyte im Abbild und Bitindex innerhalb des Bereichs
                    int nStartByte = -1;
                    int nBitIndex = 0;
                    // Upper bounds are exclusive, so ids 301 to 323 map to bits 1 to 23 of bytes 4
                    // to 6. For example, id 317 gives bit 17, which is byte 4 + 2 = 6, bit 1. Id
                    // 2420 gives bit 8, which is byte 324, bit 0.
                    if ((nID > 300) && (nID < 324))
                    {
                        nStartByte = 4;
                        nBitIndex = nID - 300;
                    }
                    else if ((nID > 400) && (nID < 424))
                    {
                        nStartByte = 7;
                        nBitIndex = nID - 400;
                    }
                    else if ((nID > 2300) && (nID < 2324))
                    {
                        nStartByte = 25;
                        nBitIndex = nID - 500;
                    }
                    else if ((nID > 600) && (nID < 624))
                    {
                        nStartByte = 10;
                        nBitIndex = nID - 600;
                    }
                    else if ((nID > 700) && (nID < 724))
                    {
                        nStartByte = 13;
                        nBitIndex = nID - 700;
                    }
                    else if ((nID > 800) && (nID < 824))
                    {
                        nStartByte = 16;
                        nBitIndex = nID - 800;
                    }
                    else if ((nID > 900) && (nID < 924))
                    {
                        nStartByte = 19;
                        nBitIndex = nID - 900;
                    }
                    else if ((nID > 1000) && (nID < 1024))
                    {
                        nStartByte = 22;
                        nBitIndex = nID - 1000;
                    }
                    else if ((nID > 2412) && (nID < 2436))
                    {
                        nStartByte = 323;
                        nBitIndex = nID - 2412;
                    }

                    if (nStartByte != -1)
                    {
                        // The bit is cleared first, since the bytes of ids 2301..2323 keep the
                        // 0xFF fill. A value other than 0 or 1 would also set neighbouring bits.
                        Regler.aDatentraegerabbild[nStartByte + nBitIndex / 8] &= (Byte)~(1 << (nBitIndex % 8));
                        Regler.aDatentraegerabbild[nStartByte + nBitIndex / 8] |= (Byte)(Int32.Parse(sWert) << (nBitIndex % 8));
                    }
                    else
                    {
                        // Edited ids are collected even when the table has no entry for them,
                        // because the second pass can resolve "&" references for those.
                        if (liEditierteWerteLautDatei.Contains(nID.ToString()))
                        {
                            liEditierteParameter.Add(Olda_data[i]);
                        }
                        if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                        {
                            DB_ENTRY dbEntry = dbSPPTabelle[Olda_data[i].communicationItem];
                            if (dbEntry.bOfflineWrite || dbEntry.bOfflineRead)
                            {
                                // Room reference and text values get the original string, because
                                // truncating at the dot would lose the half step or part of the
                                // text. All other types get the integer string.
                                InsertItemToOldAbbild((DataType)Int32.Parse(dbEntry.strType), ((DataType)Int32.Parse(dbEntry.strType) == DataType.ByteRoomRef || (DataType)Int32.Parse(dbEntry.strType) == DataType.Text) ? sWertOriginal : sWert, dbEntry, Regler, Olda_data[i]);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    continue;
                }
            }

            // References to the consistent flag ids are built as "&" + id, so the second pass can
            // recognise and skip them.
            List<String> liKonsistenteVerweise = new List<String>();
            foreach (String sFlag in lisKonsistenteFlagVar)
            {
                liKonsistenteVerweise.Add("&" + sFlag);
            }

            foreach (TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry editierterParameter in liEditierteParameter)
            {
                try
                {
                // A failure on one edited parameter skips only that parameter, through the empty
                // catch below.
                if (liKonsistenteVerweise.Contains(editierterParameter.communicationItem))
                    continue;

                String sWert = a_data[0].database.currentParameterTable.parameters[Int32.Parse(editierterParameter.Id)].Value;
                String sWertOriginal = sWert;
                if (sWert.Contains("."))
                {
                    if (sWert.Contains(".999"))
                        sWert = (Int32.Parse(sWert.Substring(0, sWert.IndexOf("."))) + 1).ToString();
                    else
                        sWert = sWert.Substring(0, sWert.IndexOf("."));
                }

                if (dbSPPTabelle.ContainsKey(editierterParameter.communicationItem))
                {
                    DB_ENTRY dbEntry = dbSPPTabelle[editierterParameter.communicationItem];
                    // Only entries marked for offline write are written again here, while the
                    // first pass also accepts entries marked for offline read.
                    if (dbEntry.bOfflineWrite)
                    {
                        InsertItemToOldAbbild((DataType)Int32.Parse(dbEntry.strType), ((DataType)Int32.Parse(dbEntry.strType) == DataType.ByteRoomRef || (DataType)Int32.Parse(dbEntry.strType) == DataType.Text) ? sWertOriginal : sWert, dbEntry, Regler, editierterParameter);
                    }
                }
                else
                {
                    // Verweis auf einen anderen Parameter: "&<Id>"
                    String sVerweisId = editierterParameter.communicationItem.Replace("&", "");
                    // The first old entry whose Id matches the reference supplies the DB entry,
                    // and so the position and type. The value written is still the edited
                    // parameter's own value. Later matches are ignored because of the break.
                    foreach (TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry alterParameter in Olda_data)
                    {
                        if (alterParameter.Id == sVerweisId)
                        {
                            if (dbSPPTabelle.ContainsKey(alterParameter.communicationItem))
                            {
                                DB_ENTRY dbVerweis = dbSPPTabelle[alterParameter.communicationItem];
                                if (dbVerweis.bOfflineWrite)
                                {
                                    InsertItemToOldAbbild((DataType)Int32.Parse(dbVerweis.strType), ((DataType)Int32.Parse(dbVerweis.strType) == DataType.ByteRoomRef || (DataType)Int32.Parse(dbVerweis.strType) == DataType.Text) ? sWertOriginal : sWert, dbVerweis, Regler, editierterParameter);
                                }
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

        /// <summary>
        /// Encodes one value given as a string, for the old-image path. The type-specific rules
        /// match the copy from live parameters, but the values are parsed from text.
        /// ErrMsgCodeFrom2Reg has no case here, so entries of that type are not written.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, String sValue, DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            Byte nParameterWert = (Byte)0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // A string containing a letter a to f is parsed as hex, otherwise as decimal.
                    // So "1F" gives 31, while "10" gives 10 and not 16.
                    if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                    {
                        nParameterWert = Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        nParameterWert = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = nParameterWert;
                    break;
                case DataType.BitsInByte:
                    // The bit number is always parsed here, so an empty or non-numeric subtype
                    // throws and the caller's catch skips the entry.
                    int nBitNr = Int32.Parse(dbEntry.strSubType);
                    int nMask = 1 << nBitNr;
                    if (nBitNr > 7)
                    {
                        int nShort = 0;
                        nParameterWert = Convert.ToByte(sValue);
                        nShort = Regler.aDatentraegerabbild[dbEntry.nPos];
                        nShort += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                        nShort &= ~nMask; // löschen
                        nShort |= (nParameterWert << nBitNr);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(nShort);
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (Byte)(nShort >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nMask);
                        nParameterWert = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nParameterWert << nBitNr));
                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff:
					// Parameter 832 fills the low seven bits and keeps the top bit; parameter 856
					// keeps the low seven bits and ORs its value. For any other id of this type
					// the byte is left as it is.
					if (Olda_data.Id == "832") // Id 832 = Zeitprogramm
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(sValue)));
                    }
					if (Olda_data.Id == "856") // Id 856 = Zeitprogramm
					{
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(sValue)));
                    }

                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // Decimal text in 0..65535 is stored as two bytes in machine byte order. The
                    // caller has already cut the text at the dot.
                    int nDatenByte = Convert.ToUInt16(sValue);
                    Array.Copy(BitConverter.GetBytes(nDatenByte), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.ByteTemp:
                    int nWert = Convert.ToInt16(sValue);
                    nDatenByte = ((nWert >= -30) && (nWert <= 204)) ? nWert + 30 : nWert + 285;
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nDatenByte);
                    break;
                case DataType.ByteRoomRef:
                    // Parsed with the invariant culture, so "20.5" gives 41 whatever the local
                    // decimal separator is.
                    nDatenByte = (int)(Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture) * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nDatenByte);
                    break;
                case DataType.DayOfYear:
                    nDatenByte = GetDate(sValue);
                    Array.Copy(BitConverter.GetBytes(nDatenByte), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text:
                    // As in the live-parameter copy, the text is cut or zero-padded to exactly the
                    // byte count from strSubType.
                    int nNrBytes = Int32.Parse(dbEntry.strSubType);
                    Byte[] arrbuff = Encoding.ASCII.GetBytes(sValue);
                    for (int j = 0; j < nNrBytes; j++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + j] = (j < arrbuff.Length) ? arrbuff[j] : (Byte)0;
                    }
                    break;
                case DataType.ByteArray:

                    nNrBytes = Int32.Parse(dbEntry.strSubType);
                    Int32 nStringLength = sValue.Length;
                    String newHexString = sValue;
                    for (int i1 = nStringLength; i1 < nNrBytes * 2; i1++) 
						newHexString += "0";
                    for (int j = 0; j < nNrBytes; j++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(newHexString.Substring(j * 2, 2), 16);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Encodes a single item with the same type rules as the full copy, but without duplicate
        /// pairing and without the split for parameter 6. Any failure, including a missing table
        /// entry or an out-of-range value, is swallowed and leaves the image as it was.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY dbDBEntry = new DB_ENTRY();
                    dbDBEntry = GetXMLData(a_data, dbSPPTabelle);
                    int n = int.Parse(a_data.communicationItem);
                    Boolean bCheck = true;
                    DataType nDatentyp = (DataType)Int32.Parse(dbDBEntry.strType);
                    int nNrBytes = 0;
                    int nBytePosition = 0;
                    int nMaskByte = 0;
                    int nDatenByte = 0;
                    int nSubTypeDatenByte = 0;
                    int nNachtSelArrNum = 99999;

                    if (dbDBEntry.strSubType != "")
                    {
                        if ((nDatentyp == DataType.ByteArray) ||
                            (nDatentyp == DataType.Text)
                        )
                        {
                            nNrBytes = Int32.Parse(dbDBEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nSubTypeDatenByte = Int32.Parse(dbDBEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            int nIndex = 0;
                            nIndex = dbDBEntry.strSubType.IndexOf(',');
                            nNachtSelArrNum = Int32.Parse(dbDBEntry.strSubType.Substring(nIndex + 1));
                            nBytePosition = Int32.Parse(dbDBEntry.strSubType.Substring(0, nIndex));
                            nMaskByte = 1 << nBytePosition;
                        }
                        else
                        {
                            nBytePosition = Int32.Parse(dbDBEntry.strSubType);
                            nMaskByte = 1 << nBytePosition;
                        }
                    }

                    Int32 nBitValue = 0;
                    if (bCheck != false)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                nBitValue = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[dbDBEntry.nPos] = ((Byte)nBitValue);
                                break;
                            case DataType.BitsInByte:
                                if (nBytePosition > 7)
                                {
                                    int nShort = 0;
                                    nBitValue = Convert.ToByte(a_data.intValue);
                                    nShort = Regler.aDatentraegerabbild[dbDBEntry.nPos];
                                    nShort += (Regler.aDatentraegerabbild[dbDBEntry.nPos + 1] << 8);
                                    nShort &= ~nMaskByte; // löschen
                                    nShort |= (nBitValue << nBytePosition);
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = ((Byte)(nShort));
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos + 1] = (Byte)(nShort >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] & ~nMaskByte);
                                    nBitValue = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] | (nBitValue << nBytePosition));
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                int nBitNormClosWert = 0;
                                int nBitNormClosNachtWert = 0;
                                //Bit in Normal/Nacht-Tabelle kopieren
                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    nBitNormClosWert = 0;
                                    nBitNormClosNachtWert = 0;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    nBitNormClosWert = 1;
                                    nBitNormClosNachtWert = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    nBitNormClosWert = 0;
                                    nBitNormClosNachtWert = 1;
                                }
                                if (nBytePosition > 7)
                                {
                                    int nShort = 0;
                                    nShort = Regler.aDatentraegerabbild[dbDBEntry.nPos];
                                    nShort += (Regler.aDatentraegerabbild[dbDBEntry.nPos + 1] << 8);
                                    int nShortNachtSel = 0;
                                    nShortNachtSel = Regler.aDatentraegerabbild[nNachtSelArrNum];
                                    nShortNachtSel += (Regler.aDatentraegerabbild[nNachtSelArrNum + 1] << 8);

                                    nShort &= ~nMaskByte; // löschen
                                    nShortNachtSel &= ~nMaskByte;

                                    nShort |= (nBitNormClosWert << nBytePosition);
                                    nShortNachtSel |= (nBitNormClosNachtWert << nBytePosition);

                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = ((Byte)(nShort));
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos + 1] = (Byte)(nShort >> 8);
                                    Regler.aDatentraegerabbild[nNachtSelArrNum] = ((Byte)(nShortNachtSel));
                                    Regler.aDatentraegerabbild[nNachtSelArrNum + 1] = (Byte)(nShortNachtSel >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] & ~nMaskByte);
                                    Regler.aDatentraegerabbild[nNachtSelArrNum] = (Byte)(Regler.aDatentraegerabbild[nNachtSelArrNum] & ~nMaskByte);
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] | (nBitNormClosWert << nBytePosition));
                                    Regler.aDatentraegerabbild[nNachtSelArrNum] = (Byte)(Regler.aDatentraegerabbild[nNachtSelArrNum] | (nBitNormClosNachtWert << nBytePosition));
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (nSubTypeDatenByte == 1)
                                {
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] & 0x7F);
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbDBEntry.nPos] | (Convert.ToByte(a_data.intValue)));
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                nDatenByte = Convert.ToUInt16(a_data.intValue);
                                Array.Copy(BitConverter.GetBytes(nDatenByte), 0, Regler.aDatentraegerabbild, dbDBEntry.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                int nWert = Convert.ToInt16(a_data.intValue);
                                nDatenByte = ((nWert >= -30) && (nWert <= 204)) ? nWert + 30 : nWert + 285;
                                Regler.aDatentraegerabbild[dbDBEntry.nPos] = Convert.ToByte(nDatenByte);
                                break;
                            case DataType.ByteRoomRef:
                                nDatenByte = (int)(a_data.doubleValue * 2);
                                Regler.aDatentraegerabbild[dbDBEntry.nPos] = Convert.ToByte(nDatenByte);
                                break;
                            case DataType.DayOfYear:
                                nDatenByte = GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes(nDatenByte), 0, Regler.aDatentraegerabbild, dbDBEntry.nPos, 2);
                                break;
                            case DataType.Text:
                                Byte[] arrbuff = Encoding.ASCII.GetBytes(a_data.Value);
                                for (int j = 0; j < nNrBytes; j++)
                                {
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos + j] = (j < arrbuff.Length) ? arrbuff[j] : (Byte)0;
                                }
                                break;
                            case DataType.ByteArray:
                                Int32 nStringLength = a_data.Value.Length;
                                String newHexString = a_data.Value;
                                for (int i1 = nStringLength; i1 < nNrBytes * 2; i1++) newHexString += "0";
                                for (int j = 0; j < nNrBytes; j++)
                                {
                                    Regler.aDatentraegerabbild[dbDBEntry.nPos + j] = Convert.ToByte(newHexString.Substring(j * 2, 2), 16);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Parses communicationItem as the SDC number and indexes the table. A missing key throws
        /// KeyNotFoundException, and every caller catches it.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int n = Convert.ToInt32(stTreeItem.communicationItem);
            return (dbSPPTabelle[n]);
        }

        /// <summary>
        /// Adds the day to the lengths of all months before nMonth in the current year; the result
        /// comes back only through strDatex. For example, month 3 and day 1 give 31 + 28 + 1 = 60
        /// in a common year. Month 0 or 1 adds no month lengths, and the return value is always 0.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref String strDatex)
        {
            int i = 1;

            int nDate = 0;
            while (i < nMonth)
            {
                nDate += DateTime.DaysInMonth(DateTime.Now.Year, i);
                i++;
            }
            nDate += nDay;
            strDatex = nDate.ToString();

            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);

            return 0;
        }

        /// <summary>
        /// Adds month lengths of the current year until the total reaches the day number, then
        /// subtracts the last month to get the day. For example, 60 stops at month 3 with a total
        /// of 90, and 90 - 31 = 59 gives day 1, so the result is (3 &lt;&lt; 8) + 1 = 769. A day
        /// number beyond the year's length reaches month 13, and DaysInMonth throws.
        /// </summary>
        private static int GetDate(String strDatum)
        {
            int i = 1;
            int nDay = 0;
            int nMonth = 0;
            int nDate = Convert.ToInt32(strDatum);

            while (true)
            {
                nDay += DateTime.DaysInMonth(DateTime.Now.Year, i);
                if (nDay >= nDate)
                    break;
                i++;
            }
            nDay -= DateTime.DaysInMonth(DateTime.Now.Year, i);

            nMonth = nDate - nDay;

            return (i << 8) + nMonth;
        }

        /// <summary>
        /// Applies the visibility structure to the item list by walking it with one running index
        /// in a fixed order: CO blocks, PA blocks, time-program directories, manual-mode items,
        /// then the WMZ conversion group. Each block assumes the item layout shown in its loop, so
        /// a change to the list's order shifts every later flag.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int idx = 0;
            int nSDCNummer = 0;
            int i = 0;
            int j = 0;
            int u = 0;
			if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
				return;
			Verriegelungen stVerriegelungenSichtbarkeit = Regler.stSichtbarkeit;
            // The walk starts at the item right after STARTREGLERABBILD.
            while (true)
            {
				if (a_data[idx++].name == "STARTREGLERABBILD" )
					break;
			}

            try
            {
                // Each CO takes a directory item, whose directoryFlags follow the CO flag, and
                // then an item whose name is parsed as a number. After these come its function
                // blocks.
                for (i = 0; i < stVerriegelungenSichtbarkeit.nCOAnzahl; i++)
                {
                    COStruct stCO = stVerriegelungenSichtbarkeit.astCOs[i];
                    if (stCO.bSichtbar == (Byte)1)
                    {
                        a_data[idx].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[idx].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    idx++;

                    nSDCNummer = Convert.ToInt32(a_data[idx].name);

                    idx++;

                    for (j = 0; j < stCO.nFBAnzahl; j++)
                    {
                        // The CO flag sets FlagVisible, and the FB flag decides FlagHide, on the
                        // item for that block.
                        if (stCO.bSichtbar == (Byte)1)
                        {
                            a_data[idx].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[idx].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }

                        FBStruct stFB = stCO.astFBs[j];
                        if (stFB.bSichtbar == (Byte)1)
                        {
                            a_data[idx].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[idx].parameterFlags |= TParameterFlags.FlagHide;
                        }
                        // Steps over the block item and the item that follows it, to the block's
                        // first parameter.
                        idx += 2;

                        // XBF Parameter auslesen
                        if (stFB.nFBParameterAnzahl == 0)
                        { //XBF: Kein Parameterstlauf in dieser Tabelle
                            // With a parameter count of 0, every item up to FBPARAMETERENDE is
                            // hidden, taking the CO's visibility. The marker is then stepped over.
                            while (a_data[idx].name != "FBPARAMETERENDE")
                            {
                                if (stCO.bSichtbar == 1)
                                {
                                    a_data[idx].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[idx].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                a_data[idx++].parameterFlags |= TParameterFlags.FlagHide;

                            }
                            idx++;
                        }
                        else
                        {
                            // Exactly nFBParameterAnzahl items take the CO's visibility and the
                            // FB's per-parameter hide flag.
                            for (u = 0; u < stFB.nFBParameterAnzahl; u++)
                            {
                                if (stCO.bSichtbar == (Byte)1)
                                {
                                    a_data[idx].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[idx].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                if (stFB.aFBParameterSichtbar[u] == (Byte)1)
                                {
                                    a_data[idx].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    a_data[idx].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                idx++;
                            }
                            // FB index 19 with exactly 2 FB parameters is followed by 5 more
                            // items. These are hidden, and any read-only ones among them are reset
                            // to their defaults.
                            if ((j == 19) && (stFB.nFBParameterAnzahl == 2)) //Leiwertanzeige
                            {
                                for (int nNachtSel = 0; nNachtSel < 5; nNachtSel++)
                                {
                                    a_data[idx].parameterFlags |= TParameterFlags.FlagHide;
                                    a_data[idx].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    if ((a_data[idx].parameterFlags & TParameterFlags.FlagRangeError) > 0)
                                    {
                                        a_data[idx].Value = a_data[idx].defaultValue;
                                        a_data[idx].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagUpperLimit);
                                    }
                                    idx++;
                                }
                            }
                            // Steps over the item that closes the block's parameter list.
                            idx++;
                        }
                    }
                }
            }
            catch (Exception e) { throw e; }
            try
            {
                // Each PA takes a directory item and a numeric-name item, followed by
                // nParameterAnzahl parameter items.
                for (i = 0; i < stVerriegelungenSichtbarkeit.nPAAnzahl; i++)
                {
                    PAStruct stPA = stVerriegelungenSichtbarkeit.astPAs[i];
                    if (stPA.bSichtbar == (Byte)1)
                    {
                        a_data[idx].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[idx].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    idx++;

                    nSDCNummer = Convert.ToInt32(a_data[idx].name);

                    idx++;

                    for (j = 0; j < stPA.nParameterAnzahl; j++)
                    {
                        // A parameter is shown only when both its PA and its own flag are 1; all
                        // others are hidden and made not visible.
                        if (stPA.bSichtbar == (Byte)1 && stPA.aPAParameterSichtbar[j] == (Byte)1)
                        {
                            a_data[idx].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[idx].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[idx].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[idx].parameterFlags &= ~TParameterFlags.FlagVisible;

                            TParameterFlags tParaFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // A hidden real parameter whose SDC number is in the duplicate list
                            // and that carries a range error has its limit and error flags cleared
                            // and returns to its default.
                            if (a_data[idx].name != "PAPARAMETERDUMMY")
                            {
                                nSDCNummer = int.Parse(a_data[idx].communicationItem);
                                for (int k = 0; k < aDoppelteSDCEintraegeMitAndererRange.Length; k++)
                                {
                                    if (nSDCNummer == aDoppelteSDCEintraegeMitAndererRange[k])
                                    {
                                        a_data[idx].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        if ((a_data[idx].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[idx].parameterFlags &= ~tParaFlags;
                                            a_data[idx].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[idx].Value = a_data[idx].defaultValue;
                                            // After the reset to the default, a default below
                                            // minValue or above maxValue is clamped to that bound
                                            // through doubleValue. For example, with a default of
                                            // 5 and a minValue of 10, the value becomes 10.
                                            if (double.Parse(a_data[idx].Value) < a_data[idx].minValue)
                                                a_data[idx].doubleValue = a_data[idx].minValue;
                                            else if (double.Parse(a_data[idx].Value) > a_data[idx].maxValue)
                                                a_data[idx].doubleValue = a_data[idx].maxValue;
                                        }
                                    }
                                }
                            }
                        }
                        idx++;
                    }
                }

            }
            catch (Exception e) { throw e; }

            byte[] arrZPs = stVerriegelungenSichtbarkeit.stZPs.aSichtbar;
            // For each time program the index moves forward to the next item whose runtime type
            // name contains DIRECTORYTABLE, ignoring case, and sets that item's visibility from
            // its byte. The index then steps past it.
            for (i = 0; i < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; i++)
            {
                //---ZP-Verzeichnis---                
                while (!(a_data[idx].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")))
                {
					idx++;
				}
                if (arrZPs[i] == (Byte)1)
                {
                    a_data[idx].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[idx].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                //---ZP---
                idx++;
            }

            Byte[] arrHands = stVerriegelungenSichtbarkeit.stHandbetrieb.aSichtbar;
            // The index moves forward to HANDBETRIEBANFANG, and the next nAnzahlItems items take
            // FlagVisible from their manual-mode bytes.
            while (a_data[idx].name != "HANDBETRIEBANFANG")
				idx++;

            for (i = 0; i < stVerriegelungenSichtbarkeit.stHandbetrieb.nAnzahlItems; i++)
            {
                if (arrHands[i] == (Byte)1)
                {
                    a_data[idx].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[idx].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                idx++;
            }
			// When the list ends before ANFANGWMZCONVERSION, the WMZ group is left unchanged.
			if (idx >= a_data.Count)
				return;
			while ((a_data[idx].name != "ANFANGWMZCONVERSION"))
			{
				idx++;
				if (idx >= a_data.Count)
					return;
			}
			//8	Bit Flag	QmFrzAllwd	isActive	Vereisungsschutz freigegeben
			//10	Bit Flag	WmzSetPtOnly	isActive	Nur Sollwertanzeige
			//5	Bit Flag	DispThOut	isActive
			//6	Bit Flag	DispQrqHwc	isActive	Qee, anzeige

			int nQmFrzAllwd = a_data[idx + 1].intValue;
			// Items 1 to 7 after the marker hold switches and modes whose intValue came from
			// decoding. Any nonzero value counts as on.
			bool isQmFrzAllwd = true;
			if (nQmFrzAllwd == 0)
				isQmFrzAllwd = false;
			int nWmzSetPtOnly = a_data[idx + 2].intValue;
			bool isWmzSetPtOnly = true;
			if (nWmzSetPtOnly == 0)
				isWmzSetPtOnly = false;
			int nDispThOut = a_data[idx + 3].intValue;
			bool isDispThOut = true;
			if (nDispThOut == 0)
				isDispThOut = false;
			int nDispQrqHwc = a_data[idx + 4].intValue;
			bool isDispQrqHwc = true;
			if (nDispQrqHwc == 0)
				isDispQrqHwc = false;
			int nQmCOnly = a_data[idx + 5].intValue;  // entweder oder !!! nicht beide
			int nQeCOnly = a_data[idx + 6].intValue;  // entweder oder !!! nicht beide
			int nQeAndQmCOnly = a_data[idx + 7].intValue;  // Zusammen

			// Items 8 to 11 after the marker are the source group, 12 to 15 group A and 16 to 19
			// group B. Groups A and B always start out hidden and not visible.
			for (i = 0; i < 4; i++)
			{
				// anfang init
				a_data[idx + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
				a_data[idx + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				a_data[idx + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
				a_data[idx + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				// ende init
			}

			// When this condition holds, A and B are set hidden again, so the source group keeps
			// its own flags.
			if ((isQmFrzAllwd == true) && (isWmzSetPtOnly == true) && (nQeAndQmCOnly == 0))
			{
				for (i = 0; i < 4; i++)
				{
					a_data[idx + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[idx + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
					a_data[idx + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[idx + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}

			if ((isQmFrzAllwd == true) && (isDispThOut == true) && (nQeCOnly == 0))
			{
				// Group A takes the source group's flags, after which the source group and B are
				// hidden.
				for (i = 0; i < 4; i++)
				{
					a_data[idx + 12 + i].parameterFlags = a_data[idx + 8 + i].parameterFlags;
					a_data[idx + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[idx + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
					a_data[idx + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[idx + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}

			if ((isQmFrzAllwd == true) && (isDispQrqHwc == true) && (nQmCOnly == 0))
			{
				// Group B takes the source group's current flags, after which the source group and
				// A are hidden. When this block and the previous one both apply, it runs second:
				// the source group is already hidden, so B copies hidden flags and all three
				// groups end up hidden.
				for (i = 0; i < 4; i++)
				{
					a_data[idx + 12 + 4 + i].parameterFlags = a_data[idx + 8 + i].parameterFlags;
					a_data[idx + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[idx + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
					a_data[idx + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[idx + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}
		}

		/// <summary>
		/// For an item whose SDC number is 117, 118 or 119 and that carries a range error, the
		/// limit and error flags are cleared and the value is kept. A non-numeric communicationItem
		/// is ignored through the empty catch.
		/// </summary>
		private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int idx)
		{
			try
			{
				int nSDCNummer = Int32.Parse(a_data[idx].communicationItem);

				TParameterFlags tParaFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

				for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
				{
					if ((nSDCNummer == aSDCEintraegeFBParameterOhneRangeError[i]) && ((a_data[idx].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError))
					{
						a_data[idx].parameterFlags &= ~tParaFlags;
						a_data[idx].parameterFlags &= ~TParameterFlags.FlagRangeError;
					}
				}
			}
			catch (Exception e) { }
		}


        /// <summary>
        /// Decodes the image like ParameterWerteAuslesen, but stores the text per parameter id in
        /// dcDefaults instead of in the items. The indexer adds missing ids and overwrites existing
        /// ones.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int nSDCNummer = -1;
            CBaseDatabase database = a_data[0].database as CBaseDatabase;
            bool isSDCProtokollTable = false;
            Dictionary<int, string> convertParameters = null;
            // Without an SDC protocol, only Convert mode with a map in the application domain data
            // decodes anything, and then only for mapped ids. With a protocol, each item's own
            // communicationItem is used and the map is never read.
            if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
			{
				if ((database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction() == TTV4Action.Convert)
				{
					convertParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
				}
			}
			else
			{
				isSDCProtokollTable = true;
			}

            foreach (ITreeItem stTreeItem in a_data)
            {
				try
				{
					if (stTreeItem is IBaseParameter)
					{
						int nID = (stTreeItem as IBaseParameter).id;
						if (!isSDCProtokollTable)
						{
							if (convertParameters != null)
							{
								if (convertParameters.ContainsKey(nID))
								{
									if (convertParameters[nID] != null)
										nSDCNummer = Convert.ToInt32(convertParameters[nID]);
									else
										continue;
								}
								else continue;
							}
							else continue;
						}
						else
						{
							nSDCNummer = ((stTreeItem as IBaseParameter).communicationItem != null) ? Convert.ToInt32((stTreeItem as IBaseParameter).communicationItem) : -1;
						}
						if ((nSDCNummer != -1) || (stTreeItem.communicationItem != null))
						{
							DB_ENTRY dbDBEntry;
							if (nSDCNummer != -1)
								dbDBEntry = Trovis5578_2_TV4.Utility.GetXMLData(nSDCNummer, dbSPPTabelle);
							else
								dbDBEntry = GetXMLData(stTreeItem, dbSPPTabelle);
							DataType nDatentyp = (DataType)Int32.Parse(dbDBEntry.strType);
							int nNrBytes = 0;
							int nBytePosition = 0;
							int nMaskByte = 0;
							int nDatenByte = 0;
							int nSubTypeDatenByte = 0;
							int nNachtSelArrNum = 99999;
							double nDatenDouble = 0.0;

							if (dbDBEntry.strSubType != "")
							{
								if ((nDatentyp == DataType.ByteArray) ||
									(nDatentyp == DataType.Text)
									)
								{
									nNrBytes = Int32.Parse(dbDBEntry.strSubType);
								}
								else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
								{
									nSubTypeDatenByte = Int32.Parse(dbDBEntry.strSubType);
								}
								else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
								{
									int nIndex = 0;
									nIndex = dbDBEntry.strSubType.IndexOf(',');
									nNachtSelArrNum = Int32.Parse(dbDBEntry.strSubType.Substring(nIndex + 1));
									nBytePosition = Int32.Parse(dbDBEntry.strSubType.Substring(0, nIndex));
									nMaskByte = 1 << nBytePosition;
								}
								else
								{
									nBytePosition = Int32.Parse(dbDBEntry.strSubType);
									nMaskByte = 1 << nBytePosition;
								}
							}

							Int32 nBitValue = 0;
							switch (nDatentyp)
							{
								case DataType.Byte:
								case DataType.ByteNoOffset:
									dcDefaults[(stTreeItem as IBaseParameter).id] = Regler.aDatentraegerabbild[dbDBEntry.nPos].ToString();
									break;
								case DataType.BitsInByte:
									nBitValue = (((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbDBEntry.nPos)) & nMaskByte) >> nBytePosition);
									dcDefaults[(stTreeItem as IBaseParameter).id] = nBitValue.ToString();
									break;
								case DataType.ErrMsgCodeFrom2Reg:
									nBitValue = 0;
									Int32 nBitValueUnabh = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbDBEntry.nPos)) & nMaskByte) >> nBytePosition;
									if ((((BitConverter.ToInt16(Regler.aDatentraegerabbild, nNachtSelArrNum)) & nMaskByte) >> nBytePosition) == 0)
									{
										nBitValue = 2;
									}
									else
									{
										nBitValue = nBitValueUnabh;
									}
									dcDefaults[(stTreeItem as IBaseParameter).id] = nBitValue.ToString();
									break;
								case DataType.ByteWMZ1ModeOrTariff:
									if (nSubTypeDatenByte == 1)
									{
										dcDefaults[(stTreeItem as IBaseParameter).id] = ((Regler.aDatentraegerabbild[dbDBEntry.nPos]) & 0x7f).ToString();
									}
									else
									{
										dcDefaults[(stTreeItem as IBaseParameter).id] = ((Regler.aDatentraegerabbild[dbDBEntry.nPos]) & 0x80).ToString();
									}
									break;
								case DataType.Int16Intel:
								case DataType.Int16IntelMDBReg:
									nDatenByte = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbDBEntry.nPos);
									dcDefaults[(stTreeItem as IBaseParameter).id] = nDatenByte.ToString();
									break;
								case DataType.ByteTemp:
									Int32 nColdLimit = Regler.aDatentraegerabbild[dbDBEntry.nPos];
									nDatenByte = ((nColdLimit >= 0) && (nColdLimit <= 234)) ? nColdLimit - 30 : nColdLimit - 285;
									dcDefaults[(stTreeItem as IBaseParameter).id] = nDatenByte.ToString();
									break;
								case DataType.ByteRoomRef:
									nDatenDouble = Regler.aDatentraegerabbild[dbDBEntry.nPos] / (double)2;
									dcDefaults[(stTreeItem as IBaseParameter).id] = nDatenDouble.ToString();
									break;
								case DataType.DayOfYear:
									nDatenByte = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbDBEntry.nPos);
									String strDatum = "";
									SetDayOfYear((nDatenByte >> 8) & 0x00ff, nDatenByte & 0x00ff, ref strDatum);
									dcDefaults[(stTreeItem as IBaseParameter).id] = strDatum;
									break;
								case DataType.Text:
									String sTemp = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbDBEntry.nPos, nNrBytes);
									sTemp = sTemp.Trim(new Char[] { (char)0 });
									dcDefaults[(stTreeItem as IBaseParameter).id] = sTemp;
									break;
								case DataType.ByteArray:
									StringBuilder sb = new StringBuilder(nNrBytes * 2);
									for (int nCount = 0; nCount < nNrBytes; ++nCount)
									{
										byte byteLanguage = Regler.aDatentraegerabbild[nCount + dbDBEntry.nPos];
										sb.Append(HEX_TABLE[byteLanguage >> 4]);
										sb.Append(HEX_TABLE[byteLanguage & 0xF]);
									}
									dcDefaults[(stTreeItem as IBaseParameter).id] = sb.ToString();
									break;
							}
						}
					}
				}
				catch (Exception e) { continue; }
            }
        }

		/// <summary>
		/// Indexed by a nibble from 0 to 15, giving uppercase hex digits for the ByteArray
		/// decoders.
		/// </summary>
		private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
    }
}
