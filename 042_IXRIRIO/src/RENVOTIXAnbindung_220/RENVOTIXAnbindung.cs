/*
 * Converts parameter values between a 4096-byte controller image
 * (Reglerabbild.aDatentraegerabbild) and a flat list of tree items, using an SDC table that maps
 * each communication item to a byte position, a data type and a subtype. The read path decodes
 * bytes into item values (ParameterWerteAuslesen) or into a defaults dictionary
 * (DefaultWerteAuslesen). VerriegelungenAuslesen then walks the same item list in a fixed
 * marker-based order and sets visibility and hide flags from the Verriegelungen structure. The
 * write path starts with ReglerAbbildGenerieren or AltesReglerAbbildGenerieren, which pre-fill the
 * image, and then encodes every parameter; EinzelnenParameterWertInReglerabbildKopieren encodes a
 * single item. Every encoder mirrors a decoder, for example ByteTemp offsets by 30 and ByteRoomRef
 * stores half steps. Per-item exceptions are swallowed in the bulk loops, so one bad entry leaves
 * its bytes unchanged and the loop goes on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Linq;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

using TrovisDllGemeinsameKlassen;

namespace IXRIRIO.RENVOTIXAnbindung_220
{
	/// <summary>
	/// All members are static and keep no per-call state: each method receives the image, the item
	/// list and the SDC table as arguments, and only the static ID lists below are shared between
	/// calls.
	/// </summary>
	public static class RENVOTIXAnbindung
	{
		/// <summary>
		/// Visibility record for one PA group: a visible flag, the number of parameters in use and
		/// one visibility byte per parameter, up to 60. With Pack = 1 there is no padding, so the
		/// marshalled size is 1 + 4 + 60 = 65 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct PAStruct
		{
			public Byte bSichtbar;
			public Int32 nParameterAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
			public Byte[] aPAParameterSichtbar;
			/// <summary>
			/// The array must be allocated here because a default-initialised struct holds a null
			/// array, and VerriegelungenAuslesen indexes aPAParameterSichtbar by parameter
			/// position.
			/// </summary>
			public PAStruct(Byte bSichtbarPar = 0, Byte nParameterAnzahlPar = 0)
			{
				bSichtbar = bSichtbarPar;
				nParameterAnzahl = nParameterAnzahlPar;
				aPAParameterSichtbar = new Byte[60];
			}
		}

		/// <summary>
		/// Visibility record for one function block: a visible flag, the number of block parameters
		/// and one visibility byte per parameter, up to 30. Its packed size is 1 + 4 + 30 = 35
		/// bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct FBStruct
		{
			public Byte bSichtbar;
			public Int32 nFBParameterAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
			public Byte[] aFBParameterSichtbar;
			public FBStruct(Byte bSichtbarPar = 0, Int32 nFBParameterAnzahlPar = 0)
			{
				bSichtbar = bSichtbarPar;
				nFBParameterAnzahl = nFBParameterAnzahlPar;
				aFBParameterSichtbar = new Byte[30];
			}
		}

		/// <summary>
		/// Visibility record for one CO group holding up to 24 function blocks. Its packed size is
		/// 1 + 4 + 24 × 35 = 845 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct COStruct
		{
			public Byte bSichtbar;
			public Int32 nFBAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
			public FBStruct[] astFBs;
			/// <summary>
			/// Every one of the 24 blocks is constructed, so each nested aFBParameterSichtbar array
			/// exists even when nFBAnzahl is smaller; readers rely on nFBAnzahl to know how many
			/// are meaningful.
			/// </summary>
			public COStruct(Byte bSichtbarPar = 0, Int32 nFBAnzahlPar = 0)
			{
				bSichtbar = bSichtbarPar;
				nFBAnzahl = nFBAnzahlPar;
				astFBs = new FBStruct[24];
				for (int nIndex = 0; nIndex < 24; nIndex++)
					astFBs[nIndex] = new FBStruct(0, 0);
			}
		}

		/// <summary>
		/// Count of time programs plus one visibility byte for each of at most 10, giving 14 packed
		/// bytes. VerriegelungenAuslesen reads aSichtbar[i] for i below nAnzahlZeitprogramme, so a
		/// count above 10 runs past the array.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct ZeitprogrammeStruct
		{
			public Int32 nAnzahlZeitprogramme;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public Byte[] aSichtbar;
			public ZeitprogrammeStruct(Int32 nAnzahlZeitprogrammePar = 0)
			{
				nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
				aSichtbar = new Byte[10];
			}
		}

		/// <summary>
		/// Count of manual-operation items plus one visibility byte for each of at most 50, giving
		/// 54 packed bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct HandbetriebStruct
		{
			public Int32 nAnzahlItems;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
			public Byte[] aSichtbar;
			public HandbetriebStruct(Int32 nAnzahlHandbetriebItems = 0)
			{
				nAnzahlItems = nAnzahlHandbetriebItems;
				aSichtbar = new Byte[50];
			}
		}
		/// <summary>
		/// Complete visibility block: 10 CO records, 10 PA records, time programs and manual
		/// operation. Its packed size is 4 + 10 × 845 + 4 + 10 × 65 + 14 + 54 = 9176 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct Verriegelungen
		{
			public Int32 nCOAnzahl; // nCOAnzahlPar darf höchstens 10 sein
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public COStruct[] astCOs;
			public Int32 nPAAnzahl; // nPAAnzahlPar darf höchstens 10 sein
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public PAStruct[] astPAs;
			public ZeitprogrammeStruct stZPs;
			public HandbetriebStruct stHandbetrieb;
			/// <summary>
			/// All 10 CO and 10 PA slots are filled with empty records so the nested arrays are
			/// never null; nCOAnzahl and nPAAnzahl decide how many slots VerriegelungenAuslesen
			/// actually walks.
			/// </summary>
			public Verriegelungen(Int32 nCOAnzahlPar = 0, Int32 nPAAnzahlPar = 0)
			{
				nCOAnzahl = nCOAnzahlPar;
				nPAAnzahl = nPAAnzahlPar;
				astCOs = new COStruct[10];
				for (int nIndex = 0; nIndex < 10; nIndex++)
					astCOs[nIndex] = new COStruct(0, 0);
				astPAs = new PAStruct[10];
				for (int nIndex = 0; nIndex < 10; nIndex++)
					astPAs[nIndex] = new PAStruct(0, 0);
				stZPs = new ZeitprogrammeStruct(0);
				stHandbetrieb = new HandbetriebStruct(0);
			}
		}
		/// <summary>
		/// Whole controller image: 4096 data bytes followed by the 9176-byte visibility block,
		/// 13272 bytes packed. The struct is passed by value, but aDatentraegerabbild is an array
		/// reference, so writes through a copy still change the caller's bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct Reglerabbild
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
			public byte[] aDatentraegerabbild;
			public Verriegelungen stSichtbarkeit;
			/// <summary>
			/// The byte argument is not read; it only selects this constructor, which allocates the
			/// 4096-byte array and the nested visibility records.
			/// </summary>
			public Reglerabbild(byte dummy)
			{
				aDatentraegerabbild = new byte[4096];
				stSichtbarkeit = new Verriegelungen(0, 0);
			}
		}

		/// <summary>
		/// Parameter IDs as strings. ParameterWerteInAltesReglerabbildKopieren turns each into a
		/// communication item such as "&amp;10", and edited entries that reference one of these
		/// items are skipped in its second pass.
		/// </summary>
		static public List<string> lisKonsistenteFlagVar = new List<string> { "10", "11", "12", "100", "101", "111", "131", "132" };
		/// <summary>
		/// Parameter IDs whose old values ParameterWerteInAltesReglerabbildKopieren ignores
		/// entirely; they are neither written nor queued as edited.
		/// </summary>
		static public List<string> lisInKonsistenteFlagVar = new List<string> { "9", "13", "15", "16", "17" };
		/// <summary>
		/// Communication items that occur on several items with different value ranges.
		/// ParameterWerteInReglerabbildKopieren uses the position in this array to track the first
		/// occurrence, and VerriegelungenAuslesen resets range errors of hidden PA parameters that
		/// carry one of them.
		/// </summary>
		static private int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
		/// <summary>
		/// Further communication items that may appear on several items; they only take part in the
		/// step that picks another item's value in ParameterWerteInReglerabbildKopieren.
		/// </summary>
		static private int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101 };
		/// <summary>
		/// Maps a nibble 0..15 to its uppercase hex digit, used when ByteArray bytes are turned
		/// into text.
		/// </summary>
		private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
		/// <summary>
		/// Communication items whose range-error and limit flags ErrorFlagsFBParameterUeberpruefen
		/// clears.
		/// </summary>
		static private int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };

		// Die Verriegelungen
		public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Values are read first and visibility second. VerriegelungenAuslesen can reset the
            // Value of some hidden PA parameters to their default, and reading values afterwards
            // would overwrite that reset.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }

        /// <summary>
        /// Builds a fresh image from the current items: each byte not written later stays 0xFF, and
        /// the flag areas start cleared.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Writes go into the caller's array even though Regler is a by-value struct, because
            // only the array reference is copied.
            for (int nIndex = 0; nIndex < 4096; nIndex++)
                Regler.aDatentraegerabbild[nIndex] = 0xFF;

            // Bytes 4 to 24 are the bit area that the old-image path fills with |= for IDs
            // 301..323, 401..423 and so on up to 1001..1023. OR can only set bits, so these bytes
            // must start at 0 rather than 0xFF.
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

            // nMaxZeitschalter immer kopieren !
            Regler.aDatentraegerabbild[323] = 0x00;
            // Bytes 323 to 328 are cleared for the same reason. IDs 2413..2435 set bits here in
            // the old-image path; for example ID 2420 gives nBit 8, which is byte 323 + 1 = 324,
            // bit 0.
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;

            // Only the first item's database and the first SDC protocol table are consulted to
            // locate the XML description file.
            var db = a_data[0].database;
            var proto = db.currentMainTable.sdcProtcolTables[0];
            string strDbFile = proto.getCommunicationParameterValue("DatabaseFilename");
            // When "DatabaseFilename" is null the name is built from "DatabaseFile" plus ".xml".
            // If that value is null as well, concatenation yields just ".xml".
            strDbFile = strDbFile ?? proto.getCommunicationParameterValue("DatabaseFile") + ".xml";

            string strTopic = proto.getCommunicationParameterValue("Topic");

            XmlDocument xmlDoc = new XmlDocument();
            // The XML file is looked up in the parent directory of ModuleDirectory. A missing file
            // throws here, and this method has no catch, so the exception reaches the caller.
            xmlDoc.Load(db.getAdditionalValue("ModuleDirectory").ToString() + "/../" + strDbFile);

            var xmlBasis = xmlDoc.DocumentElement;
            // First the device-list entry whose Topic child equals the protocol topic is found.
            // Its Tabelle text names the element type to search, and the element of that type with
            // ID 130 supplies the byte position. A missing node makes the chained calls throw a
            // NullReferenceException.
            var node = xmlBasis.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strTopic));
            var xmlnode = xmlBasis.SelectSingleNode(string.Format("descendant::{0}[ID='130']", node.SelectSingleNode("./Tabelle").InnerXml));
            string strPosition = xmlnode.SelectSingleNode("./Position").InnerXml;

            int nPositionAmSpeicher = int.Parse(strPosition);

            // Parameter 130's value must fit 0..65535, otherwise Convert.ToUInt16 throws. It is
            // stored as two bytes in machine order; on a little-endian PC, 300 (0x012C) becomes
            // 0x2C at Position and 0x01 at Position + 1.
            ushort usZahl = Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);
            
            byte[] datentraegerarray = BitConverter.GetBytes(usZahl);
            Array.Copy(datentraegerarray, 0, Regler.aDatentraegerabbild, nPositionAmSpeicher, 2);

            // All other parameters are encoded after the header bytes and parameter 130 are in
            // place.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Same pre-fill as ReglerAbbildGenerieren, but the values come from an older parameter
        /// list and the SDC table is keyed by the communication item string instead of an int.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            for (int nIndex = 0; nIndex < 4096; nIndex++)
                Regler.aDatentraegerabbild[nIndex] = 0xFF;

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

            // nMaxZeitschalter immer kopieren !
            Regler.aDatentraegerabbild[323] = 0x00;
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;

            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }

        // Hier werden alle Parameterwerte ausgelesen (Display-Format, nicht Kommunikations-Format)
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Decodes each parameter from the image into its Value string, in display form. The
            // position, type and subtype come from the SDC entry of the item's communication
            // index.
            int kommunikationsIndex = -1;

            CBaseDatabase dbCurrent = ((CBaseDatabase) a_data[0].database);

	        bool isDbCloading = false;

            Dictionary<int,string> dictConvert = null;

	        // Without an active protocol nothing is read, and every item keeps its current Value.
	        if (dbCurrent.currentMainTable.sdcCurrentProtocolIndex == -1) // Die Performancesteigerung durch das SDC-Device-Communication.Update() nur wenn die Kommunikation existiert
		        return;

            var dictCurr = dbCurrent.versionTableInternal.currentParameterTable.parameters;

            // In Convert mode a mapping from parameter id to communication index is taken from the
            // AppDomain slot "convertParameters"; it is used only for items that have no
            // communication item of their own.
            var actComp = ((IOperatingMode)dbCurrent.getAdditionalValue("OperatingMode")).getAction();

	        if (dictCurr != null  && actComp == TTV4Action.Convert) {
				dictConvert = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int,string>;
			}

            isDbCloading = true;

            for (int nIndex = 0; nIndex < a_data.Count; nIndex++)
            {
                // Any exception for one item, such as a missing table key, a non-numeric string or
                // a position past the 4096 bytes, is swallowed by the catch below. The item keeps
                // its old Value and the loop continues with the next one.
                try
                {
	                if( a_data[nIndex] as IBaseParameter != null)
	                {
                        var id = (a_data[nIndex] as IBaseParameter).id;
                        // communicationItem holds the index as text. A non-numeric string throws
                        // here and the item is skipped.
                        kommunikationsIndex = a_data[nIndex].communicationItem != null ? Convert.ToInt32(a_data[nIndex].communicationItem) : -1; // copy

					    if(kommunikationsIndex == -1 && dictConvert != null && dictConvert.ContainsKey(id) && dictConvert[id] != null)
						    kommunikationsIndex = Convert.ToInt32(dictConvert[id]);

					    //Parameter muss für Zuordnung in XML-Datei freigegeben sein
					    if (kommunikationsIndex != -1 || 
					         (a_data[nIndex].communicationItem) != null)
					    {
						    DB_ENTRY stEntry;
						    // With a resolved index the shared Utility lookup is used; otherwise
						    // the local GetXMLData parses the item's own communication item, and
						    // an unknown key throws KeyNotFoundException.
						    if (kommunikationsIndex != -1)
							    stEntry = Utility.GetXMLData(kommunikationsIndex, dbSPPTabelle);
						    else
							    stEntry = GetXMLData(a_data[nIndex], dbSPPTabelle);
						    // strType stores the DataType number as decimal text.
						    DataType nDatentyp = (DataType)int.Parse(stEntry.strType);

						    int nNumBits = 0;
						    int nBitA = 0, nBitB = 0;
						    int nNumByte = 0;
						    int nSubIndex = 0;

						    double dBuf = 0;

						    // Lesen von Daten aus dem Datenstrukturabbild

						    int nStringlaenge = 0;
						    int nZahl = 0;

                            // 99999 lies beyond the image. An ErrMsgCodeFrom2Reg entry without a
                            // subtype therefore throws on its second read, and the item is
                            // skipped.
                            int nIndexBitB = 99999;// ist immer auf den nichts da 

	                        // The subtype's meaning depends on the type. It is a byte length for
	                        // Text and ByteArray, a selector for the WMZ byte, "bit,position" for
	                        // ErrMsgCodeFrom2Reg and a bit number otherwise. For example "3,120"
	                        // gives nBitA 3, mask 8 and a second register at byte 120.
	                        if (stEntry.strSubType != "")
	                        {
		                        if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray) // DT_BSTRING
		                        {
			                        nStringlaenge = int.Parse(stEntry.strSubType);
		                        }
	                           // 2 Zahlen ... Der Status eines Parameters wird ausgelesen
		                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
		                        {
			                        nSubIndex = int.Parse(stEntry.strSubType);
		                        }
		                        else if(nDatentyp == DataType.ErrMsgCodeFrom2Reg) // 2 Zahlen ... die zweite ist der Index für den zweiten Wert
		                        {
			                        int nKommaPos = stEntry.strSubType.IndexOf(',');
			                        nIndexBitB = int.Parse(stEntry.strSubType.Substring(nKommaPos + 1));
			                        nBitA = int.Parse(stEntry.strSubType.Substring(0, nKommaPos));
			                        // nNumBits is a single-bit mask, not a count; bit 10 gives
			                        // 0x400.
			                        nNumBits = 1 << nBitA;
		                        }
		                        else
		                        {
			                        nBitA = int.Parse(stEntry.strSubType);
			                        nNumBits = 1 << nBitA;
		                        }
	                        }
                            int nRetVal = 0;

						    switch (nDatentyp)
                            {
                                case DataType.Byte: case DataType.ByteNoOffset:
                                    {
                                        var x = a_data[nIndex];
                                        // Byte types show the raw byte as a decimal number,
                                        // 0..255.
                                        Int32 nAHN = Regler.aDatentraegerabbild[stEntry.nPos];
                                        x.Value = nAHN.ToString();
                                    }
                                    break;
					            case DataType.BitsInByte:
						            // Sixteen bits are read starting at nPos so that bit numbers 8
						            // to 15 reach the following byte. With bytes 0x00, 0x04 and
						            // bit 10, the result is (0x0400 & 0x400) >> 10 = 1.
						            nRetVal = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos) & nNumBits) >> nBitA; //Int16->Int32
                                    a_data[nIndex].Value = nRetVal.ToString();
						            break;
					            case DataType.ErrMsgCodeFrom2Reg:
						            // The same bit is read from two registers. If the bit in the
						            // second register at nIndexBitB is 0 the value is 2; otherwise
						            // it is the bit from the first register, 0 or 1. nBitA is
						            // reused to hold the second bit. This inverts the write
						            // mapping 2 → (0,0), 1 → (1,1), 0 → (0,1).
						            nRetVal = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos) & nNumBits) >> nBitA;

						            nNumByte = 0;

						            nBitA = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nIndexBitB) & nNumBits) >> nBitA;
						            if (nBitA == 0)
							            nNumByte = 2;
						            else
							            nNumByte = nRetVal;

						            a_data[nIndex].Value = nNumByte.ToString();

						            break;
					            case DataType.ByteWMZ1ModeOrTariff:
						            // Selector 1 yields the low seven bits; any other selector
						            // yields bit 7 unshifted, as 0 or 128. A byte 0x85 gives 5 or
						            // 128.
						            if (nSubIndex == 1)
							            a_data[nIndex].Value = ((Regler.aDatentraegerabbild[stEntry.nPos]) & 0x7f).ToString();
						            else
							            a_data[nIndex].Value = ((Regler.aDatentraegerabbild[stEntry.nPos]) & 0x80).ToString();

						            break;
					            case DataType.Int16Intel: case DataType.Int16IntelMDBReg:
						            // Read as unsigned, so the value shown ranges from 0 to 65535.
						            nZahl = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stEntry.nPos);
						            a_data[nIndex].Value = nZahl.ToString();
						            break;
					            case DataType.ByteTemp:
						            nNumByte = Regler.aDatentraegerabbild[stEntry.nPos];

						            // Bytes 0..234 map to -30..204 and bytes 235..255 map to
						            // -50..-30. For example byte 20 gives -10 and byte 240 gives
						            // -45.
						            nZahl = (0 <= nNumByte && nNumByte <= 234) ? nNumByte - 30 : nNumByte - (256 + 29);
						            a_data[nIndex].Value = nZahl.ToString();
						            break;
					            case DataType.ByteRoomRef:
						            // The byte counts half steps, so 45 gives 22.5. The text uses
						            // the current culture's decimal separator.
						            dBuf =  Regler.aDatentraegerabbild[stEntry.nPos] / 2.0;
						            a_data[nIndex].Value = dBuf.ToString();
						            break;
					            case DataType.DayOfYear: // Es wird der Display-Value geholt
						            // For example 0x0305 is month 3, day 5, which SetDayOfYear
						            // turns into 31 + 28 + 5 = 64, or 65 in a leap year, because
						            // the current year is used.
						            nZahl = BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos);

						            // Datentraegerabbild Monat im High ByteValue und Tag im Low ByteValue
						            // Angezeigt wird die Nr vom Tag im Jahr

						            string strDatex = "";
						            SetDayOfYear((nZahl >> 8) & 0xff, (nZahl & 0x00ff), ref strDatex);
						            a_data[nIndex].Value = strDatex;
						            break;
					            case DataType.Text:	// Hard-coded string
						            // Exactly nStringlaenge bytes are decoded as ASCII, and NUL
						            // characters are trimmed from both ends.
						            string strChar = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stEntry.nPos, nStringlaenge).Trim('\0');
						            a_data[nIndex].Value = strChar;
						            break;
						        case DataType.ByteArray:
						            // Each byte becomes two uppercase hex digits, so {0x1A, 0x02}
						            // yields "1A02".
						            StringBuilder hex = new StringBuilder(nStringlaenge * 2);
						            for (int i = 0; i < nStringlaenge; i++)
						            {
						                var b = Regler.aDatentraegerabbild[(i + stEntry.nPos)];
						                hex.Append(HEX_TABLE[b >> 4]);
						                hex.Append(HEX_TABLE[b & 0x0F]);
						            }
						            a_data[nIndex].Value = hex.ToString();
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
        /// Encodes each parameter into the image using the same position, type and subtype rules
        /// that ParameterWerteAuslesen uses for decoding. Communication items shared by several
        /// items get extra handling to decide which value lands in the bytes.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            IBaseParameter paramToBeCopied;

            // One row per entry of aDoppelteSDCEintraegeMitAndererRange. Column 0 marks that the
            // ID was already seen, and column 1 holds the list index of that first item.
            int[,] byteArrToDetermineHighestRange = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            IOperatingMode vComp = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            var xComp = vComp.getAction();

	        // Without an active protocol the image keeps its pre-filled bytes.
	        if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1) // Die Performancesteigerung durch das SDC-Device-Communication.Update() nur wenn die Kommunikation existiert
		        return;

            for (int nIndex = 0; nIndex < a_data.Count; nIndex++)
            {
                try
                {
                    // Exceptions for one item are swallowed by the catch at the end of the loop;
                    // bytes written before the failure stay written.
                    if (a_data[nIndex] as IBaseParameter != null)
                    {
                        // Filter hier drin, kopiere nur die Parameter für die ein Index in der SDC-Tabelle zur Verfügung steht

                        if (a_data[nIndex].communicationItem != null)
                        {
                            DB_ENTRY stEntry = new DB_ENTRY();
                            // GetXMLData throws KeyNotFoundException for an index missing from the
                            // table, which ends this item.
                            stEntry = GetXMLData(a_data[nIndex], dbSPPTabelle);

                            int nID = Convert.ToInt32(a_data[nIndex].communicationItem);

                            bool bSetVariable = true;
                            DataType nDatentyp = (DataType)int.Parse(stEntry.strType);

                            int nNumBits = 0;
                            int nBitA = 0, nBitB = 0;
                            int nNumByte = 0;
                            int nSubIndex = 0;
                            double dBuf = 0;
                            int nStringlaenge = 0;
                            int nZahl = 0;

                            int nIndexBitB = 99999; // Da ist nichts

                            if (stEntry.strSubType != "")
	                        {
		                        if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
		                        {
			                        nStringlaenge = int.Parse(stEntry.strSubType);
		                        }
		                        else if( nDatentyp == DataType.ByteWMZ1ModeOrTariff)
		                        {
			                        nSubIndex = int.Parse(stEntry.strSubType);
		                        }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    int nKommaPos = stEntry.strSubType.IndexOf(',');
                                    nIndexBitB = int.Parse(stEntry.strSubType.Substring(nKommaPos + 1));
                                    nBitA = int.Parse(stEntry.strSubType.Substring(0, nKommaPos));
                                    nNumBits = 1 << nBitA;
                                }
                                else
                                {
                                    nBitA = int.Parse(stEntry.strSubType);
                                    nNumBits = 1 << nBitA;
                                }
	                        }

                            byte usZahl = 0;
                            paramToBeCopied = (a_data[nIndex] as IBaseParameter);

                            // Check for ID, take the unoccupied one
                            if ((a_data[nIndex].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible || (a_data[nIndex].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide)
                            {
                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    if (nID == aDoppelteSDCEintraegeMitAndererRange[i])
                                    {
                                        bSetVariable = false;
                                        if (byteArrToDetermineHighestRange[i, 0] == 0)
                                        {
                                            byteArrToDetermineHighestRange[i, 0] = 1;
                                            byteArrToDetermineHighestRange[i, 1] = nIndex;
                                        }
                                        else
                                        {
                                            bSetVariable = true;
                                            // This continue only moves the inner search on to the
                                            // next array entry, so bSetVariable stays true and the
                                            // item is still written below.
                                            if (a_data[nIndex].intValue == a_data[byteArrToDetermineHighestRange[i, 1]].intValue)
                                                continue;
                                            else
                                            {
                                                // This assignment changes the tree item itself, not
                                                // just the bytes written.
                                                if (a_data[nIndex].intValue == Convert.ToInt32(a_data[nIndex].defaultValue))
                                                    a_data[nIndex].intValue = a_data[byteArrToDetermineHighestRange[i, 1]].intValue;
                                                else
                                                    continue;
                                            }
                                        }
                                    }
                                }
                            }

                            usZahl = 0;
                            if (bSetVariable == true)
                            {
                                // check ob da doppelte vorkommen ohne dass andere range haben, in zweitem Schritt schreiben
                                if (aDoppelteSDCEintraegeMitAndererRange.Contains(nID) ||
                                    aDoppelteSDCEintraegeOhneAndererRange.Contains(nID))
                                {
                                    var valsWithRange = 
                                        from c in a_data
                                        where (c is IBaseParameter && c.communicationItem == ((ITreeItem)paramToBeCopied).communicationItem)
                                        select c;
                                    if (valsWithRange.Count() > 1)
                                    {
                                        var uniqueValRanges =
                                        from x in valsWithRange
                                        where x.Value != ((ITreeItem)paramToBeCopied).Value
                                        select x;
                                        var n = uniqueValRanges.Count();
                                        if (n > 0)
                                        {
                                            var emptyRangeID =
                                            from s in uniqueValRanges
                                            where (s.parameterFlags & ~TParameterFlags.FlagHide) != 0
                                            select s;
                                            var n1 = emptyRangeID.Count();
                                            try
                                            {
                                                paramToBeCopied = emptyRangeID.First() as IBaseParameter;
                                            }
                                            catch { }
                                        }
                                    }
                                }

                                switch (nDatentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        {
                                            try
                                            {
                                                // Convert.ToByte throws OverflowException for values
                                                // below 0 or above 255. In that case usZahl is still
                                                // 0 from the reset above.
                                                usZahl = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                                Regler.aDatentraegerabbild[stEntry.nPos] = usZahl;
                                            }
                                            catch (OverflowException)
                                            {
                                                // Only when loading a file, and only for parameter 6
                                                // above 255, is the value split: the low byte goes
                                                // here and the upper part goes to parameter 8. Any
                                                // other overflow writes 0 at nPos.
                                                if (xComp == TTV4Action.LoadFile &&
                                                    paramToBeCopied.id == 6 &&
                                                    ((ITreeItem)paramToBeCopied).intValue > 255)
                                                {
                                                    int nMinVers = 0;
                                                    // From 4096 up, the low byte stays here. Example:
                                                    // 0x2050 (8272) gives byte 0x50 (80) and 2 for
                                                    // parameter 8.
                                                    if ((((ITreeItem)paramToBeCopied).intValue) >= 4096) // Bis Version 5.0
                                                    {
                                                        usZahl = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0xFF);
                                                        nMinVers = ((((ITreeItem)paramToBeCopied).intValue) & ~0x0FFF) >> 12;
                                                    }
                                                    else  // Ab Version 4.0
                                                    {
                                                        // Below 4096 the split is at 8 bits; for example
                                                        // 0x0450 (1104) gives byte 0x50 and 4 for parameter
                                                        // 8.
                                                        usZahl = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0x00FF);
                                                        nMinVers = ((((ITreeItem)paramToBeCopied).intValue) & ~0x00FF) >> 8;
                                                    }

                                                    // Only the first item with id 8 receives the upper
                                                    // part. If there is none, just the low byte is
                                                    // written.
                                                    var P8 = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
                                                    if (P8.Count() > 0)
                                                        P8.First().intValue = nMinVers;
                                                }
                                                Regler.aDatentraegerabbild[stEntry.nPos] = usZahl;
                                            }

                                        }
                                        break;
                                    case DataType.BitsInByte:

                                        // Setze die entsprechenden Bits sauber - ohne andere Bits zu verstellen
                                        if (nBitA > 7)
                                        {
                                            int nDatentraegerabbildLesen=0;

											usZahl = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
											nDatentraegerabbildLesen = Regler.aDatentraegerabbild[stEntry.nPos];
											nDatentraegerabbildLesen += (Regler.aDatentraegerabbild[stEntry.nPos + 1] << 8);
											nDatentraegerabbildLesen &= ~nNumBits;
											nDatentraegerabbildLesen = (nDatentraegerabbildLesen | (usZahl << nBitA));
											Regler.aDatentraegerabbild[stEntry.nPos] = (byte)nDatentraegerabbildLesen;
											Regler.aDatentraegerabbild[stEntry.nPos + 1] = (byte)(nDatentraegerabbildLesen >> 8);
                                        }

                                        else
                                        {
                                            // Bits 0 to 7 live in the single byte at nPos: the bit
                                            // is cleared first so that a value of 0 actually
                                            // resets it.
                                            Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] & ~nNumBits);

                                            usZahl = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                            Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] | (usZahl << nBitA));
                                        }

                                        break;
                                    case DataType.ErrMsgCodeFrom2Reg:// Checkboxinhalt

                                        // Maps the three-state value to a pair of bits: 2 → (0,0),
                                        // 1 → (1,1), 0 → (0,1). Any other value in 3..255 leaves
                                        // both bits 0, the same as 2.
                                        int usZahl0 = 0;
                                        int usZahl1 = 0;

                                        if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 2)
                                        {
                                            usZahl0 = 0;
                                            usZahl1 = 0;

                                        }

                                        if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 1)
                                        {
                                            usZahl0 = 1;
                                            usZahl1 = 1;
                                        }

                                        if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 0)
                                        {
                                            usZahl0 = 0;
                                            usZahl1 = 1;
                                        }

                                        // Setze die entsprechenden Bits sauber - ohne andere Bits zu verstellen
                                        if (nBitA > 7)
                                        {
                                            int nDatentraegerabbildLesen = 0;

                                            nDatentraegerabbildLesen = Regler.aDatentraegerabbild[stEntry.nPos];
                                            nDatentraegerabbildLesen += (Regler.aDatentraegerabbild[stEntry.nPos+1] << 8);

											int nHelp = 0;

											nHelp = Regler.aDatentraegerabbild[nIndexBitB];
											nHelp += (Regler.aDatentraegerabbild[nIndexBitB+1] << 8);

											nDatentraegerabbildLesen &= ~nNumBits;
											nHelp &= ~nNumBits;

											nDatentraegerabbildLesen = nDatentraegerabbildLesen | (usZahl0 << nBitA);
											nHelp = nHelp | (usZahl1 << nBitA);

											Regler.aDatentraegerabbild[stEntry.nPos] = (byte)nDatentraegerabbildLesen;
											Regler.aDatentraegerabbild[stEntry.nPos + 1] = (byte)(nDatentraegerabbildLesen >> 8);

											Regler.aDatentraegerabbild[nIndexBitB] = (byte)nHelp;
											Regler.aDatentraegerabbild[nIndexBitB + 1] = (byte)(nHelp >> 8);
                                        }
                                        else
                                        {
											Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] & ~nNumBits);
											Regler.aDatentraegerabbild[nIndexBitB] = (byte)(Regler.aDatentraegerabbild[nIndexBitB] & ~nNumBits);

											Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] | (usZahl0 << nBitA));
											Regler.aDatentraegerabbild[nIndexBitB] = (byte)(Regler.aDatentraegerabbild[nIndexBitB] | (usZahl1 << nBitA));
                                        }
                                        break;
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        // Selector 1 keeps bit 7 and ORs the value into the low
                                        // seven bits, which needs a value of 0..127. Any other
                                        // selector keeps the low bits and ORs the value in, which
                                        // matches the 0 or 128 that the reader returns.
                                        if (nSubIndex == 1)
                                        {
                                            Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] & 0x80);
                                            Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] | Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] & 0x7f);
                                            Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] | Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                        }

                                        break;
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        {
                                            // Convert.ToUInt16 throws for negative values or
                                            // values above 65535. GetBytes on the int returns four
                                            // bytes, and only the first two, the low half on a
                                            // little-endian PC, are copied.
                                            nZahl = Convert.ToUInt16(((ITreeItem)paramToBeCopied).intValue);
                                            byte[] datentraegerarray = BitConverter.GetBytes(nZahl);

                                            Array.Copy(datentraegerarray, 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                                        }
                                        break;
                                    case DataType.ByteTemp:
                                        {
                                            // Inverse of the reader's offset: -10 gives 20 and -45
                                            // gives 240. Values from -50 to 204 read back
                                            // unchanged; results outside 0..255 make
                                            // Convert.ToByte throw, and the byte is left as it
                                            // was.
                                            nZahl = Convert.ToInt16(((ITreeItem)paramToBeCopied).intValue);
                                            nZahl = (-30 <= nZahl && nZahl <= 204) ? nZahl + 30 : nZahl + (256 + 29);
                                            Regler.aDatentraegerabbild[stEntry.nPos] = Convert.ToByte(nZahl);
                                        }
                                        break;
                                    case DataType.ByteRoomRef:
                                        {
                                            // Doubling and truncating stores half steps: 22.5
                                            // gives 45, and 22.7 also gives 45. The largest value
                                            // that fits is 127.5, stored as 255.
                                            dBuf = ((ITreeItem)paramToBeCopied).doubleValue;

                                            nZahl = (int)(dBuf*2);

                                            Regler.aDatentraegerabbild[stEntry.nPos] = Convert.ToByte(nZahl);
                                        }
                                        break;
                                    case DataType.DayOfYear:
                                        {
                                            // GetDate turns the day number into (month << 8) +
                                            // day. As with Int16Intel, only the first two of the
                                            // int's four bytes are copied.
                                            nZahl = GetDate(((ITreeItem)paramToBeCopied).Value);
                                            byte[] datentraegerarray = BitConverter.GetBytes(nZahl);
                                            Array.Copy(datentraegerarray, 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                                        }
                                        break;
                                    case DataType.Text:	// Hard-coded string
                                        {
                                            // The text is ASCII-encoded, padded with zero bytes up
                                            // to nStringlaenge and cut off beyond it.
                                            Byte[] uBytes = System.Text.Encoding.ASCII.GetBytes(((ITreeItem)paramToBeCopied).Value);

                                            for (int nIndex2 = 0; nIndex2 < nStringlaenge; nIndex2++)
                                                Regler.aDatentraegerabbild[stEntry.nPos + nIndex2] = nIndex2 < uBytes.Length ? uBytes[nIndex2] : (Byte)0;
                                        }
                                        break;
                                    case DataType.ByteArray:
                                        {
                                            // The hex string is padded with '0' up to two
                                            // characters per byte, and then each pair is parsed.
                                            // For length 2, "1A" becomes "1A00", giving 0x1A,
                                            // 0x00, and "ABC" gives 0xAB, 0xC0. A non-hex pair
                                            // throws after the earlier bytes have been written.
                                            int nCurLen = ((ITreeItem)paramToBeCopied).Value.Length;
                                            String kValue = ((ITreeItem)paramToBeCopied).Value;
                                            for (int i = nCurLen; i < (nStringlaenge * 2); i++) kValue += "0";
                                            for(int i = 0; i < nStringlaenge; i++) Regler.aDatentraegerabbild[stEntry.nPos + i] = Convert.ToByte(kValue.Substring(i*2, 2), 16);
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
        /// Writes values taken from an older parameter list. The first pass maps flag IDs into the
        /// bit area and writes the other entries through the string-keyed table; entries named in
        /// liEditierteWerteLautDatei are queued. The second pass writes those queued entries again,
        /// so edited values win. Their communication item may be a reference of the form "&amp;id"
        /// to another old entry.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            List<CommonFunctions.ParameterEntry> olddataNotFoundInDB = new List<CommonFunctions.ParameterEntry>();
            List<CommonFunctions.ParameterEntry> olddataFound = new List<CommonFunctions.ParameterEntry>();
            List<string> incFlagVar;
            for (Int32 nIndex = 0; nIndex < Olda_data.Count; nIndex++)
            {
                try
                {
                    // The current value is looked up by the old entry's numeric Id. A missing
                    // parameter throws, and the whole entry is skipped by the catch below.
                    string sValue = ((ITreeItem)(a_data[0].database.currentParameterTable.parameters[Int32.Parse(Olda_data[nIndex].Id)])).Value;
                    // Only the integer part is kept, except that a ".999" fraction rounds up.
                    // "4.999" becomes "5" and "4.5" becomes "4". A half-step room value and a
                    // text keep the value uncut.
                    string sValueOriginal = sValue;
                    if (sValue.Contains("."))
                    {
                        if (sValue.Contains(".999"))
                            sValue = (Int32.Parse(sValue.Substring(0, sValue.IndexOf("."))) + 1).ToString();
                        else
                            sValue = sValue.Substring(0, sValue.IndexOf("."));
                    }

                    Int32 nId = Int32.Parse(Olda_data[nIndex].Id);
                    // Listed IDs are not written, and they are not queued for the second pass
                    // either.
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[nIndex].Id))
                    {
                        // inkonsistente Flag-Variablen werden nicht übernommen
                    }
                    else if (nId > 300 && nId < 324)
                    {
                        Int32 nBit = nId - 300;
                        Regler.aDatentraegerabbild[4 + nBit / 8] |= (byte)(Int32.Parse(sValue) << (nBit % 8));
                    }
                    else if (nId > 400 && nId < 424)
                    {
                        Int32 nBit = nId - 400;
                        Regler.aDatentraegerabbild[7 + nBit / 8] |= (byte)(Int32.Parse(sValue) << (nBit % 8));
                    }
                    else if (nId > 600 && nId < 624)
                    {
                        Int32 nBit = nId - 600;
                        Regler.aDatentraegerabbild[10 + nBit / 8] |= (byte)(Int32.Parse(sValue) << (nBit % 8));
                    }
                    else if (nId > 700 && nId < 724)
                    {
                        Int32 nBit = nId - 700;
                        Regler.aDatentraegerabbild[13 + nBit / 8] |= (byte)(Int32.Parse(sValue) << (nBit % 8));
                    }
                    else if (nId > 800 && nId < 824)
                    {
                        Int32 nBit = nId - 800;
                        Regler.aDatentraegerabbild[16 + nBit / 8] |= (byte)(Int32.Parse(sValue) << (nBit % 8));
                    }
                    else if (nId > 900 && nId < 924)
                    {
                        Int32 nBit = nId - 900;
                        Regler.aDatentraegerabbild[19 + nBit / 8] |= (byte)(Int32.Parse(sValue) << (nBit % 8));
                    }
                    else if (nId > 1000 && nId < 1024)
                    {
                        Int32 nBit = nId - 1000;
                        Regler.aDatentraegerabbild[22 + nBit / 8] |= (byte)(Int32.Parse(sValue) << (nBit % 8));
                    }
                    else if (nId > 2412 && nId < 2436)
                    {
                        // IDs 2413..2435 use bytes 323..325 in the same way; 2435 gives nBit 23,
                        // which is byte 325, bit 7.
                        Int32 nBit = nId - 2412;
                        Regler.aDatentraegerabbild[323 + nBit / 8] |= (byte)(Int32.Parse(sValue) << (nBit % 8));
                    }
                    else
                    {
                        // Queuing happens before the table check, so an edited entry is queued
                        // even when its communication item is not a table key.
                        if (liEditierteWerteLautDatei.Contains(nId.ToString()))
                            olddataFound.Add(Olda_data[nIndex]);

                        if (dbSPPTabelle.ContainsKey(Olda_data[nIndex].communicationItem))
                        {
                            DB_ENTRY stEntry = dbSPPTabelle[Olda_data[nIndex].communicationItem];
                            // The first pass writes entries marked for offline write or offline
                            // read; the second pass below only writes offline-write entries.
                            if (stEntry.bOfflineWrite || stEntry.bOfflineRead)
                            {
                                DataType nDatentyp = (DataType)int.Parse(stEntry.strType);
                                // ByteRoomRef and Text receive the uncut string, so "22.5" stays a
                                // half step and is not cut to "22".
                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? sValueOriginal : sValue, stEntry, Regler, Olda_data[nIndex]);
                            }
                        }
                        else
                            olddataNotFoundInDB.Add(Olda_data[nIndex]);
                    }
                }
                catch (Exception)
                {

                }
            }
            // Each consistent flag ID becomes a reference string such as "&10", to be compared
            // with the communication items of edited entries.
            incFlagVar = new List<string>();
            // Get Komm Item strings for all Flag vars
            for (Int32 iParse = 0; iParse < lisKonsistenteFlagVar.Count; iParse++)
            {
                incFlagVar.Add(String.Format("&{0}", lisKonsistenteFlagVar[iParse]));
            }
            // editierte Werte schreiben
            for (Int32 i = 0; i < olddataFound.Count; i++)
            {
                try
                {
                // nur wenn nicht als konsistente Flag-Variable referenziert
                if (!incFlagVar.Contains(olddataFound[i].communicationItem))
                {
                    string sValue = ((ITreeItem)(a_data[0].database.currentParameterTable.parameters[Int32.Parse(olddataFound[i].Id)])).Value;
                    string sValueOriginal = sValue;
                    if (sValue.Contains("."))
                    {
                        if (sValue.Contains(".999"))
                            sValue = (Int32.Parse(sValue.Substring(0, sValue.IndexOf("."))) + 1).ToString();
                        else
                            sValue = sValue.Substring(0, sValue.IndexOf("."));
                    }

                    if (dbSPPTabelle.ContainsKey(olddataFound[i].communicationItem))
                    {
                        DB_ENTRY stEntry = dbSPPTabelle[olddataFound[i].communicationItem];
                        if (stEntry.bOfflineWrite)
                        {
                            string LookUpItem = olddataFound[i].communicationItem;
                            DB_ENTRY stEntryFound = dbSPPTabelle[LookUpItem];
                            DataType nDatentypFound = (DataType)int.Parse(stEntryFound.strType);
                            InsertItemToOldAbbild(nDatentypFound, (nDatentypFound == DataType.ByteRoomRef || nDatentypFound == DataType.Text) ? sValueOriginal : sValue, stEntryFound, Regler, olddataFound[i]);
                        }
                    }
                    else
                    {
                        // A reference such as "&42" names the old entry whose Id is "42"; that
                        // entry's table position is used with this entry's value. Only the first
                        // matching entry is used.
                        string strITEM = olddataFound[i].communicationItem.Replace("&", "");
                        for (int nIndex = 0; nIndex < Olda_data.Count; nIndex++)
                        {
                            if (Olda_data[nIndex].Id == strITEM)
                            {
                                string LookUpItem = Olda_data[nIndex].communicationItem;
                                if (dbSPPTabelle.ContainsKey(LookUpItem))
                                {
                                    DB_ENTRY stEntryFound = dbSPPTabelle[LookUpItem];
                                    if (stEntryFound.bOfflineWrite)
                                    {
                                        DataType nDatentypFound = (DataType)int.Parse(stEntryFound.strType);
                                        InsertItemToOldAbbild(nDatentypFound, (nDatentypFound == DataType.ByteRoomRef || nDatentypFound == DataType.Text) ? sValueOriginal : sValue, stEntryFound, Regler, olddataFound[i]);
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
        /// Encodes a value given as text, as in the old parameter list, into the image. The layout
        /// per type matches ParameterWerteInReglerabbildKopieren, and exceptions propagate to the
        /// caller's catch.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, CommonFunctions.ParameterEntry Olda_data)
        {

            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    {
                        byte usZahl;
                        // A value containing a hex letter is parsed as hex and anything else as
                        // decimal. So "1A" gives 26 and "FF" gives 255, while "10" is read as ten.
                        if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                        {
                            usZahl = Convert.ToByte(sValue, 16);
                        }
                        else
                        {
                            usZahl = Convert.ToByte(sValue);
                        }
                        Regler.aDatentraegerabbild[dbEntry.nPos] = usZahl;
                    }
                    break;
                case DataType.BitsInByte:
                    int nNumBits = 0;
                    int nBitA = 0;
                    int nNumByte = 0;

                    // The subtype is the bit number here. As in the new-image path, bits above 7
                    // are handled as a little-endian word over two bytes.
                    nBitA = int.Parse(dbEntry.strSubType);
                    nNumBits = 1 << nBitA;
                    // Setze die entsprechenden Bits sauber - ohne andere Bits zu verstellen
                    if (nBitA > 7)
                    {
                        int nDatentraegerabbildLesen = 0;
                        nNumByte = Convert.ToByte(sValue);
                        nDatentraegerabbildLesen = Regler.aDatentraegerabbild[dbEntry.nPos];
                        nDatentraegerabbildLesen += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                        nDatentraegerabbildLesen &= ~nNumBits;
                        nDatentraegerabbildLesen = (nDatentraegerabbildLesen | (nNumByte << nBitA));
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nDatentraegerabbildLesen;
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nDatentraegerabbildLesen >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nNumBits);
                        nNumByte = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nNumByte << nBitA));
                    }

                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    // The selector is the old entry's Id: "832" writes the low seven bits, "856"
                    // writes bit 7, and any other Id writes nothing.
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
                    {
                        // The text must be a number from 0 to 65535, otherwise the conversion
                        // throws.
                        int nZahl = Convert.ToUInt16(sValue);
                        byte[] datentraegerarray = BitConverter.GetBytes(nZahl);
                        Array.Copy(datentraegerarray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    }
                    break;
                case DataType.ByteTemp:
                    {
                        // Same offset rule as the new-image path, applied to the parsed text;
                        // "-10" gives 20.
                        int nZahl = Convert.ToInt16(sValue);
                        nZahl = (-30 <= nZahl && nZahl <= 204) ? nZahl + 30 : nZahl + (256 + 29);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nZahl);
                    }
                    break;
                case DataType.ByteRoomRef:
                    {
                        // Parsed with the invariant culture, so "22.5" gives 45 on every
                        // PC. Values are doubled and truncated, as in
                        // ParameterWerteInReglerabbildKopieren.
                        double dBuf = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture); // uraltes Format
                        int nZahl = (int)(dBuf * 2);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nZahl);
                    }
                    break;
                case DataType.DayOfYear:
                    {
                        // The text is a day number in the current year; GetDate turns it into the
                        // (month << 8) + day form.
                        int nZahl = GetDate(sValue);
                        byte[] datentraegerarray = BitConverter.GetBytes(nZahl);
                        Array.Copy(datentraegerarray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    }
                    break;
                case DataType.Text:	// Hard-coded string
                    {
                        int nStringlaenge = int.Parse(dbEntry.strSubType);


                        Byte[] uBytes = System.Text.Encoding.ASCII.GetBytes(sValue);
                        for (int nIndex2 = 0; nIndex2 < nStringlaenge; nIndex2++)
                            Regler.aDatentraegerabbild[dbEntry.nPos + nIndex2] = nIndex2 < uBytes.Length ? uBytes[nIndex2] : (Byte)0;
                    }
                    break;
                case DataType.ByteArray:
                    {
                        int nStringlaenge = int.Parse(dbEntry.strSubType);
                        int nCurLen = sValue.Length;
                        String kValue = sValue;

                        for (int i = nCurLen; i < (nStringlaenge * 2); i++) kValue += "0";
                        for (int i = 0; i < nStringlaenge; i++) Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(kValue.Substring(i * 2, 2), 16);
                    }
                    break;
                // These types are not written from old data, so their bytes keep their earlier
                // content.
                case DataType.ErrMsgCodeFrom2Reg:// Checkboxinhalt
                case DataType.Int16IntelMDBSollIst:
                case DataType.ByteWMZAllBits:
                case DataType.Int16IntelElement:
                case DataType.ArrayOf12Bytes:
                case DataType.CoilByte:
                case DataType.Int16IntelMDBRegArray:
                case DataType.TypeUnknown:
                default:
                    break; //nothing to do
            }
        }

        /// <summary>
        /// Encodes one item with the same type rules as ParameterWerteInReglerabbildKopieren. It
        /// does not check the protocol, handle duplicate IDs or split the parameter 6 value. On any
        /// exception the catch leaves the remaining bytes untouched; for example an overflowing
        /// Byte value writes nothing, where the bulk path writes 0.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stEntry = new DB_ENTRY();
                    stEntry = GetXMLData(a_data, dbSPPTabelle);

                    int nID = Convert.ToInt32(a_data.communicationItem);
                    bool bSetVariable = true;
                    DataType nDatentyp = (DataType)int.Parse(stEntry.strType);
                    int nNumBits = 0;
                    int nBitA = 0, nBitB = 0;
                    int nNumByte = 0;
                    int nSubIndex = 0;
                    double dBuf = 0;
                    int nStringlaenge = 0;
                    int nZahl = 0;
                    int nIndexBitB = 99999;
                    if (stEntry.strSubType != "")
                    {
	                    if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
	                    {
		                    nStringlaenge = int.Parse(stEntry.strSubType);
	                    }
		                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
	                    {
		                    nSubIndex = int.Parse(stEntry.strSubType);
	                    }
	                    else if(nDatentyp == DataType.ErrMsgCodeFrom2Reg)
	                    {
		                    int nIndex = stEntry.strSubType.IndexOf(',');
		                    nIndexBitB = int.Parse(stEntry.strSubType.Substring(nIndex + 1));
		                    nBitA = int.Parse(stEntry.strSubType.Substring(0, nIndex));
		                    nNumBits = 1 << nBitA;
	                    }
	                    else
	                    {		                    
                            nBitA = int.Parse(stEntry.strSubType);
		                    nNumBits = 1 << nBitA;
	                    }
                    }

                    byte usZahl = 0;
                    // bSetVariable is never cleared here, so every resolved item is written.
                    if (bSetVariable)
                    {
	                    switch (nDatentyp)
                        {
                            case DataType.Byte: case DataType.ByteNoOffset:
                                {
                                    usZahl = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stEntry.nPos] = usZahl;
                                }
                                break;
                            case DataType.BitsInByte:

                                // Setze die entsprechenden Bits sauber - ohne andere Bits zu verstellen
                                if (nBitA > 7)
                                {
                                    int nDatentraegerabbildLesen = 0;

                                    usZahl = Convert.ToByte(a_data.intValue);
                                    nDatentraegerabbildLesen = Regler.aDatentraegerabbild[stEntry.nPos];
                                    nDatentraegerabbildLesen += (Regler.aDatentraegerabbild[stEntry.nPos + 1] << 8);
                                    nDatentraegerabbildLesen &= ~nNumBits;
                                    nDatentraegerabbildLesen = (nDatentraegerabbildLesen | (usZahl << nBitA));
                                    Regler.aDatentraegerabbild[stEntry.nPos] = (byte)nDatentraegerabbildLesen;
                                    Regler.aDatentraegerabbild[stEntry.nPos + 1] = (byte)(nDatentraegerabbildLesen >> 8);
                                }

                                else
                                {
                                    Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] & ~nNumBits);

                                    usZahl = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] | (usZahl << nBitA));
                                }

                                break;
                            case DataType.ErrMsgCodeFrom2Reg:// Checkboxinhalt

                                int usZahl0 = 0;
                                int usZahl1 = 0;


                                // Same three-state mapping as the bulk path: 2 → (0,0), 1 → (1,1),
                                // 0 → (0,1).
                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    usZahl0 = 0;
                                    usZahl1 = 0;
                                }

                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    usZahl0 = 1;
                                    usZahl1 = 1;
                                }

                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    usZahl0 = 0;
                                    usZahl1 = 1;
                                }

                                // Setze die entsprechenden Bits sauber - ohne andere Bits zu verstellen
                                if (nBitA > 7)
                                {
                                    int nDatentraegerabbildLesen = 0;

                                    nDatentraegerabbildLesen = Regler.aDatentraegerabbild[stEntry.nPos];
                                    nDatentraegerabbildLesen += (Regler.aDatentraegerabbild[stEntry.nPos + 1] << 8);

									int nHelp = 0;

									nHelp = Regler.aDatentraegerabbild[nIndexBitB];
									nHelp += (Regler.aDatentraegerabbild[nIndexBitB + 1] << 8);

									nDatentraegerabbildLesen &= ~nNumBits;
									nHelp &= ~nNumBits;

									nDatentraegerabbildLesen = nDatentraegerabbildLesen | (usZahl0 << nBitA);
									nHelp = nHelp | (usZahl1 << nBitA);

									Regler.aDatentraegerabbild[stEntry.nPos] = (byte)nDatentraegerabbildLesen;
									Regler.aDatentraegerabbild[stEntry.nPos + 1] = (byte)(nDatentraegerabbildLesen >> 8);

									Regler.aDatentraegerabbild[nIndexBitB] = (byte)nHelp;
									Regler.aDatentraegerabbild[nIndexBitB + 1] = (byte)(nHelp >> 8);
                                }
                                else
                                {
									Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] & ~nNumBits);
									Regler.aDatentraegerabbild[nIndexBitB] = (byte)(Regler.aDatentraegerabbild[nIndexBitB] & ~nNumBits);

									Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] | (usZahl0 << nBitA));
									Regler.aDatentraegerabbild[nIndexBitB] = (byte)(Regler.aDatentraegerabbild[nIndexBitB] | (usZahl1 << nBitA));
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (nSubIndex == 1)
                                {
                                    Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] & 0x7f);
                                    Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stEntry.nPos] | Convert.ToByte(a_data.intValue));
                                }

                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                {
                                    int nZahl_ = Convert.ToUInt16(a_data.intValue);
                                    byte[] datentraegerarray = BitConverter.GetBytes(nZahl_);

                                    Array.Copy(datentraegerarray, 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                                }
                                break;
                            case DataType.ByteTemp:
                                {
                                    int nZahl_ = Convert.ToInt16(a_data.intValue);
                                    nZahl_ = (-30 <= nZahl_ && nZahl_ <= 204) ? nZahl_ + 30 : nZahl_ + (256 + 29);

                                    Regler.aDatentraegerabbild[stEntry.nPos] = Convert.ToByte(nZahl_);
                                }
                                break;
                            case DataType.ByteRoomRef:
                                {
                                    dBuf = a_data.doubleValue;

                                    int nZahl_ = (int)(dBuf * 2);

                                    Regler.aDatentraegerabbild[stEntry.nPos] = Convert.ToByte(nZahl_);
                                }
                                break;
                            case DataType.DayOfYear:
                                {
                                    int nZahl_ = GetDate(a_data.Value);
                                    byte[] datentraegerarray = BitConverter.GetBytes(nZahl_);
                                    Array.Copy(datentraegerarray, 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                                }
                                break;
                            case DataType.Text:	// Hard-coded string
                                {
                                    Byte[] uBytes = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                    for (int nIndex = 0; nIndex < nStringlaenge; nIndex++)
                                        Regler.aDatentraegerabbild[stEntry.nPos + nIndex] = nIndex < uBytes.Length ? uBytes[nIndex] : (Byte)0;
                                }
                                break;
                            case DataType.ByteArray:
                                {
                                    int nCurLen = a_data.Value.Length;
                                    String kValue = a_data.Value;
                                    for (int i = nCurLen; i < (nStringlaenge * 2); i++) kValue += "0";
                                    for (int i = 0; i < nStringlaenge; i++) Regler.aDatentraegerabbild[stEntry.nPos + i] = Convert.ToByte(kValue.Substring(i * 2, 2), 16);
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

        // Hole alle Zugriffs- und Datentyp-Informationen aus der SDC-Tabelle 
        // anhand des Kommunikations-Items des TreeItems
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Parses the item's communication item as an int and indexes the table with it. A
            // non-numeric string throws FormatException, and a missing key throws
            // KeyNotFoundException; every caller catches these.
            DB_ENTRY stXMLData = new DB_ENTRY();

            int nID = Convert.ToInt32(stTreeItem.communicationItem);

            stXMLData = dbSPPTabelle[nID];

            return stXMLData;
        }

        // Erzeuge einen Index der die Anzahl von Tagen im Jahr bis zum angegebenen Tag entspricht
        // nDay 0 entspricht dem 01 Januar
        private static int SetDayOfYear(Int32 nMonth, Int32 nDay, ref String strDatex)
        {
            Int32 nMon = 1;
            Int32 nResult = 0;

            while (nMon < nMonth)
            {
                nResult += System.DateTime.DaysInMonth(System.DateTime.Now.Year, nMon);
                nMon++;
            }

            nResult += nDay;

            strDatex = nResult.ToString();

            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);

            return 0;
        }

        // Wandle den angegebenen Kalendertag 1-365 in einen internen Index um
        // Index = Monat << 8 + Tag
        private static int GetDate(string strDatum)
        {
            int nResult = 0;
            int nMonat = 1;
            int nTag = 0;
            int nDayYears = 0;
            int nSpecifDay = Convert.ToInt32(strDatum);

            while (true)
            {
                nDayYears += System.DateTime.DaysInMonth(System.DateTime.Now.Year, nMonat);
                if (nDayYears >= nSpecifDay)
                    break;
                nMonat++;
            }

            nDayYears -= System.DateTime.DaysInMonth(System.DateTime.Now.Year, nMonat);
            nTag = nSpecifDay - nDayYears;

            nResult = (nMonat << 8) + nTag;

            return nResult;
        }

        /// <summary>
        /// Sets visibility flags by walking a_data strictly by position, so the item list must
        /// follow a fixed order. After the STARTREGLERABBILD marker come the CO groups with their
        /// function blocks, then the PA groups, then the time-program directories, then the
        /// HANDBETRIEBANFANG block, and optionally the ANFANGWMZCONVERSION block. Every step moves
        /// one shared index, so a missing or extra item shifts every later assignment.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
	        if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1) // Die Performancesteigerung durch das SDC-Device-Communication.Update() nur wenn die Kommunikation existiert
		        return;
	        
	        int nIndex = 0;

	        int nID = 0;

            int nCOIndex = 0;
            int nPAIndex = 0;
            int nFBIndex = 0;
            int nFBParameterIndex = 0;
            int nParameterIndex = 0;

            int nSichtbarkeit = 0;

            // The copy shares the nested arrays with Regler; it is only read here.
            Verriegelungen stSichtbarkeit = Regler.stSichtbarkeit;

            // Suche als erstes nach STARTREGLERABBILD
            while ((a_data[nIndex++].name) != "STARTREGLERABBILD") ;

            // alle Parameter mit den Sichtbarkeitsinformationen versehen
            try
            {
                for (nCOIndex = 0; nCOIndex < stSichtbarkeit.nCOAnzahl; nCOIndex++)
                {
                    COStruct stCO = stSichtbarkeit.astCOs[nCOIndex];

                    // The item at the current position is the CO directory; its visibility follows
                    // the CO flag.
                    if (stCO.bSichtbar == 1)
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    else
                        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;

                    nIndex++;

                    // The item after the CO directory must have a numeric name; anything else
                    // throws, and the exception is rethrown below.
                    nID = Convert.ToInt32(a_data[nIndex].name);

                    nIndex++;

                    for (nFBIndex = 0; nFBIndex < stCO.nFBAnzahl; nFBIndex++)
                    {
                        // A block item's FlagVisible follows its CO, while its FlagHide follows
                        // the block's own flag.
                        if (stCO.bSichtbar == 1)
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        else
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                        FBStruct stFB = stCO.astFBs[nFBIndex];

                        if (stFB.bSichtbar == 1)
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                        else
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;

                        // Ad erstes Parameter (Value) des Funktionsblockes
                        nIndex += 2;

                        // With a parameter count of 0, every item up to the FBPARAMETERENDE marker
                        // is hidden, and the marker is stepped over.
                        if (stFB.nFBParameterAnzahl == 0)
                        {

                            while (a_data[nIndex].name != "FBPARAMETERENDE")
                            {
                                if (stCO.bSichtbar == 1)
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                a_data[nIndex++].parameterFlags |= TParameterFlags.FlagHide;
                            }

                            nIndex++;
                        }
                        else
                        {

                            // Otherwise exactly nFBParameterAnzahl items take their hide state
                            // from the per-parameter bytes, at most 30. The item after them is
                            // stepped over without checking its name.
                            for (nFBParameterIndex = 0; nFBParameterIndex < stFB.nFBParameterAnzahl; nFBParameterIndex++)
                            {
                                if (stCO.bSichtbar == 1)
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                                if (stFB.aFBParameterSichtbar[nFBParameterIndex] == 1)
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                                else
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;

                                nIndex++;
                            }

                            nIndex++;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }

	        try
	        {
		        for (nPAIndex = 0; nPAIndex < stSichtbarkeit.nPAAnzahl; nPAIndex++)
		        {
			        PAStruct stPA = stSichtbarkeit.astPAs[nPAIndex];
			
			        if (stPA.bSichtbar == 1)
				        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
			        else
				        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;

			        nIndex++;

                    // The second item of a PA group carries a numeric code; code 5 makes the
                    // directory visible even when the PA flag is 0.
                    nSichtbarkeit = Convert.ToInt32(a_data[nIndex].name);
			
			        if (nSichtbarkeit == 5)
				        a_data[nIndex - 1].directoryFlags |= TDirectoryFlags.FlagVisible;

			        nIndex++;

			        for (nParameterIndex = 0; nParameterIndex < stPA.nParameterAnzahl; nParameterIndex++)
			        {
				        // A PA parameter is shown only when both the group flag and its own byte
				        // are 1; otherwise it is hidden and loses FlagVisible.
				        if (stPA.bSichtbar == 1 && stPA.aPAParameterSichtbar[nParameterIndex] == 1)
				        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
				        }
				        else
				        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                            TParameterFlags bitMask = (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                            
                            // Placeholder items named PAPARAMETERDUMMY are skipped. For other
                            // hidden parameters whose communication item is in the duplicate list,
                            // a pending range error is cleared and Value is reset to the default,
                            // clamped into min..max. For example a default of "0" with a minimum
                            // of 5 gives 5.
                            if (a_data[nIndex].name != "PAPARAMETERDUMMY")
                            {
                                // A null or non-numeric communication item throws here; the catch
                                // rethrows, which stops the remaining steps of this method.
                                nID = int.Parse(a_data[nIndex].communicationItem);

                                for (int nSearchIndex = 0; nSearchIndex < aDoppelteSDCEintraegeMitAndererRange.Length; nSearchIndex++)
                                {
                                    // check if communication item (sdc integer) is found in defined 2 byte arrays
                                    if (nID == aDoppelteSDCEintraegeMitAndererRange[nSearchIndex])
                                    {
                                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        if ((a_data[nIndex].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[nIndex].parameterFlags &= ~(bitMask);
                                            a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagRangeError);
                                            a_data[nIndex].Value = a_data[nIndex].defaultValue;
                                            if (double.Parse(a_data[nIndex].Value) < a_data[nIndex].minValue)
                                                a_data[nIndex].doubleValue = a_data[nIndex].minValue;
                                            else if (double.Parse(a_data[nIndex].Value) > a_data[nIndex].maxValue)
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
	        catch (Exception exp)
	        {
		        throw exp;
	        }

			// Each time program moves to the next item whose runtime type name contains
			// DIRECTORYTABLE and sets its visibility from aSichtbar[i]. More than 10 programs
			// would index past the 10-byte array.
			byte[] ZP = Regler.stSichtbarkeit.stZPs.aSichtbar;
			for(int i = 0; i < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; i++)
			{
				while(!a_data[nIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				nIndex++;
				if (ZP[i] == 1)
					a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
				else
					a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
				nIndex++;
			}

			// The manual-operation items after the HANDBETRIEBANFANG marker get FlagVisible from
			// their bytes; FlagHide is left as it was.
			byte[] HB = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
			while(a_data[nIndex].name != "HANDBETRIEBANFANG") nIndex++;
			nIndex++;
			for (int i = 0; i < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems; i++)
			{
				if (HB[i] == 1)
					a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
				else
					a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
				nIndex++;
			}

			// The WMZ block is optional: when the list ends before its marker, the method returns
			// with the flags set so far.
			if (nIndex >= a_data.Count) 
				return;

			while(a_data[nIndex].name != "ANFANGWMZCONVERSION")
			{
				nIndex++;
				if (nIndex >= a_data.Count) 
					return;
			}

			// Offsets 1 to 4 after the marker are switches that count as on when non-zero. Offsets
			// 5 to 7 are values tested for zero. Offsets 8..11, 12..15 and 16..19 are three groups
			// of four parameters.
			int iKal = a_data[nIndex+1].intValue;
			bool bKal = true;
			if (iKal == 0)
				bKal = false;

			int iHyst = a_data[nIndex+2].intValue;
			bool bHyst = true;
			if (iHyst == 0)
				bHyst = false;

			int iOffs = a_data[nIndex+3].intValue;
			bool bOffs = true;
			if (iOffs == 0)
				bOffs = false;

			int iSlct = a_data[nIndex+4].intValue;
			bool bSlct = true;
			if (iSlct == 0)
				bSlct = false;

			int MissingValOctal = a_data[nIndex+5].intValue;
			int MissingValMin = a_data[nIndex+6].intValue;
			int MissingValMax = a_data[nIndex+7].intValue;

			// Groups 12..15 and 16..19 start hidden; only the conditions below can give one of
			// them the flags of group 8..11.
			for (int i = 0; i < 4; i++)
			{//wmzSensorStepCal not shown initital
				a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
				a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
				a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
			}
			if(bKal && bOffs && MissingValMin == 0)
			{
				for (int i = 0; i < 4; i++)
				{//wmzSensorStepCal not shown initital
					a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
					a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}
			// Group 12..15 takes over the flags of group 8..11, and then 8..11 and 16..19 are
			// hidden.
			if (bKal && bHyst && MissingValOctal == 0)
			{
				for (int i = 0; i < 4; i++)
				{
					a_data[nIndex + 12 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
					a_data[nIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[nIndex + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
					a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
				}
			}
			// Group 16..19 takes over the flags of group 8..11. If the condition above also held,
			// 8..11 is already hidden by then, so all three groups end up hidden.
			if (bKal && bSlct && MissingValMax == 0)
			{
				for (int i = 0; i < 4; i++)
				{
					a_data[nIndex + 12 + 4 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
					a_data[nIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[nIndex + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
					a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
					a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

				}
			}
        }

        /// <summary>
        /// For one item whose communication item is 117, 118 or 119, a set range error is cleared
        /// together with both limit flags; unlike the PA case, Value is not changed. Any exception,
        /// such as a null or non-numeric communication item, is swallowed.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                int nID = int.Parse(a_data[ni].communicationItem);
                TParameterFlags bitMask = (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);

                for (int nSearchIndex = 0; nSearchIndex < aSDCEintraegeFBParameterOhneRangeError.Length; nSearchIndex++)
                {
                    if (nID == aSDCEintraegeFBParameterOhneRangeError[nSearchIndex])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~(bitMask);
                            a_data[ni].parameterFlags &= ~(TParameterFlags.FlagRangeError);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // Default Werte auslesen
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults )
        {
            int kommunikationsIndex = -1;

            CBaseDatabase dbCurrent = ((CBaseDatabase)a_data[0].database);

            bool isDbCloading = false;

            Dictionary<int, string> dictConvert = null;

	        // Outside Convert mode and without a protocol dictConvert stays null, so every
	        // parameter is skipped and dcDefaults gains nothing.
	        if (dbCurrent.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                var actComp = ((IOperatingMode)dbCurrent.getAdditionalValue("OperatingMode")).getAction();

                if (actComp == TTV4Action.Convert)
                    dictConvert = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int,string>;
            }
            else
                isDbCloading = true;

            for (int nIndex = 0; nIndex < a_data.Count; nIndex++)
            {
                // As in the other loops, an exception for one item is swallowed and that id gets
                // no entry.
                try
                {
                    if (a_data[nIndex] as IBaseParameter != null)
                    {
                        var id = (a_data[nIndex] as IBaseParameter).id;

                        if (!isDbCloading)
			            {
				            if(dictConvert != null && dictConvert.ContainsKey(id) && dictConvert[id] != null)
				            {
								kommunikationsIndex = Convert.ToInt32(dictConvert[id]);
				            }
				            else
					            continue;
			            }
                        else
                            kommunikationsIndex = a_data[nIndex].communicationItem != null ? Convert.ToInt32(a_data[nIndex].communicationItem) : -1;

						//Parameter muss für Zuordnung in XML-Datei freigegeben sein
						if (kommunikationsIndex != -1 || 
						    (a_data[nIndex].communicationItem) != null)
						{
							DB_ENTRY stEntry;
							if (kommunikationsIndex != -1)
								stEntry = Utility.GetXMLData(kommunikationsIndex, dbSPPTabelle);
							else
								stEntry = GetXMLData(a_data[nIndex], dbSPPTabelle);
							DataType nDatentyp = (DataType)int.Parse(stEntry.strType);

							int nNumBits = 0;
							int nBitA = 0, nBitB = 0;
							int nNumByte = 0;
							int nSubIndex = 0;

							double dBuf = 0;

							// Lesen von Daten aus dem Datenstrukturabbild

							int nStringlaenge = 0;
							int nZahl = 0;

							int nIndexBitB = 99999;// ist immer auf den nichts da 

		                    if (stEntry.strSubType != "")
		                    {
			                    if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray) // DT_BSTRING
			                    {
				                    nStringlaenge = int.Parse(stEntry.strSubType);
			                    }
		                       // 2 Zahlen ... Der Status eines Parameters wird ausgelesen
			                    else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
			                    {
				                    nSubIndex = int.Parse(stEntry.strSubType);
			                    }
			                    else if(nDatentyp == DataType.ErrMsgCodeFrom2Reg) // 2 Zahlen ... die zweite ist der Index für den zweiten Wert
			                    {
				                    int nKommaPos = stEntry.strSubType.IndexOf(',');
				                    nIndexBitB = int.Parse(stEntry.strSubType.Substring(nKommaPos + 1));
				                    nBitA = int.Parse(stEntry.strSubType.Substring(0, nKommaPos));
				                    nNumBits = 1 << nBitA;
			                    }
			                    else
			                    {
				                    nBitA = int.Parse(stEntry.strSubType);
				                    nNumBits = 1 << nBitA;
			                    }
		                    }
			                int nRetVal = 0;

			                switch (nDatentyp)
			                {
				                case DataType.Byte: case DataType.ByteNoOffset:
					                // The indexer adds or replaces, so when several items share an
					                // id, the last one decoded wins.
					                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stEntry.nPos]).ToString();
					                break;
				                case DataType.BitsInByte:
					                nRetVal = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos) & nNumBits) >> nBitA; //Int16->Int32
					                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = nRetVal.ToString();
					                break;
				                case DataType.ErrMsgCodeFrom2Reg:
					                nRetVal = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos) & nNumBits) >> nBitA;

					                nNumByte = 0;

					                // The second register decides: a 0 bit there gives 2,
					                // otherwise the first register's bit is stored, matching
					                // ParameterWerteAuslesen.
					                nBitA = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nIndexBitB) & nNumBits) >> nBitA;
					                if (nBitA == 0)
						                nNumByte = 2;
					                else
						                nNumByte = nRetVal;

					                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = nNumByte.ToString();

					                break;
				                case DataType.ByteWMZ1ModeOrTariff:
					                if (nSubIndex == 1)
						                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[stEntry.nPos]) & 0x7f).ToString();
					                else
						                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[stEntry.nPos]) & 0x80).ToString();

					                break;
				                case DataType.Int16Intel: case DataType.Int16IntelMDBReg:
					                nZahl = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stEntry.nPos);
					                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = nZahl.ToString();
					                break;
				                case DataType.ByteTemp:
					                nNumByte = Regler.aDatentraegerabbild[stEntry.nPos];

					                // Same offset rule as in ParameterWerteAuslesen: byte 20 gives
					                // "-10" and byte 240 gives "-45".
					                nZahl = (0 <= nNumByte && nNumByte <= 234) ? nNumByte - 30 : nNumByte - (256 + 29);
					                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = nZahl.ToString();

					                break;
				                case DataType.ByteRoomRef:
					                // Half steps as text, in the current culture's format; byte 45
					                // gives 22.5.
					                dBuf =  Regler.aDatentraegerabbild[stEntry.nPos] / 2.0;
					                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = dBuf.ToString();
					                break;
				                case DataType.DayOfYear: // Es wird der Display-Value geholt
					                nZahl = BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos);

					                // Datentraegerabbild Monat im High ByteValue und Tag im Low ByteValue
					                // Gespeichert wird die Nr vom Tag im Jahr

					                string strDatex = "";
					                // The stored default is the day number in the current year,
					                // not the packed month and day.
					                SetDayOfYear((nZahl >> 8) & 0xff, (nZahl & 0x00ff), ref strDatex);
					                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = strDatex;
					                break;
				                case DataType.Text:	// Hard-coded string
					                // Fixed-length ASCII with NUL characters trimmed from both
					                // ends, as in ParameterWerteAuslesen.
					                string strChar = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stEntry.nPos, nStringlaenge).Trim('\0');
					                dcDefaults[(a_data[nIndex] as IBaseParameter).id] = strChar;
					                break;
								case DataType.ByteArray:
									{
										// Two uppercase hex digits per byte, nStringlaenge bytes
										// in total.
										StringBuilder hex = new StringBuilder(nStringlaenge * 2);
										for (int i = 0; i < nStringlaenge; i++)
										{
											var b = Regler.aDatentraegerabbild[(i + stEntry.nPos)];
											hex.Append(HEX_TABLE[b >> 4]);
											hex.Append(HEX_TABLE[b & 0x0F]);
										}
										dcDefaults[(a_data[nIndex] as IBaseParameter).id] = hex.ToString();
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
}
