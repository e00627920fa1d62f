/*
 * Converts between a controller's flat byte image (Regler.aDatentraegerabbild) and the list of
 * tree items that hold parameter values, in both directions. Reading goes through
 * ReglerdatenImportieren: values are decoded per data type from positions found in the position
 * table, then visibility and hide flags are applied from Regler.stSichtbarkeit. Writing starts in
 * ReglerAbbildGenerieren or AltesReglerAbbildGenerieren, which reset the image and then encode
 * every parameter back into it. Both directions share the same per-type byte layouts, so a change
 * to one encoder needs the matching change in the decoder. The nested structs mirror the
 * controller's visibility data with fixed, packed layouts.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using IXRIRIO.Trovis5573_TV4;
using System.Runtime.CompilerServices;


/// <remarks>
/// Im Grunde genommen enthält diese Klasse alle Methoden zum Umwandeln der Daten aus einem Reglerabbild/ Datenträgerabbild
/// in die IXRIRIO-Darstellung und umgekehrt.
/// </remarks>
namespace IXRIRIO.RENVOTIXAnbindung_305
   {
       /// <summary>
       /// Stateless apart from the static lookup lists at the end. Every method takes the image and
       /// the tree list as arguments and changes them in place.
       /// </summary>
       public static class RENVOTIXAnbindung
       {

            /// <summary>
            /// Order matters here. VerriegelungenAuslesen runs second because, for some hidden
            /// items that carry range errors, it resets values to their defaults. That reset
            /// overrides the values that ParameterWerteAuslesen has just decoded from the image.
            /// </summary>
            public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle )
            {
                

                // Decodes every parameter value from the image into the tree items' Value strings.
                ParameterWerteAuslesen(a_data,Regler,dbSPPTabelle);

				// Walks the tree by its fixed layout and sets visibility and hide flags from
				// Regler.stSichtbarkeit.
				VerriegelungenAuslesen(a_data,Regler);

            }

			/// <summary>
			/// Rebuilds the whole image from the tree. It resets the image, writes the device id at
			/// a position taken from the XML database file, and then encodes all parameters.
			/// Anything written before the final copy, such as the device id, is overwritten if a
			/// table entry maps to the same bytes.
			/// </summary>
			public static void ReglerAbbildGenerieren( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle )
			{
				//0xFF sind ungenutzte Bereiche im Datenträger
				int i=0;
				// Every byte starts as 0xFF. The flag ranges below are then cleared to 0, because
				// bit-field writes change only single bits, and without the clear all other bits
				// in those bytes would stay 1 from the fill.
				for (i=0;i<Konstanten.cnGroesseDTAbbild;i++)
				{
					Regler.aDatentraegerabbild[i] = 0xFF;
				}

				//Flags
				Regler.aDatentraegerabbild[4] = 0x00;
				// Bytes 4 to 24 form seven groups of three bytes, starting at 4, 7, 10, 13, 16, 19
				// and 22. The old-image path ORs individual flag bits into these groups.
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

				// Second flag block, 323 to 328. The old-image path ORs the ID range 2413 to 2435
				// into bytes 323 to 325.
				Regler.aDatentraegerabbild[323] = 0x00;
				Regler.aDatentraegerabbild[324] = 0x00;
				Regler.aDatentraegerabbild[325] = 0x00;
				Regler.aDatentraegerabbild[326] = 0x00;
				Regler.aDatentraegerabbild[327] = 0x00;
				Regler.aDatentraegerabbild[328] = 0x00;

                // 130 is used twice: as the ID looked up in the XML table, and as the key of the
                // parameter whose value is written.
                int nPos = 130;
				// Only the first protocol table of the main table is consulted, reached through
				// the first tree item's database.
				var db = a_data[0].database.currentMainTable.sdcProtcolTables[0];
                // "DatabaseFilename" takes priority. When it is missing, ".xml" is appended to
                // "DatabaseFile".
                string dbfn = db.getCommunicationParameterValue("DatabaseFilename");
                if (dbfn == null)
                    dbfn = db.getCommunicationParameterValue("DatabaseFile") + ".xml";
				string topic = db.getCommunicationParameterValue("Topic");
				XmlDocument xdoc = new XmlDocument();
				// The file is resolved one directory above ModuleDirectory. A missing file throws
				// here, and nothing in this method catches it.
				xdoc.Load((a_data[0].database.getAdditionalValue("ModuleDirectory")).ToString() + "/../"  + dbfn);
				XmlNode xroot = xdoc.DocumentElement;
				// Selects the first Geraeteliste element that has a Topic child equal to the
				// configured topic. If none matches, deviceNode is null and the next line throws.
				XmlNode deviceNode = xroot.SelectSingleNode("descendant::Geraeteliste[Topic='" + topic + "']"); //mit Topic
				XmlNode tableNode = deviceNode.SelectSingleNode("./Tabelle");
				// The inner XML of the Tabelle node is used as an element name. The method then
				// finds the element of that name whose ID child is 130 and reads its Position
				// child.
				string parNr = xroot.SelectSingleNode("descendant::" + tableNode.InnerXml + "[ID='" + nPos.ToString() + "']").SelectSingleNode("./Position").InnerXml;
				int device_id_nPos = int.Parse(parNr);
                // Convert.ToUInt16 throws an OverflowException if the value is negative or above
                // 65535.
                UInt16 device_id = Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue);
				var CRC2bytes = BitConverter.GetBytes(device_id);
				// BitConverter.GetBytes on a UInt16 yields two bytes in host byte order, which are
				// copied to the position read from the XML.
				Array.Copy(CRC2bytes, 0, Regler.aDatentraegerabbild, device_id_nPos, 2);
				//device_id ist doch im xml im DB-Abbild angelegt nur die Parameternummer weicht ab. 
				//siehe im XML hinter ID:130 ist Position 8FE, nach RENVOTIX-Spez errechnet sich aber eine andere position

                ParameterWerteInReglerabbildKopieren(a_data,Regler,dbSPPTabelle);
			}

			/// <summary>
			/// Variant for old parameter files. It resets the image the same way as
			/// ReglerAbbildGenerieren but writes no device id. It delegates to the string-keyed
			/// copy, which relies on the zeroed flag bytes because it only ORs bits in.
			/// </summary>
			public static void AltesReglerAbbildGenerieren( IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle )
			{
				//0xFF sind ungenutzte Bereiche im Datenträger
				int i=0;
				// Same 0xFF fill as the new image. The flag ranges are cleared below because
				// ParameterWerteInAltesReglerabbildKopieren only sets bits with |= and never
				// clears them.
				for (i=0;i<Konstanten.cnGroesseDTAbbild;i++)
				{
					Regler.aDatentraegerabbild[i] = 0xFF;
				}

				//Flags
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

				Regler.aDatentraegerabbild[323] = 0x00;
				Regler.aDatentraegerabbild[324] = 0x00;
				Regler.aDatentraegerabbild[325] = 0x00;
				Regler.aDatentraegerabbild[326] = 0x00;
				Regler.aDatentraegerabbild[327] = 0x00;
				Regler.aDatentraegerabbild[328] = 0x00;

                // The tree, the old entries and the list of edited IDs are all passed on. The
                // table here is keyed by the communication item string, not by an int.
                ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
			}

            /// <summary>
            /// Decodes each parameter's value from the image into its Value string. It reads
            /// position, data type and sub type from the table entry and dispatches on the type.
            /// Each item runs in its own try block with an empty catch. A missing table key, a bad
            /// number or an out-of-range position therefore leaves only that item unchanged, and
            /// the loop goes on.
            /// </summary>
            public unsafe static void
            ParameterWerteAuslesen( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
            {
                Int32 dataPos = -1;
                CBaseDatabase db = (CBaseDatabase)a_data[0].database;
                bool corePath = false;
                Dictionary<int, string> dcMapping = null;

                // No current protocol means there is nothing to decode, so the method leaves every
                // value untouched. Past this point corePath is always true.
                if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
                {
                    return;
                }
                else
                {
                    corePath = true;
                }

                // The mapping is loaded only in Convert mode. It is an AppDomain-wide dictionary
                // from parameter id to a position string, stored under "convertParameters".
                var parameterTable       = db.versionTableInternal.currentParameterTable.parameters;
                var action               = db.getAdditionalValue("OperatingMode") as IOperatingMode;
                var executer = action.getAction();

                if (parameterTable != null &&
                    executer == TTV4Action.Convert)
                    dcMapping = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;


                var i = 0;
                // A plain index loop with i++ at the end. No path inside the try skips the
                // increment.
                while (i < a_data.Count)
                {
                    try
                    {
                        if (a_data[i] is IBaseParameter) //Parameter
                        {
                            var item = a_data[i] as IBaseParameter;
                            var id = item.id;
                            // The position comes from communicationItem parsed as an int. Without
                            // a communication item it is -1, and the Convert mapping may still
                            // supply one.
                            dataPos = item.communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem) : -1;
                            if( (dataPos == -1) && (dcMapping != null) && (dcMapping.ContainsKey(id)) && (dcMapping[id] != null) )
                            {
                                dataPos = Convert.ToInt32(dcMapping[id]);
                            }
                            // A position found by either route uses Utility.GetXMLData. Otherwise
                            // the entry is looked up by the item's own communicationItem through
                            // the private GetXMLData.
                            if ((dataPos != -1) || (a_data[i].communicationItem != null))
                            {
                                DB_ENTRY sdcEntry;
                                if (dataPos != -1)
                                {
                                    sdcEntry = Utility.GetXMLData(dataPos, dbSPPTabelle);
                                }
                                else
                                {
                                    sdcEntry = RENVOTIXAnbindung.GetXMLData(a_data[i], dbSPPTabelle);
                                }

                                // strType holds the numeric value of the DataType enum. A
                                // non-numeric string throws, and the catch skips the item.
                                DataType nDatentyp = (DataType)Int32.Parse(sdcEntry.strType);

                                Int32 subTypInt = 0;

                                Int32 adrMask = 0;
                                // 99999 is only a placeholder. It is replaced whenever an
                                // ErrMsgCodeFrom2Reg sub type is parsed.
                                Int32 subTypPosPartner = 99999;     // Position des zweiten Bits bei DataType.ErrMsgCodeFrom2Reg
                                Int32 u16tmpVal = 0;
                                double dtmpVal = 0;

                                // An empty sub type leaves subTypInt and adrMask at 0. Bit types
                                // then read bit 0 masked with 0, which always gives 0.
                                if (sdcEntry.strSubType != "")
                                {
                                    // For Text and ByteArray the sub type is a length in bytes.
                                    // For the WMZ type it is a selector. For bit types it is a bit
                                    // index.
                                    if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                                    {
                                        subTypInt = Int32.Parse(sdcEntry.strSubType);
                                    }
                                    else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        subTypInt = Int32.Parse(sdcEntry.strSubType);
                                    }
                                    else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                    {
                                        // The sub type has the form "bit,partnerPosition". For
                                        // example, "3,120" gives bit 3, mask 0x08 and partner byte
                                        // 120. The partner is an absolute image position, not an
                                        // offset from nPos.
                                        var idx3Bit = sdcEntry.strSubType.IndexOf(',');
                                        subTypPosPartner = Int32.Parse(sdcEntry.strSubType.Substring(idx3Bit + 1));
                                        subTypInt = Int32.Parse(sdcEntry.strSubType.Substring(0, idx3Bit));
                                        adrMask = 1 << subTypInt;
                                    }
                                    else
                                    {
                                        subTypInt = Int32.Parse(sdcEntry.strSubType);
                                        adrMask = 1 << subTypInt;
                                    }
                                }

                                Int16 boolWert = 0;

                                // Every case except ByteArray and Text reads at most two bytes
                                // from sdcEntry.nPos. Types not listed fall to default and leave
                                // Value unchanged.
                                switch (nDatentyp)
                                {
                                    case DataType.ByteNoOffset:
                                    case DataType.Byte:
                                        (a_data[i] as ITreeItem).Value = Regler.aDatentraegerabbild[sdcEntry.nPos].ToString();
                                        break;
                                    case DataType.BitsInByte:                        // 1 Bit von 2 relevanten Bits
                                        // Reads two bytes so that bit indices 8 to 15 reach the
                                        // following byte. For example, sub type 9 gives mask
                                        // 0x200, which is bit 1 of byte nPos+1. BitConverter uses
                                        // host byte order, while the write side builds the word
                                        // low byte first.
                                        boolWert = (Int16)((BitConverter.ToInt16(Regler.aDatentraegerabbild, sdcEntry.nPos) & adrMask) >> subTypInt);
                                        a_data[i].Value = boolWert.ToString();
                                        break;
                                    case DataType.ErrMsgCodeFrom2Reg:                        // 2 Bit von 2 relevanten Bits
                                        // The same bit index and mask apply at both positions.
                                        Int32 bitWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, sdcEntry.nPos) & adrMask) >> subTypInt;
                                        Int32 bitWertPartner = (BitConverter.ToInt16(Regler.aDatentraegerabbild, subTypPosPartner) & adrMask) >> subTypInt;
                                        // Decodes the bit pair (own, partner) as follows: partner
                                        // 0 gives 2, (1,1) gives 1 and (0,1) gives 0. This inverts
                                        // the V3 and V4 encoding used by the copy methods.
                                        boolWert = (Int16)((bitWertPartner == 0) ? 2 : bitWert);
                                        a_data[i].Value = boolWert.ToString();
                                        break;
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        // Selector 1 returns the low seven bits. Any other
                                        // selector returns the top bit as 0 or 128, not as 0 or 1,
                                        // so the write side expects 0 or 128 back.
                                        if (subTypInt == 1)
                                        {
                                            a_data[i].Value = (Regler.aDatentraegerabbild[sdcEntry.nPos] & 0x7F).ToString();
                                        }
                                        else
                                        {
                                            a_data[i].Value = (Regler.aDatentraegerabbild[sdcEntry.nPos] & 0x80).ToString();
                                        }
                                        break;
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // Int16IntelMDBReg is decoded exactly like Int16Intel, as
                                        // an unsigned 16-bit value from two bytes.
                                        u16tmpVal = BitConverter.ToUInt16(Regler.aDatentraegerabbild, sdcEntry.nPos);
                                        a_data[i].Value = u16tmpVal.ToString();
                                        break;
                                    case DataType.ByteTemp:
                                        // Stored bytes 0 to 234 mean value minus 30, so 0 becomes
                                        // -30 and 234 becomes 204. Bytes 235 to 255 use the else
                                        // branch with scaleUp, minus 285, so 235 becomes -50 and
                                        // 255 becomes -30. scaleLo is only taken inside the 0 to
                                        // 234 range.
                                        Int32 unscaledtmpVal = (Regler.aDatentraegerabbild[sdcEntry.nPos]);
                                        Int32 scaleUp = ((unscaledtmpVal >= 0) && (unscaledtmpVal <= 234)) ? 30 : 285;
                                        Int32 scaleLo = ((unscaledtmpVal >= 0) && (unscaledtmpVal <= 234)) ? 30 : 286;
                                        u16tmpVal = ((unscaledtmpVal >= 0) && (unscaledtmpVal <= 234)) ? (unscaledtmpVal - scaleLo) : (unscaledtmpVal - scaleUp);
                                        a_data[i].Value = u16tmpVal.ToString();
                                        break;
                                    case DataType.ByteRoomRef:
                                        // One byte holds half steps. For example, 41 gives 20.5.
                                        // ToString formats with the current culture.
                                        dtmpVal = Regler.aDatentraegerabbild[sdcEntry.nPos] / 2.0;
                                        a_data[i].Value = dtmpVal.ToString();
                                        break;
                                    case DataType.DayOfYear:
                                        // The word holds the month in the high byte and the day in
                                        // the low byte, for example 0x0305 for March 5.
                                        // SetDayOfYear turns this into a day number of the current
                                        // year.
                                        u16tmpVal = BitConverter.ToInt16(Regler.aDatentraegerabbild, sdcEntry.nPos);
                                        string strDatum2 = "";

                                        RENVOTIXAnbindung.SetDayOfYear((u16tmpVal >> 8) & 0x00FF, u16tmpVal & 0x00FF, ref strDatum2);
                                        a_data[i].Value = strDatum2;
                                        break;
                                    case DataType.Text:
                                    {
                                        // Reads exactly subTypInt bytes as ASCII and trims NUL
                                        // characters at both ends, which removes the zero padding
                                        // added by the write side.
                                        string tmpStr = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, sdcEntry.nPos, subTypInt).Trim('\0');
                                        a_data[i].Value = tmpStr;
                                        break;
                                    }
                                    case DataType.ByteArray:      // Array von Bytes in Hex-Darstellung => Calibrationtool darstellung
                                    {
                                        // Two uppercase hex characters per byte. For example,
                                        // bytes 0xAB and 0x01 become "AB01", the same form the
                                        // ByteArray writers parse back.
                                        var builder = new StringBuilder(subTypInt * 2);
                                        for (int k = 0; k < subTypInt; k++)
                                        {
                                            byte b = Regler.aDatentraegerabbild[k + sdcEntry.nPos];
                                            builder.Append(HEX_TABLE[(b & 0xF0) >> 4]);
                                            builder.Append(HEX_TABLE[b & 0x0F]);
                                        }
                                        a_data[i].Value = builder.ToString();
                                        break;
                                    }

                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    i++;
                }
            }

            /// <summary>
            /// Encodes every parameter of the tree into the image. Parameters listed in
            /// aDoppelteSDCEintraegeMitAndererRange share an image position with another item, so
            /// only one value may land there. The first such item found is held back and
            /// remembered, and the second one decides the value. As in the reader, each item has
            /// its own empty catch, so an item that fails leaves its bytes as they were and the
            /// loop continues.
            /// </summary>
            public unsafe static void
            ParameterWerteInReglerabbildKopieren( IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle )
			{
                IBaseParameter paramToBeCopied;
                // One row per entry of the duplicate list. Column 0 marks that a first occurrence
                // was seen, and column 1 holds that occurrence's index in a_data. New arrays start
                // at 0, which means not seen.
                Int32[,] aDoppelteSDCEintraegeMitAndererRangeErsetztAufPosDerEinmalsicht = new Int32[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

                var operatingMode = (TV4Interfaces.IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
                var action = operatingMode.getAction();

                // Without a current protocol nothing is written, and the image keeps its 0xFF
                // fill.
                if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
                {
                    return;
                }

				int i = 0;
				while ( i < a_data.Count)
				{
					try
					{
						//Bei den EditControls können nur die item übermittelt werden, die auch in der paraliste stehen.
						if (a_data[i] is IBaseParameter) //Parameter
						{
                            // Items whose communication item is null or "0" have no image position
                            // and are skipped.
                            if (a_data[i].communicationItem != null && a_data[i].communicationItem != "0")
                            {
                                DB_ENTRY sdcEntry = new DB_ENTRY();
                                sdcEntry = RENVOTIXAnbindung.GetXMLData(a_data[i], dbSPPTabelle);

                                // int.Parse throws for non-numeric items. The catch then skips the
                                // item.
                                int commItem = int.Parse(a_data[i].communicationItem);

                                DataType nDatentyp = (DataType)Int32.Parse(sdcEntry.strType);

                                Int32 subTypInt    = 0;

                                Int32 adrMask      = 0;
                                Int32 subTypPosPartner = 99999; // Position des zweiten Bits bei DataType.ErrMsgCodeFrom2Reg
                                Int32 u16tmpVal    = 0;
                                double dtmpVal     = 0;

                                // Same sub type rules as in ParameterWerteAuslesen: length for
                                // Text and ByteArray, selector for WMZ, "bit,partner" for the
                                // two-register type, and a bit index otherwise.
                                if (sdcEntry.strSubType != "")       // also handelt es sich um eine Bit-Arithmetik : byte, word...), dataproc 
                                {
                                    if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                                    {
                                        subTypInt = Int32.Parse(sdcEntry.strSubType);
                                    }
                                    else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        subTypInt = Int32.Parse(sdcEntry.strSubType);
                                    }
                                    else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                    {
                                        var idx3Bit = sdcEntry.strSubType.IndexOf(',');
                                        subTypPosPartner = Int32.Parse(sdcEntry.strSubType.Substring(idx3Bit + 1));
                                        subTypInt   = Int32.Parse(sdcEntry.strSubType.Substring(0, idx3Bit));
                                        adrMask  = 1 << subTypInt;
                                    }
                                    else
                                    {
                                        subTypInt = Int32.Parse(sdcEntry.strSubType);
                                        adrMask   = 1 << subTypInt;
                                    }
                                }

                                // paramToBeCopied starts as the current item but may be replaced
                                // below by another item with the same communication item. Its
                                // value is what gets encoded.
                                bool bCopyThisParameter = true;
                                paramToBeCopied = (IBaseParameter)a_data[i];

                                // Hier wird geprüft ob die Parameter am selben Offset stehen, falls einer ausgeblendet wurde, wird der Wert des anderen übernommen.
                                if (((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide) || ((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                                {
                                    // Hier wird geprüft ob die Parameter eine mehrfachnutzung sind
                                    for (Int32 k = 0; k < aDoppelteSDCEintraegeMitAndererRange.Length; k++)
                                    {
                                        // Only items with FlagHide or FlagVisible reach this
                                        // check. Items with neither flag skip the duplicate
                                        // handling and are written directly.
                                        if (commItem == aDoppelteSDCEintraegeMitAndererRange[k])
                                        {
                                            bCopyThisParameter = false;
                                            //Den ersten Wert in das Array schreiben
                                            if (aDoppelteSDCEintraegeMitAndererRangeErsetztAufPosDerEinmalsicht[k, 0] == 0)
                                            {
                                                // The first occurrence is remembered and not
                                                // written. An entry from the list is therefore
                                                // written only when a second occurrence with the
                                                // same item follows in the loop.
                                                aDoppelteSDCEintraegeMitAndererRangeErsetztAufPosDerEinmalsicht[k, 0] = 1;
                                                aDoppelteSDCEintraegeMitAndererRangeErsetztAufPosDerEinmalsicht[k, 1] = i;
                                            }

                                            else                    // Hier wird entschieden ob die Parameter mit anderem Range kopiert werden sollen
                                            {

                                                // The second occurrence is written. Before that, its
                                                // value may be aligned with the remembered first
                                                // occurrence.
                                                bCopyThisParameter = true;

                                                // Equal integer values need no alignment.
                                                if (a_data[i].intValue == a_data[aDoppelteSDCEintraegeMitAndererRangeErsetztAufPosDerEinmalsicht[k, 1]].intValue)
                                                {
                                                    //Nichts machen
                                                }
                                                else
                                                {
                                                    // When the second item still holds its default, it
                                                    // takes the first item's value, so an edit made on
                                                    // either item survives. Convert.ToInt32 throws if
                                                    // the default string is not an integer, and the
                                                    // catch then skips the item.
                                                    if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                                    {
                                                        // Items in the second list keep their own value
                                                        // instead of taking over the first one's value.
                                                        if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(commItem))
                                                            a_data[i].intValue = a_data[aDoppelteSDCEintraegeMitAndererRangeErsetztAufPosDerEinmalsicht[k, 1]].intValue;
                                                    }
                                                    //Wenn Parameter mit andrem Range ist, dieser nicht sichtbar aber nicht ausgeblendet sein soll
                                                    else if( aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(commItem) )
                                                    {
                                                        //Unter Datenträger sichtbar sein soll
                                                        if (!((a_data[aDoppelteSDCEintraegeMitAndererRangeErsetztAufPosDerEinmalsicht[k, 1]].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                                                            a_data[aDoppelteSDCEintraegeMitAndererRangeErsetztAufPosDerEinmalsicht[k, 1]].Value = a_data[i].Value;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }

                                byte tmpVal = 0;

                                if (bCopyThisParameter)
                                {
                                    // Applies to items from either list. All tree items with the
                                    // same communication item are compared, and a differing value
                                    // from a flagged item wins.
                                    if ( aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(commItem) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(commItem) )
                                    {
                                        // results is re-evaluated by each Count and Where below.
                                        // It compares the communication item strings.
                                        IEnumerable<ITreeItem> results = a_data.Where(c => c is IBaseParameter && (((IBaseParameter)c).communicationItem == paramToBeCopied.communicationItem));
                                        if(results.Count() > 1)
                                         {
                                                // Values are compared as strings, so "1" and "1.0"
                                                // count as different.
                                                var wrong_items = results.Where( x => ((IBaseParameter)x).Value != paramToBeCopied.Value);
                                                int wrong_count = wrong_items.Count();

                                            if (wrong_count > 0)
                                            {
                                                // Keeps differing items that have any flag set other
                                                // than FlagHide.
                                                var correct_args = wrong_items.Where( s => ((s.parameterFlags & ~TParameterFlags.FlagHide) != 0));

                                                Int32 correct_count = correct_args.Count();

                                                try
                                                { 
                                                    // First throws when no candidate exists. The empty
                                                    // catch then keeps the current item as the source.
                                                    paramToBeCopied = Enumerable.First(correct_args) as IBaseParameter;
                                                }
                                                catch
                                                { 
                                                }
                                            }
                                            else
                                            {
                                            }
                                        }
                                        else
                                        {
                                        }
                                    }

                                    // Each case mirrors the decoder in ParameterWerteAuslesen.
                                    // Types without a case leave their bytes unchanged.
                                    switch (nDatentyp)
                                    {
                                        case DataType.Byte:
                                        case DataType.ByteNoOffset:
                                            try
                                            {
                                            // Convert.ToByte throws an OverflowException outside 0
                                            // to 255. That case is handled below, and any other
                                            // exception goes to the item catch.
                                            tmpVal = Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[sdcEntry.nPos] = tmpVal;
                                            }
                                            catch(OverflowException) 
                                            {
                                                // Only when loading a file, and only for parameter
                                                // id 6, is a value above 255 split. The low byte
                                                // stays at this position and the upper part moves to
                                                // parameter id 8. Every other overflow writes 0,
                                                // because tmpVal stays 0.
                                                if ((action == TV4Interfaces.TTV4Action.LoadFile) && (paramToBeCopied.id == 6))
                                                {
                                                    if (paramToBeCopied.intValue > 255)
                                                    {
                                                        Int32 b;
                                                        // For example, 300 (0x12C) takes the else branch:
                                                        // byte 0x2C and upper part 1. 4660 (0x1234) takes
                                                        // this branch: byte 0x34 and upper part (0x1000 >>
                                                        // 12) = 1, so bits 8 to 11 are not carried over.
                                                        if (paramToBeCopied.intValue >= 4096) { 
                                                          tmpVal = Convert.ToByte(paramToBeCopied.intValue & 0xff);
                                                          b = (paramToBeCopied.intValue & ~0xfff) >> 12;
                                                        }
                                                        else
                                                        {
                                                          tmpVal = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                          b = (paramToBeCopied.intValue & ~0xFF) >> 8;
                                                        }
                                                        // Sets the intValue of the first item with id 8. The
                                                        // change reaches the image only if that item is
                                                        // copied later in this loop.
                                                        IEnumerable<ITreeItem> results = a_data.Where(c => c is IBaseParameter && (((IBaseParameter)c).id == 8));
                                                        if (results.Count() > 0)
                                                        {
                                                            results.First().intValue = b;
                                                        }
                                                    }
                                                }
                                                // Also runs when no split happened, and then writes
                                                // the 0 that tmpVal was initialised with.
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = tmpVal;
                                            }
                                            break;
                                        case DataType.BitsInByte:                        // 1 Bit von 2 relevanten Bits
                                            // Indices above 7 reach the next byte. Both bytes are
                                            // read, the bit is cleared and set in a little-endian
                                            // word, and both bytes are written back, so the other
                                            // 15 bits keep their values.
                                            if(subTypInt > 7)
                                            { 
                                                Int32 tmpInt = 0;
                                                tmpVal = Convert.ToByte(paramToBeCopied.intValue);
                                                tmpInt = Regler.aDatentraegerabbild[sdcEntry.nPos];
                                                tmpInt += Regler.aDatentraegerabbild[sdcEntry.nPos + 1] << 8;
                                                tmpInt &= ~adrMask;
                                                tmpInt |= tmpVal << subTypInt;
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(tmpInt);
                                                Regler.aDatentraegerabbild[sdcEntry.nPos + 1] = (byte)(tmpInt >> 8);
                                            }
                                            else
                                            { 
                                                // Clears the bit first so that writing 0 works.
                                                // Values above 1 spill into higher bits after the
                                                // shift.
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] & ~adrMask);
                                                tmpVal = Convert.ToByte(paramToBeCopied.intValue);
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] | (tmpVal << subTypInt));
                                            }
                                            break;
                                        case DataType.ErrMsgCodeFrom2Reg:                        // 2 Bit von 2 relevanten Bits
                                            Int32 V3=0;
                                            Int32 V4=0;

                                            // Maps the value to the bit pair (V3 at own position,
                                            // V4 at partner position): 2 gives (0,0), 1 gives
                                            // (1,1) and 0 gives (0,1). Other values from 3 to 255
                                            // keep (0,0), which reads back as 2.
                                            if (Convert.ToByte(paramToBeCopied.intValue) == (byte)2)
                                            {
                                                V3 = 0;
                                                V4 = 0;
                                            }

                                            if (Convert.ToByte(paramToBeCopied.intValue) == (byte)1)
                                            {
                                                V3 = 1;
                                                V4 = 1;
                                            }

                                            if (Convert.ToByte(paramToBeCopied.intValue) == (byte)0)
                                            {
                                                V3 = 0;
                                                V4 = 1;
                                            }

                                            //set bit for V3
                                            if(subTypInt > 7)
                                            { 
                                                // Same two-byte update as BitsInByte, done at both
                                                // the own and the partner position with the same bit
                                                // index.
                                                Int32 tmpInt = 0;
                                                tmpInt = Regler.aDatentraegerabbild[sdcEntry.nPos];
                                                tmpInt += Regler.aDatentraegerabbild[sdcEntry.nPos + 1] << 8;
                                                Int32 tmpInt2 = 0;
                                                tmpInt2 = Regler.aDatentraegerabbild[subTypPosPartner];
                                                tmpInt2 += Regler.aDatentraegerabbild[subTypPosPartner + 1] << 8;

                                                tmpInt &= ~adrMask;
                                                tmpInt2 &= ~adrMask;

                                                tmpInt |=  V3 << subTypInt;
                                                tmpInt2 |= V4 << subTypInt;

                                                Regler.aDatentraegerabbild[sdcEntry.nPos]     = (byte)(tmpInt);
                                                Regler.aDatentraegerabbild[sdcEntry.nPos + 1] = (byte)(tmpInt >> 8);
                                                Regler.aDatentraegerabbild[subTypPosPartner]        = (byte)(tmpInt2);
                                                Regler.aDatentraegerabbild[subTypPosPartner + 1]    = (byte)(tmpInt2 >> 8);

                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] & ~adrMask);
                                                Regler.aDatentraegerabbild[subTypPosPartner]    = (byte)(Regler.aDatentraegerabbild[subTypPosPartner] & ~adrMask);
                                                
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] | (V3 << subTypInt));
                                                Regler.aDatentraegerabbild[subTypPosPartner]    = (byte)(Regler.aDatentraegerabbild[subTypPosPartner] | (V4 << subTypInt));
                                            }
                                            break;
                                        case DataType.ByteWMZ1ModeOrTariff:

                                            // Selector 1 keeps the top bit and ORs the value into
                                            // the low seven bits. Any other selector keeps the low
                                            // seven bits and ORs the value in, so it must be 0 or
                                            // 128. For example, 0x85 with selector 1 and value 3
                                            // becomes 0x83.
                                            if(subTypInt == 1)
                                            {
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] & 0x80);              // bitte 6 digitales Bit bei Kontakt abgeschaltet lassen!!
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                            }
                                            else
                                            { 
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] & 0x7F);              // bitte 6 digitales Bit bei Kontakt abgeschaltet lassen!!
                                                Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                            }
                                            break;
                                        case DataType.Int16Intel:
                                        case DataType.Int16IntelMDBReg:
                                            // Throws outside 0 to 65535. GetBytes on the Int32
                                            // gives four host-order bytes, of which the first two
                                            // are copied, and on little-endian hosts these are the
                                            // low word.
                                            u16tmpVal = Convert.ToUInt16(paramToBeCopied.intValue);
                                            var bytes = BitConverter.GetBytes(u16tmpVal);
                                            Array.Copy(bytes, 0, Regler.aDatentraegerabbild, sdcEntry.nPos, 2);
                                            break;
                                        case DataType.ByteTemp:       // Grenze !!!
                                            // Inverts the decoder. -30 to 204 add 30, so -5
                                            // becomes 25 and 100 becomes 130. Other values add
                                            // 285, so -50 becomes 235 and -31 becomes 254. Values
                                            // such as 210 give 495, which makes Convert.ToByte
                                            // throw, and the catch skips the item.
                                            Int32 unscaledtmpVal = Convert.ToInt16(paramToBeCopied.intValue);
                                            Int32 scaleUp = ((unscaledtmpVal >= - 30) && (unscaledtmpVal <= 204)) ? 30 : 285;
                                            //-30 - -25   30 - 35 + 0
                                            //-24 - 65    255 - 212 - 35 - 16 
                                            //66 - 79		 1 - 14 + 50

                                            u16tmpVal = ((unscaledtmpVal >= -30) && (unscaledtmpVal <= 204)) ? (unscaledtmpVal  + scaleUp) : (unscaledtmpVal + 285);
                                            // Convert.ToByte rejects results outside 0 to 255, so
                                            // those values never reach the image.
                                            tmpVal = Convert.ToByte(u16tmpVal);
                                            Regler.aDatentraegerabbild[sdcEntry.nPos] = tmpVal;
                                            break;
                                        case DataType.ByteRoomRef:
                                            dtmpVal = paramToBeCopied.doubleValue;
                                            // The cast truncates. 20.5 becomes 41 and 20.7 also
                                            // becomes 41. Values above 127.5 overflow in
                                            // Convert.ToByte.
                                            u16tmpVal = (Int32)(dtmpVal * 2);
                                            tmpVal    = Convert.ToByte(u16tmpVal);
                                            Regler.aDatentraegerabbild[sdcEntry.nPos] = tmpVal;
                                            break;
                                        case DataType.DayOfYear:
                                            // GetDate turns a day-of-year string into the
                                            // month/day word. The first two of its four host-order
                                            // bytes are copied.
                                            u16tmpVal     = RENVOTIXAnbindung.GetDate(paramToBeCopied.Value);
                                            Array.Copy(BitConverter.GetBytes(u16tmpVal), 0, Regler.aDatentraegerabbild, sdcEntry.nPos, 2);
                                            break;
                                        case DataType.Text:
                                            // Writes exactly subTypInt bytes. Longer strings are
                                            // cut, shorter ones are padded with 0, and non-ASCII
                                            // characters come out as '?'.
                                            byte[] ASCIIstr = Encoding.ASCII.GetBytes(paramToBeCopied.Value);
                                            for (int j = 0; j < subTypInt; j++)
                                                Regler.aDatentraegerabbild[sdcEntry.nPos + j] = (j < ASCIIstr.Length ) ? ASCIIstr[j] : (byte)0;
                                            break;
                                        case DataType.ByteArray:      // Array von Bytes in Hex-Darstellung
                                            Int32 vlen = paramToBeCopied.Value.Length;
                                            string vstr = paramToBeCopied.Value;
                                            // Pads with '0' to two characters per byte, so "AB1"
                                            // with length 2 becomes "AB10", written as 0xAB and
                                            // 0x10. Extra characters are ignored. Invalid hex
                                            // throws part way, after some bytes may already be
                                            // written.
                                            for (int j = vlen; j < subTypInt * 2; j++) vstr += "0";
                                            for (int j = 0; j < subTypInt; j++)
                                                Regler.aDatentraegerabbild[sdcEntry.nPos + j] = (byte)Convert.ToUInt32(vstr.Substring(j * 2, 2), 16);
                                            break;
                                    } // switch(...)
                                } // if (copyThisParameter)

                            }
                        }
						
					}
					catch (Exception)
					{
					}
					i++;
				}
			}

            /// <summary>
            /// Writes the values of an old parameter list into the image. Values come from the
            /// current parameter table by each entry's Id, and positions come from the string-keyed
            /// table. Flag-bit IDs are ORed into the zeroed flag bytes. A second pass writes edited
            /// values again, including entries that are reachable only through another entry with
            /// the same Id. Each entry runs in its own try with an empty catch, so an entry that
            /// fails is skipped.
            /// </summary>
            public unsafe static void
            ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
            {

                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liParameterIstNichtWasyu = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liEditierteWerteLautDateiKopieren = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

                for (int i = 0; i < Olda_data.Count; i++)
                
                {
                    try
                    {
                        // Damit Parameter aus der Paralist auch im Abbild ankommen, müssen sie mit Komma angeben werden
                        string ceta = (a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)]).Value;
                        string cetaOriginal = ceta;
                        // Only the integer part is kept, and ".999" rounds up. "12.999" becomes
                        // "13" and "12.5" becomes "12". cetaOriginal keeps the full text for the
                        // ByteRoomRef and Text types, which need decimals or the exact string.
                        if (ceta.Contains("."))
                        { 
                            if (ceta.Contains(".999"))
                            {
                                ceta = (int.Parse(ceta.Substring(0, ceta.IndexOf("."))) + 1).ToString();
                            }
                            else
                            {
                                ceta = ceta.Substring(0, ceta.IndexOf("."));
                            }
                        }

                        int nID = int.Parse(Olda_data[i].Id);

                        // IDs in lisInKonsistenteFlagVar are never written by this pass.
                        if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id) == true) continue;

                        else if (nID > 300 && nID < 324)          //Digitaleingänge wieder einbringen (einzelweise, da Position auf 1 Bit genau ist)
                        {
                            // IDs 301 to 323 give tmpID 1 to 23, which maps to byte 4 + tmpID/8
                            // and bit tmpID%8. For example, 310 maps to byte 5, bit 2. ID 300
                            // itself is excluded by the > comparison, so bit 0 of byte 4 is never
                            // set here.
                            int tmpID = nID - 300;
                            // Each group covers three bytes. The other groups below use the same
                            // formula with base bytes 7, 10, 13, 16, 19, 22 and 323.
                            int tmpPos = 4 + tmpID / 8;
                            int tmpbitPos = tmpID % 8;

                            // Only ORs bits in, so the byte must have been cleared beforehand. A
                            // value of 2 would set the next bit as well.
                            Regler.aDatentraegerabbild[tmpPos] |= (byte)(int.Parse(ceta) << tmpbitPos);
                        }
                        else if (nID > 400 && nID < 424)
                        {
                            // IDs 401 to 423 map to bytes 7 to 9.
                            int tmpID = nID - 400;
                            int tmpPos = 7 + tmpID / 8;
                            int tmpbitPos = tmpID % 8;

                            Regler.aDatentraegerabbild[tmpPos] |= (byte)(int.Parse(ceta) << tmpbitPos);
                        }
                        else if (nID > 600 && nID < 624)          //Temperaturverhalten (einzelweise, da Position auf 1 Bit genau ist)
                        {
                            int tmpID = nID - 600;
                            int tmpPos = 10 + tmpID / 8;
                            int tmpbitPos = tmpID % 8;

                            Regler.aDatentraegerabbild[tmpPos] |= (byte)(int.Parse(ceta) << tmpbitPos);
                        }
                        else if (nID > 700 && nID < 724)          //Temperaturverhalten (einzelweise, da Position auf 1 Bit genau ist)
                        {
                            int tmpID = nID - 700;
                            int tmpPos = 13 + tmpID / 8;
                            int tmpbitPos = tmpID % 8;

                            Regler.aDatentraegerabbild[tmpPos] |= (byte)(int.Parse(ceta) << tmpbitPos);
                        }
                        else if (nID > 800 && nID < 824)          //Temperaturverhalten (einzelweise, da Position auf 1 Bit genau ist)
                        {
                            int tmpID = nID - 800;
                            int tmpPos = 16 + tmpID / 8;
                            int tmpbitPos = tmpID % 8;

                            Regler.aDatentraegerabbild[tmpPos] |= (byte)(int.Parse(ceta) << tmpbitPos);
                        }
                        else if (nID > 900 && nID < 924)          //Temperaturverhalten (einzelweise, da Position auf 1 Bit genau ist)
                        {
                            int tmpID = nID - 900;
                            int tmpPos = 19 + tmpID / 8;
                            int tmpbitPos = tmpID % 8;

                            Regler.aDatentraegerabbild[tmpPos] |= (byte)(int.Parse(ceta) << tmpbitPos);
                        }
                        else if (nID > 1000 && nID < 1024)          //Temperaturverhalten (einzelweise, da Position auf 1 Bit genau ist)
                        {
                            int tmpID = nID - 1000;
                            int tmpPos = 22 + tmpID / 8;
                            int tmpbitPos = tmpID % 8;

                            Regler.aDatentraegerabbild[tmpPos] |= (byte)(int.Parse(ceta) << tmpbitPos);
                        }
                        else if (nID > 2412 && nID < 2436)
                        {
                            int tmpID = nID - 2412;
                            int tmpPos = 323 + tmpID / 8;
                            int tmpbitPos = tmpID % 8;

                            Regler.aDatentraegerabbild[tmpPos] |= (byte)(int.Parse(ceta) << tmpbitPos);
                        }
                        else
                        {
                            // Remembers the entry for the second pass. It is still written now if
                            // its table entry allows it.
                            if(liEditierteWerteLautDatei.Contains(nID.ToString()))
                            {
                                liEditierteWerteLautDateiKopieren.Add(Olda_data[i]);
                            }
                            // Entries whose communication item is not in the table are only
                            // collected in liParameterIstNichtWasyu.
                            if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                            {
                                DB_ENTRY sdcEntry = dbSPPTabelle[Olda_data[i].communicationItem];
                                // The first pass accepts offline-write or offline-read entries.
                                // The second pass requires offline write.
                                if (sdcEntry.bOfflineWrite || sdcEntry.bOfflineRead)
                                {
                                    string strHilfsvariable = (Olda_data[i].communicationItem);
                                    DB_ENTRY sdcOldEntry = dbSPPTabelle[strHilfsvariable];
                                    DataType nDatentyp = (DataType)Int32.Parse(sdcOldEntry.strType);

                                    // ByteRoomRef and Text receive the untruncated text. All other
                                    // types receive the integer string.
                                    InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? cetaOriginal : ceta, sdcOldEntry , Regler, Olda_data[i]);
                                }
                            }
                            else
                            {
                                liParameterIstNichtWasyu.Add(Olda_data[i]);
                            }

                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                // Builds "&10", "&11" and so on. Edited entries with such a communication item are
                // skipped in the second pass.
                List<string> _liEditierteWerteLautDateiKopieren = new List<string>();

                for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
                {
                    _liEditierteWerteLautDateiKopieren.Add( $"&{lisKonsistenteFlagVar[i]}" );
                }

                for (int i = 0; i < liEditierteWerteLautDateiKopieren.Count; i++)
                {
                    try
                    {
                    // A match here continues before any lookup, so these flag variables are never
                    // written a second time.
                    if (_liEditierteWerteLautDateiKopieren.Contains(liEditierteWerteLautDateiKopieren[i].communicationItem)) continue;
                    //Nichtmehrvorhandene Editierte Werte in das Reglerabbild schreiben
                    string ceta = (a_data[0].database.currentParameterTable.parameters[int.Parse(liEditierteWerteLautDateiKopieren[i].Id)]).Value;
                    string cetaOriginal = ceta;
                    if (ceta.Contains("."))
                    {
                        if (ceta.Contains(".999"))
                        {
                            ceta = (int.Parse(ceta.Substring(0, ceta.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            ceta = ceta.Substring(0, ceta.IndexOf("."));
                        }
                    }
                    // An edited entry with a table key is written again from the current parameter
                    // table, this time only with offline write.
                    if (dbSPPTabelle.ContainsKey(liEditierteWerteLautDateiKopieren[i].communicationItem))
                    {
                        DB_ENTRY sdcEntry = dbSPPTabelle[liEditierteWerteLautDateiKopieren[i].communicationItem];

                        if (sdcEntry.bOfflineWrite)
                        {
                            string strHilfsvariable = (liEditierteWerteLautDateiKopieren[i].communicationItem);
                            DB_ENTRY sdcOldEntry = dbSPPTabelle[strHilfsvariable];
                            DataType nDatentyp = (DataType)Int32.Parse(sdcOldEntry.strType);

                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? cetaOriginal : ceta, sdcOldEntry, Regler, liEditierteWerteLautDateiKopieren[i]);
                        }
                    }
                    else
                    {
                        // Without a table key, the "&" prefix is removed and the rest is treated
                        // as an Id. For example, "&250" looks for the old entry with Id "250", and
                        // that entry's communication item gives the position.
                        string test = liEditierteWerteLautDateiKopieren[i].communicationItem.Replace("&", "");
                        for (int j = 0; j < Olda_data.Count; j++)
                        {
                            // Uses only the first old entry with that Id, because of the break.
                            // The value still comes from the edited entry's own Id.
                            if(Olda_data[j].Id == test)
                            {
                                string strHilfsvariable = (Olda_data[j].communicationItem);
                                if (dbSPPTabelle.ContainsKey(strHilfsvariable))
                                {
                                    DB_ENTRY sdcOldEntry = dbSPPTabelle[strHilfsvariable];
                                    if (sdcOldEntry.bOfflineWrite)
                                    {
                                        DataType nDatentyp = (DataType)Int32.Parse(sdcOldEntry.strType);

                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? cetaOriginal : ceta, sdcOldEntry, Regler, liEditierteWerteLautDateiKopieren[i]);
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
            /// Encodes one string value at dbEntry.nPos, using the same layouts as the tree-based
            /// writers. The sub type is parsed here from dbEntry, so an empty sub type makes
            /// Int32.Parse throw for the bit, Text and ByteArray types. Exceptions are not caught
            /// here and reach the caller's per-entry catch.
            /// </summary>
            private unsafe static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
            {
                byte tmpVal = 0;
                Int32 subTypInt     = 0;
                Int32 adrMask       = 0;
                Int32 u16tmpVal     = 0;
                double dtmpVal      = 0;

                switch (nDatentyp)
                {
                    case DataType.Byte:
                    case DataType.ByteNoOffset:
                        // Text containing a hex letter is parsed as hex, so "1F" gives 31.
                        // Digit-only text is parsed as decimal, so "10" gives 10, not 16.
                        if(!sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }).Equals(-1))
                        {
                            tmpVal = Convert.ToByte(sValue, 16);
                        }
                        else
                        {
                            tmpVal = Convert.ToByte(sValue);
                        }
                        Regler.aDatentraegerabbild[dbEntry.nPos] = tmpVal;
                        break;
                    case DataType.BitsInByte:                        // 1 Bit von 2 relevanten Bits
                        // The sub type is always a plain bit index here.
                        subTypInt   = Int32.Parse(dbEntry.strSubType);
                        adrMask     = 1 << subTypInt;

                        if(subTypInt > 7)
                        { 
                            Int32 tmpInt = 0;
                            tmpVal = Convert.ToByte(sValue);
                            tmpInt = Regler.aDatentraegerabbild[dbEntry.nPos];
                            tmpInt += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                            tmpInt &= ~adrMask;
                            tmpInt |= tmpVal << subTypInt;
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(tmpInt);
                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(tmpInt >> 8);
                        }
                        else
                        { 
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~adrMask);
                        tmpVal = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (tmpVal << subTypInt));
                        }
                        break;
                    case DataType.ByteWMZ1ModeOrTariff:

                        // The selector is the entry Id instead of the sub type. "832" keeps the
                        // top bit and writes the low seven bits, and "856" keeps the low seven
                        // bits. Any other Id writes nothing.
                        if (Olda_data.Id == "832")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);              // bitte 6 digitales Bit bei Kontakt abgeschaltet lassen!!
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(sValue)));
                        }
                        if (Olda_data.Id == "856")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);              // bitte 6 digitales Bit bei Kontakt abgeschaltet lassen!!
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(sValue)));
                        }
                        break;
                    case DataType.Int16Intel:
                    case DataType.Int16IntelMDBReg:
                        // Parsed from the integer string. It throws for negative values or values
                        // above 65535.
                        u16tmpVal = Convert.ToUInt16(sValue);
                        var bytes = BitConverter.GetBytes(u16tmpVal);
                        Array.Copy(bytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    case DataType.ByteTemp:       // Grenze !!!
                        Int32 signedInt16 = Convert.ToInt16(sValue);
                        // Same mapping as the tree writers: -5 gives 25, -50 gives 235, and 210
                        // gives 495, which overflows in Convert.ToByte.
                        Int32 tmpen = ((signedInt16 >= (-30)) && (signedInt16 <= 204)) ? 30 : 285;
                        u16tmpVal = ((signedInt16 >= (-30)) && (signedInt16 <= 204)) ? (signedInt16 + tmpen) : (signedInt16 + 285);
                        tmpVal = Convert.ToByte(u16tmpVal);

                        Regler.aDatentraegerabbild[dbEntry.nPos] = tmpVal;
                        break;
                    case DataType.ByteRoomRef:
                        // Invariant culture, so "20.5" gives 41 whatever the machine's locale is.
                        dtmpVal = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);

                        u16tmpVal = (Int32)(dtmpVal * 2); // * konvertieren
                        tmpVal = Convert.ToByte(u16tmpVal);

                        Regler.aDatentraegerabbild[dbEntry.nPos] = tmpVal;
                        break;
                    case DataType.DayOfYear:
                        // The value string is a day-of-year number, as produced by SetDayOfYear.
                        u16tmpVal = RENVOTIXAnbindung.GetDate(sValue);

                        Array.Copy(BitConverter.GetBytes(u16tmpVal), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    case DataType.Text:
                        {
                            // Length comes from the sub type. Longer strings are cut and shorter
                            // ones are padded with 0.
                            Int32 size = Int32.Parse(dbEntry.strSubType);
                            byte[] ASCIIstr = Encoding.ASCII.GetBytes(sValue);
                            for (int j = 0; j < size; j++)
                                Regler.aDatentraegerabbild[dbEntry.nPos + j] = (j < ASCIIstr.Length) ? ASCIIstr[j] : (byte)0;
                            break;
                        }
                    case DataType.ByteArray:      // Array von Bytes in Hex-Darstellung
                        {
                            // Pads with '0' to two hex characters per byte. Characters beyond that
                            // are ignored.
                            Int32 size = Int32.Parse(dbEntry.strSubType);
                            int vlen = sValue.Length;
                            string vstr = sValue;
                            for (int j = vlen; j < size * 2; j++) vstr += "0";
                            for (int j = 0; j < size; j++)
                                Regler.aDatentraegerabbild[dbEntry.nPos + j] = (byte)Convert.ToUInt32(vstr.Substring(j * 2, 2), 16);
                            break;
                        }
                    // These types are listed explicitly but write nothing in the old image.
                    case DataType.ErrMsgCodeFrom2Reg:
                        break;
                    case DataType.Int16IntelElement:
                        break;
                    case DataType.Int16IntelMDBSollIst:
                        break;
                    case DataType.ArrayOf12Bytes:
                        break;
                    case DataType.CoilByte:
                        break;
                    case DataType.Int16IntelMDBRegArray:
                        break;
                    case DataType.ByteWMZAllBits:
                        break;
                    default:
                        break;
                }
            }
            /// <summary>
            /// Writes one tree item into the image, with the same sub type parsing and per-type
            /// encoding as ParameterWerteInReglerabbildKopieren. It has no duplicate handling and
            /// no special overflow case, and it does not check the current protocol. Any exception
            /// is swallowed, and the bytes written before it stay in place.
            /// </summary>
            public unsafe static void
            EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
            {
                try
                {
                    //Bei den EditControls können nur die item übermittelt werden, die auch in der paraliste stehen.
                    if (a_data.communicationItem != null && a_data.communicationItem != "0")
                    {
                        // The new DB_ENTRY is replaced at once. A missing key throws in GetXMLData
                        // and ends the whole call silently.
                        DB_ENTRY sdcEntry = new DB_ENTRY();
                        sdcEntry = RENVOTIXAnbindung.GetXMLData(a_data, dbSPPTabelle);

                        int commItem = int.Parse(a_data.communicationItem);
                        bool bCopyThisParameter = true;

                        DataType nDatentyp = (DataType)Int32.Parse(sdcEntry.strType);

                        Int32 subTypInt = 0;

                        Int32 adrMask = 0;
                        Int32 subTypPosPartner = 99999; // Position des zweiten Bits bei DataType.ErrMsgCodeFrom2Reg
                        Int32 u16tmpVal = 0;
                        double dtmpVal = 0;

                        if (sdcEntry.strSubType != "")       // also handelt es sich um eine Bit-Arithmetik : byte, word...), dataproc 
                        {
                            if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                            {
                                subTypInt = Int32.Parse(sdcEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                subTypInt = Int32.Parse(sdcEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                var idx3Bit = sdcEntry.strSubType.IndexOf(',');
                                subTypPosPartner = Int32.Parse(sdcEntry.strSubType.Substring(idx3Bit + 1));
                                subTypInt = Int32.Parse(sdcEntry.strSubType.Substring(0, idx3Bit));
                                adrMask = 1 << subTypInt;
                            }
                            else
                            {
                                subTypInt = Int32.Parse(sdcEntry.strSubType);
                                adrMask = 1 << subTypInt;
                            }
                        }

                        byte tmpVal = 0;
                        // bCopyThisParameter is never changed here, so the switch always runs.
                        if (bCopyThisParameter)
                        {
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // Unlike the bulk copy, an overflow above 255 ends the call
                                    // without writing anything.
                                    tmpVal = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[sdcEntry.nPos] = tmpVal;
                                    break;
                                case DataType.BitsInByte:                        // 1 Bit von 2 relevanten Bits
                                    if (subTypInt > 7)
                                    {
                                        Int32 tmpInt = 0;
                                        tmpVal = Convert.ToByte(a_data.intValue);
                                        tmpInt = Regler.aDatentraegerabbild[sdcEntry.nPos];
                                        tmpInt += Regler.aDatentraegerabbild[sdcEntry.nPos + 1] << 8;
                                        tmpInt &= ~adrMask;
                                        tmpInt |= tmpVal << subTypInt;
                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(tmpInt);
                                        Regler.aDatentraegerabbild[sdcEntry.nPos + 1] = (byte)(tmpInt >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] & ~adrMask);
                                        tmpVal = Convert.ToByte(a_data.intValue);
                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] | (tmpVal << subTypInt));
                                    }
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:                        // 2 Bit von 2 relevanten Bits

                                    Int32 V3 = 0;
                                    Int32 V4 = 0;

                                    // Same mapping as in the bulk copy: 2 gives (0,0), 1 gives
                                    // (1,1) and 0 gives (0,1).
                                    if (Convert.ToByte(a_data.intValue) == (byte)2)
                                    {
                                        V3 = 0;
                                        V4 = 0;
                                    }

                                    if (Convert.ToByte(a_data.intValue) == (byte)1)
                                    {
                                        V3 = 1;
                                        V4 = 1;
                                    }

                                    if (Convert.ToByte(a_data.intValue) == (byte)0)
                                    {
                                        V3 = 0;
                                        V4 = 1;
                                    }

                                    //set bit for V3
                                    if (subTypInt > 7)
                                    {
                                        // Own and partner words are updated with the same mask and
                                        // bit index, low byte first.
                                        Int32 tmpInt = 0;
                                        tmpInt = Regler.aDatentraegerabbild[sdcEntry.nPos];
                                        tmpInt += Regler.aDatentraegerabbild[sdcEntry.nPos + 1] << 8;

                                        Int32 tmpInt2 = 0;
                                        tmpInt2 = Regler.aDatentraegerabbild[subTypPosPartner];
                                        tmpInt2 += Regler.aDatentraegerabbild[subTypPosPartner + 1] << 8;

                                        tmpInt &= ~adrMask;
                                        tmpInt2 &= ~adrMask;

                                        tmpInt |= V3 << subTypInt;
                                        tmpInt2 |= V4 << subTypInt;

                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(tmpInt);
                                        Regler.aDatentraegerabbild[sdcEntry.nPos + 1] = (byte)(tmpInt >> 8);
                                        Regler.aDatentraegerabbild[subTypPosPartner] = (byte)(tmpInt2);
                                        Regler.aDatentraegerabbild[subTypPosPartner + 1] = (byte)(tmpInt2 >> 8);

                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] & ~adrMask);
                                        Regler.aDatentraegerabbild[subTypPosPartner] = (byte)(Regler.aDatentraegerabbild[subTypPosPartner] & ~adrMask);

                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] | (V3 << subTypInt));
                                        Regler.aDatentraegerabbild[subTypPosPartner] = (byte)(Regler.aDatentraegerabbild[subTypPosPartner] | (V4 << subTypInt));
                                    }
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:

                                    if (subTypInt == 1)
                                    {
                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] & 0x80);              // bitte 6 digitales Bit bei Kontakt abgeschaltet lassen!!
                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] | (Convert.ToByte(a_data.intValue)));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] & 0x7F);              // bitte 6 digitales Bit bei Kontakt abgeschaltet lassen!!
                                        Regler.aDatentraegerabbild[sdcEntry.nPos] = (byte)(Regler.aDatentraegerabbild[sdcEntry.nPos] | (Convert.ToByte(a_data.intValue)));
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    u16tmpVal = Convert.ToUInt16(a_data.intValue);
                                    var bytes = BitConverter.GetBytes(u16tmpVal);
                                    Array.Copy(bytes, 0, Regler.aDatentraegerabbild, sdcEntry.nPos, 2);
                                    break;
                                case DataType.ByteTemp:       // Grenze !!!
                                    // Convert.ToInt16 first, so values outside the Int16 range
                                    // throw before any scaling.
                                    Int32 unscaledtmpVal = Convert.ToInt16(a_data.intValue);
                                    Int32 scaleUp = ((unscaledtmpVal >= -30) && (unscaledtmpVal <= 204)) ? 30 : 285;
                                    //-30 - -25   30 - 35 + 0
                                    //-24 - 65    255 - 212 - 35 - 16 
                                    //66 - 79		 1 - 14 + 50

                                    u16tmpVal = ((unscaledtmpVal >= -30) && (unscaledtmpVal <= 204)) ? (unscaledtmpVal  + scaleUp) : (unscaledtmpVal + 285);
                                    tmpVal = Convert.ToByte(u16tmpVal);
                                    Regler.aDatentraegerabbild[sdcEntry.nPos] = tmpVal;
                                    break;
                                case DataType.ByteRoomRef:
                                    dtmpVal = a_data.doubleValue;
                                    u16tmpVal = (Int32)(dtmpVal * 2);
                                    tmpVal = Convert.ToByte(u16tmpVal);
                                    Regler.aDatentraegerabbild[sdcEntry.nPos] = tmpVal;
                                    break;
                                case DataType.DayOfYear:
                                    u16tmpVal = RENVOTIXAnbindung.GetDate(a_data.Value);
                                    Array.Copy(BitConverter.GetBytes(u16tmpVal), 0, Regler.aDatentraegerabbild, sdcEntry.nPos, 2);
                                    break;
                                case DataType.Text:
                                    byte[] ASCIIstr = Encoding.ASCII.GetBytes(a_data.Value);
                                    for (int j = 0; j < subTypInt; j++)
                                        Regler.aDatentraegerabbild[sdcEntry.nPos + j] = (j < ASCIIstr.Length) ? ASCIIstr[j] : (byte)0;
                                    break;
                                case DataType.ByteArray:      // Array von Bytes in Hex-Darstellung
                                    Int32 vlen = a_data.Value.Length;
                                    string vstr = a_data.Value;
                                    for (int j = vlen; j < subTypInt * 2; j++) vstr += "0";
                                    for (int j = 0; j < subTypInt; j++)
                                        Regler.aDatentraegerabbild[sdcEntry.nPos + j] = (byte)Convert.ToUInt32(vstr.Substring(j * 2, 2), 16);
                                    break;
                            } // switch(...)
                        } // if (copyThisParameter)

                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Looks up the table entry by the item's communicationItem parsed as an int. A missing
            /// key throws a KeyNotFoundException, which each caller's catch absorbs.
            /// </summary>
            private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
            {
                DB_ENTRY sdcEntry = new DB_ENTRY();
                Int32 commItem = Convert.ToInt32(stTreeItem.communicationItem);
                // The table is indexed directly, so a missing key throws instead of yielding an
                // empty entry.
                sdcEntry = dbSPPTabelle[commItem];
                return sdcEntry;
            }

            /// <summary>
            /// Turns month and day into a day number of the current calendar year. It sums
            /// DaysInMonth for every earlier month and adds the day. March 5 gives 31 + 28 + 5 = 64
            /// in a common year and 65 in a leap year. The result is returned through strDatex, and
            /// the return value is always 0.
            /// </summary>
            private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
            {
                int nMonat = 1;
                int nTagImJahr = 0;
                // Month 0 or 1 adds no earlier months. Months above 12 make DaysInMonth throw an
                // ArgumentOutOfRangeException.
                while (nMonat < nMonth)
                {
                    nTagImJahr += DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
                    nMonat++;
                }
                nTagImJahr += nDay;
                strDatex = nTagImJahr.ToString();
                // Writes the result to the trace listeners each time it is called.
                Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
                return 0;
            }

            /// <summary>
            /// Inverts SetDayOfYear. It finds the month in which the running total first reaches
            /// the day number, and returns (month &lt;&lt; 8) + day. For 64 in a common year: 31
            /// &lt; 64, 59 &lt; 64 and 90 &gt;= 64, so the month is 3, the day is 64 - 59 = 5 and
            /// the result is 773 (0x0305).
            /// </summary>
            private static int GetDate(string strDatum)
            {
                int nDatum = 0;
                int nMonat = 1;
                int nTag = 0;
                int nTageBisMonatsende = 0;
                int nTagImJahr = Convert.ToInt32(strDatum);
                // Ends once the running total is not below the day number. A day number above the
                // year's length advances to month 13, and DaysInMonth then throws.
                while (true)
                {
                    nTageBisMonatsende += DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
                    if (!(nTageBisMonatsende < nTagImJahr))
                    {
                        break;
                    }
                    nMonat++;
                }
                // Subtracts the found month again, leaving the days before it.
                nTageBisMonatsende -= DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
                nTag = nTagImJahr - nTageBisMonatsende;
                // Packs the month into the high byte and the day into the low byte, the layout the
                // DayOfYear decoder reads.
                nDatum = (nMonat << 8) + nTag;
                return nDatum;
            }

            /// <summary>
            /// Applies visibility from Regler.stSichtbarkeit by walking a_data with a single
            /// running index through a fixed item order. The order is: configuration blocks,
            /// parameter selections, time programs, manual mode and WMZ switching. The tree must
            /// have exactly the layout this method steps through, because each section starts where
            /// the previous one stopped. Errors in the first two sections are rethrown to the
            /// caller.
            /// </summary>
            private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
            {
                int nIndex = 0;
                int commItem = 0;
                int nZaehler = 0;
                int nFB = 0;
                int nParameter = 0;
                int nCONummer = 0;
                int nPANummer = 0;

                // Without a current protocol no flags are changed.
                if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
                {
                    return;
                }

                // A struct copy, but its arrays are shared references, so reads see the controller
                // data.
                Verriegelungen stVerriegelungen = Regler.stSichtbarkeit;

                // The post-increment leaves nIndex on the item after the marker. Without a marker
                // the index runs past the end and the indexer throws.
                while (a_data[nIndex++].name != "STARTREGLERABBILD")
                {
                }

                // Konfiguration
                try
                {
                    // Each configuration block starts with a directory item, then an item whose
                    // name is the block number, then its function blocks. nCOAnzahl must not
                    // exceed the 10 entries of astCOs.
                    for (nZaehler = 0; nZaehler < stVerriegelungen.nCOAnzahl; nZaehler++)
                    {
                        COStruct stCO = stVerriegelungen.astCOs[nZaehler];
                        if (stCO.bSichtbar == 1)
                            a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                        else
                            a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                        nIndex++;
                        // The name must be numeric. It is kept for the special case of block 9
                        // below.
                        nCONummer = Convert.ToInt32(a_data[nIndex].name);
                        nIndex++;

                        for (nFB = 0; nFB < stCO.nFBAnzahl; nFB++)
                        {
                            // The block's own visibility sets FlagVisible. The function block's
                            // visibility decides FlagHide.
                            if (stCO.bSichtbar == 1)
                                a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                            else
                                a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                            FBStruct stFB = stCO.astFBs[nFB];
                            if (stFB.bSichtbar == 1)
                                a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                            else
                                a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                            // Steps over the function block item and the item that follows it,
                            // landing on the first parameter.
                            nIndex += 2;

                            // A count of 0 hides every item up to the "FBPARAMETERENDE" marker,
                            // then steps over that marker.
                            if (stFB.nFBParameterAnzahl == 0)
                            {
                                while (a_data[nIndex].name != "FBPARAMETERENDE")
                                {
                                    if (stCO.bSichtbar == 1)
                                        a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                    else
                                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    // Hides each item whatever the block's visibility is, while
                                    // still taking FlagVisible from the block.
                                    a_data[nIndex++].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                nIndex++;
                            }
                            else
                            {
                                // With a count, exactly that many items get their own hide flag
                                // from aFBParameterSichtbar. The count must not exceed 30.
                                for (nParameter = 0; nParameter < stFB.nFBParameterAnzahl; nParameter++)
                                {
                                    if (stCO.bSichtbar == 1)
                                        a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                    else
                                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                                    if (stFB.aFBParameterSichtbar[nParameter] == 1)
                                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                                    else
                                        a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                    nIndex++;
                                }

                                // In block number 9, function block index 19 with three
                                // parameters: if the end marker does not follow, the next five
                                // items are hidden. Any with error or limit flags are reset to
                                // their default value.
                                if (nFB == 19 && stFB.nFBParameterAnzahl == 3 && nCONummer == 9 && a_data[nIndex].name != "FBPARAMETERENDE")
                                {
                                    for (int k = 0; k < 5; k++)
                                    {
                                        a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        if ((a_data[nIndex].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                        {
                                            a_data[nIndex].Value = a_data[nIndex].defaultValue;
                                            a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                        }
                                        nIndex++;
                                    }
                                }
                                // Steps over the item after the parameters, which is expected to
                                // be the end marker.
                                nIndex++;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Rethrows unchanged, so a layout mismatch reaches the caller.
                    throw;
                }

                // Parameterauswahl
                try
                {
                    // Each parameter selection is a directory item, an item named with its number,
                    // and nParameterAnzahl parameters (at most 60).
                    for (nZaehler = 0; nZaehler < stVerriegelungen.nPAAnzahl; nZaehler++)
                    {
                        PAStruct stPA = stVerriegelungen.astPAs[nZaehler];
                        if (stPA.bSichtbar == 1)
                            a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                        else
                            a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                        nIndex++;
                        // The name must be numeric, or Convert.ToInt32 throws.
                        nPANummer = Convert.ToInt32(a_data[nIndex].name);
                        // Selection 5 keeps its directory item visible even when the selection is
                        // flagged invisible.
                        if (nPANummer == 5)
                        {
                            a_data[nIndex - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                        }
                        nIndex++;

                        for (nParameter = 0; nParameter < stPA.nParameterAnzahl; nParameter++)
                        {
                            // A parameter is shown only when both the selection and the parameter
                            // itself are visible.
                            if (stPA.bSichtbar == 1 && stPA.aPAParameterSichtbar[nParameter] == 1)
                            {
                                a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                                a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                            }
                            else
                            {
                                a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                TParameterFlags errorFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                                // Dummy placeholders have no numeric communication item and skip
                                // the duplicate check.
                                if (a_data[nIndex].name != "PAPARAMETERDUMMY")
                                {
                                    commItem = int.Parse(a_data[nIndex].communicationItem);
                                    for (int k = 0; k < aDoppelteSDCEintraegeMitAndererRange.Length; k++)
                                    {
                                        if (commItem == aDoppelteSDCEintraegeMitAndererRange[k])
                                        {
                                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                            // A hidden duplicate-position item with a range error
                                            // is reset to its default and its error flags are
                                            // cleared. A default outside min or max is then
                                            // clamped, so the value stays in range.
                                            if ((a_data[nIndex].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                            {
                                                a_data[nIndex].parameterFlags &= ~errorFlags;
                                                a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                                a_data[nIndex].Value = a_data[nIndex].defaultValue;
                                                // double.Parse uses the current culture. A default
                                                // that does not parse throws, and the catch rethrows
                                                // it.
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
                catch (Exception)
                {
                    throw;
                }

                // Zeitprogramme
                byte[] aZPSichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;
                // Each time program advances to the next item whose runtime type name contains
                // "DIRECTORYTABLE", whatever its case. nAnzahlZeitprogramme must not exceed 10.
                for (nZaehler = 0; nZaehler < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; nZaehler++)
                {
                    while (!a_data[nIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    {
                        nIndex++;
                    }
                    if (aZPSichtbar[nZaehler] == 1)
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    else
                        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    nIndex++;
                }

                // Handbetrieb
                byte[] aHBSichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
                // The marker must exist after the time programs, or the index runs past the end
                // and throws.
                while (a_data[nIndex].name != "HANDBETRIEBANFANG")
                {
                    nIndex++;
                }
                nIndex++;
                // Only nAnzahlItems - 1 items are set. A count of 0 gives -1, so the loop does not
                // run.
                for (nZaehler = 0; nZaehler < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; nZaehler++)
                {
                    if (aHBSichtbar[nZaehler] == 1)
                        a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                    else
                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                    nIndex++;
                }

                // WMZ-Umschaltung
                if (!(nIndex < a_data.Count))
                {
                    return;
                }
                // A missing "ANFANGWMZCONVERSION" marker ends the method without changes.
                while (a_data[nIndex].name != "ANFANGWMZCONVERSION")
                {
                    nIndex++;
                    if (!(nIndex < a_data.Count))
                    {
                        return;
                    }
                }

                // The seven values after the marker are read by fixed offsets +1 to +7: the main
                // switch, three enable switches and three selector values. Any non-zero switch
                // counts as active.
                int nWmzAktiv = a_data[nIndex + 1].intValue;
                bool bWmzAktiv = true;
                if (nWmzAktiv == 0) bWmzAktiv = false;
                int nWmz1Aktiv = a_data[nIndex + 2].intValue;
                bool bWmz1 = true;
                if (nWmz1Aktiv == 0) bWmz1 = false;
                int nWmz2Aktiv = a_data[nIndex + 3].intValue;
                bool bWmz2 = true;
                if (nWmz2Aktiv == 0) bWmz2 = false;
                int nWmz3Aktiv = a_data[nIndex + 4].intValue;
                bool bWmz3 = true;
                if (nWmz3Aktiv == 0) bWmz3 = false;
                int nWmz1 = a_data[nIndex + 5].intValue;
                int nWmz2 = a_data[nIndex + 6].intValue;
                int nWmz3 = a_data[nIndex + 7].intValue;

                // Starts by hiding the two four-item groups at offsets +12 to +15 and +16 to +19.
                // The branches below can show one of them again.
                for (nZaehler = 0; nZaehler < 4; nZaehler++)
                {
                    a_data[nIndex + 12 + nZaehler].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + nZaehler].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[nIndex + 12 + 4 + nZaehler].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + nZaehler].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                if (bWmzAktiv & bWmz2 && nWmz2 == 0)
                {
                    for (nZaehler = 0; nZaehler < 4; nZaehler++)
                    {
                        a_data[nIndex + 12 + nZaehler].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nIndex + 12 + nZaehler].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[nIndex + 12 + 4 + nZaehler].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nIndex + 12 + 4 + nZaehler].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }
                // Copies the flags of the group at +8 to +11 onto +12 to +15, then hides +8 to
                // +11. When the WMZ3 condition also holds, that branch runs afterwards and copies
                // the now hidden flags, so all groups end up hidden.
                if (bWmzAktiv & bWmz1 && nWmz1 == 0)
                {
                    for (nZaehler = 0; nZaehler < 4; nZaehler++)
                    {
                        a_data[nIndex + 12 + nZaehler].parameterFlags = a_data[nIndex + 8 + nZaehler].parameterFlags;
                        a_data[nIndex + 8 + nZaehler].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nIndex + 8 + nZaehler].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[nIndex + 12 + 4 + nZaehler].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nIndex + 12 + 4 + nZaehler].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }
                // Copies the flags of +8 to +11 onto +16 to +19, then hides +8 to +11 and +12 to
                // +15.
                if (bWmzAktiv & bWmz3 && nWmz3 == 0)
                {
                    for (nZaehler = 0; nZaehler < 4; nZaehler++)
                    {
                        a_data[nIndex + 12 + 4 + nZaehler].parameterFlags = a_data[nIndex + 8 + nZaehler].parameterFlags;
                        a_data[nIndex + 8 + nZaehler].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nIndex + 8 + nZaehler].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[nIndex + 12 + nZaehler].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nIndex + 12 + nZaehler].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }
            }

            /// <summary>
            /// Clears range error and limit flags on the item at index ni, but only when its
            /// communication item is in aSDCEintraegeFBParameterOhneRangeError. A non-numeric item
            /// or a bad index is swallowed.
            /// </summary>
            private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, Int32 ni)
            {
                try
                {
                    Int32 commItem = Int32.Parse(a_data[ni].communicationItem);
                    TParameterFlags errorFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                    // Checks every list entry. A match only clears flags and never changes the
                    // value.
                    for (int k = 0; k < aSDCEintraegeFBParameterOhneRangeError.Length; k++)
                    {
                        if (commItem == aSDCEintraegeFBParameterOhneRangeError[k])
                        {
                            if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                            {
                                a_data[ni].parameterFlags &= ~errorFlags;
                                a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Decodes values from the image like ParameterWerteAuslesen, but stores them as
            /// strings in dcDefaults under each parameter's id and leaves the tree values alone. It
            /// chooses positions differently. With a current protocol, each item's communication
            /// item is used. Without one, only ids in the Convert mapping are decoded, and all
            /// other items are skipped.
            /// </summary>
            public unsafe static void
            DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<Int32, string> dcDefaults)
            {
                Int32 dataPos = -1;
                CBaseDatabase db = (CBaseDatabase)a_data[0].database;
                bool corePath = false;
                Dictionary<int, string> dcMapping = null;

                // Without a protocol and outside Convert mode dcMapping stays null, so every
                // parameter is skipped and dcDefaults is left as it was.
                if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
                {
                    var OMode = db.getAdditionalValue("OperatingMode") as IOperatingMode;
                    var action = OMode.getAction();
                    if (action == TTV4Action.Convert)
                    {
                        dcMapping = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                    }
                }
                else
                {
                    corePath = true;
                }

                var i = 0;
                while (i < a_data.Count)
                {
                    try
                    {
                        if( a_data[i] is IBaseParameter)
                        {
                            var id = ((a_data[i] as IBaseParameter).id);
                            // The mapping is consulted only on the path without a protocol.
                            if (!corePath)
                            {
                                if ((dcMapping != null) && (dcMapping.ContainsKey(id)) && (dcMapping[id] != null))
                                {
                                    dataPos = Convert.ToInt32(dcMapping[id]);
                                }
                                else
                                {
                                    // continue would bypass the i++ at the end of the loop, so the
                                    // index is advanced here first.
                                    ++i;
                                    continue;
                                }
                            }
                            else
                            {
                                // A null communication item gives -1. The lookup below then falls
                                // back to GetXMLData.
                                dataPos = ((a_data[i] as IBaseParameter).communicationItem != null) ? Convert.ToInt32(((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem) : -1;

                            }
                            if ((dataPos != -1) || (a_data[i].communicationItem != null))
                            {
                                DB_ENTRY sdcEntry;
                                if (dataPos != -1)
                                {
                                    sdcEntry = Utility.GetXMLData(dataPos, dbSPPTabelle);
                                }
                                else
                                {
                                    sdcEntry = RENVOTIXAnbindung.GetXMLData(a_data[i], dbSPPTabelle);
                                }
 
                                DataType nDatentyp = (DataType)Int32.Parse(sdcEntry.strType);

                                Int32 subTypInt = 0;

                                Int32 adrMask = 0;
                                Int32 subTypPosPartner = 99999;     // Position des zweiten Bits bei DataType.ErrMsgCodeFrom2Reg
                                Int32 u16tmpVal = 0;
                                double dtmpVal = 0;

                                if (sdcEntry.strSubType != "")
                                {
                                    if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                                    {
                                        subTypInt = Int32.Parse(sdcEntry.strSubType);
                                    }
                                    else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        subTypInt = Int32.Parse(sdcEntry.strSubType);
                                    }
                                    else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                    {
                                        var idx3Bit = sdcEntry.strSubType.IndexOf(',');
                                        subTypPosPartner = Int32.Parse(sdcEntry.strSubType.Substring(idx3Bit + 1));
                                        subTypInt = Int32.Parse(sdcEntry.strSubType.Substring(0, idx3Bit));
                                        adrMask = 1 << subTypInt;
                                    }
                                    else
                                    {
                                        subTypInt = Int32.Parse(sdcEntry.strSubType);
                                        adrMask = 1 << subTypInt;
                                    }
                                }

                                Int16 boolWert = 0;

                                // Same per-type decoding as ParameterWerteAuslesen: the same byte
                                // positions, bit masks, temperature mapping and date handling.
                                switch (nDatentyp)
                                {
                                    case DataType.ByteNoOffset:
                                    case DataType.Byte:
                                        // The indexer adds a missing key or overwrites an existing
                                        // one, so a later item with the same id wins.
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = Regler.aDatentraegerabbild[sdcEntry.nPos].ToString();
                                        break;
                                    case DataType.BitsInByte:                        // 1 Bit von 2 relevanten Bits
                                        boolWert = (Int16)((BitConverter.ToInt16(Regler.aDatentraegerabbild, sdcEntry.nPos) & adrMask) >> subTypInt);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = boolWert.ToString();
                                        break;
                                    case DataType.ErrMsgCodeFrom2Reg:                        // 2 Bit von 2 relevanten Bits
                                        Int32 bitWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, sdcEntry.nPos) & adrMask) >> subTypInt;
                                        Int32 bitWertPartner = (BitConverter.ToInt16(Regler.aDatentraegerabbild, subTypPosPartner) & adrMask) >> subTypInt;
                                        boolWert = (Int16)((bitWertPartner == 0) ? 2 : bitWert);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = boolWert.ToString();
                                        break;
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        if (subTypInt == 1)
                                        {
                                            dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[sdcEntry.nPos] & 0x7F).ToString();
                                        }
                                        else
                                        {
                                            dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[sdcEntry.nPos] & 0x80).ToString();
                                        }
                                        break;
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        u16tmpVal = BitConverter.ToUInt16(Regler.aDatentraegerabbild, sdcEntry.nPos);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = u16tmpVal.ToString();
                                        break;
                                    case DataType.ByteTemp:
                                        Int32 unscaledtmpVal = (Regler.aDatentraegerabbild[sdcEntry.nPos]);
                                        Int32 scaleUp = ((unscaledtmpVal >= 0) && (unscaledtmpVal <= 234)) ? 30 : 285;
                                        Int32 scaleLo = ((unscaledtmpVal >= 0) && (unscaledtmpVal <= 234)) ? 30 : 286;
                                        u16tmpVal = ((unscaledtmpVal >= 0) && (unscaledtmpVal <= 234)) ? (unscaledtmpVal - scaleLo) : (unscaledtmpVal - scaleUp);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = u16tmpVal.ToString();
                                        break;
                                    case DataType.ByteRoomRef:
                                        dtmpVal = Regler.aDatentraegerabbild[sdcEntry.nPos] / 2.0;
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = dtmpVal.ToString();
                                        break;
                                    case DataType.DayOfYear:
                                        u16tmpVal = BitConverter.ToInt16(Regler.aDatentraegerabbild, sdcEntry.nPos);
                                        string strDatum2 = "";

                                        RENVOTIXAnbindung.SetDayOfYear((u16tmpVal >> 8) & 0x00FF, u16tmpVal & 0x00FF, ref strDatum2);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = strDatum2;
                                        break;
                                    case DataType.Text:
                                        {
                                            String tmpStr = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, sdcEntry.nPos, subTypInt);
                                            tmpStr = tmpStr.Trim('\0');
                                            dcDefaults[(a_data[i] as IBaseParameter).id] = tmpStr;
                                            break;
                                        }
                                    case DataType.ByteArray:      // Array von Bytes in Hex-Darstellung => Calibrationtool darstellung
                                        {
                                            var builder = new StringBuilder(subTypInt * 2);
                                            for (int k = 0; k < subTypInt; k++)
                                            {
                                                var b = Regler.aDatentraegerabbild[k + sdcEntry.nPos];
                                                builder.Append(HEX_TABLE[(b & 0xF0) >> 4]);
                                                builder.Append(HEX_TABLE[b & 0x0F]);
                                            }
                                            dcDefaults[(a_data[i] as IBaseParameter).id] = builder.ToString();
                                            break;
                                        }
                                    default:
                                        break;
                                }

                            }
                        }

                    }
                    catch (Exception)
                    {
                    }
 
                // Runs for every item that did not take the continue above, including items whose
                // decoding threw.
                i++;
                }
                return;
            }

            /// <summary>
            /// Ids whose "&amp;" form is skipped in the second pass of
            /// ParameterWerteInAltesReglerabbildKopieren. This is a public, mutable static list.
            /// </summary>
            public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };

            /// <summary>
            /// Ids that the first pass of ParameterWerteInAltesReglerabbildKopieren skips without
            /// writing.
            /// </summary>
            public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };

            //bearbeitet aufgrund unwirksam gesetzter Regleradresse für Funkadapter
            static Int32[] aDoppelteSDCEintraegeMitAndererRange = new Int32[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
            /// <summary>
            /// Communication items that also trigger choosing a source among same-position items,
            /// but which keep their own value when the duplicate handling meets them.
            /// </summary>
            static Int32[] aDoppelteSDCEintraegeOhneAndererRange =  new Int32[] { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101, 17, 7193, 36, 7195 };

            /// <summary>
            /// Indexed by a nibble, 0 to 15, to give uppercase hex digits.
            /// </summary>
            private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

            /// <summary>
            /// Communication items whose range errors ErrorFlagsFBParameterUeberpruefen clears.
            /// </summary>
            static Int32[] aSDCEintraegeFBParameterOhneRangeError = new Int32[] { 117, 118, 119 };

            /// <summary>
            /// Struktur PAStruct Aufbau von einer Parameterauswahl im Regler.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct PAStruct
            {
                /// <summary>
                /// 1 means visible, and any other value means hidden.
                /// </summary>
                public byte bSichtbar;
                public Int32 nParameterAnzahl;
                /// <summary>
                /// Fixed length 60 for marshalling. nParameterAnzahl must stay within it.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
                public byte[] aPAParameterSichtbar;

                /// <summary>
                /// The count parameter is a byte but is stored in an Int32 field. The constructor
                /// allocates the 60-byte array that the default struct value would leave null.
                /// </summary>
                public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
                {
                    bSichtbar = bSichtbarPar;
                    nParameterAnzahl = nParameterAnzahlPar;
                    aPAParameterSichtbar = new byte[60];
                }
            }

            /// <summary>
            /// Struktur FBStruct Aufbau von einer Parameterauswahl im  Konfiguration Regler.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct FBStruct
            {
                public byte bSichtbar;
                /// <summary>
                /// Number of entries in aFBParameterSichtbar that are used. 0 makes
                /// VerriegelungenAuslesen hide everything up to the end marker.
                /// </summary>
                public Int32 nFBParameterAnzahl;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
                public byte[] aFBParameterSichtbar;

                public FBStruct(byte bSichtbarPar = 0, Int32 nFBParameterAnzahlPar = 0)
                {
                    bSichtbar = bSichtbarPar;
                    nFBParameterAnzahl = nFBParameterAnzahlPar;
                    aFBParameterSichtbar = new byte[30];
                }
            }

            /// <summary>
            /// Struktur COStruct Aufbau von dem Hauptmenü Konfiguration Regler.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct COStruct
            {
                public byte bSichtbar;
                /// <summary>
                /// Used function blocks, at most the 48 preallocated in astFBs.
                /// </summary>
                public Int32 nFBAnzahl;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
                public FBStruct[] astFBs;

                public COStruct(byte bSichtbarPar = 0, Int32 nFBAnzahlPar = 0)
                {
                    bSichtbar = bSichtbarPar;
                    nFBAnzahl = nFBAnzahlPar;
                    // Fills all 48 slots with constructed FBStruct values, so each one has its own
                    // 30-byte array.
                    astFBs = new FBStruct[48];
                    for( int i = 0; i < 48; i++){
                        astFBs[i] = new FBStruct(0, 0);
                    }
                }
            }

            /// <summary>
            /// Struktur ZeitprogrammeStruct hier werden die Sichtbarkeit der Schaltzeitprogrammnamen parametriert.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct ZeitprogrammeStruct
            {
                /// <summary>
                /// Number of time programs, at most the 10 flags in aSichtbar.
                /// </summary>
                public Int32 nAnzahlZeitprogramme;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
                public byte[] aSichtbar;

                public ZeitprogrammeStruct(Int32 nAnzahlZeitprogrammePar = 0)
                {
                    nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                    aSichtbar = new byte[10];
                }
            }


            /// <summary>
            /// Struktur HandbetriebStruct hier wird die Parametrierung von dem Handbetrieb übertragen.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct HandbetriebStruct
            {
                /// <summary>
                /// VerriegelungenAuslesen uses nAnzahlItems - 1 of the 50 flags.
                /// </summary>
                public Int32 nAnzahlItems;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
                public byte[] aSichtbar;

                public HandbetriebStruct(Int32 nAnzahlHandbetriebItems = 0)
                {
                    nAnzahlItems  = nAnzahlHandbetriebItems;
                    aSichtbar = new byte[50];
                }
            }

            /// <summary>
            /// Visibility data for the controller. It holds up to 10 configuration blocks and 10
            /// parameter selections, plus time programs and manual mode. The fields are packed in
            /// declaration order for marshalling.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct Verriegelungen
            {
                public Int32 nCOAnzahl;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
                public COStruct[] astCOs;
                public Int32 nPAAnzahl;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
                public PAStruct[] astPAs;
                public ZeitprogrammeStruct stZPs;
                public HandbetriebStruct stHandbetrieb;

                /// <summary>
                /// Allocates all nested arrays, because a default-initialised struct would leave
                /// them null and VerriegelungenAuslesen would throw.
                /// </summary>
                public Verriegelungen(Int32 nCOAnzahlPar = 0,Int32 nPAAnzahlPar = 0)
                {
                    nCOAnzahl = nCOAnzahlPar;
                    nPAAnzahl = nPAAnzahlPar;
                    astCOs = new COStruct[10];
                    for(int i = 0; i < 10; i++)
                    {
                        astCOs[i] = new COStruct(0,0);
                    }
                    astPAs = new PAStruct[10];
                    for(int i = 0; i < 10; i++)
                    {
                        astPAs[i] = new PAStruct(0,0);
                    }
                    stZPs = new ZeitprogrammeStruct(0);
                    stHandbetrieb = new HandbetriebStruct(0);
                }
            }

            /// <summary>
            /// Globals Struktur hier wird AI/SAir parametriert.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct GlobalsStruct
            {
                /// <summary>
                /// Fixed lengths of 17 and 256 bytes. They are allocated only by the constructor.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
                public byte[] anAAInputList;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
                public byte[] anInUseSensors;

                public GlobalsStruct(Int32 size)
                {
                    anAAInputList  = new byte[17];
                    anInUseSensors = new byte[256];
                }
            }

            /// <summary>
            /// Struktur Reglerabbild zusammensetzung.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct Reglerabbild
            {
                /// <summary>
                /// Size set by Konstanten.cnGroesseDTAbbild. Every nPos and partner position from
                /// the table must lie inside it, or the affected item's encode or decode throws.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
                public byte[] aDatentraegerabbild;
                public Verriegelungen stSichtbarkeit;
                public GlobalsStruct stGlobals;

                /// <summary>
                /// The argument is ignored. It exists so that a constructor can allocate the nested
                /// arrays, which a default struct value would leave null.
                /// </summary>
                public Reglerabbild(byte dummy)
                {
                    aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                    stSichtbarkeit = new Verriegelungen(0, 0);
                    stGlobals = new GlobalsStruct(0);
                }
            }
        }
}
