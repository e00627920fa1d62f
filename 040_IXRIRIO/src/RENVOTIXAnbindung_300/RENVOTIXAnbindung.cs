/*
 * Moves controller parameters between a parameter tree (a list of ITreeItem) and the 4096-byte
 * data block of a Reglerabbild. It also applies the visibility structure stored beside that block
 * back onto the tree. Each parameter's communicationItem is an SDC index that selects a DB_ENTRY
 * in an SPP table, and the entry's nPos, strType and strSubType say where the value sits in the
 * block and how it is encoded: raw byte, bit, bit pair, 16-bit word, offset temperature, half
 * steps, month/day word, ASCII or hex bytes. The reading methods decode the block into item values
 * or a defaults dictionary, the Kopieren methods encode values back, and the two Generieren
 * methods reset the block before calling the matching copy. Per-item work in the read and copy
 * methods runs inside empty catch blocks, so one bad item is skipped and the rest continue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.Trovis5573_1_TV4;
using IXRIRIO.TurboDataSet;
using System.Xml;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.RENVOTIXAnbindung_300
{
    /// <summary>
    /// Holds no state apart from the static lookup arrays near the end; every method receives the
    /// tree, the image and the SPP table as arguments. Reglerabbild is a struct, but its byte array
    /// is a reference, so writes made through the by-value Regler parameter reach the caller's
    /// image, provided it was built with its constructor so the arrays exist.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Standard RENVOTIX Anbindung
        /// </summary>
        /// <param name="a_data">Current Database</param>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Values are decoded before visibility is applied; both steps return at once when
            // currentMainTable.sdcCurrentProtocolIndex is -1, so without a protocol the tree is
            // not changed.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            // Unlike the value pass, the lock pass lets exceptions from its first two sections
            // propagate to the caller.
            VerriegelungenAuslesen(a_data, Regler);
        }

        /// <summary>
        /// Builds a fresh image from the tree: reset, write parameter 130 at a position found in an
        /// XML description file, then encode every mapped parameter. The XML step has no catch, so
        /// a missing file, Topic node or ID 130 element throws out of this method before any
        /// parameter is copied.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Every byte that is not written later keeps 0xFF.
            int i = 0;
            //Datenträgerabbild löschen
            for (i = 0; i < 4096; i++)
                Regler.aDatentraegerabbild[i] = 0xff;
            
            // Bytes 4 to 24 and 323 to 328 start at zero instead; AltesReglerAbbildGenerieren's
            // copy sets bits in the flag bytes starting at offsets 4, 7, 10 up to 22 and 323 only
            // by OR, and an OR into 0xFF would leave every bit set.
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
            // Only the first SDC protocol table of the first item's database supplies the
            // communication parameters used below.
            IBaseSdcTable sdcTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            // DatabaseFilename is used as given; when it is absent, DatabaseFile with .xml
            // appended is used, so DatabaseFile abc gives abc.xml.
            string strFile = sdcTable.getCommunicationParameterValue("DatabaseFilename");
            if (strFile == null)
                strFile = sdcTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string topic = sdcTable.getCommunicationParameterValue("Topic");
            XmlDocument xDoc = new XmlDocument();
            // The file is looked up one directory above ModuleDirectory by joining the strings
            // with a backslash.
            xDoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory") + @"\..\" + strFile);
            XmlElement root = xDoc.DocumentElement;
            // Selects the Geraeteliste whose Topic child equals the Topic parameter and reads its
            // Tabelle child, whose inner text is then used as an element name in the next query.
            XmlNode xnode = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", topic)).SelectSingleNode("./Tabelle");
            // Within elements of that name, the one with ID 130 supplies the byte offset in its
            // Position child; int.Parse throws if the text is not a plain integer.
            int pos = int.Parse(root.SelectSingleNode(string.Format("descendant::{0}[ID='130']", xnode.InnerXml)).SelectSingleNode("./Position").InnerXml);
            // Parameter 130's value is stored as an unsigned 16-bit word in BitConverter's machine
            // byte order, two bytes at pos; Convert.ToUInt16 throws for values below 0 or above
            // 65535.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue)), 0, Regler.aDatentraegerabbild, pos, 2);

            // Runs after the reset and the word above, so a tree item mapped to the same bytes
            // overwrites them.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }
        /// <summary>
        /// Same reset as ReglerAbbildGenerieren, but the image is filled from an older parameter
        /// list with string SDC keys and without the XML lookup; liEditierteWerteLautDatei lists
        /// the IDs that get a second write pass.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei,RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;
            //Datenträgerabbild löschen
            for (i = 0; i < 4096; i++)
                Regler.aDatentraegerabbild[i] = 0xff;

            // Zeroed for the same reason as in ReglerAbbildGenerieren:
            // ParameterWerteInAltesReglerabbildKopieren only ORs bits into these flag bytes.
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
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Decodes the image into each parameter's Value string. The SDC index comes from
        /// communicationItem or, in Convert mode when there is none, from the convertParameters
        /// map; it selects the DB_ENTRY whose nPos, strType and strSubType drive the switch below.
        /// Items that are not IBaseParameter, have no index, or throw during lookup or parsing keep
        /// their old Value.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int nSDCParam = -1;
            CBaseDatabase database = (CBaseDatabase)(a_data[0].database);
            Dictionary<int, string> dicConvert = null;
            // Without an active protocol the image counts as not loaded and nothing is read.
            if (database.currentMainTable.sdcCurrentProtocolIndex == -1) //kein Reglers Kontakt
                return;
            IDictionary<int, IBaseParameter> parameters = database.versionTableInternal.currentParameterTable.parameters;
            // The action is read once before the loop and only decides whether the convert map is
            // used.
            TTV4Action action = ((IOperatingMode)(database.getAdditionalValue("OperatingMode"))).getAction();

            if (parameters != null)
            {
                if (action == TTV4Action.Convert)
                {
                    // The convert map is shared through AppDomain data under the key
                    // convertParameters; data of another type yields null through as and disables
                    // the fallback.
                    dicConvert = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int ID = (a_data[i] as IBaseParameter).id;
                        // Convert.ToInt32 on a non-numeric communicationItem throws, and the empty
                        // catch then skips this item.
                        nSDCParam = ((a_data[i] as IBaseParameter).communicationItem != null) ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;
                        if (nSDCParam == -1)
                        {
                            // The fallback applies only in Convert mode; map values are SDC index
                            // strings, and a null value counts as no mapping.
                            if (dicConvert != null)
                            {
                                if (dicConvert.ContainsKey(ID) && dicConvert[ID] != null)
                                {
                                    nSDCParam = Convert.ToInt32(dicConvert[ID]);
                                }
                            }
                        }
                        // With no index from either source the item is not part of the image and
                        // is left alone.
                        if (nSDCParam == -1 && a_data[i].communicationItem == null)
                            continue;

                        DB_ENTRY stLocalData = new DB_ENTRY();
                        if (nSDCParam != -1)
                        {
                            // Items with an index go through Utility.GetXMLData; the local
                            // GetXMLData handles the remaining case where only communicationItem
                            // is set.
                            stLocalData = Utility.GetXMLData(nSDCParam, dbSPPTabelle);
                        }
                        else
                        {
                            stLocalData = GetXMLData(a_data[i], dbSPPTabelle);
                        }
                        // strType holds the DataType as an integer string; int.Parse throws on
                        // anything else and the item is skipped.
                        DataType nDatentyp = (DataType)(int.Parse(stLocalData.strType));
                        int nStrLen = 0;
                        int nPos = 0;
                        int nBit = 0;
                        int nBitPos = 0;
                        int nTagWert = 0;
                        int nABZ = 0;
                        double dWert=0;
                        // nATZ keeps 99999 unless the type is ErrMsgCodeFrom2Reg, where the
                        // subtype supplies the companion word's offset.
                        int nATZ=99999;
                        // strSubType is read by type: a byte count for ByteArray and Text, a
                        // selector for ByteWMZ1ModeOrTariff, a bit,offset pair for
                        // ErrMsgCodeFrom2Reg, and a bit number for every other type. Example:
                        // 3,200 gives nPos 3, nBit 8 and nATZ 200; 9 gives nPos 9 and nBit 512. An
                        // empty subtype leaves all of them at their defaults.
                        if (stLocalData.strSubType != "")
                            if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                            {
                                nStrLen = int.Parse(stLocalData.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nABZ = int.Parse(stLocalData.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nBitPos = stLocalData.strSubType.IndexOf(',');
                                nATZ = int.Parse(stLocalData.strSubType.Substring(nBitPos + 1));
                                nPos = int.Parse(stLocalData.strSubType.Substring(0, nBitPos));
                                nBit = (1 << nPos);
                            }
                            else
                            {
                                nPos = int.Parse(stLocalData.strSubType);
                                nBit = (1 << nPos);
                            }
                        switch (nDatentyp)
                        {
                            case DataType.Byte: 
                            case DataType.ByteNoOffset:  
                                {
                                    // Byte and ByteNoOffset both return the raw byte, 0 to 255,
                                    // with no offset applied.
                                    int nTmp = Regler.aDatentraegerabbild[stLocalData.nPos];
                                    a_data[i].Value = nTmp.ToString();
                                }
                                break;
                            case DataType.BitsInByte:
                                {
                                    // Reads a 16-bit word at nPos so bit numbers 8 to 15 reach the
                                    // second byte; the result is 0 or 1. Example: bit 9 with bytes
                                    // 0x00 0x02 gives 0x0200 and 512, shifted right by 9 gives 1.
                                    nTagWert = (((BitConverter.ToInt16(Regler.aDatentraegerabbild, stLocalData.nPos)) & nBit) >> nPos);
                                    a_data[i].Value = nTagWert.ToString();
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg: 
                                {
                                    // Three states come from two bits with the same bit number: a
                                    // cleared bit in the companion word at nATZ gives 2, otherwise
                                    // the bit in the main word gives 0 or 1. The copy methods
                                    // write the inverse: 2 clears both bits, 1 sets both, 0 clears
                                    // the main bit and sets the companion bit.
                                    nTagWert = 0;                                    
                                    int nINStmp=(((BitConverter.ToInt16(Regler.aDatentraegerabbild, stLocalData.nPos)) & nBit) >> nPos);
                                    if ((((BitConverter.ToInt16(Regler.aDatentraegerabbild, nATZ)) & nBit) >> nPos) == 0)  //Tagdatum 
                                        nTagWert = 2;
                                    else
                                        nTagWert = nINStmp;
                                        // Runs after both branches of the if above, not only after
                                        // the else.
                                        a_data[i].Value = nTagWert.ToString();
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Selector 1 yields the low seven bits, 0 to 127; any other
                                // selector yields bit 7 as 0 or 128, not as 0 or 1, and the copy
                                // methods take the same 0 or 128 back.
                                if (nABZ == 1)
                                    a_data[i].Value= ( Regler.aDatentraegerabbild[stLocalData.nPos] & 0x7f).ToString();
                                else
                                    a_data[i].Value= ( Regler.aDatentraegerabbild[stLocalData.nPos] & 0x80).ToString();
                                    break;
                            case DataType.Int16Intel: 
                            case DataType.Int16IntelMDBReg: 
                                {
                                    // Unsigned, so 0 to 65535; bytes 0x34 0x12 give 4660 on a
                                    // little-endian machine.
                                    UInt16 nTmp2 = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stLocalData.nPos);
                                    a_data[i].Value = nTmp2.ToString();
                                }
                                break;
                            case DataType.ByteTemp: 
                                {
                                    int nTmp =  Regler.aDatentraegerabbild[stLocalData.nPos];
                                    // Raw bytes 0 to 234 map to -30 to 204 by subtracting 30; raw
                                    // 235 to 255 subtract 285 and give -50 to -30. Example: raw 20
                                    // gives -10, raw 240 gives -45.
                                    int nTRtmp = (nTmp >= 0 && nTmp <= 234 ? nTmp - 30 : nTmp - 285);
                                    a_data[i].Value =  nTRtmp.ToString();
                                }
                                break;
                            case DataType.ByteRoomRef: //4:
                                {
                                    // Stored in half steps, so raw 41 gives 20.5; the string uses
                                    // the current culture's decimal separator.
                                    dWert = (Regler.aDatentraegerabbild[stLocalData.nPos] / 2.0);
                                    a_data[i].Value = dWert.ToString();
                                }
                                break;
                            case DataType.DayOfYear: //10:
                                {
                                    //Datum einlesen (entspricht WORD im Abbild + 100*WORD im Abbild)
                                    int nTmpWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stLocalData.nPos));
                                    string strDatumTmp = "";
                                    // The high byte is the month and the low byte the day;
                                    // SetDayOfYear turns them into a day number within the current
                                    // year, so month 3 day 5 gives 64, or 65 in a leap year.
                                    SetDayOfYear(nTmpWert >> 8 & 0xFF, nTmpWert & 0xFF, ref strDatumTmp);
				    a_data[i].Value = strDatumTmp;
                                }
                                break;
                            case DataType.Text: 
                                {
                                    // Reads exactly nStrLen bytes as ASCII and trims NUL
                                    // characters from both ends, so a zero-padded field returns
                                    // only its text.
                                    string strData1 = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stLocalData.nPos, nStrLen).Trim('\0');
                                    a_data[i].Value = strData1;
                                }
                                break;
                            case DataType.ByteArray: 
                                {
                                    // Each byte becomes two uppercase hex digits from HEX_TABLE,
                                    // high nibble first: 0x3C gives 3C.
                                    StringBuilder sbHex = new StringBuilder(nStrLen * 2);
                                    for (int j = 0; j < nStrLen; j++)
                                    {
                                        byte imageByte = Regler.aDatentraegerabbild[j+stLocalData.nPos];
                                        sbHex.Append(HEX_TABLE[imageByte >> 4]);
                                        sbHex.Append(HEX_TABLE[imageByte & 0x0F]);
                                    }
                                    a_data[i].Value = sbHex.ToString();
                                }
                                break;
                            // These types have no decoding here; their items keep their existing
                            // Value.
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
                            case DataType.TypeUnknown:
                                    break;                    
                        }
                    }
                }
                catch
                {
                }
            }
        }        

        /// <summary>
        /// Encodes tree values into the image, the inverse of ParameterWerteAuslesen, with extra
        /// rules for SDC indices shared by several tree items. For an index in
        /// aDoppelteSDCEintraegeMitAndererRange, the first flagged item is only remembered; a later
        /// item with that index is written and may first take over the remembered item's value. A
        /// conversion error for one item is swallowed and leaves its bytes as they were.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            IBaseParameter paramToBeCopied;
            // One row per entry of aDoppelteSDCEintraegeMitAndererRange: column 0 becomes 1 once
            // an item with that index was seen, column 1 holds that first item's position in
            // a_data.
            int[,] nDoppelteSDCEintraegeMitAndererRange = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];//0: nicht da schon mal getroffen; 1.Schneiderdurchlauf:Position des ersten Paras

            TTV4Action action = ((IOperatingMode)(a_data[0].database.getAdditionalValue("OperatingMode"))).getAction();
            // Without an active protocol nothing is written, so the image keeps whatever the
            // caller put there.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1) //kein Reglers Kontakt
                return;
            for (int i = 0; i < a_data.Count; i++)
            {
                
                try
                {
                    // Only parameters with a communicationItem take part, and here the index comes
                    // from it alone, with no convert fallback.
                    if ((a_data[i] is IBaseParameter) && a_data[i].communicationItem != null)
                    {
                        DB_ENTRY stLocalData = new DB_ENTRY();
                        stLocalData = GetXMLData(a_data[i], dbSPPTabelle);

                        // int.Parse throws for a non-numeric communicationItem, which skips the
                        // item.
                        int nSDCParam = int.Parse(a_data[i].communicationItem);
                        DataType nDatentyp = (DataType)(int.Parse(stLocalData.strType));
                        int nStrLen = 0;
                        int nPos = 0;
                        int nBit = 0;
                        int nBitPos = 0;
                        int nABZ = 0;
                        int nATZ = 99999;
		    
                        // Same subtype decoding as in ParameterWerteAuslesen: byte count,
                        // selector, bit,offset pair or bit number.
                        if (stLocalData.strSubType != "")
                            if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                            {
                                nStrLen = int.Parse(stLocalData.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nABZ = int.Parse(stLocalData.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nBitPos = stLocalData.strSubType.IndexOf(',');
                                nATZ = int.Parse(stLocalData.strSubType.Substring(nBitPos + 1));
                                nPos = int.Parse(stLocalData.strSubType.Substring(0, nBitPos));
                                nBit = (1 << nPos);
                            }
                            else
                            {
                                nPos = int.Parse(stLocalData.strSubType);
                                nBit = (1 << nPos);
                            }
                        // Writing is the default; only the duplicate rule below can hold it back.
                        Boolean bDoppelterParameterZuBehandeln = true;
                        paramToBeCopied = a_data[i] as IBaseParameter;
                        Byte nTmpByte = 0;
                        // The duplicate rule applies only to items flagged FlagHide or
                        // FlagVisible; other items are written at once even if their index is
                        // listed.
                        if ((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide ||
                            (a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                        {
                            for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                            { //Doppelte SPP individuell behandeln
                                if (nSDCParam == aDoppelteSDCEintraegeMitAndererRange[j])
                                {
                                    bDoppelterParameterZuBehandeln = false;
                                    // First hit for this index: remember the item and do not write
                                    // it, so the later duplicate decides the bytes.
                                    if (nDoppelteSDCEintraegeMitAndererRange[j, 0] == 0)
                                    {
                                        nDoppelteSDCEintraegeMitAndererRange[j, 0] = 1;
                                        nDoppelteSDCEintraegeMitAndererRange[j, 1] = i;
                                    }
                                    else
                                    {
                                        // Second or later hit: written. If its intValue differs
                                        // from the remembered item's, an item still at its default
                                        // adopts the remembered value unless the index is also in
                                        // aDoppelteSDCEintraegeOhneAndererRange; Convert.ToInt32
                                        // on a non-numeric defaultValue throws and skips the item.
                                        bDoppelterParameterZuBehandeln = true;  //schreiben
                                        if (a_data[i].intValue != a_data[nDoppelteSDCEintraegeMitAndererRange[j, 1]].intValue)
                                        { //1.:nicht Sonder&uuml;bernehmen 2.:nicht &uuml;bernehmen  3.: &uuml;bernehmen
                                            if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                            {
                                                if (!(aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSDCParam)))
                                                    a_data[i].intValue = a_data[nDoppelteSDCEintraegeMitAndererRange[j, 1]].intValue;
                                            }
                                            else
                                            {
                                                if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSDCParam))
                                                {
                                                    if ((a_data[nDoppelteSDCEintraegeMitAndererRange[j, 1]].parameterFlags & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible)
                                                        a_data[nDoppelteSDCEintraegeMitAndererRange[j, 1]].Value = a_data[i].Value;
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
						nTmpByte = 0;
                        if (bDoppelterParameterZuBehandeln) //unterscheiden zwischen Kopien aus Tabelle und manuellen Kopien
                        {
                            // For indices in either duplicate list, the value may come from
                            // another tree item: among parameters with the same communicationItem
                            // whose Value differs from this item's, the first with any flag other
                            // than FlagHide becomes the source. If none qualifies, First throws
                            // and the inner catch keeps the current item as source.
                            if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(nSDCParam) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSDCParam))
                            {
                                var b = a_data.Where(c => (c is IBaseParameter && (c as IBaseParameter).communicationItem == paramToBeCopied.communicationItem));
                                if (b.Count() > 1)
                                {
                                    var differs = b.Where(x => x.Value != paramToBeCopied.Value);
                                    if (differs.Count() > 0)
                                    {
                                        var sdcParams = differs.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
                                        int numSDCParams = sdcParams.Count();
                                        try
                                        {
                                            paramToBeCopied = sdcParams.First() as IBaseParameter;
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
                                        // Values 0 to 255 are stored directly; anything else
                                        // throws OverflowException and is handled below.
                                        nTmpByte = Convert.ToByte(paramToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = nTmpByte;
                                    }
                                    catch (OverflowException)
                                    {
                                        // nTmpByte is still 0 here, so an out-of-range value is
                                        // written as 0 unless this case applies: in LoadFile mode,
                                        // parameter id 6 above 255 is split, the low byte going
                                        // into the image and the higher part into the intValue of
                                        // the tree item with id 8. Examples: 300 gives 44 and 1;
                                        // 5000 gives 136 and 1.
                                        if (action == TTV4Action.LoadFile  && paramToBeCopied.id == 6)
                                        {
                                            if (paramToBeCopied.intValue > 255)
                                            {
                                                int nHigher = 0;
                                                // From 4096 upward the high part starts at bit 12
                                                // instead of 8.
                                                if (paramToBeCopied.intValue >= 4096)
                                                {
                                                    nTmpByte = Convert.ToByte(paramToBeCopied.intValue & (255));
                                                    nHigher = (paramToBeCopied.intValue & ~4095) >> 12;
                                                }
                                                else
                                                {
                                                    nTmpByte = Convert.ToByte(paramToBeCopied.intValue & (255));
                                                    nHigher = (paramToBeCopied.intValue & ~255) >> 8;
                                                }
                                                // Only the first item with id 8 is changed; if there
                                                // is none, the higher part is not stored anywhere.
                                                var w = a_data.Where(c => (c is IBaseParameter && (c as IBaseParameter).id == 8));
                                                if (w.Count() > 0)
                                                    w.First().intValue = nHigher;
                                            }
                                        }
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = nTmpByte;

                                    }
                                    break;
                                
                                case DataType.BitsInByte:                                     
                                    // Bit numbers above 7 are handled as a little-endian 16-bit
                                    // word over nPos and nPos+1, so the other bits of both bytes
                                    // are kept. Example: bit 10 clears mask 0x0400 and ORs the
                                    // value shifted by 10, which changes only byte nPos+1. The
                                    // value is expected to be 0 or 1.
                                    if (nPos > 7)
                                    {
                                        int n16BitWert = 0;
                                        nTmpByte = Convert.ToByte(paramToBeCopied.intValue);
                                        n16BitWert = Regler.aDatentraegerabbild[stLocalData.nPos];
                                        n16BitWert += (Regler.aDatentraegerabbild[stLocalData.nPos + 1]) << 8;
                                        n16BitWert &= ~nBit;
                                        n16BitWert |= (nTmpByte <<  nPos);
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(n16BitWert);
                                        Regler.aDatentraegerabbild[stLocalData.nPos + 1] = (byte)(n16BitWert >> 8);
                                    }
                                    else
                                    {
                                        // The bit is cleared first so that writing 0 resets it;
                                        // the new value is then ORed in at the bit position.
                                        Regler.aDatentraegerabbild[stLocalData.nPos] =(byte)( Regler.aDatentraegerabbild[stLocalData.nPos] & ~nBit);
                                        nTmpByte = Convert.ToByte(paramToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] | (nTmpByte <<  nPos));
                                    }
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg: 
                                	// The chosen value becomes a bit pair: 2 clears both bits, 1
                                	// sets both, 0 clears the main bit and sets the companion bit
                                	// at nATZ, which ParameterWerteAuslesen reads back as 2, 1 and
                                	// 0. Any other value leaves both at 0, which reads back as 2;
                                	// Convert.ToByte throws above 255.
                                	int nTagWert = 0;
                                    int nTmpVarbits = 0;
                                    
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 2) //Tag wird ausgewählt
                                    {
                                        nTagWert = 0; // Bit f&uuml;r Tag setzen
                                        nTmpVarbits = 0; // Bit der VAR-Kontrolle zur&uuml;cksetzen
                                    }
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 1) //Schneider wird ausgew&auml;hlt
                                    {
                                        nTagWert = 1;
                                        nTmpVarbits = 1; 
                                    }
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 0) //Schneider wird abgew&auml;hlt
                                    {
                                        nTagWert = 0;
                                        nTmpVarbits = 1;
                                    }
                                    // Both words use the same bit number, so one mask, nBit,
                                    // clears the bit at nPos and at nATZ before the new bits go
                                    // in. With an empty subtype nATZ stays 99999, the index lies
                                    // outside the 4096 bytes, and the item is skipped.
                                    if (nPos > 7)
                                    {
                                        int n16BitWert = 0;
                                        n16BitWert = Regler.aDatentraegerabbild[stLocalData.nPos];
                                        n16BitWert += (Regler.aDatentraegerabbild[stLocalData.nPos + 1]) << 8;
                                        int n16BitWert2 = 0;
                                        n16BitWert2 = Regler.aDatentraegerabbild[nATZ];
                                        n16BitWert2 += (Regler.aDatentraegerabbild[nATZ + 1]) << 8; //TagVar-Kontrolle
                                        n16BitWert &= ~nBit;
                                        n16BitWert2 &= ~nBit;
                                        n16BitWert |= (nTagWert <<  nPos);
                                        n16BitWert2 |= (nTmpVarbits <<  nPos);
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(n16BitWert);
                                        Regler.aDatentraegerabbild[stLocalData.nPos + 1] = (byte)(n16BitWert >> 8);
                                        Regler.aDatentraegerabbild[nATZ] = (byte)(n16BitWert2);
                                        Regler.aDatentraegerabbild[nATZ + 1] = (byte)(n16BitWert2 >> 8);

                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] & ~nBit);
                                        Regler.aDatentraegerabbild[nATZ] = (byte)(Regler.aDatentraegerabbild[nATZ] & ~nBit);
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] | (nTagWert <<  nPos));
                                        Regler.aDatentraegerabbild[nATZ] = (byte)(Regler.aDatentraegerabbild[nATZ] | (nTmpVarbits <<  nPos));
                                    }
                                    
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff: 
                                    // Selector 1 replaces the low seven bits and keeps bit 7; any
                                    // other selector keeps the low seven bits and ORs the value
                                    // in, which should be 0 or 128 as ParameterWerteAuslesen
                                    // returns it.
                                    if (nABZ == 1)
                                    {
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] & 0x80);
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] | Convert.ToByte(paramToBeCopied.intValue));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] & 0x7f);
                                        Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] | Convert.ToByte(paramToBeCopied.intValue));
                                    }
                                    break;
                                
                                case DataType.Int16Intel: 
                                case DataType.Int16IntelMDBReg:
                                    // Negative values or values above 65535 throw
                                    // OverflowException, and the two bytes stay unchanged.
                                    UInt16 n16Tmp = Convert.ToUInt16(paramToBeCopied.intValue);
                                    Array.Copy(BitConverter.GetBytes(n16Tmp), 0, Regler.aDatentraegerabbild, stLocalData.nPos, 2);
                                    break;
                                
                                case DataType.ByteTemp: 
                                    // Inverse of the read mapping: -30 to 204 add 30 and give 0 to
                                    // 234, other values add 285, so -45 gives 240. A result
                                    // outside 0 to 255 makes Convert.ToByte throw and the byte is
                                    // not written.
                                    int nTRtmp =  Convert.ToInt16(paramToBeCopied.intValue);
                                    int nVal = (nTRtmp >= -30 && nTRtmp <= 204 ? nTRtmp + 30 : nTRtmp + 285); //(-30 .. +290)
                                    Regler.aDatentraegerabbild[stLocalData.nPos] =  Convert.ToByte(nVal);
                                    break;
                                case DataType.ByteRoomRef:
                                    // Doubles the value and truncates toward zero: 20.5 and 20.7
                                    // both give 41; results outside 0 to 255 throw.
                                    int nRohwert = (int)(paramToBeCopied.doubleValue * 2);
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = Convert.ToByte(nRohwert);
                                    break;
                                case DataType.DayOfYear:
                                    {
                                        // GetDate turns the day-number string into month in the
                                        // high byte and day in the low byte; only the low two
                                        // bytes of the int are copied, so 64 becomes 773 (0x0305),
                                        // stored as 05 03 on a little-endian machine.
                                        int nDatumint = GetDate(paramToBeCopied.Value);
                                        Array.Copy(BitConverter.GetBytes(nDatumint), 0, Regler.aDatentraegerabbild, stLocalData.nPos, 2);
                                        break;
                                    }
                                case DataType.Text: 
                                    // Writes exactly nStrLen bytes: longer text is cut and shorter
                                    // text is padded with zero bytes; ASCII encoding turns
                                    // non-ASCII characters into question marks.
                                    byte[] bstrTemp = System.Text.Encoding.ASCII.GetBytes(paramToBeCopied.Value);
                                    for (int j = 0; j < nStrLen; j++)
                                    {
                                        Regler.aDatentraegerabbild[stLocalData.nPos + j] = (j < bstrTemp.Length) ? bstrTemp[j] : (byte)(0);
                                    }
                                    break;
                                case DataType.ByteArray: 
                                    // The hex string is right-padded with 0 to two characters per
                                    // byte and parsed pair by pair, so ABC with nStrLen 2 gives
                                    // 0xAB and 0xC0. Characters beyond nStrLen bytes are ignored,
                                    // and a non-hex pair throws after the earlier bytes were
                                    // already written.
                                    int nOriginalLength = paramToBeCopied.Value.Length; 
                                    string strHelp = paramToBeCopied.Value;
                                    for (int j = nOriginalLength; j < nStrLen * 2; j++)
                                    {
                                        strHelp += "0";
                                    }
                                    for (int j = 0; j < nStrLen; j++)
                                    {
                                        Regler.aDatentraegerabbild[stLocalData.nPos + j] = Convert.ToByte(strHelp.Substring(j * 2, 2), 16);
                                    }
                                    break;
                                // No encoding for these types; their bytes keep whatever the image
                                // held.
                                case DataType.Int16IntelElement:
                                case DataType.Int16IntelMDBSollIst: 
                                case DataType.ArrayOf12Bytes: 
                                case DataType.CoilByte: 
                                case DataType.Int16IntelMDBRegArray: 
                                case DataType.ByteWMZAllBits: 
                                case DataType.TypeUnknown: 
                                    break;    

                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Fills the image from an old-format list in two passes. Each entry's value is read from
        /// the current parameter table by its Id and reduced to an integer string; Ids in fixed
        /// bands become single bits in the flag bytes, and other entries are encoded through their
        /// SPP row when it allows offline read or write. Entries listed in
        /// liEditierteWerteLautDatei are written again in a second pass that also resolves
        /// communicationItems of the form &amp;id.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liNichtILenEintraege = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liEintraegeZuSchreiben = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            for (int i = 0; i < Olda_data.Count; i++)
            {
                    try
                    {
                        // The Id must parse as an integer and exist in the current parameter
                        // table; otherwise the catch skips the entry.
                        string sWert = a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)].Value;
                        string sWertOriginal = sWert;
                        // Decimal strings are cut to their integer part, except that a fraction
                        // starting with .999 rounds up: 4.999 gives 5, 4.5 gives 4. The unreduced
                        // string is kept for ByteRoomRef and Text, which need the full value.
                        if (sWert.Contains("."))
                        {
                            if (sWert.Contains(".999"))
                            {
                                sWert = (int.Parse(sWert.Substring(0, sWert.IndexOf("."))) + 1).ToString();
                            }
                            else
                            {
                                sWert = sWert.Substring(0, sWert.IndexOf("."));
                            }
                        }
                        int nIL=int.Parse(Olda_data[i].Id);
                        
                        // Ids listed in lisInKonsistenteFlagVar are skipped entirely: they are
                        // neither written here nor queued for the second pass.
                        if (!lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                        {
                            // Ids 301 to 323 become bits of bytes 4 to 6: diff is Id minus 300,
                            // the byte is 4 plus diff / 8 and the bit is diff % 8. Example: Id 310
                            // gives diff 10, byte 5, bit 2. The bit is only ORed in, so a value of
                            // 0 depends on the zeroed flag bytes.
                            if (nIL > 300 && nIL < 324)
                            {
                                int nDiff = nIL - 300;
                                int nPosOffsetByte = 4 + (nDiff / 8);
                                int nPosOffsetBit = nDiff % 8;
                                Regler.aDatentraegerabbild[nPosOffsetByte] |= (byte)(int.Parse(sWert) << nPosOffsetBit);
                                continue;
                            }
                            // The same scheme holds for the other bands: 401 to 423 use bytes 7 to
                            // 9, 601 to 623 bytes 10 to 12, 701 to 723 bytes 13 to 15, 801 to 823
                            // bytes 16 to 18, 901 to 923 bytes 19 to 21, 1001 to 1023 bytes 22 to
                            // 24, and 2413 to 2435 bytes 323 to 325.
                            if (nIL > 400 && nIL < 424)
                            {
                                int nDiff = nIL - 400;
                                int nPosOffsetByte = 7 + (nDiff / 8);
                                int nPosOffsetBit = nDiff % 8;
                                Regler.aDatentraegerabbild[nPosOffsetByte] |= (byte)(int.Parse(sWert) << nPosOffsetBit);
                                continue;
                            }
                            if (nIL > 2300 && nIL < 2324)
                            {
                                int nDiff = nIL - 500;
                                int nPosOffsetByte = 25 + (nDiff / 8);
                                int nPosOffsetBit = nDiff % 8;
                                Regler.aDatentraegerabbild[nPosOffsetByte] &= (byte)~(1 << nPosOffsetBit);
                                Regler.aDatentraegerabbild[nPosOffsetByte] |= (byte)(int.Parse(sWert) << nPosOffsetBit);
                                continue;
                            }
                            if (nIL > 600 && nIL < 624)
                            {
                                int nDiff = nIL - 600;
                                int nPosOffsetByte = 10 + (nDiff / 8);
                                int nPosOffsetBit = nDiff % 8;
                                Regler.aDatentraegerabbild[nPosOffsetByte] |= (byte)(int.Parse(sWert) << nPosOffsetBit);
                                continue;
                            }
                            if (nIL > 700 && nIL < 724)
                            {
                                int nDiff = nIL - 700;
                                int nPosOffsetByte = 13 + (nDiff / 8);
                                int nPosOffsetBit = nDiff % 8;
                                Regler.aDatentraegerabbild[nPosOffsetByte] |= (byte)(int.Parse(sWert) << nPosOffsetBit);
                                continue;
                            }
                            if (nIL > 800 && nIL < 824)
                            {
                                int nDiff = nIL - 800;
                                int nPosOffsetByte = 16 + (nDiff / 8);
                                int nPosOffsetBit = nDiff % 8;
                                Regler.aDatentraegerabbild[nPosOffsetByte] |= (byte)(int.Parse(sWert) << nPosOffsetBit);
                                continue;
                            }
                            if (nIL > 900 && nIL < 924)
                            {
                                int nDiff = nIL - 900;
                                int nPosOffsetByte = 19 + (nDiff / 8);
                                int nPosOffsetBit = nDiff % 8;
                                Regler.aDatentraegerabbild[nPosOffsetByte] |= (byte)(int.Parse(sWert) << nPosOffsetBit);
                                continue;
                            }
                            if (nIL > 1000 && nIL < 1024)
                            {
                                int nDiff = nIL - 1000;
                                int nPosOffsetByte = 22 + (nDiff / 8);
                                int nPosOffsetBit = nDiff % 8;
                                Regler.aDatentraegerabbild[nPosOffsetByte] |= (byte)(int.Parse(sWert) << nPosOffsetBit);
                                continue;
                            }
                            if (nIL > 2412 && nIL < 2436)
                            {
                                int nDiff = nIL - 2412;
                                int nPosOffsetByte = 323 + (nDiff / 8);
                                int nPosOffsetBit = nDiff % 8;
                                Regler.aDatentraegerabbild[nPosOffsetByte] |= (byte)(int.Parse(sWert) << nPosOffsetBit);
                                continue;
                            }
                            else
                            {
                                // Edited Ids are queued before the table check, so they reach the
                                // second pass even when their communicationItem is not a table
                                // key, such as an &id reference.
                                if (liEditierteWerteLautDatei.Contains(nIL.ToString()))
                                    liEintraegeZuSchreiben.Add(Olda_data[i]);
                                if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem)) //ist in der Liste
                                {
                                    DB_ENTRY stLocalData = dbSPPTabelle[Olda_data[i].communicationItem];
                                    // Entries whose SPP row allows neither offline read nor
                                    // offline write are left out of the image in this pass.
                                    if (stLocalData.bOfflineWrite || stLocalData.bOfflineRead)
                                    {
                                        string schl = Olda_data[i].communicationItem;
                                        DB_ENTRY stLocalData2 = dbSPPTabelle[schl];

                                        // ByteRoomRef and Text get the original string, because
                                        // the integer reduction would drop the half step or change
                                        // the text.
                                        InsertItemToOldAbbild((DataType)(int.Parse(stLocalData2.strType)), ((DataType)(int.Parse(stLocalData2.strType)) == DataType.ByteRoomRef || (DataType)(int.Parse(stLocalData2.strType)) == DataType.Text) ? sWertOriginal : sWert, stLocalData2, Regler, Olda_data[i]);
                                    }
                                }
                                else //nicht in der Liste enthalten
                                {
                                    liNichtILenEintraege.Add(Olda_data[i]);
                                }
                            }
                        }
                    }
                    catch { }
            }

            // Builds &-prefixed forms of lisKonsistenteFlagVar, so 10 becomes &10; edited entries
            // whose communicationItem equals one of these are skipped in the second pass.
            List<string> ConsitentList = new List<string>();
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                ConsitentList.Add("&" + lisKonsistenteFlagVar[i]);
            }

            // Second pass over the edited entries. It runs after every first-pass write, so an
            // edited value wins over any earlier write to the same bytes; here only
            // offline-writable rows are written, while the first pass also accepted
            // offline-readable ones.
            for (int i = 0; i < liEintraegeZuSchreiben.Count; i++)
            {
                try
                {
                if (ConsitentList.Contains(liEintraegeZuSchreiben[i].communicationItem))
                    continue;
                // The value is read and reduced again exactly as in the first pass.
                string sWert = a_data[0].database.currentParameterTable.parameters[int.Parse(liEintraegeZuSchreiben[i].Id)].Value;
                string sWertOriginal = sWert;
                if (sWert.Contains("."))
                {
                    if (sWert.Contains(".999"))
                    {
                        sWert = (int.Parse(sWert.Substring(0, sWert.IndexOf("."))) + 1).ToString();
                    }
                    else
                    {
                        sWert = sWert.Substring(0, sWert.IndexOf("."));
                    }
                }
                if (dbSPPTabelle.ContainsKey(liEintraegeZuSchreiben[i].communicationItem)) //ist in der Liste
                {
                    if (dbSPPTabelle[liEintraegeZuSchreiben[i].communicationItem].bOfflineWrite)
                    {
                        string schl = liEintraegeZuSchreiben[i].communicationItem;
                        DB_ENTRY stLocalData2 = dbSPPTabelle[schl];
                        InsertItemToOldAbbild((DataType)(int.Parse(stLocalData2.strType)), ((DataType)(int.Parse(stLocalData2.strType)) == DataType.ByteRoomRef || (DataType)(int.Parse(stLocalData2.strType)) == DataType.Text) ? sWertOriginal : sWert, stLocalData2, Regler, liEintraegeZuSchreiben[i]);
                    }
                }
                else //nicht in der Liste enthalten
                {
                    // A communicationItem that is not a table key is treated as a reference: with
                    // & removed it names the Id of another old entry whose communicationItem gives
                    // the position. Example: &12 finds the entry with Id 12, and this entry's
                    // value is written at that entry's position if its row is offline-writable;
                    // the search stops at the first matching Id.
                    string strIDausSDC = liEintraegeZuSchreiben[i].communicationItem.Replace("&", "");
                    //Hier wird nach der nIL im View-Datei gesucht
                    for (int j = 0; j < Olda_data.Count; j++)
                    {
                        if (Olda_data[j].Id == strIDausSDC)
                        {
                            string schl3 = Olda_data[j].communicationItem;
                            if (!dbSPPTabelle.ContainsKey(schl3))
                                break;
                            else
                            {
                                DB_ENTRY stLocalData3 = dbSPPTabelle[schl3];
                                if (!(stLocalData3.bOfflineWrite))
                                    break;
                                InsertItemToOldAbbild((DataType)(int.Parse(stLocalData3.strType)), ((DataType)(int.Parse(stLocalData3.strType)) == DataType.ByteRoomRef || (DataType)(int.Parse(stLocalData3.strType)) == DataType.Text) ? sWertOriginal : sWert, stLocalData3, Regler, liEintraegeZuSchreiben[i]);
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
        /// Encodes one string value from the old list at dbEntry's position, following the type
        /// rules of the tree copy but parsing text instead of reading intValue. Any parse or range
        /// error throws to the caller's catch, which skips the entry.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, RENVOTIXAnbindung.Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {

            Byte bTempByte = 0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    //Ist der Practise or SDCEintrag in hex oder in normaler Zahlendarstellung?
                    if (sValue.IndexOfAny(new char[] {'a','b','c','d','e','f','A','B','C','D','E','F'}) != -1) //HEXADEZIMAL
                    {
                        bTempByte = Convert.ToByte(sValue, 16);
                    }
                    else //DEZIMAL
                    {
                        bTempByte = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = bTempByte;
                    break;
                case DataType.BitsInByte: 
                    // strSubType is parsed here without the empty check used elsewhere, so a row
                    // without a bit number throws and the entry is skipped. Bits above 7 go
                    // through a 16-bit word, lower bits through one byte, as in the tree copy.
                    int nPosInBytes = int.Parse(dbEntry.strSubType);
                    int nBitBitPossision = 1 << (nPosInBytes);
                    if (nPosInBytes > 7)
                    {
                        int n16BitWert = 0;
                        bTempByte = Convert.ToByte(sValue);
                        n16BitWert = Regler.aDatentraegerabbild[dbEntry.nPos];
                        n16BitWert += (Regler.aDatentraegerabbild[dbEntry.nPos + 1]) << 8;
                        n16BitWert &= ~nBitBitPossision;
                        n16BitWert |= (bTempByte << (nPosInBytes));
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(n16BitWert);
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(n16BitWert >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitBitPossision);
                        bTempByte = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (bTempByte << (nPosInBytes)));
                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff: 
                    // Which part is written depends on the old entry's Id, not on a subtype: Id
                    // 832 keeps bit 7 and ORs the value into the cleared low seven bits, Id 856
                    // keeps the low seven bits and ORs the value in, so it should be 0 or 128.
                    // Other Ids write nothing.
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
                    UInt16 n16Tmp = Convert.ToUInt16(sValue);
                    Array.Copy(BitConverter.GetBytes(n16Tmp), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.ByteTemp: 
                    int nTRtmp = Convert.ToInt16(sValue);
                    int nVal = (nTRtmp >= -30 && nTRtmp <= 204 ? nTRtmp + 30 : nTRtmp + 285);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nVal);
                    break;
                case DataType.ByteRoomRef: 
                    // Parsed with the invariant culture, so 20.5 gives 41 regardless of the
                    // machine's locale.
                    int nRohwert = (int)(Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture) * 2.0);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nRohwert);
                    break;
                case DataType.DayOfYear: 
                    {
                        int nDatumint = GetDate(sValue);
                        Array.Copy(BitConverter.GetBytes(nDatumint), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    }
                case DataType.Text: 
                    // The field length comes from strSubType; an empty or non-numeric subtype
                    // throws.
                    int nStrLen2 = int.Parse(dbEntry.strSubType); 
                    byte[] bstrTemp = System.Text.Encoding.ASCII.GetBytes(sValue);
                    for (int j = 0; j < nStrLen2; j++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + j] = (j < bstrTemp.Length) ? bstrTemp[j] : (byte)(0);
                    }
                    break;
                case DataType.ByteArray: 
                    int nStrLen3 = int.Parse(dbEntry.strSubType); 
                    int nOriginalLength = sValue.Length; 
                    string strHelp = sValue;
                    for (int j = nOriginalLength; j < nStrLen3 * 2; j++)
                    {
                        strHelp += "0";
                    }
                    for (int j = 0; j < nStrLen3; j++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(strHelp.Substring(j * 2, 2), 16);
                    }
                    break;
                case DataType.Int16IntelElement:
                case DataType.Int16IntelMDBSollIst:
                case DataType.ArrayOf12Bytes:
                case DataType.CoilByte:
                case DataType.Int16IntelMDBRegArray:
                case DataType.ByteWMZAllBits:
                case DataType.TypeUnknown:
                    break;
            }
        }
        
        /// <summary>
        /// Encodes one tree item with the same per-type rules as
        /// ParameterWerteInReglerabbildKopieren, but without the duplicate-index handling and
        /// without the LoadFile split, so a byte value above 255 throws and leaves the image
        /// unchanged. All exceptions are swallowed, so the caller gets no sign that nothing was
        /// written.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stLocalData = new DB_ENTRY();
                    stLocalData = GetXMLData(a_data, dbSPPTabelle);

                    int nSDCParam = int.Parse(a_data.communicationItem);
                    Boolean bSchreibe = true;
                    DataType nDatentyp = (DataType)(int.Parse(stLocalData.strType));
                    int nStrLen = 0;
                    int nPos = 0;
                    int nBit = 0;
                    int nBitPos = 0;
                    int nABZ = 0;
                    int nATZ = 99999;
                    if (stLocalData.strSubType != "")
                        if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                        {
                            nStrLen = int.Parse(stLocalData.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nABZ = int.Parse(stLocalData.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nBitPos = stLocalData.strSubType.IndexOf(',');
                            nATZ = int.Parse(stLocalData.strSubType.Substring(nBitPos + 1));
                            nPos = int.Parse(stLocalData.strSubType.Substring(0, nBitPos));
                            nBit = (1 << nPos);
                        }
                        else
                        {
                            nPos = int.Parse(stLocalData.strSubType);
                            nBit = (1 << nPos);
                        }

                    Byte bTmp = 0;

                    if (bSchreibe == true)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                bTmp = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stLocalData.nPos] = bTmp;
                                break;
                            case DataType.BitsInByte:
                                if (nPos > 7)
                                {
                                    int n16BitWert = 0;
                                    bTmp = Convert.ToByte(a_data.intValue);
                                    n16BitWert = Regler.aDatentraegerabbild[stLocalData.nPos];
                                    n16BitWert += (Regler.aDatentraegerabbild[stLocalData.nPos + 1]) << 8;
                                    n16BitWert &= ~nBit;
                                    n16BitWert |= (bTmp << nPos);
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(n16BitWert);
                                    Regler.aDatentraegerabbild[stLocalData.nPos + 1] = (byte)(n16BitWert >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] & ~nBit);
                                    bTmp = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] | (bTmp << nPos));
                                }
                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                int nTagWert = 0;
                                int nTmpVarbits = 0;

                                // Same bit-pair mapping as the bulk copy: 2, 1 and 0 become 0/0,
                                // 1/1 and 0/1 at nPos and nATZ.
                                if (Convert.ToByte(a_data.intValue) == 2) //Tag wird ausgewählt
                                {
                                    nTagWert = 0; // Bit f&uuml;r Tag setzen
                                    nTmpVarbits = 0; // Bit der VAR-Kontrolle zur&uuml;cksetzen
                                }
                                if (Convert.ToByte(a_data.intValue) == 1) //Schneider wird ausgew&auml;hlt
                                {
                                    nTagWert = 1;
                                    nTmpVarbits = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0) //Schneider wird abgew&auml;hlt
                                {
                                    nTagWert = 0;
                                    nTmpVarbits = 1;
                                }
                                if (nPos > 7)
                                {
                                    int n16BitWert = 0;
                                    n16BitWert = Regler.aDatentraegerabbild[stLocalData.nPos];
                                    n16BitWert += (Regler.aDatentraegerabbild[stLocalData.nPos + 1]) << 8;
                                    int n16BitWert2 = 0;
                                    n16BitWert2 = Regler.aDatentraegerabbild[nATZ];
                                    n16BitWert2 += (Regler.aDatentraegerabbild[nATZ + 1]) << 8; //TagVar-Kontrolle
                                    n16BitWert &= ~nBit;
                                    n16BitWert2 &= ~nBit;
                                    n16BitWert |= (nTagWert << nPos);
                                    n16BitWert2 |= (nTmpVarbits << nPos);
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(n16BitWert);
                                    Regler.aDatentraegerabbild[stLocalData.nPos + 1] = (byte)(n16BitWert >> 8);
                                    Regler.aDatentraegerabbild[nATZ] = (byte)(n16BitWert2);
                                    Regler.aDatentraegerabbild[nATZ + 1] = (byte)(n16BitWert2 >> 8);

                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] & ~nBit);
                                    Regler.aDatentraegerabbild[nATZ] = (byte)(Regler.aDatentraegerabbild[nATZ] & ~nBit);
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] | (nTagWert << nPos));
                                    Regler.aDatentraegerabbild[nATZ] = (byte)(Regler.aDatentraegerabbild[nATZ] | (nTmpVarbits << nPos));
                                }

                                break;
                            case DataType.ByteWMZ1ModeOrTariff:

                                if (nABZ == 1)
                                {
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] & 0x7f);
                                    Regler.aDatentraegerabbild[stLocalData.nPos] = (byte)(Regler.aDatentraegerabbild[stLocalData.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                break;

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Negative values or values above 65535 throw, and the catch
                                // leaves the image as it was.
                                UInt16 n16Tmp = Convert.ToUInt16(a_data.intValue);
                                Array.Copy(BitConverter.GetBytes(n16Tmp), 0, Regler.aDatentraegerabbild, stLocalData.nPos, 2);
                                break;

                            case DataType.ByteTemp:
                                int nTRtmp = Convert.ToInt16(a_data.intValue);
                                int nVal = (nTRtmp >= -30 && nTRtmp <= 204 ? nTRtmp + 30 : nTRtmp + 285); //(-30 .. +290)
                                Regler.aDatentraegerabbild[stLocalData.nPos] = Convert.ToByte(nVal);
                                break;

                            case DataType.ByteRoomRef:
                                // Truncates doubleValue times two, so 20.5 and 20.7 both give 41.
                                int nRohwert = (int)(a_data.doubleValue * 2);
                                Regler.aDatentraegerabbild[stLocalData.nPos] = Convert.ToByte(nRohwert);
                                break;
                            case DataType.DayOfYear:
                                {
                                    int nDatumint = GetDate(a_data.Value);
                                    Array.Copy(BitConverter.GetBytes(nDatumint), 0, Regler.aDatentraegerabbild, stLocalData.nPos, 2);
                                    break;
                                }
                            case DataType.Text:
                                // Writes exactly nStrLen bytes, cutting longer text and
                                // zero-padding shorter text.
                                byte[] bstrTemp = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                for (int j = 0; j < nStrLen; j++)
                                {
                                    Regler.aDatentraegerabbild[stLocalData.nPos + j] = (j < bstrTemp.Length) ? bstrTemp[j] : (byte)(0);

                                }
                                break;
                            case DataType.ByteArray:
                                int nOriginalLength = a_data.Value.Length;
                                string strHelp = a_data.Value;
                                for (int j = nOriginalLength; j < nStrLen * 2; j++)
                                {
                                    strHelp += "0";
                                }
                                for (int j = 0; j < nStrLen; j++)
                                {
                                    Regler.aDatentraegerabbild[stLocalData.nPos + j] = Convert.ToByte(strHelp.Substring(j * 2, 2), 16);
                                }
                                break;
                            case DataType.Int16IntelElement:
                            case DataType.Int16IntelMDBSollIst:
                            case DataType.ArrayOf12Bytes:
                            case DataType.CoilByte:
                            case DataType.Int16IntelMDBRegArray:
                            case DataType.ByteWMZAllBits:
                            case DataType.TypeUnknown:
                                break;

                        }
                    }

                }
            }
            catch
            {
            }

        }

        //Holt den Eintrag aus der SPP-Tabelle anhand des SDC-Index
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY stLocalData = new DB_ENTRY();
            // Convert.ToInt32 throws on non-numeric text, and the dictionary indexer throws
            // KeyNotFoundException for an index missing from the SPP table; callers catch both and
            // skip the item.
            int nSDCIndex = Convert.ToInt32(stTreeItem.communicationItem);
            return dbSPPTabelle[nSDCIndex];
        }
        /// <summary>
        /// Sums the lengths of the months before nMonth in the current year and adds nDay; the
        /// result comes back through strDatex and the return value is 0. Example: month 3, day 1
        /// gives 60, or 61 in a leap year. Month 0 or 1 adds no months, a month above 13 makes
        /// DaysInMonth throw, and the day is not checked against its month.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int ix = 1;
            int nDageVorhanden = 0;
            for (; ix < nMonth; ++ix)
                nDageVorhanden += DateTime.DaysInMonth(DateTime.Now.Year, ix);
            nDageVorhanden += nDay;
            strDatex = nDageVorhanden.ToString();
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear: adds up month lengths of the current year until they reach the
        /// day number, then returns the month shifted left by 8 plus the day within that month.
        /// Example: 64 stops at month 3 with a total of 90, subtracts 31 to get 59, day 5, result
        /// 773. A number above the year's day count goes past month 12 and DaysInMonth throws.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int ix = 1;
            int nDay = 0;
            int nTemp = 0;
            int nDatum = Convert.ToInt32(strDatum);
            while (true)
            {
                nTemp += DateTime.DaysInMonth(DateTime.Now.Year, ix);
                if (nTemp >= nDatum)
                    break;
                ++ix;
            }
            // After the loop nTemp counts the days up to and including month ix; subtracting that
            // month's length leaves the days before it.
            nTemp -= DateTime.DaysInMonth(DateTime.Now.Year, ix);
            nDay = nDatum - nTemp;
            return (ix << 8) + nDay;
        }

        /// <summary>
        /// Decodes the image like ParameterWerteAuslesen but stores each result in dcDefaults under
        /// the parameter id instead of changing the tree; existing keys are overwritten and new
        /// ones added. With a protocol the index comes only from communicationItem; without one it
        /// comes only from the convertParameters map and only in Convert mode, so otherwise nothing
        /// is stored.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int nSDCParam = -1;
            CBaseDatabase database = (CBaseDatabase)(a_data[0].database);
            bool bReglerKontakt = false;
            Dictionary<int, string> dicConvert = null;
            if (database.currentMainTable.sdcCurrentProtocolIndex == -1) //kein Reglers Kontakt
            {
                if (((IOperatingMode)(database.getAdditionalValue("OperatingMode"))).getAction() == TTV4Action.Convert)
                {
                    dicConvert = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                bReglerKontakt = true;
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int ID = (a_data[i] as IBaseParameter).id;
                        if (!bReglerKontakt)
                        {
                            // Without controller contact, an id with no mapping in the convert map
                            // is skipped.
                            if (dicConvert == null || !dicConvert.ContainsKey(ID) || dicConvert[ID] == null)
                                continue;
                            nSDCParam = Convert.ToInt32(dicConvert[ID]);
                        }
                        else
                        {
                            // With contact the convert map is ignored and only communicationItem
                            // counts.
                            nSDCParam = ((a_data[i] as IBaseParameter).communicationItem != null) ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;
                        }
                        if (nSDCParam == -1 && a_data[i].communicationItem == null)
                            continue;

                        DB_ENTRY stLocalData = new DB_ENTRY();
                        if (nSDCParam != -1)
                        {
                            stLocalData = Utility.GetXMLData(nSDCParam, dbSPPTabelle);
                        }
                        else
                        {
                            stLocalData = GetXMLData(a_data[i], dbSPPTabelle);
                        }
                        DataType nDatentyp = (DataType)(int.Parse(stLocalData.strType));
                        int nStrLen = 0;
                        int nPos = 0;
                        int nBit = 0;
                        int nBitPos = 0;
                        int nTagWert = 0;
                        int nABZ = 0;
                        double dWert = 0;
                        int nATZ = 99999;
                        if (stLocalData.strSubType != "")
                            if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                            {
                                nStrLen = int.Parse(stLocalData.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nABZ = int.Parse(stLocalData.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nBitPos = stLocalData.strSubType.IndexOf(',');
                                nATZ = int.Parse(stLocalData.strSubType.Substring(nBitPos + 1));
                                nPos = int.Parse(stLocalData.strSubType.Substring(0, nBitPos));
                                nBit = (1 << nPos);
                            }
                            else
                            {
                                nPos = int.Parse(stLocalData.strSubType);
                                nBit = (1 << nPos);
                            }
                        // Same decoding as ParameterWerteAuslesen; types without a case here add
                        // no entry to dcDefaults.
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                {
                                    int nTmp = Regler.aDatentraegerabbild[stLocalData.nPos];
                                    dcDefaults[ID] = nTmp.ToString();
                                }
                                break;
                            case DataType.BitsInByte:
                                {
                                    nTagWert = (((BitConverter.ToInt16(Regler.aDatentraegerabbild, stLocalData.nPos)) & nBit) >> nPos);
                                    dcDefaults[ID] = nTagWert.ToString();
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                {
                                    nTagWert = 0;
                                    int nINStmp = (((BitConverter.ToInt16(Regler.aDatentraegerabbild, stLocalData.nPos)) & nBit) >> nPos);
                                    if ((((BitConverter.ToInt16(Regler.aDatentraegerabbild, nATZ)) & nBit) >> nPos) == 0)  //Tagdatum 
                                        nTagWert = 2;
                                    else
                                        nTagWert = nINStmp;
                                    dcDefaults[ID] = nTagWert.ToString();
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (nABZ == 1)
                                    dcDefaults[ID] = (Regler.aDatentraegerabbild[stLocalData.nPos] & 0x7f).ToString();
                                else
                                    dcDefaults[ID] = (Regler.aDatentraegerabbild[stLocalData.nPos] & 0x80).ToString();
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                {
                                    UInt16 nTmp2 = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stLocalData.nPos);
                                    dcDefaults[ID] = nTmp2.ToString();
                                }
                                break;
                            case DataType.ByteTemp:
                                {
                                    int nTmp = Regler.aDatentraegerabbild[stLocalData.nPos];
                                    int nTRtmp = (nTmp >= 0 && nTmp <= 234 ? nTmp - 30 : nTmp - 285);
                                    dcDefaults[ID] = nTRtmp.ToString();
                                }
                                break;
                            case DataType.ByteRoomRef:
                                {
                                    dWert = (Regler.aDatentraegerabbild[stLocalData.nPos] / 2.0);
                                    dcDefaults[ID] = dWert.ToString();
                                }
                                break;
                            case DataType.DayOfYear:
                                {
                                    int nTmpWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stLocalData.nPos));
                                    string strDatumTmp = "";
                                    SetDayOfYear(nTmpWert >> 8 & 0xFF, nTmpWert & 0xFF, ref strDatumTmp);
                                    dcDefaults[ID] = strDatumTmp;
                                }
                                break;
                            case DataType.Text:
                                {
                                    string strData1 = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stLocalData.nPos, nStrLen).Trim('\0');
                                    dcDefaults[ID] = strData1;
                                }
                                break;
                            case DataType.ByteArray:
                                {
                                    StringBuilder sbHex = new StringBuilder(nStrLen * 2);
                                    for (int j = 0; j < nStrLen; j++)
                                    {
                                        byte imageByte = Regler.aDatentraegerabbild[j + stLocalData.nPos];
                                        sbHex.Append(HEX_TABLE[imageByte >> 4]);
                                        sbHex.Append(HEX_TABLE[imageByte & 0x0F]);
                                    }
                                    dcDefaults[ID] = sbHex.ToString();
                                }
                                break;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        //Unsd: SDC-Eintr&auml;ge, deren Doppelte aufgrund verschiedener Ranges trotzdem ge&auml;ndert werden k&ouml;nnen
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111","131","132" };
        /// <summary>
        /// Ids in this list are skipped by ParameterWerteInAltesReglerabbildKopieren in both
        /// passes. Both lists are public, mutable statics, so changes made to them affect every
        /// later call.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };
        /// <summary>
        /// SDC indices shared by two tree items: the tree copy writes only the later item after
        /// reconciling values, and VerriegelungenAuslesen clears FlagVisible and resets range
        /// errors on hidden practice parameters with these indices.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        /// <summary>
        /// Indices whose duplicates are reconciled differently in
        /// ParameterWerteInReglerabbildKopieren: a duplicate still at its default does not adopt
        /// the first item's value, and membership in either list lets another item with the same
        /// index become the value source.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101, 17, 7193, 36, 7195 };

        /// <summary>
        /// Uppercase hex digits, indexed by a nibble value from 0 to 15.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[]{'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'};
        #region Strukturen

        /// <summary>
        /// SDC indices for which ErrorFlagsFBParameterUeberpruefen clears the range-error and limit
        /// flags.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };

        /// <summary>
        /// The structs in this region use sequential layout with 1-byte packing and fixed-length
        /// ByValArray fields, so they marshal as one flat block; their constructors allocate arrays
        /// of exactly the SizeConst length, while a default-constructed struct has null arrays. A
        /// practice here has a visibility byte, a parameter count and up to 60 per-parameter
        /// visibility bytes, where 1 means shown.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            public byte bSichtbar;
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;
            /// <summary>
            /// nParameterAnzahlPar is a byte, so counts above 255 cannot be passed through this
            /// constructor.
            /// </summary>
            public PAStruct(byte bSichtbarPar = new byte(), byte nParameterAnzahlPar = new byte())
            {
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                this.aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// A function block inside a control: visibility, parameter count and up to 30
        /// per-parameter visibility bytes, which VerriegelungenAuslesen reads with 1 meaning shown.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            public Int32 nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;
            public FBStruct(byte bSichtbarPar = new byte(), Int32 nFBParameterAnzahlPar = new Int32())
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                this.aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// A control with up to 48 function blocks; the constructor fills every slot with an empty
        /// FBStruct so that each nested array exists.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            public Int32 nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;
            public COStruct(byte bSichtbarPar = new byte(), Int32 nFBAnzahlPar = new Int32())
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                this.astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++)
                {
                    this.astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// Number of time programs and one visibility byte for each, up to 10.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public Int32 nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;
            public ZeitprogrammeStruct(Int32 nAnzahlZeitprogrammePar = new Int32())
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                this.aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// Manual-operation items with up to 50 visibility bytes; VerriegelungenAuslesen applies
        /// nAnzahlItems minus one of them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;
            public HandbetriebStruct(int nAnzahlHandbetriebItems = new int())
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                this.aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// Visibility data for the tree: up to 10 controls and 10 practices plus time programs and
        /// manual items. nCOAnzahl and nPAAnzahl say how many slots are in use;
        /// VerriegelungenAuslesen indexes the arrays up to these counts, so they must not exceed
        /// 10.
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
            public Verriegelungen(Int32 nCOAnzahlPar = new Int32(), Int32 nPAAnzahlPar = new Int32())
            {
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;
                this.astCOs = new COStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    this.astCOs[i] = new COStruct(0, 0);
                }
                this.astPAs = new PAStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    this.astPAs[i] = new PAStruct(0, 0);
                }
                this.stZPs = new ZeitprogrammeStruct(0);
                this.stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// Fixed areas of 14 and 256 bytes; the size argument is not used by the constructor.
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
        /// The image passed to every method: the 4096-byte data block addressed by DB_ENTRY
        /// positions, followed by the visibility and global structures. dummy is not used; calling
        /// this constructor is what allocates all nested arrays.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;
            public Reglerabbild(byte dummy)
            {
                this.aDatentraegerabbild = new byte[4096];
                this.stSichtbarkeit = new Verriegelungen(0, 0);
                this.stGlobals = new GlobalsStruct(0);
            }
        }

        #endregion

        /// <summary>
        /// For an item whose SDC index is 117, 118 or 119 and which carries FlagRangeError, clears
        /// FlagRangeError, FlagLowerLimit and FlagUpperLimit; other items are untouched. A null
        /// communicationItem converts to 0 and matches nothing, and non-numeric text throws and is
        /// ignored.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
    {
	    //Für RENVOTIX: Range-Error-Flags bei FBParametern löschen, die zwar gehandhabt aber aus Range rausfallen
	    try
	    {
		    Int32 nSDCParam = Convert.ToInt32(a_data[ni].communicationItem);
		    TParameterFlags mask = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
		    for (int j = 0; j < aSDCEintraegeFBParameterOhneRangeError.Length; j++) 
		    {
			    if (nSDCParam == aSDCEintraegeFBParameterOhneRangeError[j]) 
			    {
				    if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError )
				    { //Range-Error-Flags löschen!
					    a_data[ni].parameterFlags &= ~mask;
					    a_data[ni].parameterFlags &= ~(TParameterFlags.FlagRangeError);
				    }
			    }
		    }
	    }
	    catch //Parameter kann keinen SDC-Wert haben
	    {
	    }
    }

        /// <summary>
        /// Applies the visibility structure in Regler.stSichtbarkeit to the tree by moving one
        /// cursor, ni, through a_data in a fixed order: controls with their function blocks and
        /// parameters, practices with their parameters, time-program directories, manual-operation
        /// items, and a block after ANFANGWMZCONVERSION. The counts in the structure must match the
        /// tree's layout, because the cursor advances by counts and fixed steps and only searches
        /// for named markers in a few places. Exceptions from the first two sections are rethrown
        /// to the caller.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler)
        {

            Int32 ni = 0;
            int[] nPos = new int[4];
            int[,] nDoppelteSDCEintraegeMitAndererRange = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            int nSDCParam = 0;
            int nT = 0;
            int nI = 0;
            int nABZ = 0;
            int nATZ = 0;
            int nL = 0;
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1) //kein Reglers Kontakt
                return;
            #region "Variablen"
            // Moves past the STARTREGLERABBILD item, leaving ni one beyond it; the marker must be
            // present, or the loop reads past the end of the list.
            do
            {
                //Bis die StartID kommt...
            }
            while(!(a_data[ni++].name == "STARTREGLERABBILD"));
            // Copying the struct still shares its arrays, so the local names below refer to the
            // image's own visibility bytes.
            RENVOTIXAnbindung.Verriegelungen stVerriegelungenFI = Regler.stSichtbarkeit;
            int j;
            // bPAStrukturFI holds the time-program visibility bytes and bZPStruktFI the
            // manual-operation ones, and they are used that way below.
            byte[] bPAStrukturFI = stVerriegelungenFI.stZPs.aSichtbar;
            byte[] bZPStruktFI = stVerriegelungenFI.stHandbetrieb.aSichtbar;
            bool bAnlegeFI; //sonderUebernahme YKA,YHC
            bool bPumpeFI; //sonderUebernahme YKP, YHP
            bool bAuflegeFI; //sonderUebernahme YKA, YHA
            bool bKundenAuflegeFI; //sonderUebernahme YKA, YHA
            TParameterFlags nMask;
            #endregion
            try
            {
                for (j = 0; j < stVerriegelungenFI.nCOAnzahl; ++j)
                { //durch alle Controls durch
                    // Each control occupies a directory item, whose FlagVisible follows bSichtbar,
                    // and a following item whose name is parsed as a number into nPos[3], 0 if not
                    // numeric; that number selects the special case further down.
                    if (stVerriegelungenFI.astCOs[j].bSichtbar == 1)
                        a_data[ni++].directoryFlags |= TDirectoryFlags.FlagVisible;
                    else
                        a_data[ni++].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    if (Int32.TryParse(a_data[ni++].name, out nPos[3]) == false) { nPos[3] = 0; };

                    for (nT = 0; nT < stVerriegelungenFI.astCOs[j].nFBAnzahl; ++nT) 
                    { //durch alle Funktionsbl&ouml;cke durch
                        #region MarkerDir
                        // The function block's first item takes FlagVisible from the control and
                        // FlagHide from the block; ni then skips this item and the one after it.
                        if (stVerriegelungenFI.astCOs[j].bSichtbar == 1)
                            a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                        else
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                        #endregion
                        RENVOTIXAnbindung.FBStruct stFBFI = stVerriegelungenFI.astCOs[j].astFBs[nT];
                        #region MarkerPara
                        if (stFBFI.bSichtbar == 1)
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagHide;
                        else
                            a_data[ni].parameterFlags |= TParameterFlags.FlagHide;
                        #endregion
                        ni += 2;
                        // A block reporting zero parameters hides every item up to the
                        // FBPARAMETERENDE marker while still giving them the control's visibility,
                        // then steps over the marker.
                        if (stFBFI.nFBParameterAnzahl == 0)
                        {
                            while (a_data[ni].name != "FBPARAMETERENDE")
                            {
                                #region MarkerDir
                                if (stVerriegelungenFI.astCOs[j].bSichtbar == 1)
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                                #endregion
                                #region MarkerPara
                                a_data[ni++].parameterFlags |= TParameterFlags.FlagHide;
                                #endregion
                            }
                            ++ni;
                        }
                        else
                        {
                            // Otherwise exactly nFBParameterAnzahl items follow; each gets the
                            // control's visibility and its own hide flag from
                            // aFBParameterSichtbar, where 1 means shown.
                            for (nL = 0; nL < stFBFI.nFBParameterAnzahl; ++nL)
                            {
                                #region MarkerDir
                                if (stVerriegelungenFI.astCOs[j].bSichtbar == 1)
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                                #endregion
                                #region MarkerPara
                                if (stFBFI.aFBParameterSichtbar[nL] == 1)
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagHide;
                                else
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagHide;
                                #endregion
                                ni++;
                            }
                            // For the block at index 19 with 3 parameters in a control numbered 9,
                            // when the next item is not the end marker, the next five items are
                            // hidden, made invisible and reset to their default if any range or
                            // limit flag is set. The ++ni after this then steps over one item,
                            // which is expected to be the end marker.
                            if (nT == 19 && stFBFI.nFBParameterAnzahl == 3 && nPos[3] == 9 && a_data[ni].name != "FBPARAMETERENDE")
                            {
                                for (int y = 0; y < 5; y++)
                                {
                                    #region MarkerIntern
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagHide;
                                    #endregion
                                    #region MarkerDir
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    #endregion
                                    #region MarkerRange (out)
                                    if ((a_data[ni].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                    {
                                        a_data[ni].Value = a_data[ni].defaultValue;
                                        a_data[ni].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                    }
                                    #endregion
                                    ni++;
                                }
                            }
                            ++ni;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            try
            {
                // Each practice occupies a directory item followed by a numbered item; a practice
                // numbered 5 has its directory made visible regardless of bSichtbar.
                for (j = 0; j < stVerriegelungenFI.nPAAnzahl; ++j)
                { //durch alle Praktiken durch
                    #region MarkerDir
                    RENVOTIXAnbindung.PAStruct stPAFI = stVerriegelungenFI.astPAs[j];
                    if (stPAFI.bSichtbar == 1)
                        a_data[ni].directoryFlags |= TDirectoryFlags.FlagVisible;
                    else
                        a_data[ni].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    #endregion
                    ++ni;
                    if (Int32.TryParse(a_data[ni].name, out nPos[3]) == false) { nPos[3] = 0; };
                    if (nPos[3] == 5)
                    {
                        a_data[ni - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    ++ni;
                    for (nT = 0; nT < stPAFI.nParameterAnzahl; ++nT)
                    {
                        #region MarkerDir
                        // A parameter is shown only when both the practice and the parameter are
                        // marked visible; otherwise it is hidden and made invisible.
                        if (stPAFI.bSichtbar == 1 && stPAFI.aPAParameterSichtbar[nT] == 1)
                        {
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[ni].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                            #region MarkerRange (out)
                            nMask = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Items named PAPARAMETERDUMMY are left out of the range handling; for
                            // the rest int.Parse needs a numeric communicationItem and otherwise
                            // throws out of the method.
                            if (a_data[ni].name != "PAPARAMETERDUMMY")
                            {
                                nSDCParam = int.Parse(a_data[ni].communicationItem);
                                for (int q = 0; q < aDoppelteSDCEintraegeMitAndererRange.Length; q++)
                                { //Doppelte SPP individuell behandeln
                                    if (nSDCParam == aDoppelteSDCEintraegeMitAndererRange[q])
                                    {
                                        a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        // A hidden duplicate-index parameter with a range error
                                        // gets its limit flags cleared and its value reset to the
                                        // default; if that default lies outside minValue to
                                        // maxValue, doubleValue is clamped to the nearer bound, so
                                        // default 5 with range 10 to 20 ends at 10.
                                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        { //ist SDC-Eintrag
                                            a_data[ni].parameterFlags &= ~nMask;
                                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[ni].Value = a_data[ni].defaultValue;
                                            //sonderbehandlung von SSC-Params (außerhalb des Wertebereiches nach Neueinstellung)
                                            if (double.Parse(a_data[ni].Value) < a_data[ni].minValue)
                                                a_data[ni].doubleValue = a_data[ni].minValue;
                                            else if (double.Parse(a_data[ni].Value) > a_data[ni].maxValue)
                                                a_data[ni].doubleValue = a_data[ni].maxValue;
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                        #endregion
                        ni++;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // Time-program directories are found by their runtime type name containing
            // DIRECTORYTABLE; each takes its visibility from the next time-program byte, and items
            // between them are skipped.
            for (j = 0; j < stVerriegelungenFI.stZPs.nAnzahlZeitprogramme; j++)
            {
                while (!(a_data[ni].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")))
                    ++ni;
                if (bPAStrukturFI[j] == 1)
                {
                    a_data[ni].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[ni].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                ++ni;
            }
            // Skips to the HANDBETRIEBANFANG marker and starts at the item after it; visibility is
            // applied to nAnzahlItems minus one items, so a count of 0 or 1 changes nothing.
            for (; a_data[ni].name != "HANDBETRIEBANFANG"; ni++)
            {
            }
            ni++;
            for (j = 0; j < stVerriegelungenFI.stHandbetrieb.nAnzahlItems - 1; j++)
            { //E10
                if (bZPStruktFI[j] == 1)
                {
                    a_data[ni++].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[ni++].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // From here on, a tree that ends before ANFANGWMZCONVERSION simply ends the method
            // without changes.
            if (ni >= a_data.Count)
                return;
            //Sonderbehandlung: ANG YK.. und YH.. wird &uuml;bernommen wenn Anlage im Boiler-Anfahr-, -Abfahr-,  o. -Entleerbetrieb
            while (a_data[ni].name != "ANFANGWMZCONVERSION")
            {
                ++ni;
                if (ni >= a_data.Count)
                    return;
            }
            // The seven items after the marker are read as three switches, a fourth switch and
            // three counts; items ni+8 to ni+11 provide flags that may be copied into the target
            // groups ni+12 to ni+15 and ni+16 to ni+19.
            bAnlegeFI = true; if (a_data[ni + 1].intValue == 0) { bAnlegeFI = false; }
            bPumpeFI = true; if (a_data[ni + 2].intValue == 0) { bPumpeFI = false; }
            bAuflegeFI = true; if (a_data[ni + 3].intValue == 0) { bAuflegeFI = false; }
            bKundenAuflegeFI = true; if (a_data[ni + 4].intValue == 0) { bKundenAuflegeFI = false; }
            nABZ = a_data[ni + 5].intValue;
            nI = a_data[ni + 6].intValue;
            nATZ = a_data[ni + 7].intValue;
            // Both target groups start hidden and invisible on every call, before the conditions
            // below are checked.
            for (j = 0; j < 4; j++)
            { //ausgrauen
                a_data[ni + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                a_data[ni + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                a_data[ni + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                a_data[ni + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
            }
            if ((bAnlegeFI && bAuflegeFI) && nI == 0)
            {
                for (j = 0; j < 4; j++)
                { //ausgrauen
                    a_data[ni + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[ni + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[ni + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[ni + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // When the first two switches are on and the value at ni+5 is 0, group ni+12 takes
            // over the flags of ni+8 to ni+11, which are then hidden along with group ni+16.
            if ((bAnlegeFI && bPumpeFI) && nABZ == 0)
            {
                for (j = 0; j < 4; j++)
                { //ausgrauen
                    a_data[ni + 12 + j].parameterFlags = a_data[ni + 8 + j].parameterFlags;
                    a_data[ni + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[ni + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[ni + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[ni + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // Runs after the previous block and reads ni+8 to ni+11 again: if both conditions
            // hold, those items are already hidden, so group ni+16 inherits hidden flags and group
            // ni+12 is hidden too, leaving every group hidden.
            if ((bAnlegeFI && bKundenAuflegeFI) && nATZ == 0)
            {
                for (j = 0; j < 4; j++)
                {//ausgrauen
                    a_data[ni + 12 + 4 + j].parameterFlags = a_data[ni + 8 + j].parameterFlags;
                    a_data[ni + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[ni + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[ni + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[ni + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
        }
    }
}
