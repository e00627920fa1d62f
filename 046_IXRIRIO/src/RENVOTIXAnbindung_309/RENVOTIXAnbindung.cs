/*
 * Converts between a flat byte image of a controller's memory (`Reglerabbild.aDatentraegerabbild`)
 * and a list of tree items that stand for parameters and directories. For reading,
 * `ReglerdatenImportieren` first decodes each mapped parameter from its bytes with
 * `ParameterWerteAuslesen`, then walks the list with `VerriegelungenAuslesen` to set visible and
 * hide flags from the visibility structures. For writing, `ReglerAbbildGenerieren` fills the image
 * with 0xFF, zeroes the enable blocks and writes parameter 130 at a position taken from an XML
 * file; `ParameterWerteInReglerabbildKopieren` then encodes every item and picks one item per
 * shared communication item. Each conversion is driven by a `DB_ENTRY` found by communication-item
 * id, which gives a data type, a subtype and a byte position. `DefaultWerteAuslesen` decodes the
 * same way into a dictionary keyed by parameter id, and the structs mirror the marshalled layout
 * of the image.
 */
namespace IXRIRIO.RENVOTIXAnbindung_309 {
    using System;
    using System.IO;
    using System.Text;
    using System.Linq;
    using System.Xml;
    using IXRIRIO.SdcMemoryModuleKT;
    using System.Collections.Generic;
    using IXRIRIO.Trovis5578_3_TV4;

    using IXRIRIO.CoreObjects;
    using IXRIRIO.CoreDatabaseLogic;

    using IXRIRIO.TV4Interfaces;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;


    /// <summary>
    /// Holds no state of its own apart from the static ID tables and the hex table. Every result is
    /// written into the passed `Reglerabbild`, the tree items or the defaults dictionary.
    /// </summary>
    public static class RENVOTIXAnbindung
    {

        /// <summary>
        /// Gets all details of the controller specific values and sets 
        /// the corresponding parameter and directory flags.
        /// </summary>
        /// <param name="a_data">all details of the file</param>
        /// <param name="Regler">controller image</param>
        /// <param name="dbSPPTabelle">controller values</param>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                // Values are decoded before visibility is set, because `VerriegelungenAuslesen`
                // reads `intValue` of items filled here. These are the item with id 20802 and the
                // range selectors after the WMZ marker. Swapping the two calls would make those
                // decisions use stale values.
                ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
                VerriegelungenAuslesen(a_data, Regler);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Copy Parameters from FileStructure to Controller image
        /// </summary>
        /// <param name="a_data">all details of the file</param>
        /// <param name="Regler">the control image</param>
        /// <param name="dbSPPTabelle">parameter settings of the controller</param>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Every byte starts as 0xFF, so a position that no parameter maps to keeps 0xFF in the
            // finished image. The loop runs to the constant image size, so the array must be at
            // least that long; the `Reglerabbild` constructor allocates exactly that size.
            for (int i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }
            // The enable blocks are cleared after the 0xFF fill and before any parameter is
            // copied. Nothing is active until a mapped parameter writes its bits back, and moving
            // these writes above the fill would undo them.
            Regler.aDatentraegerabbild[4] = 0x00;//alle COs deaktivieren
            Regler.aDatentraegerabbild[5] = 0x00;
            Regler.aDatentraegerabbild[6] = 0x00;
            Regler.aDatentraegerabbild[7] = 0x00;

            Regler.aDatentraegerabbild[8] = 0x00;//alle Zf deaktivieren
            Regler.aDatentraegerabbild[9] = 0x00;
            Regler.aDatentraegerabbild[10] = 0x00;
            Regler.aDatentraegerabbild[11] = 0x00;
            Regler.aDatentraegerabbild[12] = 0x00;
            Regler.aDatentraegerabbild[13] = 0x00;
            Regler.aDatentraegerabbild[14] = 0x00;
            Regler.aDatentraegerabbild[15] = 0x00;
            Regler.aDatentraegerabbild[16] = 0x00;//alle BFs deaktivieren
            Regler.aDatentraegerabbild[17] = 0x00;
            Regler.aDatentraegerabbild[18] = 0x00;
            Regler.aDatentraegerabbild[19] = 0x00;
            Regler.aDatentraegerabbild[20] = 0x00;
            Regler.aDatentraegerabbild[21] = 0x00;
            Regler.aDatentraegerabbild[22] = 0x00;
            Regler.aDatentraegerabbild[23] = 0x00;
            Regler.aDatentraegerabbild[24] = 0x00;//alle Seq deaktivieren 
            Regler.aDatentraegerabbild[25] = 0x00;
            Regler.aDatentraegerabbild[26] = 0x00;
            Regler.aDatentraegerabbild[27] = 0x00;

            // These blocks lie outside the range 4 to 27 cleared above. Every other position
            // outside the listed blocks stays 0xFF unless a parameter entry maps onto it.
            Regler.aDatentraegerabbild[323] = 0x00;//alle PAs deaktivieren 
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;
            Regler.aDatentraegerabbild[329] = 0x00;
            Regler.aDatentraegerabbild[330] = 0x00;
            Regler.aDatentraegerabbild[331] = 0x00;//alle PA-Params deaktivieren 
            Regler.aDatentraegerabbild[332] = 0x00;
            Regler.aDatentraegerabbild[333] = 0x00;
            Regler.aDatentraegerabbild[334] = 0x00;
            Regler.aDatentraegerabbild[335] = 0x00;
            Regler.aDatentraegerabbild[336] = 0x00;
            Regler.aDatentraegerabbild[337] = 0x00;

            Regler.aDatentraegerabbild[370] = 0x00;//alle ZPs deaktivieren 
            Regler.aDatentraegerabbild[371] = 0x00;
            Regler.aDatentraegerabbild[372] = 0x00;
            Regler.aDatentraegerabbild[373] = 0x00;
            Regler.aDatentraegerabbild[374] = 0x00;
            Regler.aDatentraegerabbild[375] = 0x00;
            Regler.aDatentraegerabbild[376] = 0x00;
            Regler.aDatentraegerabbild[377] = 0x00;
            Regler.aDatentraegerabbild[378] = 0x00;
            Regler.aDatentraegerabbild[379] = 0x00;

            Regler.aDatentraegerabbild[380] = 0x00;//alle Handbetriebselemente deaktivieren 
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

            // Only the first protocol table of the first item's database is consulted. Its
            // communication parameters name the XML mapping file and the topic used to select a
            // device entry in it.
            IBaseSdcTable sdcTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            string strDatabaseFilename = sdcTable.getCommunicationParameterValue("DatabaseFilename");
            // If `DatabaseFilename` is absent (null), the name is built from `DatabaseFile` plus
            // ".xml": "abc" gives "abc.xml". If both are missing, concatenating null yields just
            // ".xml".
            strDatabaseFilename = (strDatabaseFilename != null) ? strDatabaseFilename : sdcTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string strTopic = sdcTable.getCommunicationParameterValue("Topic");


            XmlDocument xmlDoc = new XmlDocument();
            // The file is looked up one level above the module directory, with backslash
            // separators. If `Load` throws, the method ends with the image already filled and
            // cleared but no parameter copied.
            xmlDoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "\\..\\" + strDatabaseFilename);
            XmlElement xmlRoot = xmlDoc.DocumentElement;
            // Selects the `Geraeteliste` element whose `Topic` child equals the topic and takes
            // its `Tabelle` child. The inner XML of `Tabelle` is then used as an element name in
            // the next query. If no element matches, `SelectSingleNode` returns null and the
            // chained call throws.
            XmlNode xmlTabelle = xmlRoot.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strTopic)).SelectSingleNode("./Tabelle");
            // Looks for an element with that table name whose `ID` child is 130 and parses its
            // `Position` as a byte offset. For example, a `Position` of 40 places the value in
            // bytes 40 and 41.
            int POSITION_POSITION = int.Parse(xmlRoot.SelectSingleNode(string.Format("descendant::{0}[ID='130']", xmlTabelle.InnerXml)).SelectSingleNode("./Position").InnerXml);
            // Parameter 130 is written as an unsigned 16-bit value in machine byte order, low byte
            // first on little-endian hosts, so 0x1234 becomes 0x34 then 0x12. `Convert.ToUInt16`
            // throws `OverflowException` for values outside 0..65535.
            Array.Copy(BitConverter.GetBytes(System.Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue)), 0, Regler.aDatentraegerabbild, POSITION_POSITION, 2);

            // The general copy runs after the write above. Any item whose entry maps onto the same
            // two bytes overwrites the value written for parameter 130.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// extract parameter values from control image
        /// </summary>
        /// <param name="a_data">all details of the file</param>
        /// <param name="Regler">the control image</param>
        /// <param name="dbSPPTabelle">parameter settings of the controller</param>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // `nConvertedID` is reassigned for every parameter before it is used, so no value
            // carries over from one item to the next.
            int nConvertedID = -1;
            CBaseDatabase database = (CBaseDatabase)a_data[0].database;
            // With no SDC protocol selected (index -1) nothing is decoded, and every item keeps
            // its current Value.
            if ((database.currentMainTable.sdcCurrentProtocolIndex == -1))
            {
                return;
            }
            // convert id to new id for 3.2, 3.3, 3.3.2 trv
            Dictionary<int, string> dcConvertedParameterID = null;
            // The conversion map is fetched only in Convert mode and only if the parameter table
            // exists. It maps parameter ids to communication-item ids held as strings.
            IDictionary<int, IBaseParameter> dictionary = database.versionTableInternal.currentParameterTable.parameters;
            TTV4Action action = ((IOperatingMode)(database.getAdditionalValue("OperatingMode"))).getAction();
            if ((dictionary != null) && (action == TTV4Action.Convert))
            {
                // `GetData` returns null if nothing is stored under "convertParameters". The map
                // then stays null, which turns off the fallback lookup below.
                dcConvertedParameterID = (Dictionary<int, string>)AppDomain.CurrentDomain.GetData("convertParameters");
            }
            // Daten aus Ablda in entsprechende Datenfelder schreiben
            for (int nIndex = 0; nIndex < a_data.Count; nIndex++)
            {
                // Each item has its own try, so a failure skips only that item and leaves its
                // Value as it was. Failures include a missing map entry, an unparsable subtype or
                // a position past the image end. The empty catch reports nothing.
                try
                {
                    // es können nur die Parameter in die STG geschrieben werden, 
                    // die auch in die Controllerreglesätze kommen.
                    // dies sind die Parameter, die ein communicationitem haben

                    if (a_data[nIndex] is IBaseParameter)
                    {
                        // new feature: find out when a value of a given id has a image in database mapping
                        int nBaseParameterID = (a_data[nIndex] as IBaseParameter).id;

                        // The item's own communication item takes priority. It must be numeric;
                        // otherwise `Convert.ToInt32` throws and the catch skips the item.
                        nConvertedID = (((a_data[nIndex] as IBaseParameter) as ITreeItem).communicationItem) != null ? Convert.ToInt32(((a_data[nIndex] as IBaseParameter) as ITreeItem).communicationItem) : -1;

                        // The conversion map is used only when the item has no communication item.
                        // For example, an item with id 12 and a map entry 12 → "340" is decoded
                        // using the entry for 340.
                        if ((nConvertedID == -1) && (dcConvertedParameterID != null) && (dcConvertedParameterID.ContainsKey(nBaseParameterID)) && (dcConvertedParameterID[nBaseParameterID] != null))
                        {
                            nConvertedID = Convert.ToInt32(dcConvertedParameterID[nBaseParameterID]);
                        }
                        // nothing found
                        if ((nConvertedID == -1) && (a_data[nIndex].communicationItem == null)) continue;

                        // If OutputParameterId = -1 the CalculatedParameterId needs to be used to determine the value  
                        DB_ENTRY db_entry = (nConvertedID != -1) ? Utility.GetXMLData(nConvertedID, dbSPPTabelle) : GetXMLData(a_data[nIndex], dbSPPTabelle);

                        // `strType` holds the numeric `DataType`. `strSubType` carries extra data
                        // whose meaning depends on the type, parsed below.
                        DataType Datentyp = (DataType)int.Parse(db_entry.strType);
                        // With an empty subtype, shift and mask stay 0, so bit reads give 0.
                        // `nRange2` gets a real position only from an `ErrMsgCodeFrom2Reg`
                        // subtype.
                        int nOffset = 0;
                        int nShift = 0;
                        int nBitMask = 0;
                        int nRange = 0;
                        int nRange2 = 99999;
                        // The subtype means different things by type: a byte length for Text and
                        // ByteArray; a mode selector for `ByteWMZ1ModeOrTariff`; "shift,position"
                        // for `ErrMsgCodeFrom2Reg`; and a bit number for every other type.
                        if (db_entry.strSubType != "")
                        {
                            if ((Datentyp == DataType.Text)
                                || (Datentyp == DataType.ByteArray))
                            {
                                nOffset = int.Parse(db_entry.strSubType);
                            }

                            else if (Datentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nRange = int.Parse(db_entry.strSubType);
                            }

                            else if (Datentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                // Here `nOffset` is reused as the comma index. Subtype "3,120"
                                // gives comma index 1, `nRange2` = 120, `nShift` = 3 and
                                // `nBitMask` = 8. A subtype without a comma gives index -1, and
                                // the second `Substring` throws.
                                nOffset = db_entry.strSubType.IndexOf(',');
                                nRange2 = int.Parse(db_entry.strSubType.Substring(nOffset + 1));
                                nShift = int.Parse(db_entry.strSubType.Substring(0, nOffset));
                                nBitMask = 1 << nShift;
                            }
                            else
                            {
                                // Subtype "5" gives `nShift` = 5 and `nBitMask` = 32. Non-numeric
                                // text throws and skips the item.
                                nShift = int.Parse(db_entry.strSubType);
                                nBitMask = 1 << nShift;
                            }
                        }
                        int nValue = 0;
                        switch (Datentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // Byte and ByteNoOffset decode the same way here: the unsigned
                                // byte value, 0..255, as text.
                                a_data[nIndex].Value = Regler.aDatentraegerabbild[db_entry.nPos].ToString();
                                break;

                            case DataType.BitsInByte:
                                // Reads two bytes so that bit numbers 8..15 reach the next byte.
                                // Bytes 0x00, 0x02 with shift 9 give (0x0200 & 0x200) >> 9 = 1.
                                // Both `nPos` and `nPos`+1 must lie inside the image.
                                nValue = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos) & nBitMask) >> nShift);
                                a_data[nIndex].Value = nValue.ToString();
                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                nValue = 0;
                                // The result is 2 whenever the bit in the second register is
                                // clear; otherwise it is the first register's bit. Bit pairs 1/1
                                // give 1, 0/1 give 0 and x/0 give 2, the inverse of the encoding
                                // used when writing.
                                int nBit1 = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos) & nBitMask) >> nShift);
                                if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nRange2) & nBitMask) >> nShift) == 0)
                                {
                                    nValue = 2;//AUs
                                }
                                else
                                {
                                    nValue = nBit1;
                                }
                                a_data[nIndex].Value = nValue.ToString();
                                break;

                            case DataType.ByteWMZ1ModeOrTariff:
                                // Subtype 1 shows the low seven bits (0..127). Any other subtype
                                // shows bit 7 as 0 or 128, not 0 or 1. Byte 0x85 gives 5 for
                                // subtype 1 and 128 otherwise.
                                if (nRange == 1)
                                {
                                    a_data[nIndex].Value = ((Regler.aDatentraegerabbild[db_entry.nPos] & 127)).ToString();
                                    break;
                                }
                                a_data[nIndex].Value = ((Regler.aDatentraegerabbild[db_entry.nPos] & 128)).ToString();
                                break;

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Both 16-bit types decode as an unsigned word, 0..65535, low byte
                                // first on little-endian hosts.
                                nValue = (BitConverter.ToUInt16(Regler.aDatentraegerabbild, db_entry.nPos));
                                a_data[nIndex].Value = nValue.ToString();
                                break;

                            case DataType.ByteTemp:
                                byte byWert = (Regler.aDatentraegerabbild[db_entry.nPos]);
                                // Bytes 0..234 map to -30..204 by subtracting 30. Bytes 235..255
                                // map to -50..-30 by subtracting 285. For example, 50 gives 20 and
                                // 240 gives -45.
                                nValue = ((0 <= byWert) && (byWert <= 234)) ? byWert + -30 : byWert + -285;
                                a_data[nIndex].Value = nValue.ToString();
                                break;

                            case DataType.ByteRoomRef:
                                // Stored in half steps: byte 41 gives 20.5. The text uses the
                                // current culture's decimal separator.
                                double dstrValue = ((Regler.aDatentraegerabbild[db_entry.nPos] / 2.0));
                                a_data[nIndex].Value = dstrValue.ToString();
                                break;

                            case DataType.DayOfYear:
                                // The high byte is the month and the low byte the day, as
                                // `GetDate` writes them. Bytes 0x05, 0x03 form word 0x0305, month
                                // 3, day 5. That is shown as day of year 31 + 28 + 5 = 64 in a
                                // non-leap current year.
                                nValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos));
                                string strDay = "";

                                SetDayOfYear((nValue >> 8) & 255, nValue & 255, ref strDay);
                                a_data[nIndex].Value = strDay;
                                break;

                            case DataType.Text:
                                // Reads exactly `nOffset` ASCII bytes, and `new char[1]` trims
                                // only NUL characters from both ends. Bytes above 127 become '?'.
                                string strTextParameter = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, db_entry.nPos, nOffset).Trim(new char[1]);
                                a_data[nIndex].Value = strTextParameter;
                                break;

                            case DataType.ByteArray:
                                // print out the bytes
                                StringBuilder sb = new StringBuilder(nOffset * 2);
                                // Emits two upper-case hex digits per byte: bytes 0x0A, 0xFF give
                                // "0AFF". A length of 0 gives an empty string.
                                for (int byteIndex = 0; byteIndex < nOffset; byteIndex++)
                                {
                                    byte b = Regler.aDatentraegerabbild[byteIndex + db_entry.nPos];
                                    _ = sb.Append(HEX_TABLE[b >> 4]);
                                    _ = sb.Append(HEX_TABLE[b & 0xF]);
                                }

                                string strHexParameter = sb.ToString();
                                a_data[nIndex].Value = strHexParameter;
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// copies the given parameter values to the control image
        /// </summary>
        /// <param name="a_data">all details of the file</param>
        /// <param name="Regler">the control image</param>
        /// <param name="dbSPPTabelle">parameter settings of the controller</param>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // The action decides how items sharing a communication item are resolved, and whether
            // the overflow split for parameter 6 applies.
            IOperatingMode oOperatingMode = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            int nUserLevel = oOperatingMode.getUserLevel();
            TTV4Action action = oOperatingMode.getAction();
            // Records communication items already resolved as a group, so later items with the
            // same id are skipped and each group is written once. Ids of single items are not
            // recorded, since they occur only once.
            List<int> m_IDsHandled = new List<int>();
            // Only the first failure is kept. The loop still tries every remaining item, so the
            // image holds every write that succeeded before the error is raised after the loop.
            Exception ersterFehler = null;

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    // es können nur die Parameter in die STG geschrieben werden, 
                    // die auch in die Controllerreglesätze kommen.
                    // dies sind die Parameter, die ein communicationitem haben
                    if (a_data[i] is IBaseParameter)
                    {
                        // Items whose communication item is null or empty are never written, and
                        // their bytes keep whatever the fill or earlier writes left.
                        if (!string.IsNullOrEmpty(a_data[i].communicationItem))
                        {
                            DB_ENTRY db_entry = new DB_ENTRY();
                            // A communication item without an entry makes `GetXMLData` throw. That
                            // is recorded as a failure for this item only.
                            db_entry = GetXMLData(a_data[i], dbSPPTabelle);

                            // The id is parsed before the handled check. Every member of a group
                            // still needs a valid entry and a numeric id, or it counts as a
                            // failure.
                            int communicationItemID = int.Parse(a_data[i].communicationItem);
                            if (m_IDsHandled.Contains(communicationItemID))
                            {
                                continue;
                            }
                            DataType Datentyp = (DataType)int.Parse(db_entry.strType);
                            int nOffset = 0;
                            int nShift = 0;
                            int nBitMask2 = 0;
                            int nRange = 0;
                            int nRange2 = 99999;
                            if (db_entry.strSubType != "")
                            {
                                if ((Datentyp == DataType.Text)
                                    || (Datentyp == DataType.ByteArray))
                                {
                                    nOffset = int.Parse(db_entry.strSubType);
                                }

                                else if (Datentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nRange = int.Parse(db_entry.strSubType);
                                }

                                else if (Datentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nOffset = db_entry.strSubType.IndexOf(',');
                                    nRange2 = int.Parse(db_entry.strSubType.Substring(nOffset + 1));
                                    nShift = int.Parse(db_entry.strSubType.Substring(0, nOffset));
                                    nBitMask2 = 1 << nShift;
                                }
                                else
                                {
                                    nShift = int.Parse(db_entry.strSubType);
                                    nBitMask2 = 1 << nShift;
                                }
                            }

                            bool writeParam = true;
                            IBaseParameter paramToBeCopied = (IBaseParameter)a_data[i];
                            // Collects every parameter item with the same communication-item
                            // string, including this one. The query is lazy, so each `Count()` and
                            // `First()` below runs it again over the whole list.
                            var elements = a_data.Where(c => (c is IBaseParameter) && c.communicationItem == a_data[i].communicationItem).Distinct();
                            // A single item is written as it is. Groups of two or more pick one
                            // item to write, depending on which ID list contains the id.
                            if (elements.Count() > 1)
                            {
                                // Ids in the first list choose by range flags and by the action.
                                if (aDoppelteSDCEintraegeMitAndererRange.Contains(communicationItemID))
                                {
                                    // Despite their names, `visible` holds the items with no
                                    // range-error or limit flag set. `invisible` holds the items
                                    // whose `FlagHide` is clear.
                                    TParameterFlags visibleMask = TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                                    var visible = elements.Where(x => (x.parameterFlags & visibleMask) == 0);
                                    var invisible = elements.Where(x => (x.parameterFlags & (TParameterFlags.FlagHide)) == 0);
                                    // In Convert or ImportExport mode, if all items are free of
                                    // range flags, the first item without `FlagHide` wins, or else
                                    // the first item. Otherwise the first flag-free item wins and
                                    // each flagged item is reset. For example, if the first of two
                                    // items has `FlagUpperLimit`, the second item is copied and
                                    // the first is reset.
                                    if (action == TTV4Action.Convert || action == TTV4Action.ImportExport)
                                    {
                                        if (visible.Count() == elements.Count())
                                        {
                                            if (invisible.Count() > 0)
                                            {
                                                paramToBeCopied = (IBaseParameter)invisible.First();
                                            }
                                            else
                                            {
                                                paramToBeCopied = (IBaseParameter)elements.First();
                                            }
                                        }
                                        else
                                        {
                                            // If every item carries a range flag, `First()`
                                            // throws, the catch ignores it, and the current item
                                            // stays the one to copy.
                                            try
                                            {
                                                paramToBeCopied = (IBaseParameter)visible.First();
                                            }
                                            catch (Exception)
                                            {

                                            }
                                            // Each flagged item gets its default value back and
                                            // loses the range and limit flags. The chosen item
                                            // carries none of these flags, so its value is
                                            // unchanged.
                                            foreach (var element in elements)
                                            {
                                                if ((element.parameterFlags & visibleMask) != 0)
                                                {
                                                    element.Value = element.defaultValue;
                                                    element.parameterFlags &= ~visibleMask;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any other action writes the first item of the group.
                                        paramToBeCopied = (IBaseParameter)elements.First();
                                    }
                                    // Marks the group as done, so its other items are skipped when
                                    // the loop reaches them.
                                    m_IDsHandled.Add(communicationItemID);
                                }
                                else if (aDoppelteSDCEintraegeOhneAndererRange.Contains(communicationItemID))
                                {
                                    // For ids in the second list, Convert mode picks the first
                                    // item without `FlagHide`, or else the first item. It then
                                    // copies that item's Value into every member so the group
                                    // agrees. Other actions take the first item.
                                    var invisible = elements.Where(x => (x.parameterFlags & (TParameterFlags.FlagHide)) == 0);
                                    if (action == TTV4Action.Convert)
                                    {
                                        if (invisible.Count() > 0)
                                        {
                                            paramToBeCopied = (IBaseParameter)invisible.First();
                                        }
                                        else
                                        {
                                            paramToBeCopied = (IBaseParameter)elements.First();
                                        }
                                        foreach (var element in elements)
                                        {
                                            // This also assigns the chosen item's value back to
                                            // itself, which leaves it unchanged.
                                            element.Value = paramToBeCopied.Value;
                                        }
                                    }
                                    else
                                    {
                                        paramToBeCopied = (IBaseParameter)elements.First();
                                    }
                                    m_IDsHandled.Add(communicationItemID);
                                }
                                else
                                {
                                    // Duplicate ids found in neither list write the first item of
                                    // the group.
                                    paramToBeCopied = (IBaseParameter)elements.First();
                                    m_IDsHandled.Add(communicationItemID);
                                }
                            }

                            byte by = 0x00;

                            if (writeParam)
                            {
                                switch (Datentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        // `Convert.ToByte` throws `OverflowException` for values
                                        // below 0 or above 255, which the next catch handles.
                                        // Other exceptions reach the outer catch and are recorded.
                                        try
                                        {
                                            by = Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[db_entry.nPos] = by;
                                        }
                                        catch (OverflowException)
                                        {
                                            // Only for downloadAll, parameter 6 above 255 is
                                            // split: the low byte goes here and the high part
                                            // (from bit 12 on at 4096 or more) goes to parameter
                                            // 9. For example,
                                            // 300 gives byte 44 and 1 for parameter 9.
                                            if (action == TTV4Action.LoadFile && paramToBeCopied.id == 6 && paramToBeCopied.intValue > 255)
                                            {
                                                // The existing split covers values 256..4095. In the
                                                // branch for 4096 and above, bits 8 to 11 are not
                                                // stored anywhere: 5000 gives byte 136 and 1 for
                                                // parameter 9.
                                                int nTmp = 0;
                                                // 4096 itself takes this branch: byte 0 and high
                                                // part 1.
                                                if (paramToBeCopied.intValue >= 4096)
                                                {
                                                    by = Convert.ToByte(paramToBeCopied.intValue & 255);
                                                    nTmp = (paramToBeCopied.intValue & ~4095) >> 12;
                                                }
                                                else
                                                {
                                                    by = Convert.ToByte(paramToBeCopied.intValue & 255);
                                                    nTmp = (paramToBeCopied.intValue & ~255) >> 8;
                                                }
                                                // Only the first item with id 9 gets the high part.
                                                // If there is none, the high part is dropped.
                                                var els = a_data.Where(c => (c is IBaseParameter) && ((c as IBaseParameter).id == 9));
                                                if ((els.Count() > 0))
                                                {
                                                    els.First().intValue = nTmp;
                                                }
                                            }
                                            // In every other overflow case, `by` is still 0 from
                                            // its declaration. The byte at the position becomes 0
                                            // and no failure is recorded.
                                            Regler.aDatentraegerabbild[db_entry.nPos] = by;
                                        }
                                        break;

                                    case DataType.BitsInByte:
                                        // Bit numbers 0..7 touch only the byte at `nPos`: the
                                        // target bit is cleared and the value is shifted in. Byte
                                        // 0xFF at shift 3 becomes 0xF7 for value 0, and 0xFF again
                                        // for value 1.
                                        if (nShift <= 7)
                                        {
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & ~nBitMask2);
                                            by = Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | (by << nShift));
                                        }
                                        else
                                        {
                                            // Bit numbers 8..15 are changed in the little-endian
                                            // word at `nPos` and `nPos`+1. Shift 9 with value 1
                                            // sets bit 1 of the second byte and leaves the first
                                            // byte as it was.
                                            int wordValue = 0;
                                            by = Convert.ToByte(paramToBeCopied.intValue);
                                            wordValue = Regler.aDatentraegerabbild[db_entry.nPos];
                                            wordValue += Regler.aDatentraegerabbild[db_entry.nPos + 1] << 8;
                                            wordValue &= ~nBitMask2;
                                            wordValue |= by << nShift;
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(wordValue);
                                            Regler.aDatentraegerabbild[db_entry.nPos + 1] = (byte)(wordValue >> 8);
                                        }

                                        break;

                                    case DataType.ErrMsgCodeFrom2Reg:
                                        int Bit1 = 0;
                                        int Bit2 = 0;
                                        // Value 2 clears both bits, 1 sets both, and 0 clears the
                                        // first and sets the second; this is the inverse of the
                                        // read. Other values from 3 to 255 leave both bits 0, like
                                        // 2, and values above 255 make `ToByte` throw.
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 2)
                                        {
                                            Bit1 = 0; Bit2 = 0; //AUs
                                        }
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                                        {
                                            Bit1 = 1; Bit2 = 1;
                                        }
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                                        {
                                            Bit1 = 0; Bit2 = 1;
                                        }
                                        // Both registers use the same bit number. The second
                                        // register is at position `nRange2` from the subtype, so
                                        // "3,120" writes bit 3 of `nPos` and bit 3 of byte 120.
                                        if (nShift <= 7)
                                        {
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & ~nBitMask2);
                                            Regler.aDatentraegerabbild[nRange2] = (byte)(Regler.aDatentraegerabbild[nRange2] & ~nBitMask2);
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | (Bit1 << nShift));
                                            Regler.aDatentraegerabbild[nRange2] = (byte)(Regler.aDatentraegerabbild[nRange2] | (Bit2 << nShift));
                                        }
                                        else
                                        {
                                            int wordValue = 0;
                                            wordValue = Regler.aDatentraegerabbild[db_entry.nPos];
                                            wordValue += Regler.aDatentraegerabbild[db_entry.nPos + 1] << 8;
                                            int rangeWordValue = 0;
                                            rangeWordValue = Regler.aDatentraegerabbild[nRange2];
                                            rangeWordValue += Regler.aDatentraegerabbild[nRange2 + 1] << 8;
                                            wordValue &= ~nBitMask2;
                                            rangeWordValue &= ~nBitMask2;
                                            wordValue |= Bit1 << nShift;
                                            rangeWordValue |= Bit2 << nShift;
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(wordValue);
                                            Regler.aDatentraegerabbild[db_entry.nPos + 1] = (byte)(wordValue >> 8);
                                            Regler.aDatentraegerabbild[nRange2] = (byte)(rangeWordValue);
                                            Regler.aDatentraegerabbild[nRange2 + 1] = (byte)(rangeWordValue >> 8);
                                        }

                                        break;
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        // Subtype 1 keeps bit 7 and ORs the value into the low
                                        // bits: 0x85 with value 9 becomes 0x89. Other subtypes
                                        // keep the low seven bits and OR in the value: 0x85
                                        // becomes 0x05 for value 0 and 0x85 for value 128.
                                        if (nRange == 1)
                                        {
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & 128);
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | Convert.ToByte(paramToBeCopied.intValue));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & 127);
                                            Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | Convert.ToByte(paramToBeCopied.intValue));
                                        }
                                        break;

                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // `Convert.ToUInt16` rejects values outside 0..65535.
                                        // `GetBytes` of the int yields four bytes, of which only
                                        // the first two, the low word on little-endian hosts, are
                                        // copied.
                                        int nTemp2 = Convert.ToUInt16(paramToBeCopied.intValue);
                                        Array.Copy(BitConverter.GetBytes(nTemp2), 0, Regler.aDatentraegerabbild, db_entry.nPos, 2);
                                        break;

                                    case DataType.ByteTemp:
                                        int Wert = Convert.ToInt16(paramToBeCopied.intValue);
                                        // Inverse of the read mapping. Values -30..204 add 30 to
                                        // give 0..234, and values below -30 add 285, so -45 gives
                                        // 240. Values above 204 or below -285 leave the byte
                                        // range, and `ToByte` throws.
                                        nTemp2 = (-30 <= Wert) && (Wert <= 204) ? Wert + 30 : Wert + 285;
                                        Regler.aDatentraegerabbild[db_entry.nPos] = Convert.ToByte(nTemp2);
                                        break;

                                    case DataType.ByteRoomRef:
                                        // Doubles the value and truncates toward zero, so 20.5
                                        // gives 41 and 20.7 gives 41 as well. Values of 128 and
                                        // above exceed a byte and throw.
                                        nTemp2 = (int)(paramToBeCopied.doubleValue * 2.0);
                                        Regler.aDatentraegerabbild[db_entry.nPos] = Convert.ToByte(nTemp2);
                                        break;

                                    case DataType.DayOfYear:
                                        // `GetDate` turns the day-of-year text into (month << 8) +
                                        // day. "64" in a non-leap current year gives 0x0305,
                                        // stored as 0x05, 0x03.
                                        nTemp2 = GetDate(paramToBeCopied.Value);
                                        Array.Copy(BitConverter.GetBytes(nTemp2), 0, Regler.aDatentraegerabbild, db_entry.nPos, 2);
                                        break;

                                    case DataType.Text:

                                        // Der anachfolgende Tmp wird wegen eines Framework Fehlers "ASCII.GetBytes" von zwei Funktionsaufrufen in einer Zeile benötigt
                                        Byte[] Tmp = Encoding.ASCII.GetBytes(paramToBeCopied.Value);

                                        // Writes exactly `nOffset` bytes: shorter text is padded
                                        // with 0 and longer text is cut. "AB" with length 4 gives
                                        // 0x41 0x42 0x00 0x00, and characters outside ASCII become
                                        // '?'.
                                        for (int StringByteIndex = 0; StringByteIndex < nOffset; StringByteIndex++)
                                        {
                                            Regler.aDatentraegerabbild[db_entry.nPos + StringByteIndex] = StringByteIndex < Tmp.Length ? Tmp[StringByteIndex] : (byte)0;
                                        }

                                        break;

                                    case DataType.ByteArray:
                                        // Convert the HEX value from string to ASCII
                                        var iLength = paramToBeCopied.Value.Length;
                                        String hexTmp = paramToBeCopied.Value;
                                        // Pads the hex text on the right with '0' up to two
                                        // characters per byte. "1A" with length 3 becomes
                                        // "1A0000", giving bytes 0x1A, 0x00, 0x00; longer text is
                                        // cut after `nOffset` bytes.
                                        for (int count = iLength; count < nOffset * 2; count++)
                                        {
                                            hexTmp += "0";
                                        }
                                        for (int StringByteIndex = 0; StringByteIndex < nOffset; StringByteIndex++)
                                        {
                                            // A pair that is not hex makes `ToByte` throw. Bytes
                                            // already written for this item stay in the image, and
                                            // the failure is recorded.
                                            Regler.aDatentraegerabbild[db_entry.nPos + StringByteIndex] = Convert.ToByte(hexTmp.Substring(StringByteIndex * 2, 2), 16);
                                        }

                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ersterFehler == null)
                        ersterFehler = ex;
                }
            }
            // The first recorded exception becomes the inner exception, so its original type and
            // message stay available to the caller.
            if (ersterFehler != null)
                throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);
        }

        /// <summary>
        /// copies the given value of a single parameter to the control image
        /// </summary>
        /// <param name="a_data">all details of the file</param>
        /// <param name="Regler">the control image</param>
        /// <param name="dbSPPTabelle">parameter settings of the controller</param>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Writes one item with the same encodings as the bulk copy. It has no group resolution
            // and no split for parameter 6. Any failure is swallowed, leaving the image unchanged
            // or, for Text and ByteArray, partly written.
            try
            {
                // Only null is excluded here. An empty or non-numeric communication item makes
                // `GetXMLData` throw, which is caught below.
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY db_entry = new DB_ENTRY();
                    db_entry = GetXMLData(a_data, dbSPPTabelle);
                    int communicationItemID = int.Parse(a_data.communicationItem);

                    int readAndWriteChanges = 1;

                    DataType Datentyp = (DataType)int.Parse(db_entry.strType);
                    int nOffset = 0;
                    int nShift = 0;
                    int nBitMask2 = 0;
                    int nRange = 0;
                    int nRange2 = 99999;
                    if (db_entry.strSubType != "")
                    {
                        if ((Datentyp == DataType.Text)
                            || (Datentyp == DataType.ByteArray))
                        {
                            nOffset = int.Parse(db_entry.strSubType);
                        }

                        else if (Datentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nRange = int.Parse(db_entry.strSubType);
                        }

                        else if (Datentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nOffset = db_entry.strSubType.IndexOf(',');
                            nRange2 = int.Parse(db_entry.strSubType.Substring(nOffset + 1));
                            nShift = int.Parse(db_entry.strSubType.Substring(0, nOffset));
                            nBitMask2 = 1 << nShift;
                        }
                        else
                        {
                            nShift = int.Parse(db_entry.strSubType);
                            nBitMask2 = 1 << nShift;
                        }
                    }



                    byte by = 0x00;


                    if (readAndWriteChanges != 0)
                    {
                        switch (Datentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                by = Convert.ToByte(a_data.intValue);
                                // Unlike the bulk copy, a value outside 0..255 throws before this
                                // write, so the byte keeps its old content.
                                Regler.aDatentraegerabbild[db_entry.nPos] = by;

                                break;

                            case DataType.BitsInByte:
                                // Same update as in the bulk copy: the single byte for bit numbers
                                // 0..7, the little-endian word at `nPos` for 8..15.
                                if (nShift <= 7)
                                {
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & ~nBitMask2);
                                    by = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | (by << nShift));
                                }
                                else
                                {
                                    int wordValue = 0;
                                    by = Convert.ToByte(a_data.intValue);
                                    wordValue = Regler.aDatentraegerabbild[db_entry.nPos];
                                    wordValue += Regler.aDatentraegerabbild[db_entry.nPos + 1] << 8;
                                    wordValue &= ~nBitMask2;
                                    wordValue |= by << nShift;
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(wordValue);
                                    Regler.aDatentraegerabbild[db_entry.nPos + 1] = (byte)(wordValue >> 8);
                                }

                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                int Bit1 = 0;
                                int Bit2 = 0;
                                // Same two-register encoding as in the bulk copy: 2 → 0/0, 1 →
                                // 1/1, 0 → 0/1, with the second register at `nRange2`.
                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    Bit1 = 0; Bit2 = 0; //AUs
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    Bit1 = 1; Bit2 = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    Bit1 = 0; Bit2 = 1;
                                }
                                if (nShift <= 7)
                                {
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & ~nBitMask2);
                                    Regler.aDatentraegerabbild[nRange2] = (byte)(Regler.aDatentraegerabbild[nRange2] & ~nBitMask2);
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | (Bit1 << nShift));
                                    Regler.aDatentraegerabbild[nRange2] = (byte)(Regler.aDatentraegerabbild[nRange2] | (Bit2 << nShift));
                                }
                                else
                                {
                                    int wordValue = 0;
                                    wordValue = Regler.aDatentraegerabbild[db_entry.nPos];
                                    wordValue += Regler.aDatentraegerabbild[db_entry.nPos + 1] << 8;
                                    int rangeWordValue = 0;
                                    rangeWordValue = Regler.aDatentraegerabbild[nRange2];
                                    rangeWordValue += Regler.aDatentraegerabbild[nRange2 + 1] << 8;
                                    wordValue &= ~nBitMask2;
                                    rangeWordValue &= ~nBitMask2;
                                    wordValue |= Bit1 << nShift;
                                    rangeWordValue |= Bit2 << nShift;
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(wordValue);
                                    Regler.aDatentraegerabbild[db_entry.nPos + 1] = (byte)(wordValue >> 8);
                                    Regler.aDatentraegerabbild[nRange2] = (byte)(rangeWordValue);
                                    Regler.aDatentraegerabbild[nRange2 + 1] = (byte)(rangeWordValue >> 8);
                                }

                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Subtype 1 keeps bit 7 and ORs the value into it; other subtypes
                                // keep the low seven bits and OR the value in.
                                if (nRange == 1)
                                {
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & 128);
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & 127);
                                    Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                break;

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Values outside 0..65535 throw before anything is copied.
                                int nTemp2 = Convert.ToUInt16(a_data.intValue);
                                Array.Copy(BitConverter.GetBytes(nTemp2), 0, Regler.aDatentraegerabbild, db_entry.nPos, 2);
                                break;

                            case DataType.ByteTemp:
                                int Wert = Convert.ToInt16(a_data.intValue);
                                // Same temperature mapping as in the bulk copy: -30 gives 0, 204
                                // gives 234, -45 gives 240.
                                nTemp2 = (-30 <= Wert) && (Wert <= 204) ? Wert + 30 : Wert + 285;
                                Regler.aDatentraegerabbild[db_entry.nPos] = Convert.ToByte(nTemp2);
                                break;

                            case DataType.ByteRoomRef:
                                // Half-step encoding: 20.5 gives 41.
                                nTemp2 = (int)(a_data.doubleValue * 2.0);
                                Regler.aDatentraegerabbild[db_entry.nPos] = Convert.ToByte(nTemp2);
                                break;

                            case DataType.DayOfYear:
                                // For example, "64" in a non-leap current year is stored as bytes
                                // 0x05, 0x03.
                                nTemp2 = GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes(nTemp2), 0, Regler.aDatentraegerabbild, db_entry.nPos, 2);
                                break;

                            case DataType.Text:

                                // Der anachfolgende Tmp wird wegen eines Framework Fehlers "ASCII.GetBytes" von zwei Funktionsaufrufen in einer Zeile benötigt
                                Byte[] Tmp = Encoding.ASCII.GetBytes(a_data.Value);

                                // Pads with 0 or cuts the text to `nOffset` bytes, like the bulk
                                // copy.
                                for (int StringByteIndex = 0; StringByteIndex < nOffset; StringByteIndex++)
                                {
                                    Regler.aDatentraegerabbild[db_entry.nPos + StringByteIndex] = StringByteIndex < Tmp.Length ? Tmp[StringByteIndex] : (byte)0;
                                }

                                break;

                            case DataType.ByteArray:
                                // Convert the HEX value from string to ASCII
                                var iLength = a_data.Value.Length;
                                String hexTmp = a_data.Value;
                                // Right-pads the hex text with '0' to two characters per byte,
                                // then converts each pair.
                                for (int count = iLength; count < nOffset * 2; count++)
                                {
                                    hexTmp += "0";
                                }
                                for (int StringByteIndex = 0; StringByteIndex < nOffset; StringByteIndex++)
                                {
                                    Regler.aDatentraegerabbild[db_entry.nPos + StringByteIndex] = Convert.ToByte(hexTmp.Substring(StringByteIndex * 2, 2), 16);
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
        /// gets metadata of the parameter from control parameter table
        /// </summary>
        /// <param name="stTreeItem">parameter with communication item that has data type</param>
        /// <param name="dbSPPTabelle">parameter settings of the controller</param>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                // `Convert.ToInt32` maps a null communication item to 0 and throws
                // `FormatException` for non-numeric text. The dictionary indexer throws
                // `KeyNotFoundException` for an unknown id. Both reach the caller.
                int nID = Convert.ToInt32(stTreeItem.communicationItem);
                return dbSPPTabelle[nID];
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// converts month and day to the day of the year
        /// </summary>
        /// <param name="nMonth">month</param>
        /// <param name="nDay">day</param>
        /// <param name="strDatex">day of year as string</param>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            try
            {
                // Adds the lengths of the months before `nMonth` in the current year, then `nDay`.
                // Month 3, day 5 gives 31 + 28 + 5 = 64, or 65 in a leap year. Month 0 or 1 gives
                // just `nDay`, and the day is not checked against the month.
                int actMonth = 1;
                int days = 0;
                // Calculate the Day of the Year
                for (; actMonth < nMonth; actMonth++)
                {
                    days = days + DateTime.DaysInMonth(DateTime.Now.Year, actMonth);
                }

                days = days + nDay;
                strDatex = days.ToString();
            }
            catch (Exception)
            {
            }

            // The result is passed back only through `strDatex`; the return value is always 0. If
            // a month above 13 makes `DaysInMonth` throw, `strDatex` keeps its previous value.
            System.Diagnostics.Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return (0);
        }

        /// <summary>
        /// Converts the day of year to month and day
        /// </summary>
        /// <param name="strDatum">day of year as string</param>
        /// <returns>month & day</returns>
        private static int GetDate(string strDatum)
        {
            // Cacluate month & day
            int month = 1;
            // Adds month lengths of the current year until the total reaches the day of year, then
            // subtracts the last month. For "64": January 31, February 59, March 90 ≥ 64, giving
            // month 3 and day 64 − 59 = 5. The result is (3 << 8) + 5 = 773.
            int days = 0;
            int daysA = 0;
            int nYDay = Convert.ToInt32(strDatum);
            // Day numbers beyond the year's length reach month 13, where `DaysInMonth` throws. Day
            // 0 or below stops in January and gives day 0 or less. Non-numeric text makes
            // `Convert.ToInt32` throw before the loop.
            for (; ; month++) // month-loop
            {
                daysA = daysA + DateTime.DaysInMonth(DateTime.Now.Year, month);
                if (daysA >= nYDay)
                    break;
            } // month-loop
            // Moves back to the total before the found month, so the difference becomes the day
            // within that month.
            daysA = daysA - DateTime.DaysInMonth(DateTime.Now.Year, month);
            days = nYDay - daysA;
            return ((month << 8) + days);
        }

        // IDs of (text-)parameters where in sdc memory range is doubled and may show up twice for the same unique id in our own sdc map entries
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40, 117, 118, 119, 129, 133, 134, 144, 145, 3220, 3221, 3280, 3281, 3301, 3313, 3340, 3341, 3361, 3369, 3372, 3373, 3391, 3394, 3395 };

        // IDs of parameters that are mapped twice to the same sdc memory range
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 15, 16, 34, 35, 37, 49, 54, 55, 56, 60, 70, 76, 83, 121, 139, 140, 1830, 1831, 1833, 1839, 3041, 3042, 3051, 3052, 3053, 3099, 3100, 3101, 3153, 3154, 3241, 3310, 3370, 3392 };

        // Hex lookup table for fast Hex Tring generation
        private static readonly char[] HEX_TABLE = new char[16] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        // IDs of FB parameters whose range error flags are reset
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };

        /// <summary>
        /// Walks the list with a single cursor in a fixed order: CO channels after the
        /// STARTREGLERABBILD marker, then PA channels, then one directory per time program. Next
        /// come the manual items after HANDBETRIEBANFANG, and finally the optional block after
        /// ANFANGWMZCONVERSION. Because the cursor is shared, one missing or extra item shifts
        /// every later assignment.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int nIndex = 0;
            byte[] aSichtbar;
            int coID = 0;
            // The item with id 20802 must exist, or `First()` throws before any flag is set. Its
            // `intValue` is used only for CO 6, FB 26.
            ITreeItem zonecount = a_data.Where(c => (c is IBaseParameter) && ((c as IBaseParameter).id == 20802)).First();
            Verriegelungen stSichtbarkeit = Regler.stSichtbarkeit;

            // Zuerst auf Startsymbol warten und anschliessend an entsprechender Position einsteigen ...
            while (a_data[nIndex++].name != "STARTREGLERABBILD") ; ;

            // The cursor now points at the item right after the STARTREGLERABBILD marker. If the
            // marker is missing, the search before this line indexes past the end of the list.
            try
            {
                // Each CO is laid out as a directory item, then an item named with the CO id, then
                // per FB an FB item, one further item and that FB's parameter items.
                for (int nCount = 0; nCount < stSichtbarkeit.nCOAnzahl; nCount++)
                {
                    COStruct a_co = stSichtbarkeit.astCOs[nCount];
                    // Kanal-Directory
                    if (a_co.bSichtbar == 1)
                    {
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    // Get CO-ID
                    nIndex++;
                    // The name must parse as an integer, or the exception aborts the whole method.
                    // The id matters only for the special cases CO 6/FB 26 and CO 4/FB 12.
                    coID = Convert.ToInt32(a_data[nIndex].name);
                    nIndex++;

                    for (int a = 0; a < a_co.nFBAnzahl; a++)
                    {
                        if (a_co.bSichtbar == 1)
                        {
                            // The CO's `bSichtbar` sets `FlagVisible` on the FB item and on each
                            // of its parameters. The FB's own `bSichtbar` controls only `FlagHide`
                            // on the FB item.
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }

                        FBStruct a_fb = a_co.astFBs[a];
                        // FB-Parameter Visible Parameter
                        if (a_fb.bSichtbar == 1)
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                        }

                        // Skips the FB item and the item after it, so the cursor lands on the
                        // first FB parameter.
                        nIndex += 2;
                        // A count of 0 means the FB's parameters are found by scanning up to the
                        // FBPARAMETERENDE marker. Every item before it is hidden, except for CO 6,
                        // FB 26.
                        if (a_fb.nFBParameterAnzahl == 0)
                        {
                            while (a_data[nIndex].name != "FBPARAMETERENDE")
                            {
                                if (a_co.bSichtbar == 1)
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                // For CO 6, FB 26 the items are taken in groups of eight. Each
                                // group is shown only when the item with id 20802 has value 1.
                                // Only the first item of each group gets the CO's visibility, and
                                // the marker is checked only between groups.
                                if (coID == 6 && a == 26)
                                {
                                    for (int i = 0; i < 8; i++)
                                    {
                                        if (zonecount.intValue == 1)
                                        {
                                            a_data[nIndex++].parameterFlags &= ~TParameterFlags.FlagHide;
                                        }
                                        else
                                        {
                                            a_data[nIndex++].parameterFlags |= TParameterFlags.FlagHide;
                                        }
                                    }
                                }
                                else
                                {
                                    a_data[nIndex++].parameterFlags |= TParameterFlags.FlagHide;
                                }
                            }
                            nIndex++;
                        }
                        else
                        {
                            // With a count, exactly that many parameter items follow, each
                            // controlled by its byte in `aFBParameterSichtbar`. One further item
                            // is then skipped without checking its name.
                            for (int nCount1 = 0; nCount1 < a_fb.nFBParameterAnzahl; nCount1++)
                            {
                                if (a_co.bSichtbar == 1)
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                if (a_fb.aFBParameterSichtbar[nCount1] == 1)
                                {
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    // For CO 4, FB 12, hidden parameters whose id is in this list
                                    // also lose `FlagVisible`. Other hidden parameters only gain
                                    // `FlagHide`. An item that is not an `IBaseParameter` gives
                                    // null here, and the id access throws.
                                    if (coID == 4 && a == 12)
                                    {
                                        int[] numbers = new int[] { 635, 636, 637, 638, 639, 640, 641, 670, 671, 672, 673 };
                                        if (numbers.Contains((a_data[nIndex] as IBaseParameter).id))
                                        {
                                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        }
                                    }
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                nIndex++;
                            }
                            nIndex++;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }

            // PA - Verriegelungen
            try
            {
                // PA channels follow the COs directly. Each has a directory item, an item named
                // with the PA id, then exactly `nParameterAnzahl` parameter items, with no end
                // marker skipped.
                for (int nCount = 0; nCount < stSichtbarkeit.nPAAnzahl; nCount++)
                {
                    PAStruct a_pa = stSichtbarkeit.astPAs[nCount];
                    // Kanal-Directory
                    if (a_pa.bSichtbar == 1)
                    {
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    // Get PA-ID
                    nIndex++;
                    // A PA whose id item reads 5 always gets its directory shown, whatever
                    // `bSichtbar` says.
                    if (Convert.ToInt32(a_data[nIndex].name) == 5)
                    {
                        a_data[nIndex - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    nIndex++;

                    for (int a = 0; a < a_pa.nParameterAnzahl; a++)
                    {
                        // A parameter is shown only when both the PA and the parameter's own byte
                        // are 1. Otherwise it is hidden and loses `FlagVisible`.
                        if ((a_pa.bSichtbar == 1) && (a_pa.aPAParameterSichtbar[a] == 1))
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                            TParameterFlags errorMask = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Hidden items other than the PAPARAMETERDUMMY placeholder are checked
                            // against the first duplicate-ID list. A missing or non-numeric
                            // communication item throws and aborts the rest of the method.
                            if (a_data[nIndex].name != "PAPARAMETERDUMMY")
                            {
                                int communicationItemID = int.Parse(a_data[nIndex].communicationItem);
                                for (int entry = 0; entry < aDoppelteSDCEintraegeMitAndererRange.Length; entry++)
                                {
                                    if (communicationItemID == aDoppelteSDCEintraegeMitAndererRange[entry])
                                    {
                                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        // An item with `FlagRangeError` loses that flag and both
                                        // limit flags, and gets its default value back, then
                                        // clamped to `minValue`..`maxValue`. A default of "5" with
                                        // range 10..20 ends as 10. `double.Parse` follows the
                                        // current culture.
                                        if ((a_data[nIndex].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[nIndex].parameterFlags &= ~errorMask;
                                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[nIndex].Value = a_data[nIndex].defaultValue;
                                            if (double.Parse(a_data[nIndex].Value) < a_data[nIndex].minValue)
                                            {
                                                a_data[nIndex].doubleValue = a_data[nIndex].minValue;
                                            }
                                            else if (double.Parse(a_data[nIndex].Value) > a_data[nIndex].maxValue)
                                            {
                                                a_data[nIndex].doubleValue = a_data[nIndex].maxValue;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        nIndex++;
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }

            // For each time program, the cursor skips to the next item whose type name contains
            // "DIRECTORYTABLE" in upper case. That item's `FlagVisible` is then set from the
            // program's byte in `aSichtbar`.
            aSichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;
            for (int ind = 0; ind < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; ind++)
            {
                // Zuerst auf Startsymbol eines Verriegelungsdirectorys warten und anschliessend an entsprechender Position einsteigen ...
                while (a_data[nIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false) nIndex++; ;
                {
                    if (aSichtbar[ind] == 1)
                    {
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    nIndex++;
                }
            }

            // Handbetriebs - Verriegelungen
            aSichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // Zuerst auf Startsymbol warten und anschliessend an entsprechender Position einsteigen ...
            while (a_data[nIndex].name != "HANDBETRIEBANFANG") nIndex++; ;
            // Steps past the HANDBETRIEBANFANG marker. The next `nAnzahlItems` − 1 items take
            // `FlagVisible` from `aSichtbar` in order, so a count of 0 or 1 changes nothing.
            nIndex++;
            for (int nCount = 0; nCount < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; nCount++, nIndex++)
            {
                // Handbetrieb-Parameter
                if (aSichtbar[nCount] == 1)
                {
                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // ENDE Handbetriebs - Verriegelungen

            // begin method to ensure range temps of mw1 graph to match controller parameters
            if (nIndex >= a_data.Count) return;
            // The WMZ block is optional. Without the ANFANGWMZCONVERSION marker, the method
            // returns once the cursor reaches the end of the list.
            while (a_data[nIndex].name != "ANFANGWMZCONVERSION")
            {
                nIndex++;
                if (nIndex >= a_data.Count) return;
            }
            // remember range select flags
            int enableTempRangeSelect = a_data[nIndex + 1].intValue;
            // The seven items after the marker hold four range enables (0 is off, anything else
            // on) and three direction values. These values come from `ParameterWerteAuslesen`,
            // which has to run first.
            bool VLrange = true;
            if (enableTempRangeSelect == 0) VLrange = false;

            int enableRLrange = a_data[nIndex + 2].intValue;
            bool RLrange = true;
            if (enableRLrange == 0) RLrange = false;

            int enableBLrange = a_data[nIndex + 3].intValue;
            bool BLrange = true;
            if (enableBLrange == 0) BLrange = false;

            int enableMitteltemprange3 = a_data[nIndex + 4].intValue;
            bool Mitteltemprange3 = true;
            if (enableMitteltemprange3 == 0) Mitteltemprange3 = false;

            // Anfang - Min/Max-Richtung
            int channel4Direction = a_data[nIndex + 5].intValue;
            int channel3Direction = a_data[nIndex + 6].intValue;
            int channel5Direction = a_data[nIndex + 7].intValue;

            // reset all entrys to config selector before we redecide what temp channel the panel displays
            for (int i = 0; i < 4; i++)
            {
                // The items at offsets 12..15 and 16..19 after the marker are hidden first. Only
                // the branches below can bring one group back, by taking over the flags from
                // offsets 8..11.
                a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
            }
            if (VLrange && BLrange && (channel3Direction == 0))
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // When the VL and RL ranges are enabled and channel 4's direction is 0, the group at
            // 12..15 takes the flags of 8..11. The group at 8..11 is then hidden.
            if (VLrange && RLrange && (channel4Direction == 0))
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
            // Same as the branch above for the third mean range and channel 5, moving the flags of
            // 8..11 to 16..19. If both branches apply, this one copies the already hidden flags of
            // 8..11 and hides 12..15 again.
            if (VLrange && Mitteltemprange3 && (channel5Direction == 0))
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
            // end
        }

        // Check for fatal communication item reporting range error
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int nIndex1)
        {
            try
            {
                // For communication items listed in `aSDCEintraegeFBParameterOhneRangeError`, a
                // set `FlagRangeError` is cleared along with both limit flags, and the value is
                // left as it is. A missing or non-numeric communication item throws inside the try
                // and leaves the flags untouched.
                int communicationItemID = int.Parse(a_data[nIndex1].communicationItem);
                var errorMask = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                for (int err = 0; err < aSDCEintraegeFBParameterOhneRangeError.Length; err++)
                {
                    // communication ID is given and fatal range error
                    if (communicationItemID == aSDCEintraegeFBParameterOhneRangeError[err])
                    {
                        if ((a_data[nIndex1].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[nIndex1].parameterFlags &= ~errorMask;
                            a_data[nIndex1].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads the default control parameter and saves this to a local dictonary
        /// </summary>
        /// <param name="a_data">all details of the file</param>
        /// <param name="Regler">the control image</param>
        /// <param name="dbSPPTabelle">parameter settings of the controller</param>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            // Decodes each mapped parameter with the same conversions as `ParameterWerteAuslesen`.
            // The text is stored in `dcDefaults` under the parameter id, overwriting any earlier
            // entry, and the items themselves are not changed.
            int nConvertedID = -1;
            CBaseDatabase database = (CBaseDatabase)a_data[0].database;
            bool nomini8 = false;
            // convert id to new id for 3.2, 3.3, 3.3.2 trv
            Dictionary<int, string> dcConvertedParameterID = null;
            // With no protocol selected (index -1), the source id comes only from the conversion
            // map and only in Convert mode. Without the map every item is skipped and `dcDefaults`
            // stays as it was. With a protocol, the item's own communication item is used.
            if ((database.currentMainTable.sdcCurrentProtocolIndex == -1))
            {
                if (((IOperatingMode)(database.getAdditionalValue("OperatingMode"))).getAction() == TTV4Action.Convert)
                {
                    dcConvertedParameterID = (Dictionary<int, string>)AppDomain.CurrentDomain.GetData("convertParameters");
                }
            }
            else
            {
                nomini8 = true;
            }
            // Daten aus Ablda in entsprechende Datenfelder schreiben
            for (int nIndex = 0; nIndex < a_data.Count; nIndex++)
            {
                try
                {
                    // es können nur die Parameter in die STG geschrieben werden, 
                    // die auch in die Controllerreglesätze kommen.
                    // dies sind die Parameter, die ein communicationitem haben

                    if (a_data[nIndex] is IBaseParameter)
                    {
                        // new feature: find out when a value of a given id has a image in database mapping
                        int nBaseParameterID = (a_data[nIndex] as IBaseParameter).id;

                        if (!nomini8)
                        {
                            if ((dcConvertedParameterID != null) && (dcConvertedParameterID.ContainsKey(nBaseParameterID)) && (dcConvertedParameterID[nBaseParameterID] != null))
                            {
                                nConvertedID = Convert.ToInt32(dcConvertedParameterID[nBaseParameterID]);
                            }
                            else
                            {
                                // nothing found
                                continue;
                            }
                        }
                        else
                        {
                            // A non-numeric communication item throws here, and the catch below
                            // skips that item.
                            nConvertedID = (((a_data[nIndex] as IBaseParameter) as ITreeItem).communicationItem) != null ? Convert.ToInt32(((a_data[nIndex] as IBaseParameter) as ITreeItem).communicationItem) : -1;
                        }

                        // Items with neither a converted id nor a communication item are skipped.
                        // A converted id is looked up with `Utility.GetXMLData`, a plain
                        // communication item with the local `GetXMLData`.
                        if ((nConvertedID != -1) || (a_data[nIndex].communicationItem != null))
                        {
                            // If OutputParameterId = -1 the CalculatedParameterId needs to be used to determine the value  
                            DB_ENTRY db_entry = (nConvertedID != -1) ? Utility.GetXMLData(nConvertedID, dbSPPTabelle) : GetXMLData(a_data[nIndex], dbSPPTabelle);

                            DataType Datentyp = (DataType)int.Parse(db_entry.strType);
                            int nOffset = 0;
                            int nShift = 0;
                            int nBitMask = 0;
                            int nRange = 0;
                            int nRange2 = 99999;
                            if (db_entry.strSubType != "")
                            {
                                if ((Datentyp == DataType.Text)
                                    || (Datentyp == DataType.ByteArray))
                                {
                                    nOffset = int.Parse(db_entry.strSubType);
                                }

                                else if (Datentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nRange = int.Parse(db_entry.strSubType);
                                }

                                else if (Datentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nOffset = db_entry.strSubType.IndexOf(',');
                                    nRange2 = int.Parse(db_entry.strSubType.Substring(nOffset + 1));
                                    nShift = int.Parse(db_entry.strSubType.Substring(0, nOffset));
                                    nBitMask = 1 << nShift;
                                }
                                else
                                {
                                    nShift = int.Parse(db_entry.strSubType);
                                    nBitMask = 1 << nShift;
                                }
                            }
                            int nValue = 0;
                            // Each case matches the decoding in `ParameterWerteAuslesen`. For
                            // example, a ByteTemp byte of 50 stores "20", and bytes 0x05, 0x03 of
                            // a DayOfYear store "64" in a non-leap current year.
                            switch (Datentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // `dcDefaults` must not be null, or every item throws here and
                                    // the per-item catch drops it, so nothing is stored.
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = (Regler.aDatentraegerabbild[db_entry.nPos]).ToString();
                                    break;

                                case DataType.BitsInByte:
                                    nValue = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos) & nBitMask) >> nShift);
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = nValue.ToString();
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    nValue = 0;
                                    int nBit1 = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos) & nBitMask) >> nShift);
                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nRange2) & nBitMask) >> nShift) == 0)
                                    {
                                        nValue = 2;//AUs
                                    }
                                    else
                                    {
                                        nValue = nBit1;
                                    }
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = nValue.ToString();
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (nRange == 1)
                                    {
                                        dcDefaults[(a_data[nIndex] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[db_entry.nPos] & 127)).ToString();
                                        break;
                                    }
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[db_entry.nPos] & 128)).ToString();
                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    nValue = (BitConverter.ToUInt16(Regler.aDatentraegerabbild, db_entry.nPos));
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = nValue.ToString();
                                    break;

                                case DataType.ByteTemp:
                                    byte byWert = (Regler.aDatentraegerabbild[db_entry.nPos]);
                                    nValue = ((0 <= byWert) && (byWert <= 234)) ? byWert + -30 : byWert + -285;
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = nValue.ToString();
                                    break;

                                case DataType.ByteRoomRef:
                                    double dValue = ((Regler.aDatentraegerabbild[db_entry.nPos] / 2.0));
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = dValue.ToString();
                                    break;

                                case DataType.DayOfYear:
                                    nValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos));
                                    string strDay = "";

                                    SetDayOfYear((nValue >> 8) & 255, nValue & 255, ref strDay);
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = strDay;
                                    break;

                                case DataType.Text:
                                    string strTextParameter = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, db_entry.nPos, nOffset).Trim(new char[1]);
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = strTextParameter;
                                    break;

                                case DataType.ByteArray:
                                    // print out the bytes
                                    StringBuilder sb = new StringBuilder(nOffset * 2);
                                    for (int byteIndex = 0; byteIndex < nOffset; byteIndex++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[byteIndex + db_entry.nPos];
                                        _ = sb.Append(HEX_TABLE[b >> 4]);
                                        _ = sb.Append(HEX_TABLE[b & 0xF]);
                                    }

                                    string strHexParameter = sb.ToString();
                                    dcDefaults[(a_data[nIndex] as IBaseParameter).id] = strHexParameter;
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
        /// structure definition to check PA parameter visibility control in controller image
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// Sequential layout with `Pack = 1` leaves no padding when marshalled: one byte, a
            /// four-byte count, then 60 flag bytes, 65 bytes in all. A `bSichtbar` of 1 shows the
            /// PA directory.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Only the first `nParameterAnzahl` entries of `aPAParameterSichtbar` are read. Each
            /// is one byte per PA parameter, where 1 means shown.
            /// </summary>
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// constructor for the structure with null as default parameter
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                // The flag array is always allocated at its marshalled length of 60, so reading it
                // never meets a null array.
                aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// structure definition to check FB visibility control in controller image
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// Marshalled size is 1 + 4 + 30 = 35 bytes. A `bSichtbar` of 1 clears `FlagHide` on
            /// the FB item; any other value sets it.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// A count of 0 makes the reader scan for the FBPARAMETERENDE marker instead of
            /// counting. A count above 30 would index past `aFBParameterSichtbar`.
            /// </summary>
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// constructor for the structure with null as default parameter
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// structure definition to check CO visibility control in controller image
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// The 48 `FBStruct` elements are laid out inline, so the marshalled size is 1 + 4 + 48
            /// × 35 = 1685 bytes.
            /// </summary>
            public byte bSichtbar;
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            /// <summary>
            /// constructor for the structure with null as default parameter
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];
                // Every FB slot is filled, so each `astFBs` entry carries an allocated flag array
                // even beyond `nFBAnzahl`.
                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// structure definition to check ZP visibility control in controller image
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// Marshalled size is 4 + 10 = 14 bytes. Entry `ind` of `aSichtbar` controls the
            /// directory of the ind-th time program.
            /// </summary>
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            /// <summary>
            /// constructor for the structure with null as default parameter
            /// </summary>
            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// structure definition to check manual operation visibility control in controller image
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// Marshalled size is 4 + 50 = 54 bytes. The reader uses only the first `nAnzahlItems`
            /// − 1 entries.
            /// </summary>
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            /// <summary>
            /// constructor for the structure with null as default parameter
            /// </summary>
            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// structure definition to check CO, PA, FB visibilities control in controller image
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// The marshalled layout is the CO count, 13 COStructs, the PA count, 13 PAStructs,
            /// then the time-program and manual structs. That is 4 + 21905 + 4 + 845 + 14 + 54 =
            /// 22826 bytes.
            /// </summary>
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public COStruct[] astCOs;
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public PAStruct[] astPAs;
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// constructor for the structure with null as default parameter
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                // All 13 CO and PA slots are pre-filled. The counts only decide how many of them
                // the reader walks.
                astCOs = new COStruct[13];
                for (int i = 0; i < 13; i++)
                {
                    astCOs[i] = new COStruct(0, 0);
                }

                astPAs = new PAStruct[13];
                for (int j = 0; j < 13; j++)
                {
                    astPAs[j] = new PAStruct(0, 0);
                }

                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// Structure definition for global variable values in controller image
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            /// <summary>
            /// Marshalled size is 17 + 256 = 273 bytes. Both arrays are allocated at full length in
            /// the constructor.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            /// <summary>
            /// constructor for the structure with null as default parameter
            /// </summary>
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[17];
                anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// full controller parameters structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// The data image comes first in the layout, with its size taken from the same constant
            /// that `ReglerAbbildGenerieren` uses for the 0xFF fill. Every `DB_ENTRY.nPos` indexes
            /// this array directly.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            /// <summary>
            /// constructor for the structure with null as default parameter
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                // The byte argument is not used. The image is allocated at full size, and all
                // visibility counts start at 0, so `VerriegelungenAuslesen` walks no channels
                // until they are set.
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }
        }
    }
}
