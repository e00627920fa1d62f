/*
 * Translates between a tree of parameter items and the byte array aDatentraegerabbild inside a
 * Reglerabbild. Values are read out of the array into item values or into a defaults dictionary,
 * and written back from items in bulk, one at a time, or from a list of old entries. Each address
 * is resolved through a DB_ENTRY that gives a byte position, a DataType number and a subtype
 * string. The same per-type encodings are repeated in every reader and writer, so they must stay
 * exact inverses. The image generators fill the array with 255 and zero a fixed set of bytes
 * before copying values in. VerriegelungenAuslesen walks the tree as one flat list with marker
 * names and fixed strides, applying the visibility data in stSichtbarkeit to item flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using System.Xml;
using System.Diagnostics;
using IXRIRIO.SdcMemoryModuleKT;
using System.Runtime.InteropServices;
using TrovisDllGemeinsameKlassen;
using System.Resources;
using ParameterEntry = TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry;

namespace IXRIRIO.RENVOTIXAnbindung_306
{
    /* ====================================================================== */

    public static class RENVOTIXAnbindung
    {

        /* ====================================================================== */

        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Values are read before the visibility pass. Both calls return without changes when
            // the main table has no current protocol index (-1). Otherwise VerriegelungenAuslesen
            // throws if the tree has no STARTREGLERABBILD item, because its scan for that marker
            // is outside any try.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }


        /* ====================================================================== */
        /// <summary>
        /// Das globale Reglerabbild wird gelöscht, der Reglerident (ID 130) an die in der SDC-Datei
        /// angegebene Position geschrieben und anschließend mit den Parameterwerten gefüllt
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            /* bevor das Reglerabbild mit den Daten gefüllt wird, muss es erst gelöscht werden */
            /* sonst würden auch Werte darin verbleiben, die bei selektieren Readback nicht überschrieben werden */
            for (int i = 0; i < Konstanten.cnGroesseDTAbbild; ++i)
            {
                // Filling with 255 gives every byte that no parameter touches a known value.
                // Bit-field writes later mask only their own bits, so the other bits of a shared
                // byte keep the 1s from this fill unless another parameter sets them.
                Regler.aDatentraegerabbild[i] = 255;
            }

            /* die Kompatibilitätsflags im Anfang des Reglerabbilds müssen erst auf 0 gesetzt werden */
            /* da an den gelöschten Stellen 255 steht, würden dann verschiedene Prüfungen schief gehen */
            Regler.aDatentraegerabbild[4] = 0;
            // Only bytes 4 to 24 and 323 to 328 are reset to 0 after the fill. Both image
            // generators reset exactly the same set, so any change to it has to be made in both
            // places.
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

            /* Reglerident (ID 130) an die Position aus der SDC-Datei schreiben */
            int pos = 0;
            UInt16 value = 0;

            // Only the first protocol table of the current main table supplies the file name and
            // topic. a_data must be non-empty, because item 0 provides the database for every
            // lookup in this method.
            IBaseSdcTable mainTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            string dataBaseFileName = mainTable.getCommunicationParameterValue("DatabaseFilename");
            // DatabaseFilename is used as given. When it is absent (null), the DatabaseFile value
            // plus ".xml" is used instead, so DatabaseFile "abc" yields "abc.xml".
            dataBaseFileName = (dataBaseFileName == null) ? mainTable.getCommunicationParameterValue("DatabaseFile") + ".xml" : dataBaseFileName;
            string strActualTopic = mainTable.getCommunicationParameterValue("Topic");
            XmlDocument sdcDocument = new XmlDocument();
            // With XmlResolver set to null, Load does not fetch external resources such as DTDs
            // that the file refers to.
            sdcDocument.XmlResolver = null;
            // The file is looked up one directory above the ModuleDirectory value, joined with
            // backslashes. ToString is called on that value directly, so if getAdditionalValue
            // returns null a NullReferenceException is raised here.
            sdcDocument.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + @"\..\" + dataBaseFileName);
            XmlNode sdcRootNode = sdcDocument.DocumentElement;
            // This is a two-step lookup. The Geraeteliste element whose Topic child equals the
            // current topic names the device table element in its Tabelle child. The topic is
            // placed between single quotes, so it must not contain an apostrophe. SelectSingleNode
            // returns null when nothing matches, and the chained call then throws
            // NullReferenceException.
            XmlNode sdcTable = sdcRootNode.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strActualTopic)).SelectSingleNode("./Tabelle");
            // The InnerXml of Tabelle is used as an element name in the second XPath, so it must
            // be a plain name. The entry with ID 130 under that table supplies its Position child.
            XmlNode SPPReglerident = sdcRootNode.SelectSingleNode(string.Format("descendant::{0}[ID='130']", sdcTable.InnerXml)).SelectSingleNode("./Position");
            string strPosReglerident = SPPReglerident.InnerXml;
            // Position is parsed as a decimal int. It is the byte offset of the two-byte value
            // written next.
            pos = Int32.Parse(strPosReglerident);
            // The value comes from parameter 130 of the current parameter table. Convert.ToUInt16
            // throws OverflowException for values below 0 or above 65535, and nothing in this
            // method catches it.
            value = Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);
            byte[] bytes = BitConverter.GetBytes(value);
            // The two bytes go to pos and pos+1 in BitConverter order, least significant first on
            // little-endian machines, so 0x1234 writes 0x34 and then 0x12. This write happens
            // before the bulk copy, so a parameter that the copy maps to the same bytes overwrites
            // it.
            Array.Copy(bytes, 0, Regler.aDatentraegerabbild, pos, 2);

            // The bulk copy runs on the freshly reset image, so positions without a written
            // parameter keep 255, or 0 for the reset bytes.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /* ====================================================================== */
        /// <summary>
        /// Das globale Reglerabbild wird gelöscht und anschließend mit den Werten des alten Reglerabbilds gefüllt
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<String> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            /* bevor das Reglerabbild mit den Daten gefüllt wird, muss es erst gelöscht werden */
            for (int i = 0; i < Konstanten.cnGroesseDTAbbild; ++i)
            {
                // Same fill and reset as in ReglerAbbildGenerieren, but no parameter 130 value is
                // placed on this path.
                Regler.aDatentraegerabbild[i] = 255;
            }

            /* die Kompatibilitätsflags im Anfang des Reglerabbilds müssen erst auf 0 gesetzt werden */
            Regler.aDatentraegerabbild[4] = 0;
            // The zeroed bytes matter most here. ParameterWerteInAltesReglerabbildKopieren sets
            // single bits for the ID ranges 301–323, 401–423 and so on with |=, landing in bytes 4
            // to 24 and 323 to 325, and OR-ing into 255 would leave every bit set.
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

            // dbSPPTabelle is keyed by string (the communicationItem text) on this path, unlike
            // the int-keyed tables used by the other generators.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }

        /* ====================================================================== */
        /* Liest die Parameterwerte aus dem Reglerabbild und schreibt sie in die Treeview */
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // sdcRange is the numeric address for the current item, with -1 meaning none. It is
            // reassigned for every parameter item before use.
            int sdcRange = -1;
            CBaseDatabase db = (CBaseDatabase)a_data[0].database;
            Dictionary<int, string> conversionTable = null;

            // Without a current protocol index nothing is read and the tree stays as it is.
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            IDictionary<int, IBaseParameter> Parameters = db.versionTableInternal.currentParameterTable.parameters;
            // The as-cast yields null if the stored OperatingMode value has another type;
            // getAction then throws before any item is read.
            IXRIRIO.TV4Interfaces.IOperatingMode operatingMode = db.getAdditionalValue("OperatingMode") as IXRIRIO.TV4Interfaces.IOperatingMode;
            IXRIRIO.TV4Interfaces.TTV4Action action = operatingMode.getAction();
            // A null parameter table means the conversion table is not fetched, even in Convert
            // mode.
            if (Parameters != null && action == IXRIRIO.TV4Interfaces.TTV4Action.Convert)
            {
                // The conversion table maps a parameter id to an address string. It is read from
                // AppDomain data under convertParameters and is null if nothing of that type is
                // stored there.
                conversionTable = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            /* jetzt die Daten aus dem übergebenen Reglerabbild wieder auslesen und in die Treeview reinstecken */
            for (int ni = 0; ni < a_data.Count; ++ni)
            {
                // The try covers one item only. Any exception, such as an unknown address, an
                // unparsable type or subtype, or a position outside the image, is swallowed and
                // the item keeps its previous Value.
                try 
                {
                    if (a_data[ni] is IXRIRIO.CoreObjects.IBaseParameter) 
                    {
                        int index = (a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id;
                        // communicationItem is converted as a decimal address; a non-numeric
                        // string throws and the item is skipped.
                        sdcRange = ((ITreeItem)(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter)).communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter)).communicationItem) : -1;

                        /* ohne SDC-Adresse wird die Adresse aus der Umsetzungstabelle genommen */
                        if (sdcRange == -1 && conversionTable != null && conversionTable.ContainsKey(index) && conversionTable[index] != null)
                        {
                            // The conversion table is used only when the item carries no address
                            // of its own. For example, an item with id 50 and no communicationItem
                            // takes the address stored under key 50.
                            sdcRange = Convert.ToInt32(conversionTable[index]);
                        }

                        /* prüfen ob communicationItem (SDC-Adresse) vorhanden, in diesem Falle dann die Daten einlesen */
                        if (sdcRange != -1 || a_data[ni].communicationItem != null)
                        {
                            /* vollständigen DB-Eintrag aus der Liste holen */
                            DB_ENTRY dbEntry;

                            // A valid address goes through Utility.GetXMLData. The local
                            // GetXMLData is reached only when communicationItem itself converts to
                            // -1, and it then looks up key -1.
                            if (sdcRange != -1)
                                dbEntry = Utility.GetXMLData(sdcRange, dbSPPTabelle);
                            else
                                dbEntry = GetXMLData(a_data[ni], dbSPPTabelle);

                            // strType holds the DataType number as decimal text. The enum cast
                            // accepts any integer, and a number with no case below falls to
                            // default, leaving the item unchanged.
                            DataType nDatentyp = (DataType)Int32.Parse(dbEntry.strType);


                            int nLaenge = 0;
                            int nBitPosition = 0;
                            int nBitWert = 0;
                            int nBitPosition2 = 0;
                            int nOpenBit = 0;
                            // These are the values used when strSubType is empty: length 0, so
                            // Text and ByteArray yield an empty string; bit position 0 with mask
                            // 0, so BitsInByte reads 0; open bit 0; and flag position 99999.
                            int nFlag = 99999;

                            // The subtype is read differently per type. It is a byte count for
                            // Text and ByteArray, the open-bit selector for ByteWMZ1ModeOrTariff,
                            // "bit,flagPosition" for ErrMsgCodeFrom2Reg, and a bit number for
                            // every other type.
                            if (dbEntry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                {
                                    nLaenge = Int32.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nOpenBit = Int32.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // For subtype "3,120" the comma is at index 1, so nFlag
                                    // becomes 120, nBitPosition 3 and nBitWert 8. Without a comma
                                    // IndexOf gives -1: the whole string is parsed as nFlag and
                                    // Substring(0, -1) throws.
                                    nBitPosition2 = dbEntry.strSubType.IndexOf(',');
                                    nFlag = Int32.Parse(dbEntry.strSubType.Substring(nBitPosition2 + 1));
                                    nBitPosition = Int32.Parse(dbEntry.strSubType.Substring(0, nBitPosition2));
                                    // nBitWert is the single-bit mask for nBitPosition, so
                                    // position 10 gives 0x400.
                                    nBitWert = 1 << nBitPosition;
                                }
                                else
                                {
                                    nBitPosition = Int32.Parse(dbEntry.strSubType);
                                    nBitWert = 1 << nBitPosition;
                                }
                            }

                            /* je nach Datentyp den Wert an der Stelle der Reglerabbild-Daten aus der Eigenschaft der Datendeklaration holen */
                            int nFlagsVariable = 0;
                            switch (nDatentyp)
                            {
                                case (DataType.Byte):
                                case (DataType.ByteNoOffset):
                                    // Byte and ByteNoOffset read identically, as the raw byte in
                                    // decimal text.
                                    a_data[ni].Value = Regler.aDatentraegerabbild[dbEntry.nPos].ToString();
									break;

                                case (DataType.BitsInByte):
                                    // A 16-bit word is read at nPos so that bit positions 8 to 15
                                    // reach the following byte. For bytes 0x00, 0x04 and bit 10
                                    // the result is (0x0400 & 0x400) >> 10 = 1. Even for bits 0 to
                                    // 7, nPos+1 must lie inside the image.
                                    nFlagsVariable = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitWert) >> nBitPosition;
                                    a_data[ni].Value = nFlagsVariable.ToString();
                                    break;

                                case (DataType.ErrMsgCodeFrom2Reg):
                                    nFlagsVariable = 0;
									
                                    // The same bit position is taken from the word at nPos and
                                    // from the word at the flag position nFlag.
                                    int zwischenvariable1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitWert) >> nBitPosition;
                                    int zwischenvariable2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nFlag) & nBitWert) >> nBitPosition;

                                    /* 0 aus und 1 an, aber verriegelt (2) sobald der Freigabeblock 0 hat */
									if (zwischenvariable2 == 0)
									{
                                        // The three states match the writers. A flag bit of 0
                                        // reads as 2 whatever the value bit is; flag 1 with value
                                        // 1 reads 1; flag 1 with value 0 reads 0.
                                        nFlagsVariable = 2;
                                    }
                                    else
                                    {
                                        nFlagsVariable = zwischenvariable1;
                                    }
                                    
                                    a_data[ni].Value = nFlagsVariable.ToString();

                                    break;

                                case (DataType.ByteWMZ1ModeOrTariff):
									// Two parameters share this byte. Open bit 1 selects the low
									// seven bits (0 to 127); any other value selects bit 7, which
									// reads as 0 or 128 rather than 0 or 1.
									if (nOpenBit == 1)
									{
										a_data[ni].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 127).ToString();
									}
									else
									{
										a_data[ni].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 128).ToString();
									}

                                    break;

                                case (DataType.Int16Intel):
                                case (DataType.Int16IntelMDBReg):
                                    // The value is an unsigned 16-bit number from 0 to 65535, in
                                    // the same BitConverter order the writers use.
                                    UInt16 InhaltWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    a_data[ni].Value = InhaltWert.ToString();
                                    break;

                                case (DataType.ByteTemp):
                                    int InhaltWert2 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    // Raw 0 to 234 map to -30 to 204 (raw − 30); raw 235 to 255
                                    // map to -50 to -30 (raw − 285). So raw 50 reads 20 and raw
                                    // 245 reads -40, and the writers store -40 as 245 again.
                                    int nTemperatur = (InhaltWert2 >= 0 && InhaltWert2 <= 234) ? InhaltWert2 - 30 : InhaltWert2 - 285;
                                    a_data[ni].Value = nTemperatur.ToString();
                                    break;

                                case (DataType.ByteRoomRef):
                                    // The value is in half-unit steps, so raw 41 reads 20.5.
                                    // ToString has no culture argument, so the current culture's
                                    // decimal separator appears in the text.
                                    double dInhaltWert = (double)Regler.aDatentraegerabbild[dbEntry.nPos] / 2;
                                    a_data[ni].Value = dInhaltWert.ToString();
                                    break;

                                case (DataType.DayOfYear):
                                    {
                                        int nMonat;
                                        int nTag;
                                        string strDatum = "";

                                        // The high byte of the word is the month and the low byte
                                        // the day. For example, 0x0305 is month 3, day 5, which
                                        // SetDayOfYear turns into 64 in a non-leap year (31 + 28 +
                                        // 5).
                                        int InhaltWert3 = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                        nMonat = (InhaltWert3 >> 8) & 255;
                                        nTag = InhaltWert3 & 255;
                                        // SetDayOfYear delivers its result through the ref
                                        // parameter strDatum; its int return value is ignored.
                                        SetDayOfYear(nMonat, nTag, ref strDatum);
                                        a_data[ni].Value = strDatum;
                                    }

                                    break;

                                case (DataType.Text):
                                    // Exactly nLaenge bytes are decoded as ASCII, and NUL
                                    // characters are stripped from both ends. Bytes above 127
                                    // become '?' under the ASCII decoder.
                                    String strDatenASCII = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nLaenge).Trim(new char[] { '\0' });
                                    a_data[ni].Value = strDatenASCII;
                                    break;
                                case (DataType.ByteArray):
                                    StringBuilder stringBuilderHex = new StringBuilder(nLaenge * 2);
                                    for (int value = 0; value < nLaenge; value++)
                                    {
                                        // Each byte becomes two uppercase hex digits from
                                        // HEX_TABLE, high nibble first: 0x1F gives "1F", so
                                        // nLaenge 3 yields six characters.
                                        byte byteValue = Regler.aDatentraegerabbild[value + dbEntry.nPos];
                                        stringBuilderHex.Append(HEX_TABLE[byteValue >> 4]);
                                        stringBuilderHex.Append(HEX_TABLE[byteValue & 0xf]);
                                    }
                                    String strDatenHex = stringBuilderHex.ToString();
                                    a_data[ni].Value = strDatenHex;
                                    break;

                                default:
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

        /* ------------------------------------------------------------------------------------------ */
        /* Kopiert die Parameterwerte aus der Treeview in das Reglerabbild.
           Doppelt vorhandene SDC-Einträge werden dabei zusammengeführt. */
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // paramToBeCopied starts as the current item, but the search below can replace it with
            // another item at the same address whose value is then written instead.
            IBaseParameter paramToBeCopied;

            /* merkt sich für jeden doppelten SDC-Eintrag, ob und an welcher Stelle er bereits gefunden wurde */
            int[,] tmpDoppelte = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            // This is a direct cast, so a stored OperatingMode of another type throws
            // InvalidCastException before the loop starts. The action is used only in the
            // parameter 6 overflow case.
            IXRIRIO.TV4Interfaces.IOperatingMode iOperatingMode = (IXRIRIO.TV4Interfaces.IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            IXRIRIO.TV4Interfaces.TTV4Action action = iOperatingMode.getAction();

            // Without a current protocol index nothing is copied.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {

            }
            else
            {
                /* jetzt die Parameterwerte aus der Treeview in das Reglerabbild kopieren */
                for (int ni = 0; ni < a_data.Count; ++ni)
                {
                    try 
                    {
                        if (a_data[ni] is IXRIRIO.CoreObjects.IBaseParameter) 
                        { 
                            /* prüfen ob der communicationItem einen Wert hat damit die anschließende Konvertierung funktioniert */
                            if (a_data[ni].communicationItem != null && a_data[ni].communicationItem != "0")
                            {
                                /* vollständigen DB-Eintrag aus der Liste holen */
                                DB_ENTRY dbEntry = new DB_ENTRY();
                                // The int-keyed table is indexed with the converted
                                // communicationItem. An unknown address throws
                                // KeyNotFoundException, which the per-item catch logs.
                                dbEntry = GetXMLData(a_data[ni], dbSPPTabelle);
                                // pA is the numeric address, used to recognise the entries of the
                                // duplicate-address lists.
                                int pA = Int32.Parse(a_data[ni].communicationItem);

                                DataType nDatentyp = (DataType)Int32.Parse(dbEntry.strType);

                                int nLaenge = 0;
                                int nBitPosition = 0;
                                int nBitWert = 0;
                                int nBitPosition2 = 0;
                                int nOpenBit = 0;
                                int nFlag = 99999;

                               
                                // The subtype parsing matches ParameterWerteAuslesen, so a change
                                // to a type or subtype rule has to be made in every copy of this
                                // block.
                                if (dbEntry.strSubType != "")
                                {
                                    if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                    {
                                        nLaenge = Int32.Parse(dbEntry.strSubType);
                                    }
                                    else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        nOpenBit = Int32.Parse(dbEntry.strSubType);
                                    }
                                    else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                    {
                                        nBitPosition2 = dbEntry.strSubType.IndexOf(',');
                                        nFlag = Int32.Parse(dbEntry.strSubType.Substring(nBitPosition2 + 1));
                                        nBitPosition = Int32.Parse(dbEntry.strSubType.Substring(0, nBitPosition2));
                                        nBitWert = 1 << nBitPosition;
                                    }
                                    else
                                    {
                                        nBitPosition = Int32.Parse(dbEntry.strSubType);
                                        nBitWert = 1 << nBitPosition;
                                    }
                                }

                                // bParameterIsAllowed decides whether anything is written for this
                                // item at all; the duplicate check below can clear it.
                                bool bParameterIsAllowed = true;

                                paramToBeCopied = (IBaseParameter)a_data[ni];

                                // Duplicate handling applies only to items with FlagHide or
                                // FlagVisible set. Items with neither flag are written directly.
                                if (((a_data[ni].parameterFlags & IXRIRIO.CoreObjects.TParameterFlags.FlagHide) == IXRIRIO.CoreObjects.TParameterFlags.FlagHide) || ((a_data[ni].parameterFlags & IXRIRIO.CoreObjects.TParameterFlags.FlagVisible) == IXRIRIO.CoreObjects.TParameterFlags.FlagVisible))
                                {
                                    // For each address in aDoppelteSDCEintraegeMitAndererRange,
                                    // tmpDoppelte[i, 0] records whether an item with that address
                                    // was already seen, and tmpDoppelte[i, 1] stores that item's
                                    // index in a_data.
                                    for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                    {
                                        if (pA == aDoppelteSDCEintraegeMitAndererRange[i])
                                        {
                                            bParameterIsAllowed = false;
                                            // The first qualifying item with such an address is
                                            // only remembered, not written. Its bytes are written
                                            // when a later item with the same address arrives and
                                            // is allowed.
                                            if (tmpDoppelte[i, 0] == 0)
                                            {
                                                tmpDoppelte[i, 0] = 1;
                                                tmpDoppelte[i, 1] = ni;
                                            }
                                            else
                                            {
                                                // Every later item with the address is written. The
                                                // continue below only ends this pass of the address
                                                // loop, so an equal value still leads to the write.
                                                bParameterIsAllowed = true;
                                                
                                                if (a_data[ni].intValue == a_data[tmpDoppelte[i, 1]].intValue) // von gleich zu gleich
                                                    continue;

                                                // When the later item holds its default, it takes
                                                // the first item's value, unless the address is also
                                                // in aDoppelteSDCEintraegeOhneAndererRange. For
                                                // example, if the first holds 7 and the later holds
                                                // 0 with default 0, the later becomes 7 and 7 is
                                                // written.
                                                if (a_data[ni].intValue == Convert.ToInt32(a_data[ni].defaultValue)) // anderer hat den Wert default ...
                                                {
                                                    if (!(aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(pA)))
                                                        a_data[ni].intValue = a_data[tmpDoppelte[i, 1]].intValue;
                                                }
                                                else
                                                {
                                                    // Otherwise the later item's non-default value wins.
                                                    // For addresses in
                                                    // aDoppelteSDCEintraegeOhneAndererRange, that value
                                                    // is also copied back into the first item unless the
                                                    // first is visible.
                                                    if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(pA))
                                                    {
                                                        if (!((a_data[tmpDoppelte[i, 1]].parameterFlags & IXRIRIO.CoreObjects.TParameterFlags.FlagVisible) == IXRIRIO.CoreObjects.TParameterFlags.FlagVisible))
                                                            a_data[tmpDoppelte[i, 1]].Value = a_data[ni].Value;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // bToWriteVariable starts at 0 and stays 0 if a conversion throws
                                // before it is set; the Byte overflow handler below depends on
                                // this.
                                byte bToWriteVariable = 0;

                                if (bParameterIsAllowed)
                                {
                                    /* bei doppelten SDC-Einträgen wird ggf. der Wert eines abweichenden Parameters mit gleicher SDC-Adresse übernommen */
                                    if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(pA) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(pA))
                                    {
                                        // All parameter items whose communicationItem string
                                        // equals this one are gathered. The comparison is on the
                                        // text, so "05" and "5" count as different addresses.
                                        var candidates = from c in a_data
                                                         where c is IXRIRIO.CoreObjects.IBaseParameter && ((ITreeItem)(c as IXRIRIO.CoreObjects.IBaseParameter)).communicationItem == ((ITreeItem)paramToBeCopied).communicationItem
                                                         select c;

                                        // With at least two items at the address, an item whose
                                        // Value text differs from the current one may replace it
                                        // as the source.
                                        if (candidates.Count() > 1)
                                        {
                                            var message = from x in candidates
                                                          where ((ITreeItem)(x as IXRIRIO.CoreObjects.IBaseParameter)).Value != ((ITreeItem)paramToBeCopied).Value
                                                          select x;

                                            int cnt = message.Count();
                                            if (cnt > 0)
                                            {
                                                // Among the differing items, those with any flag
                                                // besides FlagHide set qualify, and the first in
                                                // tree order becomes the source. If none qualify,
                                                // First throws and the empty catch keeps the current
                                                // item.
                                                var messageDropped = from s in message
                                                                     where (s.parameterFlags & ~IXRIRIO.CoreObjects.TParameterFlags.FlagHide) != 0
                                                                     select s;
                                              
                                                try
                                                {
                                                    paramToBeCopied = (IBaseParameter)messageDropped.First();
                                                }
                                                catch { }
                                            }
                                        }
                                    }

                                    switch (nDatentyp)
                                    {
                                    
                                        case (DataType.Byte):
                                        case (DataType.ByteNoOffset):
                                            try
                                            {
                                                // Convert.ToByte throws OverflowException for values
                                                // outside 0 to 255; the handler below deals with
                                                // that case.
                                                bToWriteVariable = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = bToWriteVariable;
                                            }

                                            /* Parameter 6 ist 1 Byte groß, kann aber Werte > 255 enthalten: der obere Teil wird in Parameter 8 übertragen */
                                            catch (OverflowException)
                                            {
                                                // Only when loading a file, and only for parameter 6
                                                // with a value above 255, is the value split: the
                                                // low byte goes to the image and the rest to
                                                // parameter 8. Every other overflow, including
                                                // negative values, writes the initial 0.
                                                if (action == IXRIRIO.TV4Interfaces.TTV4Action.LoadFile && paramToBeCopied.id == 6 && ((ITreeItem)paramToBeCopied).intValue > 255)
                                                {
                                                    int SchlepperzehntelVariable = 0;
                                                    // From 4096 up, only bits 12 and above go to
                                                    // parameter 8 and bits 8 to 11 are dropped: 0x1234
                                                    // (4660) writes 0x34 and sets parameter 8 to 1.
                                                    // Below 4096, bits 8 and up are kept: 0x0234 (564)
                                                    // writes 0x34 and sets parameter 8 to 2.
                                                    if (((ITreeItem)paramToBeCopied).intValue >= 4096)
                                                    {
                                                        bToWriteVariable = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0xff);
                                                        SchlepperzehntelVariable = ((((ITreeItem)paramToBeCopied).intValue & ~0xfff) >> 12);
                                                    }
                                                    else
                                                    {
                                                        bToWriteVariable = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0xff);
                                                        SchlepperzehntelVariable = ((((ITreeItem)paramToBeCopied).intValue & ~0xff) >> 8);
                                                    }

                                                    // Parameter 8 is found by id among all items. Its
                                                    // intValue is changed in the tree, and it reaches
                                                    // the image only if the loop handles parameter 8
                                                    // after this item.
                                                    IEnumerable<ITreeItem> lastWins = from c in a_data where c is IXRIRIO.CoreObjects.IBaseParameter && (c as IXRIRIO.CoreObjects.IBaseParameter).id == 8 select c;
                                                    if (lastWins.Count() > 0)
                                                    {
                                                        lastWins.First().intValue = SchlepperzehntelVariable;
                                                    }
                                                
                                                }

                                                Regler.aDatentraegerabbild[dbEntry.nPos] = bToWriteVariable;

                                            }
                                            break;

                                        case (DataType.BitsInByte):
                                            // Positions 8 to 15 address the next byte. The two
                                            // bytes are combined into a little-endian word, the
                                            // bit is cleared, the new value is shifted in, and
                                            // both bytes are stored. For example, position 10 with
                                            // value 1 sets bit 2 of nPos+1.
                                            if (nBitPosition > 7)
                                            {
                                                int nBitLocalWert = 0;

                                                // Values are expected to be 0 or 1. The shifted
                                                // value is OR-ed in without masking, so 3 at
                                                // position 2 sets both bits 2 and 3.
                                                bToWriteVariable = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                                nBitLocalWert = Regler.aDatentraegerabbild[dbEntry.nPos];
                                                nBitLocalWert += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                                                nBitLocalWert &= ~nBitWert;
                                                nBitLocalWert |= bToWriteVariable << nBitPosition;
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nBitLocalWert;
                                                Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nBitLocalWert >> 8);
                                            }
                                            else
                                            {
                                                // For positions 0 to 7 the bit is cleared in the
                                                // single byte at nPos and then the shifted value is
                                                // OR-ed in; nPos+1 is untouched.
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitWert);
                                                bToWriteVariable = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (bToWriteVariable << nBitPosition));
                                            }
                                            break;

                                        case (DataType.ErrMsgCodeFrom2Reg):
                                            int vreg1 = 0;
                                            int vreg2 = 0;
                                            // Tree values map to register bits as follows: 2 gives
                                            // value 0 and flag 0; 1 gives 1 and 1; 0 gives 0 and
                                            // 1. Any other value from 3 to 255 leaves both at 0
                                            // and so reads back as 2, and values above 255 throw.
                                            if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 2)
                                            {
                                                vreg1 = 0;
                                                vreg2 = 0;
                                            }
                                            if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 1)
                                            {
                                                vreg1 = 1;
                                                vreg2 = 1;
                                            }
                                            if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 0)
                                            {
                                                vreg1 = 0;
                                                vreg2 = 1;
                                            }


                                            /* wenn die Parameter im Reglerabbild in verschiedenen Registern liegen, dann beides tun */
                                            if (nBitPosition > 7)
                                            {
                                                int nzwischenreg = 0;

                                                nzwischenreg = Regler.aDatentraegerabbild[dbEntry.nPos];
                                                nzwischenreg += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;


                                                int nzwischenreg2 = 0;

                                                // The flag word is taken from nFlag and nFlag+1 and
                                                // changed at the same bit position as the value
                                                // word.
                                                nzwischenreg2 = Regler.aDatentraegerabbild[nFlag];
                                                nzwischenreg2 += Regler.aDatentraegerabbild[nFlag + 1] << 8;

                                                nzwischenreg &= ~nBitWert;
                                                nzwischenreg2 &= ~nBitWert;

                                                nzwischenreg |= vreg1 << nBitPosition;
                                                nzwischenreg2 |= vreg2 << nBitPosition;

                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nzwischenreg;
                                                Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nzwischenreg >> 8);

                                                Regler.aDatentraegerabbild[nFlag] = (byte)nzwischenreg2;
                                                Regler.aDatentraegerabbild[nFlag + 1] = (byte)(nzwischenreg2 >> 8);
                                            }
                                            else
                                            {
                                                // For positions 0 to 7 only the single bytes at nPos
                                                // and nFlag change.
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitWert);
                                                Regler.aDatentraegerabbild[nFlag] = (byte)(Regler.aDatentraegerabbild[nFlag] & ~nBitWert);

                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (vreg1 << nBitPosition));
                                                Regler.aDatentraegerabbild[nFlag] = (byte)(Regler.aDatentraegerabbild[nFlag] | (vreg2 << nBitPosition));
                                            }
                                    
                                            break;

                                        case (DataType.ByteWMZ1ModeOrTariff):
                                            // Open bit 1 keeps bit 7 and ORs the value into the
                                            // low bits. Otherwise the low seven bits are kept and
                                            // the value is OR-ed in, so the second parameter is
                                            // expected as 0 or 128, the way ParameterWerteAuslesen
                                            // reports it. For example, byte 0x85 with value 3
                                            // under open bit 1 becomes 0x83.
                                            if (nOpenBit == 1)
                                            {
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 128);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                            } 
                                            else 
                                            {
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 127);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                            }                                            
                                            break;

                                        case (DataType.Int16Intel):
                                        case (DataType.Int16IntelMDBReg):
                                            // Convert.ToUInt16 throws for values outside 0 to
                                            // 65535, and the per-item catch logs this without
                                            // writing anything.
                                            UInt16 InhaltWert = Convert.ToUInt16(((ITreeItem)paramToBeCopied).intValue);
                                            Byte[] btArray = new Byte[2];
                                            btArray = BitConverter.GetBytes(InhaltWert);
                                            Array.Copy(btArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                            break;

                                        case (DataType.ByteTemp):
                                            int InhaltWert2 = Convert.ToInt16(((ITreeItem)paramToBeCopied).intValue);
                                            // This is the inverse of the read mapping: -30 to 204
                                            // are stored as value + 30, and anything else as value
                                            // + 285, so -40 becomes 245. A value above 204 gives
                                            // 490 or more, and Convert.ToByte throws.
                                            InhaltWert = (-30 <= InhaltWert2 && InhaltWert2 <= 204) ? (UInt16)(InhaltWert2 + 30) : (UInt16)(InhaltWert2 + 285);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(InhaltWert);
                                            break;

                                        case (DataType.ByteRoomRef):
                                            double dInhaltWert = ((ITreeItem)paramToBeCopied).doubleValue;
                                            // The double is multiplied by 2 and truncated by the
                                            // cast, so 20.5 gives 41 and 20.7 gives 41 as well.
                                            InhaltWert = (UInt16)(dInhaltWert * 2);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(InhaltWert);
                                            break;

                                        case (DataType.DayOfYear):
                                            // GetDate turns a day number into the month in the
                                            // high byte and the day in the low byte. "64" in a
                                            // non-leap year gives 0x0305, stored as 0x05 followed
                                            // by 0x03.
                                            InhaltWert = (UInt16)(GetDate(((ITreeItem)paramToBeCopied).Value));
                                            Byte[] btArray2 = new Byte[2];
                                            btArray2 = BitConverter.GetBytes(InhaltWert);
                                            Array.Copy(btArray2, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                            break;
                                    
                                        case (DataType.Text):  // ASCII mit angegebener maxLaenge (nLaenge)
                                            Byte[] tmpByteArray = Encoding.ASCII.GetBytes(((ITreeItem)paramToBeCopied).Value);
                                            // Exactly nLaenge bytes are written. The ASCII text is
                                            // cut to that length or padded with zero bytes, and
                                            // characters outside ASCII become '?'.
                                            for (int ii = 0; ii < nLaenge; ii++)
                                                Regler.aDatentraegerabbild[dbEntry.nPos + ii] = (ii < tmpByteArray.Length) ? tmpByteArray[ii] : (byte)0;
                                            break;

                                        case (DataType.ByteArray):
                                            int sIntValue = ((ITreeItem)paramToBeCopied).Value.Length;
                                            string sCalcValue = ((ITreeItem)paramToBeCopied).Value;
                                            // The hex string is right-padded with '0' to two
                                            // characters per byte. With nLaenge 3, "A1F" becomes
                                            // "A1F000" and gives 0xA1, 0xF0, 0x00. Characters
                                            // beyond nLaenge * 2 are ignored, and a pair that is
                                            // not hex throws.
                                            for (int i = sIntValue; i < nLaenge * 2; i++)
                                                sCalcValue += "0";

                                            for (int i = 0; i < nLaenge; i++)
                                                Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(sCalcValue.Substring(i * 2, 2), 16);
                                            break;

                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure is logged with the item index and message, and the loop
                        // continues with the next item.
                        Debug.WriteLine("ParameterWerteInReglerabbildKopieren: {0}: {1}", ni, e.Message);
                    }
                }
            }
        }

        /* ------------------------------------------------------------------------------------------ */
        /// <summary>
        /// Schreibt die Werte des alten Reglerabbilds in das Reglerabbild
        /// </summary>
        /// <param name="a_data">Alle Parameter, COs und Flagblöcke der TV4 TreeView</param>
        /// <param name="Olda_data">Werte die in <paramref name="a_data"/> überschrieben werden sollen</param>
        /// <param name="liEditierteWerteLautDatei">editierte Werte laut Datei</param>
        /// <param name="Regler">Globales Reglerabbild, in das die Werte eingetragen werden sollen</param>
        /// <param name="dbSPPTabelle">Geräte und Treiberdatenbank</param>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<String> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            // Old entries whose communicationItem is not a key in dbSPPTabelle are collected here
            // during the first pass.
            List<ParameterEntry> lisBewertendeFlagVariabel = new List<ParameterEntry>();
            // Entries whose id is in liEditierteWerteLautDatei are written again in a second pass
            // after all others, so their values win wherever they share bytes with other entries.
            List<ParameterEntry> lisVerwendeteEditierteKofigParam = new List<ParameterEntry>();
            /* jetzt die Parameterwerte aus dem alten Reglerabbild auslesen und in das Bearbeitungsabbild reinpacken */
            for (int ni = 0; ni < Olda_data.Count; ++ni)
            {
                try
                {
                    // The value comes from the current parameter table of a_data's database,
                    // looked up by the old entry's Id, not from the old entry itself. An Id
                    // missing there throws, and the entry is skipped.
                    string strOldValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[ni].Id)]).Value;
                    string strOldValueOriginal = strOldValue;
                    if (strOldValue.Contains("."))
                    {
                        // A value with a decimal point is reduced to its integer part, except that
                        // ".999" rounds up: "12.999" gives "13" and "12.5" gives "12". ByteRoomRef
                        // and Text later use the unchanged text.
                        if (strOldValue.Contains(".999"))
                        {
                            strOldValue = (int.Parse(strOldValue.Substring(0, strOldValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strOldValue = strOldValue.Substring(0, strOldValue.IndexOf("."));
                        }
                    }

                    int parameterID = int.Parse(Olda_data[ni].Id);
                    #region eingegebene Independent Inputs einlesen
                    // Ids listed in lisInKonsistenteFlagVar are not transferred at all.
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[ni].Id))
                    {
                        // diese Parameter werden nicht übernommen
                    }
                    else if (parameterID > 300 && parameterID < 324)
                    {
                        // Ids 301 to 323 map to single bits from byte 4 on: para = id − 300, byte
                        // = 4 + para / 8, bit = para % 8. For example, 311 gives para 11, byte 5,
                        // bit 3. The value is shifted in unmasked and OR-ed, so the byte must
                        // start at 0 and the value must be 0 or 1.
                        int para = parameterID - 300;
                        int nreg = 4 + para / 8;
                        int nbit = para % 8;
                        Regler.aDatentraegerabbild[nreg] |= (byte)(int.Parse(strOldValue) << nbit);
                    }
                    else if (parameterID > 400 && parameterID < 424)
                    {
                        // Ids 401 to 423 use the same mapping starting at byte 7, so 401 sets bit
                        // 1 of byte 7.
                        int para = parameterID - 400;
                        int nreg = 7 + para / 8;
                        int nbit = para % 8;
                        Regler.aDatentraegerabbild[nreg] |= (byte)(int.Parse(strOldValue) << nbit);
                    }
                    else if (parameterID > 600 && parameterID < 624)
                    {
                        // Ids 601 to 623 map into bytes 10 to 12.
                        int para = parameterID - 600;
                        int nreg = 10 + para / 8;
                        int nbit = para % 8;
                        Regler.aDatentraegerabbild[nreg] |= (byte)(int.Parse(strOldValue) << nbit);
                    }
                    else if (parameterID > 700 && parameterID < 724)
                    {
                        // Ids 701 to 723 map into bytes 13 to 15.
                        int para = parameterID - 700;
                        int nreg = 13 + para / 8;
                        int nbit = para % 8;
                        Regler.aDatentraegerabbild[nreg] |= (byte)(int.Parse(strOldValue) << nbit);
                    }
                    else if (parameterID > 800 && parameterID < 824)
                    {
                        // Ids 801 to 823 map into bytes 16 to 18.
                        int para = parameterID - 800;
                        int nreg = 16 + para / 8;
                        int nbit = para % 8;
                        Regler.aDatentraegerabbild[nreg] |= (byte)(int.Parse(strOldValue) << nbit);
                    }
                    else if (parameterID > 900 && parameterID < 924)
                    {
                        // Ids 901 to 923 map into bytes 19 to 21.
                        int para = parameterID - 900;
                        int nreg = 19 + para / 8;
                        int nbit = para % 8;
                        Regler.aDatentraegerabbild[nreg] |= (byte)(int.Parse(strOldValue) << nbit);
                    }
                    else if (parameterID > 1000 && parameterID < 1024)
                    {
                        // Ids 1001 to 1023 map into bytes 22 to 24, the last of the low reset
                        // block.
                        int para = parameterID - 1000;
                        int nreg = 22 + para / 8;
                        int nbit = para % 8;
                        Regler.aDatentraegerabbild[nreg] |= (byte)(int.Parse(strOldValue) << nbit);
                    }
                    else if (parameterID > 2412 && parameterID < 2436)
                    {
                        // Ids 2413 to 2435 map into bytes 323 to 325 the same way, so 2420 gives
                        // para 8, byte 324, bit 0.
                        int para = parameterID - 2412;
                        int nreg = 323 + para / 8;
                        int nbit = para % 8;
                        Regler.aDatentraegerabbild[nreg] |= (byte)(int.Parse(strOldValue) << nbit);
                    }
                    #endregion
                    else
                    {
                        #region schreibe wichtige Werte weg
                        //Alle wichtigen editierten Werte des vorherigen Reglers werden gemerkt.
                        if (liEditierteWerteLautDatei.Contains(parameterID.ToString()))
                        {
                            // Edited entries are still written in this pass if their address
                            // allows it; this list makes them be written a second time later.
                            lisVerwendeteEditierteKofigParam.Add(Olda_data[ni]);
                        }
                        #endregion

                        // Here the table is keyed by the communicationItem text, and only entries
                        // marked for offline write or offline read are written.
                        if (dbSPPTabelle.ContainsKey(Olda_data[ni].communicationItem))
                        {
                            DB_ENTRY dbEntry = dbSPPTabelle[Olda_data[ni].communicationItem];
                            if (dbEntry.bOfflineWrite || dbEntry.bOfflineRead)
                            {
                                string strPos = Olda_data[ni].communicationItem;
                                DB_ENTRY dbEntry2 = dbSPPTabelle[strPos];
                                DataType DatenTyp = (DataType)Int32.Parse(dbEntry2.strType);
                                // ByteRoomRef and Text receive the original text, so "20.5" keeps
                                // its half step and text containing dots survives intact. Every
                                // other type receives the integer-reduced text.
                                InsertItemToOldAbbild(DatenTyp, (DatenTyp == DataType.ByteRoomRef || DatenTyp == DataType.Text) ? strOldValueOriginal : strOldValue, dbEntry2, Regler, Olda_data[ni]);
                            }
                        }
                        else //Bewertete Flagvariable
                        {
                            // Entries whose communicationItem is not a key in dbSPPTabelle end up
                            // here.
                            lisBewertendeFlagVariabel.Add(Olda_data[ni]);
                        }
                    }

                }
                catch (Exception e)
                {
                    Debug.WriteLine("ParameterWerteInAltesReglerabbildKopieren: {0}: {1}", ni, e.Message);
                }
            }
            List<string> temp = new List<string>();

            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                // temp holds "&" plus each id in lisKonsistenteFlagVar, e.g. "&10". Edited entries
                // whose communicationItem equals one of these strings are not written in the
                // second pass.
                temp.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));
            }

            #region Werte der editierten Parameter in das Reglerabbild schreiben
            for (int i = 0; i < lisVerwendeteEditierteKofigParam.Count; i++)
            {
                // The try wraps each edited entry, so a failure skips only that entry.
                try
                {
                if (!temp.Contains(lisVerwendeteEditierteKofigParam[i].communicationItem))
                {
                    // The value is read and reduced again exactly as in the first pass.
                    string strOldValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(lisVerwendeteEditierteKofigParam[i].Id)]).Value;
                    string strOldValueOriginal = strOldValue;
                    if (strOldValue.Contains("."))
                    {
                        if (strOldValue.Contains(".999"))
                        {
                            strOldValue = (int.Parse(strOldValue.Substring(0, strOldValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strOldValue = strOldValue.Substring(0, strOldValue.IndexOf("."));
                        }
                    }
                    if (dbSPPTabelle.ContainsKey(lisVerwendeteEditierteKofigParam[i].communicationItem))
                    {
                        DB_ENTRY dbEntry = dbSPPTabelle[lisVerwendeteEditierteKofigParam[i].communicationItem];
                        // In this pass only bOfflineWrite counts; an entry marked only for offline
                        // read is not written again.
                        if (dbEntry.bOfflineWrite)
                        {
                            string strPos = lisVerwendeteEditierteKofigParam[i].communicationItem;
                            DB_ENTRY dbEntry2 = dbSPPTabelle[strPos];
                            DataType DatenTyp = (DataType)Int32.Parse(dbEntry2.strType);
                            InsertItemToOldAbbild(DatenTyp, (DatenTyp == DataType.ByteRoomRef || DatenTyp == DataType.Text) ? strOldValueOriginal : strOldValue, dbEntry2, Regler, lisVerwendeteEditierteKofigParam[i]);
                        }
                    }
                    else
                    {
                        // A communicationItem that is not a table key is treated as a reference.
                        // Its '&' characters are removed and the rest is matched against the Ids
                        // of the old entries: "&42" points to the entry with Id "42". That entry's
                        // communicationItem supplies the position, while the value still comes
                        // from the edited entry.
                        string sampComItem = lisVerwendeteEditierteKofigParam[i].communicationItem.Replace("&", "");
                        for (int j = 0; j < Olda_data.Count; j++)
                        {
                            if (Olda_data[j].Id == sampComItem)
                            {
                                string strPos = Olda_data[j].communicationItem;
                                if (dbSPPTabelle.ContainsKey(strPos))
                                {
                                    DB_ENTRY dbEntry = dbSPPTabelle[strPos];
                                    if (dbEntry.bOfflineWrite)
                                    {
                                        DataType DatenTyp = (DataType)Int32.Parse(dbEntry.strType);
                                        InsertItemToOldAbbild(DatenTyp, (DatenTyp == DataType.ByteRoomRef || DatenTyp == DataType.Text) ? strOldValueOriginal : strOldValue, dbEntry, Regler, lisVerwendeteEditierteKofigParam[i]);
                                    }
                                }
                                // Only the first old entry with the matching Id is used.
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
            #endregion 
        }

        /* ------------------------------------------------------------------------------------------ */
        /// <summary>
        /// setzt den Wert im Reglerabbild
        /// </summary>
        /// <param name="nDatentyp">Datentyp des Eintrags</param>
        /// <param name="sValue">neuer Wert</param>
        /// <param name="dbEntry">DB-Eintrag</param>
        /// <param name="Regler">das gesamte Reglerabbild</param>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data)
        {
            // Converts the sValue text into the bytes at dbEntry.nPos. Exceptions are not caught
            // here; they reach the caller's per-entry catch.
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    byte nBitWert = 0;
                    // Text containing any letter from a to f is parsed as hex, otherwise as
                    // decimal. So "1A" gives 26, but "19" gives 19 and "10" gives ten.
                    if (sValue.IndexOfAny("abcdefABCDEF".ToCharArray()) != -1)
                    { 
                        nBitWert = Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        nBitWert = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = nBitWert;
                    break;
                case DataType.BitsInByte:
                    // The subtype is parsed without an empty check, so an empty subtype throws
                    // FormatException. Positions 8 to 15 go into the next byte, as in the bulk
                    // writer.
                    int nBitPosition = Int32.Parse(dbEntry.strSubType);
                    int nBit = 1 << nBitPosition;
                    if (nBitPosition > 7)
                    {
                        int nBitLocalWert = 0;

                        nBitWert = Convert.ToByte(sValue);
                        nBitLocalWert = Regler.aDatentraegerabbild[dbEntry.nPos];
                        nBitLocalWert += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                        nBitLocalWert &= ~nBit;
                        nBitLocalWert |= nBitWert << nBitPosition;
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nBitLocalWert;
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nBitLocalWert >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBit);
                        nBitWert = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | nBitWert << nBitPosition);
                    }
                    break;
                // No bytes are written for ErrMsgCodeFrom2Reg entries taken from an old image.
                case DataType.ErrMsgCodeFrom2Reg:
                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    /* We need to identify which parameter we have, cause the open bit param are written in one register
                       Two separate writes won't work! */
                    if ((Olda_data.Id == "832"))
                    {
                        // The two parameters sharing this byte are told apart by Id. Id 832 keeps
                        // bit 7 and ORs into the low bits; Id 856 keeps the low seven bits and ORs
                        // its value in; any other Id writes nothing.
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 128);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
                    }
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 127);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // This is an unsigned 16-bit write in BitConverter order, the same as the bulk
                    // writer; text outside 0 to 65535 throws.
                    UInt16 InhaltWert = Convert.ToUInt16(sValue);
                    Byte[] btArray = new Byte[2];
                    btArray = BitConverter.GetBytes(InhaltWert);
                    Array.Copy(btArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.ByteTemp:
                    int InhaltWert2 = Convert.ToInt16(sValue);
                    // The temperature encoding is the same as in the bulk writer, so "-40" is
                    // stored as 245.
                    InhaltWert = (-30 <= InhaltWert2 && InhaltWert2 <= 204) ? (UInt16)(InhaltWert2 + 30) : (UInt16)(InhaltWert2 + 285);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(InhaltWert);
                    break;
                case DataType.ByteRoomRef:
                    // The text is parsed with the invariant culture, so the separator must be a
                    // point: "20.5" gives 41. The bulk writer takes the number from doubleValue
                    // instead.
                    double dInhaltWert = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    InhaltWert = (UInt16)(dInhaltWert * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(InhaltWert);
                    break;
                case DataType.DayOfYear:
                    InhaltWert = (UInt16)(GetDate(sValue));
                    Byte[] btArray2 = new Byte[2];
                    btArray2 = BitConverter.GetBytes(InhaltWert);
                    Array.Copy(btArray2, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text:
                    // The length comes from the subtype, and the text is cut or zero-padded to it.
                    int nLaengeString  = Int32.Parse(dbEntry.strSubType);
                    byte[] tmpAarray = Encoding.ASCII.GetBytes(sValue);
                    for (int i = 0; i < nLaengeString; i++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < tmpAarray.Length) ? tmpAarray[i] : (byte)0;
                    break; 
                case DataType.ByteArray:
                    // Hex text is padded with '0' to twice the subtype length and parsed pairwise,
                    // as in the bulk writer.
                    int nLaengeStringHex  = Int32.Parse(dbEntry.strSubType);
                    int sIntValue = sValue.Length;
                    string sCalcValue = sValue;
                    for (int i = sIntValue; i < nLaengeStringHex * 2; i++)
                        sCalcValue += "0";

                    for (int i = 0; i < nLaengeStringHex; i++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(sCalcValue.Substring(i * 2, 2), 16);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Eine einzelne Änderung im Reglerabbild schreiben
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Writes one item with the same per-type encodings as
            // ParameterWerteInReglerabbildKopieren, but without the duplicate-address merging, the
            // alternative-source search and the parameter 6 split. Any exception is swallowed,
            // leaving whatever bytes were already written.
            try
            {
                // A null or "0" communicationItem means the item has no address. The cast to
                // object makes the null test a reference comparison.
                if ((object)a_data.communicationItem != null && a_data.communicationItem != "0")
                {
                    /* vollständigen DB-Eintrag aus der Liste holen. */
                    DB_ENTRY dbEntry = new DB_ENTRY();
                    // An unknown address throws KeyNotFoundException inside GetXMLData and ends
                    // this call silently.
                    dbEntry = GetXMLData(a_data, dbSPPTabelle);
                    int pA = Int32.Parse(a_data.communicationItem);

                    bool bParameterIsAllowed = true;

                    DataType nDatentyp = (DataType)Int32.Parse(dbEntry.strType);

                    int nLaenge = 0;
                    int nBitPosition = 0;
                    int nBitWert = 0;
                    int nBitPosition2 = 0;
                    int nOpenBit = 0;
                    int nFlag = 99999;

                    if (dbEntry.strSubType != "")
                    {
                        if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                        {
                            nLaenge = Int32.Parse(dbEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nOpenBit = Int32.Parse(dbEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nBitPosition2 = dbEntry.strSubType.IndexOf(',');
                            nFlag = Int32.Parse(dbEntry.strSubType.Substring(nBitPosition2 + 1));
                            nBitPosition = Int32.Parse(dbEntry.strSubType.Substring(0, nBitPosition2));
                            nBitWert = 1 << nBitPosition;
                        }
                        else
                        {
                            nBitPosition = Int32.Parse(dbEntry.strSubType);
                            nBitWert = 1 << nBitPosition;
                        }
                    }

                    byte nWert = 0;

                    if (bParameterIsAllowed)
                    {
                        switch (nDatentyp)
                        {
                            case (DataType.Byte):
                            case (DataType.ByteNoOffset):
                                // An overflow here throws and is swallowed, so the byte keeps its
                                // previous value; this path does not split the value into
                                // parameter 8.
                                nWert = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = nWert;
                                break;

                            case (DataType.BitsInByte):
                                if (nBitPosition > 7)
                                {
                                    int nBitLocalWert = 0;

                                    nWert = Convert.ToByte(a_data.intValue);
                                    nBitLocalWert = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    nBitLocalWert += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                                    nBitLocalWert &= ~nBitWert;
                                    nBitLocalWert |= nWert << nBitPosition;
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nBitLocalWert;
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nBitLocalWert >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitWert);
                                    nWert = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | nWert <<nBitPosition);
                                }
                                break;

                            case (DataType.ErrMsgCodeFrom2Reg):
                                int vreg1 = 0;
                                int vreg2 = 0;
                                // Same state mapping as the bulk writer: 2 gives 0 and 0, 1 gives
                                // 1 and 1, 0 gives 0 and 1.
                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    vreg1 = 0; 
                                    vreg2 = 0;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    vreg1 = 1;
                                    vreg2 = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    vreg1 = 0;
                                    vreg2 = 1;
                                }


                                /* wenn die Parameter im Reglerabbild in verschiedenen Registern liegen, dann beides tun */
                                if (nBitPosition > 7)
                                {
                                    int nzwischenreg = 0;

                                    nzwischenreg = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    nzwischenreg += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

                                    int nzwischenreg2 = 0;

                                    nzwischenreg2 = Regler.aDatentraegerabbild[nFlag];
                                    nzwischenreg2 += Regler.aDatentraegerabbild[nFlag + 1] << 8;

                                    nzwischenreg &= ~nBitWert;
                                    nzwischenreg2 &= ~nBitWert;

                                    nzwischenreg |= vreg1 << nBitPosition;
                                    nzwischenreg2 |= vreg2 << nBitPosition;

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nzwischenreg;
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nzwischenreg >> 8);

                                    Regler.aDatentraegerabbild[nFlag] = (byte)nzwischenreg2;
                                    Regler.aDatentraegerabbild[nFlag + 1] = (byte)(nzwischenreg2 >> 8);
                                    break;
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitWert);
                                    Regler.aDatentraegerabbild[nFlag] = (byte)(Regler.aDatentraegerabbild[nFlag] & ~nBitWert);

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (vreg1 << nBitPosition));
                                    Regler.aDatentraegerabbild[nFlag] = (byte)(Regler.aDatentraegerabbild[nFlag] | (vreg2 << nBitPosition));
                                    break;
                                }

                            case (DataType.ByteWMZ1ModeOrTariff):
                                // Same shared-byte rule as the bulk writer: open bit 1 writes the
                                // low seven bits, otherwise bit 7 is written.
                                if (nOpenBit == 1)
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 128);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(a_data.intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 127);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(a_data.intValue));
                                }
                                break;

                            case (DataType.Int16Intel):
                            case (DataType.Int16IntelMDBReg):
                                UInt16 InhaltWert = Convert.ToUInt16(a_data.intValue);
                                Byte[] btArray = new Byte[2];
                                btArray = BitConverter.GetBytes(InhaltWert);
                                Array.Copy(btArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;

                            case (DataType.ByteTemp):
                                int InhaltWert2 = Convert.ToInt16(a_data.intValue);
                                // Same temperature encoding as the other writers; values above 204
                                // overflow the byte and throw.
                                InhaltWert = (-30 <= InhaltWert2 && InhaltWert2 <= 204) ? (UInt16)(InhaltWert2 + 30) : (UInt16)(InhaltWert2 + 285);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(InhaltWert);
                                break;

                            case (DataType.ByteRoomRef):
                                double dInhaltWert = a_data.doubleValue;
                                // Half-step encoding from doubleValue, truncated, so 20.5 gives
                                // 41.
                                InhaltWert = (UInt16)(dInhaltWert * 2);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(InhaltWert);
                                break;

                            case (DataType.DayOfYear):
                                InhaltWert = (UInt16)(GetDate(a_data.Value));
                                Byte[] btArray2 = new Byte[2];
                                btArray2 = BitConverter.GetBytes(InhaltWert);
                                Array.Copy(btArray2, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;

                            case (DataType.Text):
                                byte[] tmpByteArray = Encoding.ASCII.GetBytes(a_data.Value);
                                for (int i = 0; i < nLaenge; i++)
                                    Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < tmpByteArray.Length) ? tmpByteArray[i] : (byte)0;
                                break;

                            case (DataType.ByteArray):
                                int sIntValue = a_data.Value.Length;
                                string sCalcValue = a_data.Value;
                                for (int i = sIntValue; i < nLaenge * 2; i++)
                                    sCalcValue += "0";

                                for (int i = 0; i < nLaenge; i++)
                                    Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(sCalcValue.Substring(i * 2, 2), 16);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }




        /* ====================================================================== */
        /* Sucht in der RENVOTIX-Tabelle die Datenbankzeile, die zu der mittels communicationItem gegebenen SDC-Adresse gehört, und gibt sie zurück */
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY dbEntry = new DB_ENTRY();

            // The communicationItem text is converted to int. The dictionary indexer throws
            // KeyNotFoundException for an unknown address, and each caller catches that per item.
            int sdcAddress = Convert.ToInt32(stTreeItem.communicationItem);

            dbEntry = dbSPPTabelle[sdcAddress];

            return dbEntry;
        }

       
        /* ====================================================================== */
        /* Ermittlung des Jahrestages aus Monat und Tag */
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            // nDays walks the months before nMonth, adding their lengths, and then the day is
            // added. The current year's calendar is used, so month 3, day 5 gives 64 in a normal
            // year and 65 in a leap year. A month above 12 makes DaysInMonth throw.
            int nDays = 1;
            int nTagesNr = 0;

            /* es werden die Tage der vollständigen Monate aufaddiert */
            while (nDays < nMonth)
            {
                nTagesNr += DateTime.DaysInMonth(DateTime.Now.Year, nDays);
                nDays++;
            }
            // Month 0 or 1 adds no month lengths, so the result is just the day.
            nTagesNr += nDay;

            strDatex = nTagesNr.ToString();
            Trace.WriteLine(String.Format("SetDayOfYear >> {0} ", strDatex));
            // Always returns 0; the result travels only through strDatex.
            return 0;
        }


        /* ====================================================================== */
        /* Ermittlung von Monat und Tag aus dem Jahrestag */
        private static int GetDate(string strDatum)
        {
            int nDatum = 0;
            int nMonat = 1;
            int nAddDays = 0;
            int nTagesNrCalc = 0;
            // The day number is parsed with Convert.ToInt32, so plain integer text such as "64" is
            // required and decimals throw.
            int nTagesNr = Convert.ToInt32(strDatum);

            /* es werden die Tage der vollständigen Monate aufaddiert, bis der Jahrestag erreicht ist */
            while (true)
            {
                // Month lengths of the current year are summed until they reach the day number.
                // For 64: 31 < 64, then 59 < 64, then 90 ≥ 64, so the month is 3. A number beyond
                // the year's length runs the month past 12, and DaysInMonth throws.
                nTagesNrCalc += DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
                if (nTagesNrCalc >= nTagesNr)
                {
                    break;
                }
                else
                {
                    nMonat++;
                }
            }

            // Removing the last month again leaves the days before it: 90 − 31 = 59, and 64 − 59 =
            // 5 is the day.
            nTagesNrCalc -= DateTime.DaysInMonth(DateTime.Now.Year, nMonat);

            nAddDays = nTagesNr - nTagesNrCalc;
            // The month goes in the high byte and the day in the low byte: (3 << 8) + 5 = 773 =
            // 0x0305. Day number 0 gives 256, which is month 1, day 0.
            nDatum = (nMonat << 8) + nAddDays;

            return nDatum;
        }


        /// <summary>
        /// This public list is mutable. Each id in it is compared as "&amp;id" against
        /// communicationItem in the second pass of ParameterWerteInAltesReglerabbildKopieren.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };
    
        /// <summary>
        /// Ids whose old values ParameterWerteInAltesReglerabbildKopieren never transfers.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };

        /// <summary>
        /// Addresses that get duplicate handling in ParameterWerteInReglerabbildKopieren and
        /// range-error resetting in VerriegelungenAuslesen. The index of an address in this array
        /// is also its row in tmpDoppelte.
        /// </summary>
        static int[] aDoppelteSDCEintraegeMitAndererRange = new int[]{ 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        /// <summary>
        /// Addresses for which a later duplicate does not take the first item's value, and whose
        /// value may be copied back to an invisible first item. Together with the previous array,
        /// they trigger the alternative-source search.
        /// </summary>
        static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101, 17, 7193, 36, 7195 };


        /// <summary>
        /// Uppercase hex digits, indexed by nibble value from 0 to 15.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Addresses whose range-error and limit flags ErrorFlagsFBParameterUeberpruefen clears.
        /// </summary>
        static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };

        /* ------------------------------------------------------------------------------------------ */
        /// <summary>
        /// Setzt die Sichtbarkeit der COs, FBs, PAs, Zeitprogramme, des Handbetriebs und des Einheitenumrechners
        /// in der Treeview anhand der Verriegelungen aus dem Reglerabbild
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // nIndex is the single cursor through the flat tree list. Every section continues
            // where the previous one stopped, so the tree order must match the counts in
            // stSichtbarkeit exactly.
            int nIndex = 0;

            int nParameter = 0;
            int nZaehlerCO = 0;
            int nZaehlerFB = 0;
            int nZaehlerFBParameter = 0;
            int nTempID = 0; /* Merkt sich die Displayid des letzten PA */

            CBaseDatabase db = (CBaseDatabase)a_data[0].database;

            // With no protocol index, the tree flags stay as they are.
            if(db.currentMainTable.sdcCurrentProtocolIndex == -1 )
            {
                return;
            }

            // Reading through a copy of the struct is enough here, since nothing in it is changed.
            Verriegelungen sichtbar = Regler.stSichtbarkeit;

            /* alle Einträge überspringen bis "STARTREGLERABBILD" gefunden wird */
            while (true)
            {
                // This is a linear scan. If no item is named STARTREGLERABBILD, the index runs
                // past the list and the indexer throws. The cursor ends just after the marker.
                if (a_data[nIndex++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }


            /* Sichtbarkeit der COs, FBs und FB-Parameter setzen */
            try
            {

                nZaehlerCO = 0;
                // The expected tree layout per CO is: the CO directory item, an item whose name is
                // the display id, then for each FB its entry, its value, its parameters, and an
                // FBPARAMETERENDE marker.
                for (; nZaehlerCO < sichtbar.nCOAnzahl; ++nZaehlerCO)
                {
                    COStruct aktuell = sichtbar.astCOs[nZaehlerCO];
                    if (aktuell.bSichtbar == 1)
                    {
                        // The CO's directory visibility follows bSichtbar, and only the value 1
                        // counts as visible.
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    ++nIndex;

                    // The item after the CO directory must have a numeric name. It is kept as
                    // displayID for the FB 19 special case below.
                    int displayID = Convert.ToInt32(a_data[nIndex].name);

                    ++nIndex;

                    nZaehlerFB = 0;
                    for (; nZaehlerFB < aktuell.nFBAnzahl; ++nZaehlerFB)
                    {
                        if (aktuell.bSichtbar == 1)
                        {
                            // The FB entry inherits FlagVisible from its CO, while FlagHide
                            // follows the FB's own bSichtbar, so a visible CO can still hide
                            // single FBs.
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }


                        FBStruct aktuellFB = aktuell.astFBs[nZaehlerFB];
                        if (aktuellFB.bSichtbar == 1)
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                        }

                        /* FB-Eintrag und FB-Wert überspringen */
                        nIndex += 2;

                        // With a parameter count of 0, every item up to FBPARAMETERENDE is hidden,
                        // whatever the tree holds, and the marker itself is stepped over
                        // afterwards.
                        if (aktuellFB.nFBParameterAnzahl == 0)
                        {
                            // Each item gets FlagVisible from the CO and always gets FlagHide.
                            while (a_data[nIndex].name != "FBPARAMETERENDE")
                            {
                                if (aktuell.bSichtbar == 1)
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                a_data[nIndex++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            ++nIndex;
                        }
                        /* im Feldblock sind Parameter enthalten */
                        else
                        {
                            nZaehlerFBParameter = 0;
                            // Otherwise exactly nFBParameterAnzahl items get FlagVisible from the
                            // CO and FlagHide from their entry in aFBParameterSichtbar.
                            for (; nZaehlerFBParameter < aktuellFB.nFBParameterAnzahl; ++nZaehlerFBParameter)
                            {
                                if (aktuell.bSichtbar == 1)
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                if (aktuellFB.aFBParameterSichtbar[nZaehlerFBParameter] == 1)
                                {
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                ++nIndex;
                            }
                            /* überzählige Parameter des FB 19 mit Display 9 ausblenden und auf Default setzen */
                            if (nZaehlerFB == 19 && aktuellFB.nFBParameterAnzahl == 3 && displayID == 9
                                && a_data[nIndex].name != "FBPARAMETERENDE")
                            {
                                // For FB index 19 with three parameters under display 9, the next
                                // five items are hidden. Any of them with a range or limit flag is
                                // reset to its default and those flags are cleared. Only the first
                                // of the five is checked against FBPARAMETERENDE.
                                for (int j = 0; j < 5; j++)
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    if ((a_data[nIndex].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                    {
                                        a_data[nIndex].Value = a_data[nIndex].defaultValue;
                                        a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                    }
                                    ++nIndex;
                                }
                            }
                            // Steps over one more item, which is the FBPARAMETERENDE marker when
                            // the layout matches the counts.
                            ++nIndex;
                        }
                    }
                }
            }

            catch (Exception e)
            {
                throw e;
            }


            /* Sichtbarkeit der PA */
            try
            {

                nZaehlerCO = 0;
                // PAs follow the COs directly: a PA directory item, an item whose name is the
                // display id, then exactly nParameterAnzahl parameter items, with no end marker.
                for (; nZaehlerCO < sichtbar.nPAAnzahl; ++nZaehlerCO)
                {
                    PAStruct aktuell = sichtbar.astPAs[nZaehlerCO];
                    if (aktuell.bSichtbar == 1)
                    {
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    ++nIndex;

                    /* DisplayID */
                    nTempID = Convert.ToInt32(a_data[nIndex].name);

                    /* die IDENT-PAs (DisplayID 5) werden immer sichtbar gesetzt */
                    if (nTempID == 5)
                    {
                        // Display id 5 overrides bSichtbar and always makes the PA directory
                        // visible; its parameters still follow the PA's own bSichtbar.
                        a_data[nIndex - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }

                    ++nIndex;


                    /* Sichtbarkeit der Parameter des PA */
                    nParameter = 0;
                    for (; nParameter < aktuell.nParameterAnzahl; ++nParameter)
                    {
                        // A parameter is shown only if both the PA's flag and its own entry are 1.
                        if ((aktuell.bSichtbar == 1) && (aktuell.aPAParameterSichtbar[nParameter] == 1))
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                            TParameterFlags AuslassenWenn = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                            // Items named PAPARAMETERDUMMY skip the address check. Every other
                            // hidden item needs a numeric communicationItem, or Int32.Parse throws
                            // and the catch below rethrows the exception.
                            if (a_data[nIndex].name != "PAPARAMETERDUMMY")
                            {
                                int nCommunicationItem = Int32.Parse(a_data[nIndex].communicationItem);

                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    if (nCommunicationItem == aDoppelteSDCEintraegeMitAndererRange[i])
                                    {
                                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                                        if ((a_data[nIndex].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            // A hidden item at one of the duplicate addresses with
                                            // a range error loses its error and limit flags, is
                                            // set to its default, and is then clamped. For
                                            // example, default 5 with minimum 10 sets doubleValue
                                            // to 10.
                                            a_data[nIndex].parameterFlags &= ~AuslassenWenn;
                                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagRangeError;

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
                        ++nIndex;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }


            /* ===================================================================================== */
            /* Sichtbarkeit der Zeitprogramme einlesen */
            Byte[] aSichtbarkeitZPs = Regler.stSichtbarkeit.stZPs.aSichtbar;

            // For each time program, the cursor advances to the next item whose type name contains
            // DIRECTORYTABLE (compared in upper case) and sets that item's directory visibility
            // from aSichtbar.
            for (int i = 0; i < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; i++)
            {
                while (!(a_data[nIndex]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")) ++nIndex;
                if (aSichtbarkeitZPs[i] == 1)
                {
                    a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                nIndex++; 
            }


            /* ===================================================================================== */
            /* Sichtbarkeit des Handbetriebmenüs einlesen */
            Byte[] aSichtbarkeitHBs = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // The manual-operation items start after the HANDBETRIEBANFANG marker. If the marker
            // is missing, the cursor runs past the list and the indexer throws.
            while (a_data[nIndex].name != "HANDBETRIEBANFANG")
            {
                nIndex++;
            }
            nIndex++;
            
            // nAnzahlItems − 1 items are updated, so a count of 3 updates two items and a count of
            // 0 updates none.
            for (int i = 0; i < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; i++)
            {
                if (aSichtbarkeitHBs[i] == 1)
                {
                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                nIndex++;
            }
            

            /* ===================================================================================== */
            /* Verriegelung des Einheitenumrechners (Converters) einlesen */
            

            if (!(nIndex < a_data.Count))
            {
                // From here on a missing converter block is allowed: reaching the end of the list
                // simply returns.
                return;
            }

            while (a_data[nIndex].name != "ANFANGWMZCONVERSION")
            {
                nIndex++;
                if (!(nIndex < a_data.Count))
                {
                    return;
                }
            }

            // The seven items after ANFANGWMZCONVERSION are read as settings. For the first four,
            // any non-zero value counts as true.
            int nSekunden = a_data[nIndex + 1].intValue;
            bool bSekunden = true;
            if (nSekunden == 0) bSekunden = false;

            int nCelsius = a_data[nIndex + 2].intValue;
            bool bCelsius = true;
            if (nCelsius == 0) bCelsius = false;

            int nMeter = a_data[nIndex + 3].intValue;
            bool bMeter = true;
            if (nMeter == 0) bMeter = false;

            int nMS = a_data[nIndex + 4].intValue;
            bool bMS = true;
            if (nMS == 0) bMS = false;

            int nSpan = a_data[nIndex + 5].intValue;
            int nZero = a_data[nIndex + 6].intValue;
            int nAutoSpanZero = a_data[nIndex + 7].intValue;

            // The items at offsets +12 to +19 from the marker, two groups of four, are hidden
            // first. The conditions below may then give one group the flags of the items at +8 to
            // +11.
            for (int i = 0; i < 4; i++)
            {
                /* Die Blöcke zunächst ausblenden */
                a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
            }

            if ((bSekunden && bMeter && nZero == 0))
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }


            if ((bSekunden && bCelsius && nSpan == 0))
            {
                for (int i = 0; i < 4; i++)
                {
                    // With seconds and Celsius set and span 0, the +12 group takes the flags of +8
                    // to +11, and those four items are hidden.
                    a_data[nIndex + 12 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
                    a_data[nIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }


            if ((bSekunden && bMS && nAutoSpanZero == 0))
            {
                for (int i = 0; i < 4; i++)
                {
                    // With seconds and MS set and auto span/zero 0, the +16 group takes the flags
                    // of +8 to +11, and the +12 group is hidden again. If the Celsius case also
                    // matched, +8 to +11 were already hidden, so the +16 group receives hidden
                    // flags.
                    a_data[nIndex + 12 + 4 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
                    a_data[nIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
        }

        /* Setzt bei den FB-Parametern ohne Bereichsfehler die Vorbehandlungs-Flags zurück */
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                // Clears the range-error and limit flags of item ni only if its numeric address is
                // in aSDCEintraegeFBParameterOhneRangeError and the range error is set. A
                // non-numeric address or a bad index is swallowed.
                int nCommunicationItem = Int32.Parse(a_data[ni].communicationItem);
                TParameterFlags AuslassenWenn = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (nCommunicationItem == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~AuslassenWenn;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }


        /* ------------------------------------------------------------------------------------------ */
        /// <summary>
        /// Liest die Werte aus dem Reglerabbild als Defaultwerte der Parameter aus
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, 
            Dictionary<int, string> dcDefaults)
        {
            // Fills dcDefaults with the image's value for each parameter id, using the same
            // decoding as ParameterWerteAuslesen; the tree items themselves are not changed.
            int sdcRange = -1;
            CBaseDatabase db = (CBaseDatabase)a_data[0].database;
            // semiTV4 is true when a protocol index exists, and addresses then come from
            // communicationItem. Otherwise only the conversion table can supply them.
            bool semiTV4 = false;
            Dictionary<int, string> conversionTable = null;
            
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                IXRIRIO.TV4Interfaces.IOperatingMode operatingMode = db.getAdditionalValue("OperatingMode") as IXRIRIO.TV4Interfaces.IOperatingMode;
                if (operatingMode.getAction() == IXRIRIO.TV4Interfaces.TTV4Action.Convert)
                {
                    // Outside Convert mode the conversion table stays null, so with no protocol
                    // index every item is skipped.
                    conversionTable = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                semiTV4 = true;
            }
           
            /* jetzt die Daten aus dem übergebenen Reglerabbild auslesen und als Defaultwerte merken */
            for (int ni = 0; ni < a_data.Count; ++ni)
            {
                try 
                {
                    if (a_data[ni] is IXRIRIO.CoreObjects.IBaseParameter) 
                    {
                        int index = (a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id;

                        if (!semiTV4)
                        {
                            if (conversionTable != null && conversionTable.ContainsKey(index) && conversionTable[index] != null)
                            {
                                sdcRange = Convert.ToInt32(conversionTable[index]);
                            }
                            else
                            {
                                // Items not listed in the conversion table get no default.
                                continue;
                            }
                        }
                        else
                        {
                            // A null communicationItem gives -1, and the item is skipped because
                            // the address check below then fails.
                            sdcRange = ((ITreeItem)(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter)).communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter)).communicationItem) : -1;
                        }

                        /* prüfen ob communicationItem (SDC-Adresse) vorhanden, in diesem Falle dann die Daten einlesen */
                        if (sdcRange != -1 || a_data[ni].communicationItem != null)
                        {
                            /* vollständigen DB-Eintrag aus der Liste holen */
                            DB_ENTRY dbEntry;

                            if (sdcRange != -1)
                                dbEntry = Utility.GetXMLData(sdcRange, dbSPPTabelle);
                            else
                                dbEntry = GetXMLData(a_data[ni], dbSPPTabelle);

                            DataType nDatentyp = (DataType)Int32.Parse(dbEntry.strType);

                            int nLaenge = 0;
                            int nBitPosition = 0;
                            int nBitWert = 0;
                            int nBitPosition2 = 0;
                            int nOpenBit = 0;
                            int nFlag = 99999;

                            if (dbEntry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                {
                                    nLaenge = Int32.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nOpenBit = Int32.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nBitPosition2 = dbEntry.strSubType.IndexOf(',');
                                    nFlag = Int32.Parse(dbEntry.strSubType.Substring(nBitPosition2 + 1));
                                    nBitPosition = Int32.Parse(dbEntry.strSubType.Substring(0, nBitPosition2));
                                    nBitWert = 1 << nBitPosition;
                                }
                                else
                                {
                                    nBitPosition = Int32.Parse(dbEntry.strSubType);
                                    nBitWert = 1 << nBitPosition;
                                }
                            }

                            int nWertInReglerabbild = 0;
                            switch (nDatentyp)
                            {
                                case (DataType.Byte):
                                case (DataType.ByteNoOffset):
                                    // The indexer adds or replaces the entry for this id, so a
                                    // parameter id that appears twice keeps the value of the later
                                    // item.
                                    dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = Regler.aDatentraegerabbild[dbEntry.nPos].ToString();
                                    break;

                                case (DataType.BitsInByte):
                                    nWertInReglerabbild = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitWert) >> nBitPosition;
                                    dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = nWertInReglerabbild.ToString();
                                    break;

                                case (DataType.ErrMsgCodeFrom2Reg):
                                    nWertInReglerabbild = 0;
                                    // Same three-state decoding as ParameterWerteAuslesen: a flag
                                    // bit of 0 gives 2.
                                    int nFlagsVariable1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitWert) >> nBitPosition;
                                    int nFlagsVariable2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nFlag) & nBitWert) >> nBitPosition;

                                    /* 0 aus und 1 an, aber verriegelt (2) sobald der Freigabeblock 0 hat */
								    if (nFlagsVariable2 == 0)
								    {
                                        nWertInReglerabbild = 2;
								    }
								    else
								    {
                                        nWertInReglerabbild = nFlagsVariable1;
  								    }
                                    dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = nWertInReglerabbild.ToString();
                                    break;

                                case (DataType.ByteWMZ1ModeOrTariff):
                                    if (nOpenBit == 1)
                                    {
                                        dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 127).ToString();
                                    }
                                    else
                                    {
                                        dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 128).ToString();
                                    }

                                    break;

                                case (DataType.Int16Intel):
                                case (DataType.Int16IntelMDBReg):
                                    UInt16 InhaltWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = InhaltWert.ToString();
                                    break;

                                case (DataType.ByteTemp):
                                    int InhaltWert2 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    // Same temperature decoding as the reader above, so raw 50
                                    // gives "20".
                                    int nTemperatur = (0 <= InhaltWert2 && InhaltWert2 <= 234) ? InhaltWert2 - 30 : InhaltWert2 - 285;
                                    dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = nTemperatur.ToString();
                                    break;

                                case (DataType.ByteRoomRef):
                                    double dInhaltWert = (double)Regler.aDatentraegerabbild[dbEntry.nPos] / 2;
                                    dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = dInhaltWert.ToString();
                                    break;

                                case (DataType.DayOfYear):
                                    {
                                        int nMonat;
                                        int nTag;
                                        string strDatum = "";

                                        int InhaltWert3 = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                        nMonat = (InhaltWert3 >> 8) & 255;
                                        nTag = InhaltWert3 & 255;
                                        SetDayOfYear(nMonat, nTag, ref strDatum);
                                        // The day number is stored as text, e.g. "64" for 0x0305
                                        // in a non-leap year.
                                        dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = strDatum;
                                    }

                                    break;

                                case (DataType.Text):
                                    String strDatenASCII = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nLaenge).Trim(new char[] { '\0' });
                                    dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = strDatenASCII;
                                    break;
                                case (DataType.ByteArray):
                                    StringBuilder stringBuilderHex = new StringBuilder(nLaenge * 2);
                                    for (int value = 0; value < nLaenge; value++)
                                    {
                                        byte byteValue = Regler.aDatentraegerabbild[value + dbEntry.nPos];
                                        stringBuilderHex.Append(HEX_TABLE[byteValue >> 4]);
                                        stringBuilderHex.Append(HEX_TABLE[byteValue & 0xf]);
                                    }
                                    String strDatenHex = stringBuilderHex.ToString();
                                    dcDefaults[(a_data[ni] as IXRIRIO.CoreObjects.IBaseParameter).id] = strDatenHex;
                                    break;

                                default:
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

        /* ====================================================================== */
        /* Sichtbarkeit eines PA und seiner Parameter */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// With Pack = 1 the byte is followed directly by the int, so one PAStruct is 1 + 4 +
            /// 60 = 65 bytes in marshaled form.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// The number of used entries in aPAParameterSichtbar; VerriegelungenAuslesen walks
            /// exactly this many tree items.
            /// </summary>
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// The count parameter is a byte, so only counts from 0 to 255 can be passed. The array
            /// is allocated with the 60 entries that the marshaling attribute declares.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }

        /* Sichtbarkeit eines Funktionsblocks und seiner Parameter */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// The marshaled size is 1 + 4 + 30 = 35 bytes.
            /// </summary>
            public byte bSichtbar;
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the 30-entry visibility array so that a constructed value matches the
            /// declared fixed size.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }

        /* Sichtbarkeit einer Konfiguration (CO) und ihrer Funktionsblöcke */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// One COStruct holds 48 FBStructs inline, so its marshaled size is 1 + 4 + 48 × 35 =
            /// 1685 bytes.
            /// </summary>
            public byte bSichtbar;
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];
                // Every FB slot is constructed, so each one has its 30-entry array rather than
                // null.
                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /* Sichtbarkeit der Zeitprogramme */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// The number of time programs VerriegelungenAuslesen reads from aSichtbar, which has
            /// 10 slots.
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

        /* Sichtbarkeit der Einträge im Handbetriebmenü */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen uses the first nAnzahlItems − 1 entries of aSichtbar.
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

        /* Alle Verriegelungen (Sichtbarkeiten) des Reglers */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// The layout is the CO count, 10 COs, the PA count, 10 PAs, then the time-program and
            /// manual blocks: 4 + 16850 + 4 + 650 + 14 + 54 = 17576 bytes marshaled.
            /// </summary>
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// The counts are set, and all ten CO and PA slots plus both nested blocks are
            /// constructed, so none of the nested arrays is null.
            /// </summary>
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

        /* Globale Reglerdaten */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            /// <summary>
            /// Fixed buffers of 17 and 256 bytes, 273 bytes in all.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            /// <summary>
            /// Allocates both buffers with their declared sizes.
            /// </summary>
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[17];
                anInUseSensors = new byte[256];
            }
        }

        /* Abbild des Datenträgers des Reglers mit Verriegelungen und globalen Daten */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// The image has Konstanten.cnGroesseDTAbbild bytes, and every DB_ENTRY position
            /// indexes into it. A two-byte read or write needs both the position and the one after
            /// it inside the array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            /// <summary>
            /// Allocates a zeroed image of the declared size together with empty visibility and
            /// global data. The image generators overwrite the image with 255 first.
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
