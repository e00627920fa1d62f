/*
 * Converts between a controller's flat 4096-byte data-carrier image and the tree of parameter
 * items. Readers decode typed bytes into item values or into a defaults dictionary, and writers
 * encode item values back into the image; both find each item's byte position through a DB_ENTRY
 * table. A separate pass turns the image's visibility structures into Visible and Hide flags on
 * the items. Reglerabbild is a struct passed by value, but its arrays are references, so every
 * method that writes bytes changes the caller's array. Each DB_ENTRY supplies a type code, a byte
 * position and a sub-type string whose meaning depends on that type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml;
using System.Text;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.Trovis5573_1_TV4;

namespace IXRIRIO.RENVOTIXAnbindung_305
{
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Parameter ids held as strings. ParameterWerteInAltesReglerabbildKopieren prefixes each
        /// one with "&amp;", so "10" becomes "&amp;10". Edited entries whose communicationItem
        /// equals one of those prefixed strings are left out of its second pass.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };
        /// <summary>
        /// Ids compared as strings against ParameterEntry.Id. Old entries with one of these ids are
        /// skipped entirely in the first pass of ParameterWerteInAltesReglerabbildKopieren, so they
        /// write nothing and are never collected as edited.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };
        /// <summary>
        /// Image positions (numeric communicationItem values) that several tree items can share.
        /// ParameterWerteInReglerabbildKopieren holds back the first visible or hidden occurrence
        /// and reconciles values at the next one. VerriegelungenAuslesen resets range errors on
        /// hidden PA parameters at these positions. The array's length also sizes the occurrence
        /// table in both methods.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        /// <summary>
        /// More shared positions. In ParameterWerteInReglerabbildKopieren they trigger the search
        /// for another item with the same position that can supply the value. They also decide
        /// which duplicate takes the other's value when two occurrences differ.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101, 17, 7193, 36, 7195 };
        /// <summary>
        /// Positions at which ErrorFlagsFBParameterUeberpruefen removes FlagRangeError and FlagHide
        /// when a range error is flagged.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };
        /// <summary>
        /// Maps a nibble 0..15 to its uppercase hex digit. The ByteArray readers emit two digits
        /// per byte, high nibble first, so byte 0xA0 becomes "A0".
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[]
        {
      '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };

        /// <summary>
        /// Fills the items from an image read off the device. Values are decoded first and
        /// visibility second, because VerriegelungenAuslesen sets some hidden items back to their
        /// default values. Running it after the value pass keeps those resets from being
        /// overwritten by the decoded bytes.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // ParameterWerte aus Reglerdatei auslesen
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            // Aktuellen Zustand der Verriegelungen aus dem importierten Reglerabbild lesen
            VerriegelungenAuslesen(a_data, Regler);
        }

        /// <summary>
        /// Every byte starts as 0xFF and selected ranges are zeroed. Parameter 130 is then written
        /// at an offset read from an XML device database, and ParameterWerteInReglerabbildKopieren
        /// encodes all items. Nothing here catches exceptions, so a missing file, node or parameter
        /// ends the method with the image only partly built.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Reglerabbild initialisieren
            // Das Werkzeug dient dazu ein Reglerabbild zu generieren, während der Regler nicht am TrovisTool angeschlossen ist.
            // daher muss es hier für jeden möglichen Parameter ein gültiger Wert gesetzt werden.
            int i = 0;

            // 4096 matches the array length that the Reglerabbild constructor allocates; a shorter
            // array would make this loop throw.
            for (i = 0; i < 4096; i++)
                Regler.aDatentraegerabbild[i] = 0xFF;

            // These are the same zeroed ranges that AltesReglerAbbildGenerieren uses, so both
            // builders start from an identical base before any parameter is encoded.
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

            // Only the first item's database is consulted. Its first protocol table provides the
            // XML file name and the topic that selects the device entry.
            var tabelle = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            // When DatabaseFilename is set, it is used exactly as given. Only otherwise is ".xml"
            // appended to DatabaseFile, because + binds tighter than ??.
            var databaseFilename = tabelle.getCommunicationParameterValue("DatabaseFilename") ?? tabelle.getCommunicationParameterValue("DatabaseFile") + ".xml";
            var topic = tabelle.getCommunicationParameterValue("Topic");

            XmlDocument docDatabase = new XmlDocument();
            // The file is loaded from the parent of the module directory, as
            // ModuleDirectory\..\name.xml. A missing or malformed file makes XmlDocument.Load
            // throw out of this method.
            docDatabase.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + @"\..\" + databaseFilename);

            var node = docDatabase.DocumentElement;
            // Picks the Geraeteliste whose Topic child equals the topic and reads its Tabelle
            // child, whose inner text names the element type that holds the positions. If no list
            // matches, SelectSingleNode returns null and the chained call throws.
            var nodeTabelle = node.SelectSingleNode(String.Format("descendant::Geraeteliste[Topic='{0}']", topic)).SelectSingleNode("./Tabelle");
            // In the named table, finds the element with ID 130 and parses its Position text as a
            // byte offset into the image.
            int nPos = int.Parse(node.SelectSingleNode(String.Format("descendant::{0}[ID='130']", nodeTabelle.InnerXml)).SelectSingleNode("./Position").InnerXml);
            // Converts parameter 130's intValue to UInt16, which throws outside 0..65535, and
            // copies its two bytes in machine order to that offset. The general copy that follows
            // can overwrite them if another item maps to the same position.
            Array.Copy(BitConverter.GetBytes(System.Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue)), 0, Regler.aDatentraegerabbild, nPos, 2);
            // Die nachfolgende Anweisung importiert die Datetraegerabbilddaten aus der importierten Reglerabbilddatei an der jeweiligen Parameterposition.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }


        /// <summary>
        /// Rebuilds an image from an older parameter list. It uses the same 0xFF fill and zeroed
        /// ranges as ReglerAbbildGenerieren. Each old entry is then placed through the string-keyed
        /// table handed to ParameterWerteInAltesReglerabbildKopieren.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei,
            Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            // Das alte Datenträgerabbild wird hier wieder sequenziell in das neue Reglerabbild an die neuen Positionen eingesetzt
            int i = 0;

            for (i = 0; i < 4096; i++)
                Regler.aDatentraegerabbild[i] = 0xFF;

            // Bytes 4..24 and 323..325 receive the id-range bit groups of
            // ParameterWerteInAltesReglerabbildKopieren, which OR bits in without clearing them
            // first. These bytes must therefore start at 0; after the 0xFF fill every bit would
            // otherwise stay set. For example, id 310 ORs its value into bit 2 of byte 5.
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


        // Wird von der Oberfläche zum Auslesen des Regaldatenträgers benötigt
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Decodes each parameter's bytes from the image into its Value string. -1 means no
            // position is known. It is reassigned for every item, from communicationItem or from
            // the conversion table.
            int nPosition = -1;
            // The cast assumes the first item's database is a CBaseDatabase. Otherwise it throws
            // before the loop and decodes nothing.
            var database = (CBaseDatabase)a_data[0].database;

            // Stays null unless the action is Convert. In that case it maps parameter ids to
            // positions taken from the AppDomain data slot "convertParameters".
            Dictionary<int, string> dcParamnummerSDCEintrag = null;

            // Hier muss der Fall unterschieden werden ob es sich um ein TC5 Programm oder ein Konfigurationstool handelt
            // Beim TC5 sind die verschiedenen protokolltabellen nur in einer Hilfstabelle hinterlegt,
            // bei einem Konfigurationstool ist dies nicht der Fall und daher wird hier ein spezielle Tabelle verwendet, die der Client zur Verfügung stellt.
            if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
                return;

            else  // Fall TrovisCockpit
            { 
            // Da wir hier im Client sind, sind wir nur in einem Konfigurationskommunikationsmodus, d.h. es findet kein Zugriff auf den Trovis Speicher statt.
            // Die Positionen der parameter kann also hier direkt aus der Datenbank ausgelesen werden.

                var versionTableInternal = database.versionTableInternal;
                var currentParameterTable = versionTableInternal.currentParameterTable;

                // The as cast yields null for a value of another type. The following getAction
                // call then throws outside the per-item try, ending the method.
                IOperatingMode operatingModeClient = database.getAdditionalValue("OperatingMode") as IOperatingMode;
                TTV4Action action = operatingModeClient.getAction();

                // GetData also yields null when the slot is empty or holds a different type. The
                // loop then depends on communicationItem alone.
                if ((currentParameterTable.parameters != null) && (action == TTV4Action.Convert))
                    dcParamnummerSDCEintrag = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            // Each item has its own try, so a bad entry is skipped silently and the remaining
            // items are still decoded. A bad entry can be a missing table key, an unparsable
            // sub-type or an offset past the 4096 bytes.
            for (int j = 0; j < a_data.Count; j++)
            {
                try
                {
                    if (a_data[j] is IBaseParameter)
                    {
                        int parameterId = (a_data[j] as IBaseParameter).id;

                        nPosition = (((a_data[j] as IBaseParameter).communicationItem) != null) ? Convert.ToInt32((a_data[j] as IBaseParameter).communicationItem) : -1;

                        // The conversion table is used only as a fallback, when the item itself
                        // carries no position.
                        if ((nPosition == -1) && (dcParamnummerSDCEintrag != null) && (dcParamnummerSDCEintrag.ContainsKey(parameterId)) && (dcParamnummerSDCEintrag[parameterId] != null))
                            nPosition = Convert.ToInt32(dcParamnummerSDCEintrag[parameterId]);

                        if ((nPosition != -1) ||  (a_data[j].communicationItem != null))
                        {
                            DB_ENTRY dbEntry;

                            // Utility.GetXMLData resolves the numeric position. The local
                            // GetXMLData resolves from the item's communicationItem and throws
                            // KeyNotFoundException when the table lacks that key.
                            if (nPosition != -1)
                                dbEntry = Utility.GetXMLData(nPosition, dbSPPTabelle);
                            else
                                dbEntry = GetXMLData(a_data[j], dbSPPTabelle);

                            // strType holds the DataType code as decimal text; a non-numeric code
                            // throws and skips the item.
                            DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                            int nNumOfDatabyte = 0;        // Parameter enthält die Anzahl an Datenbytes bei string
                            int nBitIndex = 0;             // Parameter enthält den BitIndex bei Coil
                            int nBit = 0;
                            int nBitIndex2 = 0;            // Parameter enthält den BitIndex bei Hilfscoil für Meldungen
                            int nIndexOfSep = 0;
                            int nDayofYear = 0;            // Parameter enthält Kalenertag für Datum
                            double dValRed = 0;            // Parameter enthält den umgerechneten SDC Wert
                            int nPosStatus = 99999;             // Parameter enthält die Statusposition einer Coil (für Meldung Low High etc.)

                            // strSubType is read according to the type: a byte count for ByteArray
                            // and Text, a selector for ByteWMZ1ModeOrTariff, "bit,statusPosition"
                            // for ErrMsgCodeFrom2Reg, and a bit index otherwise. "3,120" gives
                            // nBitIndex 3, nBit 0x08 and nPosStatus 120. When it is empty the
                            // defaults stay; an ErrMsgCodeFrom2Reg entry then reads position
                            // 99999, which lies past the array, so it throws and is skipped.
                            if (dbEntry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                    nNumOfDatabyte = int.Parse(dbEntry.strSubType);
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    nDayofYear = int.Parse(dbEntry.strSubType);
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // Without a comma, IndexOf returns -1. The first Substring
                                    // then parses the whole text, and Substring(0, -1) throws,
                                    // which skips the item.
                                    nIndexOfSep = dbEntry.strSubType.IndexOf(',');
                                    nPosStatus = int.Parse(dbEntry.strSubType.Substring(nIndexOfSep + 1));
                                    nBitIndex = int.Parse(dbEntry.strSubType.Substring(0, nIndexOfSep));
                                    nBit = 0x0001 << nBitIndex;
                                }
                                else
                                {
                                    nBitIndex = int.Parse(dbEntry.strSubType);
                                    nBit = 0x0001 << nBitIndex;
                                }
                            }
                            // analog value
                            int Value_ = 0;

                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    {
                                        // The raw byte as decimal text, 0..255; Byte and
                                        // ByteNoOffset decode identically here.
                                        a_data[j].Value = Regler.aDatentraegerabbild[dbEntry.nPos].ToString();
                                        break;
                                    }
                                case DataType.BitsInByte: // wird nicht mehr benutzt für Kompatibilitätsgründe und aus Legacy mit verwendet
                                    {
                                        // Reads two bytes as one 16-bit word (low byte first on a
                                        // little-endian host), so bit indexes 8..15 reach the
                                        // following byte. Masking and shifting yield 0 or 1; for
                                        // example, bit 2 set in byte nPos+1 gives 1 for index 10.
                                        // Position 4095 cannot be read this way because the word
                                        // needs a second byte.
                                        Value_ = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBit) >> nBitIndex;

                                        a_data[j].Value = Value_.ToString();

                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        // auszulesende Koordinaten
                                        Value_ = 0;

                                        // Test is the value bit. The same bit in the word at
                                        // nPosStatus decides whether it counts: a status bit of 0
                                        // gives 2, otherwise the value bit gives 0 or 1. This
                                        // matches the 2/1/0 encoding the writers use.
                                        int Test = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBit) >> nBitIndex;

                                        if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nPosStatus) & nBit) >> nBitIndex) == 0)
                                        {
                                            Value_ = 2;
                                        }
                                        else
                                        {
                                            Value_ = Test;
                                        }

                                        a_data[j].Value = Value_.ToString();

                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:
                                    {
                                        // Selector 1 returns the low seven bits, 0..127. Any other
                                        // selector returns bit 7 alone, so the result is 0 or 128.
                                        // Byte 0x85 gives 5 or 128.
                                        if (nDayofYear == 1)
                                            a_data[j].Value = ((Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x7f).ToString();
                                        else
                                            a_data[j].Value = ((Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x80).ToString();

                                        break;
                                    }
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg: // SD Card
                                    {
                                        // Unsigned read, so bytes 0xFF, 0xFF give 65535 rather
                                        // than -1.
                                        Value_ = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);

                                        a_data[j].Value = Value_.ToString();

                                        break;
                                    }
                                case DataType.ByteTemp:
                                    {
                                        // Inverse of the writers' ByteTemp mapping: bytes 0..234
                                        // mean -30..204 and bytes 235..255 mean -50..-30. For
                                        // example, 40 gives 10 and 250 gives -35.
                                        int val = Regler.aDatentraegerabbild[dbEntry.nPos];

                                        // Wert in den sdc umrechnen
                                        if (0 <= val && val <= 234)
                                            Value_ = val - 30;
                                        else
                                            Value_ = val - 285;

                                        a_data[j].Value = Value_.ToString();

                                        break;
                                    }
                                case DataType.ByteRoomRef:
                                    {
                                        // Wert in den sdc umrechnen
                                        dValRed = (double)(Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0);

                                        a_data[j].Value = dValRed.ToString();

                                        break;
                                    }
                                // Datum vom/bis
                                case DataType.DayOfYear:
                                    {
                                        // The word holds the month in the high byte and the day in
                                        // the low byte, as GetDate encodes it. SetDayOfYear turns
                                        // that pair back into a day number using the current
                                        // year's month lengths.
                                        Value_ = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                        string strDatex = "";

                                        SetDayOfYear((Value_ >> 8) & 0xff, Value_ & 0xff, ref strDatex);

                                        a_data[j].Value = strDatex;

                                        break;
                                    }
                                case DataType.Text:
                                    {
                                        // Reads exactly nNumOfDatabyte ASCII bytes and trims NUL
                                        // padding at both ends. Without a sub-type the count is 0
                                        // and the value becomes empty.
                                        string strWert = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nNumOfDatabyte).Trim('\0');
                                        a_data[j].Value = strWert;

                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        // Two hex digits per byte: bytes 0x0F, 0xA0 with a count
                                        // of 2 give "0FA0". The count comes from strSubType.
                                        StringBuilder stb = new StringBuilder(nNumOfDatabyte * 2);
                                        for (int ii = 0; ii < nNumOfDatabyte; ii++)
                                        {
                                            byte value = Regler.aDatentraegerabbild[ii + dbEntry.nPos];
                                            stb.Append(HEX_TABLE[value >> 4]);
                                            stb.Append(HEX_TABLE[value & 0x0F]);
                                        }
                                        a_data[j].Value = stb.ToString();
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Encodes every parameter item that has a communicationItem into the image at its DB_ENTRY
        /// position. Shared positions are reconciled so that one value wins when several items
        /// point at the same bytes. Exceptions are caught per item, so a failing entry leaves its
        /// bytes as they were and the loop continues.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // One row per entry of aDoppelteSDCEintraegeMitAndererRange. Column 0 becomes 1 once
            // an occurrence has been seen; column 1 keeps the a_data index of that first
            // occurrence.
            int[,] vorhandeneDoppelteSDCEintraege = new int[(aDoppelteSDCEintraegeMitAndererRange.Length), 2];
            // The action is needed later, by the Byte overflow case. A null operating mode throws
            // here, before the protocol check and outside any try.
            IOperatingMode operatingModeClient = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            TTV4Action action = operatingModeClient.getAction();
            // Without a current protocol the image is left unchanged.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1) 
                return;

            for (int j = 0; j < a_data.Count; j++)
            {
                try
                {
                    // Only parameters with a position are encoded. communicationItem must parse as
                    // an integer that is a key in dbSPPTabelle; otherwise the item is skipped.
                    if ((a_data[j] is IBaseParameter) && (a_data[j].communicationItem != null))
                    {
                        IXRIRIO.SdcMemoryModuleKT.DB_ENTRY Datensatz = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();
                        Datensatz = GetXMLData(a_data[j], dbSPPTabelle);

                        // The numeric position, compared below against both duplicate lists.
                        int PositionInDerListe = int.Parse(a_data[j].communicationItem);

                        DataType nDatentyp = (DataType)int.Parse(Datensatz.strType);
                        int nNumOfDatabyte = 0;
                        int nBitIndex = 0;
                        int nBit = 0;
                        int nBitIndex2 = 0;
                        int nBit2 = 0;
                        int nIndex = 0;
                        int nDayofYear = 0;
                        int nPosStatus = 99999;

                        // Sub-types are parsed exactly as in ParameterWerteAuslesen, so encoder
                        // and decoder agree on bit index, byte count and status position.
                        if (Datensatz.strSubType != "")
                        {
                            if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                nNumOfDatabyte = int.Parse(Datensatz.strSubType);
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                nDayofYear = int.Parse(Datensatz.strSubType);
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nIndex = Datensatz.strSubType.IndexOf(',');
                                nPosStatus = int.Parse(Datensatz.strSubType.Substring(nIndex + 1));
                                nBitIndex = int.Parse(Datensatz.strSubType.Substring(0, nIndex));
                                nBit = 0x0001 << nBitIndex;
                            }
                            else
                            {
                                nBitIndex = int.Parse(Datensatz.strSubType);
                                nBit = 0x0001 << nBitIndex;
                            }
                        }

                        // Stays true for every item except the first visible or hidden occurrence
                        // of a position in aDoppelteSDCEintraegeMitAndererRange.
                        bool bCompleteCopy = true;

                        // Ist der zu übertragende Eintrag ein Doppelt vorhandener und kann unter anderer Überschrift geändert werden
                        // Also nur uh1 oder uh2

                        IBaseParameter paramToBeCopied = (IBaseParameter)a_data[j];

                        // Duplicate tracking applies only to items that have FlagVisible or
                        // FlagHide set; items with neither flag are written directly.
                        if (((int)(a_data[j].parameterFlags & IXRIRIO.CoreObjects.TParameterFlags.FlagVisible) == (int)IXRIRIO.CoreObjects.TParameterFlags.FlagVisible) ||
                        (((int)(a_data[j].parameterFlags & IXRIRIO.CoreObjects.TParameterFlags.FlagHide) == (int)IXRIRIO.CoreObjects.TParameterFlags.FlagHide)))
                        {
                            for (int j2 = 0; j2 < aDoppelteSDCEintraegeMitAndererRange.Length; j2++)
                            {
                                if (PositionInDerListe == aDoppelteSDCEintraegeMitAndererRange[j2])
                                {
                                    // First sighting: the code remembers its index and writes
                                    // nothing for it.
                                    bCompleteCopy = false;

                                    if (vorhandeneDoppelteSDCEintraege[j2, 0] == 0)
                                    {
                                        vorhandeneDoppelteSDCEintraege[j2, 0] = 1;
                                        vorhandeneDoppelteSDCEintraege[j2, 1] = j;
                                    }
                                    else // Sonst beide Werte behandeln
                                    {
                                        // A later sighting is written. If its intValue differs
                                        // from the first occurrence and still equals its own
                                        // default, it takes the first occurrence's value, unless
                                        // the position is also in
                                        // aDoppelteSDCEintraegeOhneAndererRange. Example: first
                                        // 40, current 20 with default "20"; the current item
                                        // becomes 40 before encoding. A third sighting is again
                                        // compared with the first, because column 0 stays 1.
                                        bCompleteCopy = true;

                                        if (a_data[j].intValue != a_data[vorhandeneDoppelteSDCEintraege[j2, 1]].intValue)
                                        {
                                            if (a_data[j].intValue == Convert.ToInt32(a_data[j].defaultValue))
                                            {
                                                if (!(from c in aDoppelteSDCEintraegeOhneAndererRange select (c)).Contains(PositionInDerListe))
                                                    a_data[j].intValue = a_data[vorhandeneDoppelteSDCEintraege[j2, 1]].intValue;
                                            }
                                            else if ((from c in aDoppelteSDCEintraegeOhneAndererRange select (c)).Contains(PositionInDerListe) &&
                                                ((int)(a_data[vorhandeneDoppelteSDCEintraege[j2, 1]].parameterFlags & IXRIRIO.CoreObjects.TParameterFlags.FlagVisible) != (int)IXRIRIO.CoreObjects.TParameterFlags.FlagVisible))
                                            {
                                                a_data[vorhandeneDoppelteSDCEintraege[j2, 1]].Value = a_data[j].Value;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Starts at 0, so ORing the Byte value into it is the same as assigning
                        // it.
                        byte byByteToBeCopied = 0x00; // byte      

                        if (bCompleteCopy)
                        {
                            // For shared positions, all items with the same communicationItem
                            // string are gathered. If any of them carries a different Value, the
                            // first one with a flag other than FlagHide becomes the source. When
                            // none qualifies, First throws and the empty catch keeps the current
                            // item as the source.
                            if ((from c in aDoppelteSDCEintraegeMitAndererRange select (c)).Contains(PositionInDerListe) || (from c in aDoppelteSDCEintraegeOhneAndererRange select (c)).Contains(PositionInDerListe))
                            {
                                IEnumerable<ITreeItem> doppelt =
                                from c in a_data
                                where (((c is IBaseParameter) && (((c as IBaseParameter).communicationItem) == ((ITreeItem)paramToBeCopied).communicationItem)))
                                select c;

                                if (doppelt.Count() > 1)
                                {
                                    // einen Wert zuweisen, gleichgültig welchen es wird ja so oder so korrigiert.
                                    IEnumerable<ITreeItem> test = from x in doppelt where ((x as IBaseParameter).Value != ((ITreeItem)paramToBeCopied).Value) select x;

                                    if (test.Count() > 0)
                                    {
                                        IEnumerable<ITreeItem> linq_2 = from s in test where ((int)s.parameterFlags & ~(int)IXRIRIO.CoreObjects.TParameterFlags.FlagHide) != 0 select s;

                                        int nocount = linq_2.Count();

                                        try
                                        {
                                            paramToBeCopied = (IBaseParameter)linq_2.First();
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
                                    {
                                        try
                                        {
                                            // Der Wert der Positionen ist auszulesen und wieder an den richtigen Wert zuzuweisen.
                                            byByteToBeCopied |= Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                            Regler.aDatentraegerabbild[Datensatz.nPos] = byByteToBeCopied;
                                        }

                                        catch (System.OverflowException e)
                                        {
                                            // Sonderfall UH2, wer den Sollwert > 255 einträgt
                                            if ((action == TTV4Action.LoadFile) && (paramToBeCopied.id == 6) && (((ITreeItem)paramToBeCopied).intValue > 0xff))
                                            {
                                                // Reached only when Convert.ToByte overflowed,
                                                // meaning intValue is negative or above 255. For id
                                                // 6 during LoadFile, the low byte is written and the
                                                // high part goes to id 8: 308 (0x0134) writes 0x34
                                                // and gives id 8 the value 1.
                                                int nVal = 0;

                                                if (((ITreeItem)paramToBeCopied).intValue >= 0x1000)
                                                {
                                                    // From 0x1000 upward the part above bit 12 is
                                                    // shifted by 12 into parameter id 8.
                                                    byByteToBeCopied |= Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0xFF);
                                                    // Example: 0x1234 writes 0x34, and (0x1234 & ~0xFFF)
                                                    // >> 12 yields 1 for id 8.
                                                    nVal = (((ITreeItem)paramToBeCopied).intValue & (~0xFFf)) >> 12;
                                                }
                                                else
                                                {
                                                    byByteToBeCopied |= Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0xFF);
                                                    nVal = (((ITreeItem)paramToBeCopied).intValue & (~0xFF)) >> 8;

                                                }

                                                // Searches every item for id 8 and updates only the
                                                // first match; when there is none, the high part is
                                                // not stored anywhere.
                                                IEnumerable<ITreeItem> liNob = from c in a_data
                                                                               where (((c is IBaseParameter) && ((c as IBaseParameter).id == 8)))
                                                                               select c;

                                                if (liNob.Count() > 0)
                                                    liNob.First().intValue = nVal;

                                            }
                                            // Runs after every overflow. In the id 6 LoadFile case
                                            // it writes the low byte; in all other cases
                                            // byByteToBeCopied is still 0, so the byte becomes
                                            // 0x00.
                                            Regler.aDatentraegerabbild[Datensatz.nPos] = byByteToBeCopied;
                                        }

                                        break;
                                    }
                                case DataType.BitsInByte: // wird nicht mehr benutzt für Kompatibilitätsgründe und aus Legacy mit verwendet
                                    {
                                        // Indexes 8..15 live in the next byte. The two bytes are
                                        // combined low byte first, the bit is cleared, the value
                                        // is ORed in, and both bytes are written back. Index 10
                                        // with value 1 sets bit 2 of byte nPos+1. The value is not
                                        // masked, so it must be 0 or 1; larger values spill into
                                        // neighbouring bits.
                                        if (nBitIndex > 7)
                                        {
                                            int nTest = 0;
                                            byByteToBeCopied = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);

                                            nTest = Regler.aDatentraegerabbild[Datensatz.nPos];
                                            nTest |= (Regler.aDatentraegerabbild[Datensatz.nPos + 1] << 8);

                                            nTest &= ~nBit;
                                            nTest |= byByteToBeCopied << nBitIndex;

                                            Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)nTest;
                                            Regler.aDatentraegerabbild[Datensatz.nPos + 1] = (byte)(nTest >> 8);
                                        }
                                        else
                                        {
                                            // Index 0..7: clears the bit in place, then ORs in the
                                            // value shifted to that bit.
                                            Regler.aDatentraegerabbild[Datensatz.nPos] &= (byte)~nBit;

                                            byByteToBeCopied = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);

                                            Regler.aDatentraegerabbild[Datensatz.nPos] |= (byte)(byByteToBeCopied << nBitIndex);
                                        }

                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        // Maps the three-state value to a pair of bits: 2 gives
                                        // value 0 and status 0, 1 gives 1 and 1, and 0 gives 0 and
                                        // 1. Any other value leaves both bits at 0, which reads
                                        // back as 2. Values above 255 make Convert.ToByte throw,
                                        // and the item is skipped.
                                        int nTestSoll = 0;
                                        int nTestStatus = 0;

                                        // Der Logik wird der Statuswert übergeben, da ist in Zukunft aufzupassen, dass nur 0 oder 1 übergeben wird.
                                        if(System.Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 2)
                                        {
                                            nTestSoll = 0;
                                            nTestStatus = 0;
                                        }
                                        if(System.Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 1)
                                        {
                                            nTestSoll = 1;
                                            nTestStatus = 1;
                                        }
                                        if(System.Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 0)
                                        {
                                            nTestSoll = 0;
                                            nTestStatus = 1;
                                        }

                                        // The same byte split as for BitsInByte, applied with the
                                        // same bit both to the value word at nPos and to the
                                        // status word at nPosStatus.
                                        if (nBitIndex > 7) 
                                        {
                                            int nTestSoll1 = 0;

                                            nTestSoll1 = Regler.aDatentraegerabbild[Datensatz.nPos];
                                            nTestSoll1 |= (Regler.aDatentraegerabbild[Datensatz.nPos + 1] << 8);

                                            int nTestStatus1 = 0;
                                            nTestStatus1 = Regler.aDatentraegerabbild[nPosStatus];
                                            nTestStatus1 |= (Regler.aDatentraegerabbild[nPosStatus + 1] << 8);

                                            nTestSoll1 &= ~nBit;
                                            nTestStatus1 &= ~nBit;

                                            nTestSoll1 |= nTestSoll << nBitIndex;
                                            nTestStatus1 |= nTestStatus << nBitIndex;

                                            Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)nTestSoll1;
                                            Regler.aDatentraegerabbild[Datensatz.nPos + 1] = (byte)(nTestSoll1 >> 8);

                                            Regler.aDatentraegerabbild[nPosStatus] = (byte)nTestStatus1;
                                            Regler.aDatentraegerabbild[nPosStatus + 1] = (byte)(nTestStatus1 >> 8);

                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[Datensatz.nPos] &= (byte)~nBit;
                                            Regler.aDatentraegerabbild[nPosStatus] &= (byte)~nBit;

                                            Regler.aDatentraegerabbild[Datensatz.nPos] |= (byte)(nTestSoll << nBitIndex);
                                            Regler.aDatentraegerabbild[nPosStatus] |= (byte)(nTestStatus << nBitIndex);
                                        }

                                        break;
                                    }

                                case DataType.ByteWMZ1ModeOrTariff:
                                    {
                                        // Selector 1 replaces the low seven bits and keeps bit 7.
                                        // Any other selector keeps the low seven bits and ORs the
                                        // value in, so that value should be 0 or 128. Byte 0x85
                                        // with selector 1 and value 3 becomes 0x83.
                                        if (nDayofYear == 1)
                                        {
                                            Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)(Regler.aDatentraegerabbild[Datensatz.nPos] & 0x80);
                                            Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)(Regler.aDatentraegerabbild[Datensatz.nPos] | Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)(Regler.aDatentraegerabbild[Datensatz.nPos] & 0x7f);
                                            Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)(Regler.aDatentraegerabbild[Datensatz.nPos] | Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                        }
                                        break;
                                    }
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg: // SD Card
                                    {
                                        // Convert.ToUInt16 throws for negative values and values
                                        // above 65535, which skips the item. GetBytes(int) returns
                                        // four bytes, and only the first two are copied.
                                        int nVal = Convert.ToUInt16(((ITreeItem)paramToBeCopied).intValue);
                                        // Muss auf little endian geswitcht werden
                                        Array.Copy(BitConverter.GetBytes(nVal), 0, Regler.aDatentraegerabbild, Datensatz.nPos, 2);
                                        break;
                                    }

                                case DataType.ByteTemp:
                                    {
                                        // Inverse of the ByteTemp reader: -30..204 map to 0..234,
                                        // and lower values get 285 added, so -35 becomes 250 and
                                        // -50 becomes 235. Values from 205 upward exceed a byte
                                        // after adding 285, so Convert.ToByte throws and the item
                                        // is skipped.
                                        int nVal = Convert.ToInt16(((ITreeItem)paramToBeCopied).intValue);

                                        // Wert in den sdc umrechnen
                                        if (-30 <= nVal && nVal <= 204)
                                            nVal = nVal + 30;
                                        else
                                            nVal = nVal + 285;

                                        Regler.aDatentraegerabbild[Datensatz.nPos] = Convert.ToByte(nVal);
                                        break;
                                    }

                                case DataType.ByteRoomRef:
                                    {
                                        // Twice the double value, truncated toward zero: 22.5
                                        // gives 45 and 22.7 also gives 45. Results outside 0..255
                                        // throw.
                                        int nVal = (int)(((ITreeItem)paramToBeCopied).doubleValue * 2);

                                        Regler.aDatentraegerabbild[Datensatz.nPos] = Convert.ToByte(nVal);
                                        break;
                                    }

                                // Datum vom, Datum bis
                                case DataType.DayOfYear:
                                    {
                                        // GetDate turns a day-of-year string into (month << 8) +
                                        // day, and the two low bytes are written. On a
                                        // little-endian host, "35" becomes 0x0204, stored as 0x04,
                                        // 0x02.
                                        int nVal = GetDate(((ITreeItem)paramToBeCopied).Value);
                                        Array.Copy(BitConverter.GetBytes(nVal), 0, Regler.aDatentraegerabbild, Datensatz.nPos, 2);

                                        break;
                                    }

                                case DataType.Text:
                                    {
                                        // ASCII encoding turns characters it cannot represent into
                                        // '?'. The field is filled to exactly nNumOfDatabyte
                                        // bytes: longer text is cut, shorter text is padded with
                                        // 0.
                                        byte[] abEingabe = System.Text.Encoding.ASCII.GetBytes(((ITreeItem)paramToBeCopied).Value);

                                        for (int ii = 0; ii < nNumOfDatabyte; ii++)
                                        {
                                            Regler.aDatentraegerabbild[Datensatz.nPos + ii] = (ii < abEingabe.Length) ? abEingabe[ii] : (byte)(0x0);
                                        }

                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        // The hex string is padded on the right with '0' to two
                                        // digits per byte, so "A" with a count of 2 becomes "A000"
                                        // and yields 0xA0, 0x00. A non-hex character throws
                                        // partway through, and the bytes before it stay written.
                                        int anz = ((ITreeItem)paramToBeCopied).Value.Length;
                                        string value = ((ITreeItem)paramToBeCopied).Value;
                                        for (int ii = anz; ii < nNumOfDatabyte * 2; ii++)
                                        {
                                            value += "0";
                                        }

                                        for (int ii = 0; ii < nNumOfDatabyte; ii++)
                                        {
                                            Regler.aDatentraegerabbild[Datensatz.nPos + ii] = Convert.ToByte(value.Substring(ii * 2, 2), 16);
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Writes an older parameter list into the image in two passes. The first pass handles
        /// every old entry in order. Ids in fixed ranges set single bits in bit-group bytes; the
        /// remaining entries are encoded through InsertItemToOldAbbild when their position is in
        /// the table. The second pass rewrites the entries listed in liEditierteWerteLautDatei, so
        /// an edited value overrides whatever the first pass left at the same bytes.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, 
            Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {

            // Loop index for the position search in the second pass.
            int j = 0;

            List <TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liPositionenOhneId = new List <TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            // Edited entries in old-list order, replayed after the first pass.
            List <TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liVarManuellGeaendert = new List <TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {
                    // The value comes from the current parameter table by Id; the old entry
                    // supplies only Id and position. A non-numeric Id or an absent parameter
                    // throws and skips the entry.
                    string sValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)]).Value;

                    // it's a variant 25.2->25 und ->26
                    string sValueOriginal = sValue;
                    // Most types get only the integer part: "7.5" becomes "7", while a fraction
                    // containing ".999" is rounded up, so "7.999" becomes "8". sValueOriginal
                    // keeps the full text for ByteRoomRef and Text.
                    if (sValue.Contains("."))
                    {
                        if (sValue.Contains(".999"))
                        {
                            int nVal = int.Parse(sValue.Substring(0, sValue.IndexOf("."))) + 1;
                            sValue = nVal.ToString();
                        }
                        else
                            sValue = sValue.Substring(0, sValue.IndexOf("."));
                    }

                    int id = int.Parse(Olda_data[i].Id);

                    // Ids in lisInKonsistenteFlagVar are skipped completely in this pass.
                    if (!(from c in lisInKonsistenteFlagVar select (c)).Contains(Olda_data[i].Id))
                    {

                        // Relaiszustände
                        if (id > 300 && id < 324)
                        {
                            int nIndex = id - 300;

                            int j2 = 4 + nIndex / 8;

                            int k2 = nIndex % 8;

                            Regler.aDatentraegerabbild[j2] |= (byte)(int.Parse(sValue) << k2);

                            continue;
                        }

                        // Impulszähler
                        if (id > 400 && id < 424)
                        {
                            int nIndex = id - 400;

                            int j2 = 7 + nIndex / 8;

                            int k2 = nIndex % 8;

                            Regler.aDatentraegerabbild[j2] |= (byte)(int.Parse(sValue) << k2);

                            continue;
                        }


                        // Softwarestringgruppenbilder
                        if (id > 2300 && id < 2324)
                        {
                            int nIndex = id - 500; // -500 ist richtig

                            int j2 = 25 + nIndex / 8;

                            int k2 = nIndex % 8;

                            Regler.aDatentraegerabbild[j2] &= (byte)~(1 << k2);
                            Regler.aDatentraegerabbild[j2] |= (byte)(int.Parse(sValue) << k2);

                            continue;
                        }

                        // Grenzwerte 1
                        if (id > 600 && id < 624)
                        {
                            int nIndex = id - 600;

                            int j2 = 10 + nIndex / 8;

                            int k2 = nIndex % 8;

                            Regler.aDatentraegerabbild[j2] |= (byte)(int.Parse(sValue) << k2);

                            continue;
                        }

                        // Grenzwerte 2
                        if (id > 700 && id < 724)
                        {
                            int nIndex = id - 700;

                            int j2 = 13 + nIndex / 8;

                            int k2 = nIndex % 8;

                            Regler.aDatentraegerabbild[j2] |= (byte)(int.Parse(sValue) << k2);

                            continue;
                        }

                        // Tagesprogramm
                        if (id > 800 && id < 824)
                        {
                            int nIndex = id - 800;

                            int j2 = 16 + nIndex / 8;

                            int k2 = nIndex % 8;

                            Regler.aDatentraegerabbild[j2] |= (byte)(int.Parse(sValue) << k2);

                            continue;
                        }

                        // Tagesprogramm 2
                        if (id > 900 && id < 924)
                        {
                            int nIndex = id - 900;

                            int j2 = 19 + nIndex / 8;

                            int k2 = nIndex % 8;

                            Regler.aDatentraegerabbild[j2] |= (byte)(int.Parse(sValue) << k2);

                            continue;
                        }

                        // Softwarestringgruppe
                        if (id > 1000 && id < 1024)
                        {
                            int nIndex = id - 1000;

                            int j2 = 22 + nIndex / 8;

                            int k2 = nIndex % 8;

                            Regler.aDatentraegerabbild[j2] |= (byte)(int.Parse(sValue) << k2);

                            continue;
                        }

                        // RMCOM Auslöser
                        if (id > 2412 && id < 2436)
                        {
                            int nIndex = id - 2412;

                            int j2 = 323 + nIndex / 8;

                            int k2 = nIndex % 8;

                            Regler.aDatentraegerabbild[j2] |= (byte)(int.Parse(sValue) << k2);

                            continue;
                        }
                        // Only entries that fell through every bit group get this far. An edited
                        // one is written here and again in the second pass.
                        if(liEditierteWerteLautDatei.Contains(id.ToString()))
                            liVarManuellGeaendert.Add(Olda_data[i]);
                        // Positions are string keys here, so "&"-prefixed communicationItems can
                        // be looked up directly. Entries without a key write nothing in this pass.
                        if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                        {
                            IXRIRIO.SdcMemoryModuleKT.DB_ENTRY Datensatz = dbSPPTabelle[Olda_data[i].communicationItem];
                            // Entries marked neither offline-writable nor offline-readable are not
                            // written.
                            if ((Datensatz.bOfflineWrite == true) || (Datensatz.bOfflineRead == true))
                            {
                                // Werte in SDC Abbild (Little Endian) ausgeben (liegt in Datei dbSPP.xml)
                                string strPosition = Olda_data[i].communicationItem;
                                IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry;
                                dbEntry = dbSPPTabelle[strPosition];
                                // ByteRoomRef and Text get sValueOriginal, so "22.5" keeps its
                                // half and text keeps any dot. All other types get the integer
                                // form.
                                InsertItemToOldAbbild((IXRIRIO.SdcMemoryModuleKT.DataType)int.Parse(dbEntry.strType), ((IXRIRIO.SdcMemoryModuleKT.DataType)int.Parse(dbEntry.strType) == IXRIRIO.SdcMemoryModuleKT.DataType.ByteRoomRef || (IXRIRIO.SdcMemoryModuleKT.DataType)int.Parse(dbEntry.strType) == IXRIRIO.SdcMemoryModuleKT.DataType.Text) ? sValueOriginal : sValue, dbEntry, Regler, Olda_data[i]);
                            }
                        }
                        else
                            liPositionenOhneId.Add(Olda_data[i]);
                    }
                }
                catch (Exception ex)
                {
                }
            }

            // Bei den inkonsistenten Flag variablen 
            
            List<string> lisKonsintenzealt = new List<string>();

            // Builds "&10", "&11" and so on from lisKonsistenteFlagVar. Edited entries with
            // exactly these communicationItems are not rewritten.
            for (int j2 = 0; j2 < lisKonsistenteFlagVar.Count; j2++)
                lisKonsintenzealt.Add(String.Format("&{0}",lisKonsistenteFlagVar[j2]));

            // auf alle geänderten Werte schreiben, ausser die, die inkonsisnt angelegt sind und einen Index besitzen
           
            for (int i = 0; i < liVarManuellGeaendert.Count; i++)
            {
                try
                {
                // Repeats the value lookup and decimal handling of the first pass. This pass
                // requires bOfflineWrite, so positions that are only offline-readable are not
                // rewritten.
                if (lisKonsintenzealt.Contains(liVarManuellGeaendert[i].communicationItem) == false)
                {
                    string sValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(liVarManuellGeaendert[i].Id)]).Value;
                    string sValueOriginal = sValue;
                    if (sValue.Contains("."))
                    {
                        if (sValue.Contains(".999"))
                        {
                            int nVal = int.Parse(sValue.Substring(0, sValue.IndexOf(".")))+1;
                            sValue = nVal.ToString();
                        }
                        else
                            sValue = sValue.Substring(0, sValue.IndexOf("."));
                    }

                    if (dbSPPTabelle.ContainsKey(liVarManuellGeaendert[i].communicationItem))
                    {
                        if (dbSPPTabelle[liVarManuellGeaendert[i].communicationItem].bOfflineWrite == true)
                        {
                            // Werte in SDC Abbild (Little Endian) ausgeben (liegt in Datei dbSPP.xml)
                            string strPosition = liVarManuellGeaendert[i].communicationItem;
                            IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry;
                            dbEntry = dbSPPTabelle[strPosition];
                            InsertItemToOldAbbild((IXRIRIO.SdcMemoryModuleKT.DataType)int.Parse(dbEntry.strType), ((IXRIRIO.SdcMemoryModuleKT.DataType)int.Parse(dbEntry.strType) == IXRIRIO.SdcMemoryModuleKT.DataType.ByteRoomRef || (IXRIRIO.SdcMemoryModuleKT.DataType)int.Parse(dbEntry.strType) == IXRIRIO.SdcMemoryModuleKT.DataType.Text) ? sValueOriginal : sValue, dbEntry, Regler, liVarManuellGeaendert[i]);
                        }

                    }
                    else  
                    {
                        // handelt sich um eine Variable ohne Index, aber da können ja alil Werte gesetzt werden
                        string sPositionohneAnd = liVarManuellGeaendert[i].communicationItem.Replace("&", "");
                        // A position absent from the table is resolved by stripping "&" and
                        // finding the old entry whose Id equals the rest: "&20" leads to the entry
                        // with Id "20". That entry's position is used only if it is in the table
                        // and offline-writable. The search stops at the first match in every case.
                        for (j = 0; j < Olda_data.Count; j++)
                        {
                            if (Olda_data[j].Id == sPositionohneAnd)
                            {
                                string strPosition = Olda_data[j].communicationItem;
                                if (dbSPPTabelle.ContainsKey(strPosition) == false)
                                    break;
                                IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry;
                                dbEntry = dbSPPTabelle[strPosition];
                                if (dbEntry.bOfflineWrite == false)
                                    break;
                                // Werte in SDC Abbild (Little Endian) ausgeben (liegt in Datei dbSPP.xml)
                                InsertItemToOldAbbild((IXRIRIO.SdcMemoryModuleKT.DataType)int.Parse(dbEntry.strType), ((IXRIRIO.SdcMemoryModuleKT.DataType)int.Parse(dbEntry.strType) == IXRIRIO.SdcMemoryModuleKT.DataType.ByteRoomRef || (IXRIRIO.SdcMemoryModuleKT.DataType)int.Parse(dbEntry.strType) == IXRIRIO.SdcMemoryModuleKT.DataType.Text) ? sValueOriginal : sValue, dbEntry, Regler, liVarManuellGeaendert[i]);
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
        /// Encodes one string value at dbEntry.nPos for the old-list path. Unlike the item
        /// encoders, it parses text instead of using intValue, takes the bit index straight from
        /// strSubType and picks the ByteWMZ1ModeOrTariff half by entry Id. It has no
        /// ErrMsgCodeFrom2Reg case, so such entries leave the image unchanged. Exceptions reach the
        /// caller's per-entry catch.
        /// </summary>
        static void InsertItemToOldAbbild(IXRIRIO.SdcMemoryModuleKT.DataType nDatentyp, string sValue, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry,
            Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            byte nVal8Bit = 0;

            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    {
                        // Any hex letter makes the whole string parse as hexadecimal, so "1F"
                        // gives 31 while "10" stays decimal 10.
                        if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                            nVal8Bit = Convert.ToByte(sValue, 16);

                        else
                            nVal8Bit = Convert.ToByte(sValue);

                        Regler.aDatentraegerabbild[dbEntry.nPos] = nVal8Bit;
                        break;
                    }
                case DataType.BitsInByte:// wird nicht mehr benutzt für Kompatibilitätsgründe und aus Legacy mit verwendet
                    {
                        // strSubType must be a plain bit index. Indexes above 7 go through a
                        // 16-bit read-modify-write across nPos and nPos+1: index 9 with "1" sets
                        // bit 1 of the second byte.
                        int nBit = int.Parse(dbEntry.strSubType);
                        int nVal = 0x0001 << nBit;

                        if (nBit > 7)
                        {
                            int nTest = 0;

                            nVal8Bit = Convert.ToByte(sValue);

                            nTest = Regler.aDatentraegerabbild[dbEntry.nPos];
                            nTest |= (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);

                            nTest &= ~nVal;

                            nTest |= nVal8Bit << nBit;

                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nTest;
                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nTest >> 8);
                        }
                        else
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] &= (byte)~nVal;

                            nVal8Bit = Convert.ToByte(sValue);

                            Regler.aDatentraegerabbild[dbEntry.nPos] |= (byte)(nVal8Bit << nBit);
                        }
                        break;
                    }
                case DataType.ByteWMZ1ModeOrTariff:
                    {
                        // Id "832" replaces the low seven bits and keeps bit 7. Id "856" keeps the
                        // low seven bits and ORs its value in. Any other id leaves the byte
                        // unchanged.
                        if (Olda_data.Id == "832")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
                        }
                        else if (Olda_data.Id == "856")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
                        }
                        break;
                    }
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg: // SD Card
                    {
                        // Parsed as unsigned 16-bit; "-1" or "70000" throws. Two bytes are copied
                        // in machine order.
                        int nVal = Convert.ToUInt16(sValue);
                        // Muss auf little endian geswitcht werden
                        Array.Copy(BitConverter.GetBytes(nVal), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    }
                case DataType.ByteTemp:
                    {
                        // Same mapping as the item encoder: "20" becomes 50 and "-35" becomes 250.
                        int nVal = Convert.ToInt16(sValue);

                        // Wert in den sdc umrechnen
                        if (-30 <= nVal && nVal <= 204)
                            nVal = nVal + 30;
                        else
                            nVal = nVal + 285;

                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nVal);
                        break;
                    }

                case DataType.ByteRoomRef:
                    {
                        // Text such as "12.5" becomes the byte 25. Parsing follows the invariant
                        // culture.
                        int nVal = (int)(Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture) * 2);

                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nVal);
                        break;
                    }

                case DataType.DayOfYear:   // Datum vom, Datum bis
                    {
                        // DayOfYear is not in the caller's sValueOriginal list, so "35.0" already
                        // arrives as "35".
                        int nVal = GetDate(sValue);
                        Array.Copy(BitConverter.GetBytes(nVal), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    }

                case DataType.Text:
                    {
                        // Text receives the untruncated sValueOriginal, so "V1.2" is stored
                        // unchanged, padded with 0 or cut to nNumOfBytes.
                        int nNumOfBytes = int.Parse(dbEntry.strSubType);
                        byte[] abEingabe = System.Text.Encoding.ASCII.GetBytes(sValue);

                        for (int i = 0; i < nNumOfBytes; i++)
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < abEingabe.Length) ? abEingabe[i] : (byte)(0x0);
                        }
                        break;
                    }
                case DataType.ByteArray:
                    {
                        // Padded with '0' like the item encoder. Because ByteArray gets the
                        // integer form, any text after a '.' has already been cut off by the
                        // caller.
                        int nNumOfBytes = int.Parse(dbEntry.strSubType);
                        int anz = sValue.Length;
                        string value = sValue;
                        for (int ii = anz; ii < nNumOfBytes * 2; ii++)
                        {
                            value += "0";
                        }

                        for (int i = 0; i < nNumOfBytes; i++)
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = ((Convert.ToByte(value.Substring(i * 2, 2), 16)));
                        }
                        break;
                    }
            }
        }

        // Achtung!!! nVal muss schon vorher mit einem Wert belegt sein nicht einfach hier von außen einen Wert mit geben es wird immer der alte wert mitgegeben bevor das bausteinbild aktualisiert wird.
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Writes a single item with the same encodings as
            // ParameterWerteInReglerabbildKopieren, but without duplicate reconciliation, the
            // LoadFile overflow case or the protocol check. Any failure, such as an absent table
            // key, a Byte value above 255 or bad hex, is swallowed. Bytes already changed before
            // the failure stay changed.
            try
            {
                if (a_data.communicationItem != null)
                {
                    IXRIRIO.SdcMemoryModuleKT.DB_ENTRY Datensatz = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();
                    Datensatz = GetXMLData(a_data, dbSPPTabelle);

                    int PositionInDerListe = int.Parse(a_data.communicationItem);

                    bool bCompleteCopy = true;

                    DataType nDatentyp = (DataType)int.Parse(Datensatz.strType);
                    int nNumOfDatabyte = 0;
                    int nBitIndex = 0;
                    int nBit = 0;
                    int nBitIndex2 = 0;
                    int nBit2 = 0;
                    int nIndex = 0;
                    int nDayofYear = 0;
                    int nPosStatus = 99999;

                    if (Datensatz.strSubType != "")
                    {

                        if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                            nNumOfDatabyte = int.Parse(Datensatz.strSubType);
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            nDayofYear = int.Parse(Datensatz.strSubType);
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nIndex = Datensatz.strSubType.IndexOf(',');
                            nPosStatus = int.Parse(Datensatz.strSubType.Substring(nIndex + 1));
                            nBitIndex = int.Parse(Datensatz.strSubType.Substring(0, nIndex));
                            nBit = 0x0001 << nBitIndex;
                        }
                        else
                        {
                            nBitIndex = int.Parse(Datensatz.strSubType);
                            nBit = 0x0001 << nBitIndex;
                        }
                    }

                    byte byByteToBeCopied = 0x00; // byte      

                    if (bCompleteCopy)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                {
                                    // Der Wert der Positionen ist auszulesen und wieder an den richtigen Wert zuzuweisen.
                                    byByteToBeCopied = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[Datensatz.nPos] = byByteToBeCopied;
                                    break;
                                }
                            case DataType.BitsInByte:// wird nicht mehr benutzt für Kompatibilitätsgründe und aus Legacy mit verwendet
                                {
                                    if (nBitIndex > 7)
                                    {
                                        int nTest = 0;
                                        byByteToBeCopied = Convert.ToByte(a_data.intValue);

                                        nTest = Regler.aDatentraegerabbild[Datensatz.nPos];
                                        // Adding the high byte shifted by 8 equals ORing it,
                                        // because the two bytes occupy separate bit ranges.
                                        nTest += Regler.aDatentraegerabbild[Datensatz.nPos + 1] << 8;

                                        nTest &= ~nBit;
                                        nTest |= byByteToBeCopied << nBitIndex;

                                        Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)nTest;
                                        Regler.aDatentraegerabbild[Datensatz.nPos + 1] = (byte)(nTest >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[Datensatz.nPos] &= (byte)~nBit;

                                        byByteToBeCopied = Convert.ToByte(a_data.intValue);

                                        Regler.aDatentraegerabbild[Datensatz.nPos] |= (byte)(byByteToBeCopied << nBitIndex);
                                    }
                                    break;
                                }
                            case DataType.ErrMsgCodeFrom2Reg:
                                {
                                    int nTestSoll = 0;
                                    int nTestStatus = 0;

                                    // Der Logik wird der Statuswert übergeben, da ist in Zukunft aufzupassen, dass nur 0 oder 1 übergeben wird.
                                    if (System.Convert.ToByte(a_data.intValue) == 2)
                                    {
                                        nTestSoll = 0;
                                        nTestStatus = 0;
                                    }
                                    if (System.Convert.ToByte(a_data.intValue) == 1)
                                    {
                                        nTestSoll = 1;
                                        nTestStatus = 1;
                                    }
                                    if (System.Convert.ToByte(a_data.intValue) == 0)
                                    {
                                        nTestSoll = 0;
                                        nTestStatus = 1;
                                    }

                                    if (nBitIndex > 7)
                                    {
                                        int nTestSoll1 = 0;

                                        nTestSoll1 = Regler.aDatentraegerabbild[Datensatz.nPos];
                                        nTestSoll1 += (Regler.aDatentraegerabbild[Datensatz.nPos + 1] << 8);                                        

                                        int nTestStatus1 = 0;
                                        nTestStatus1 = Regler.aDatentraegerabbild[nPosStatus];
                                        nTestStatus1 += (Regler.aDatentraegerabbild[nPosStatus + 1] << 8);

                                        nTestSoll1 &= ~nBit;
                                        nTestStatus1 &= ~nBit;                                    

                                        nTestSoll1 |= nTestSoll << nBitIndex;
                                        nTestStatus1 |= nTestStatus << nBitIndex;

                                        Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)nTestSoll1;
                                        Regler.aDatentraegerabbild[Datensatz.nPos + 1] = (byte)(nTestSoll1 >> 8);

                                        Regler.aDatentraegerabbild[nPosStatus] = (byte)nTestStatus1;
                                        Regler.aDatentraegerabbild[nPosStatus + 1] = (byte)(nTestStatus1 >> 8);

                                    }
                                    else
                                    {                                        
                                        Regler.aDatentraegerabbild[Datensatz.nPos] &= (byte)~nBit;
                                        Regler.aDatentraegerabbild[nPosStatus] &= (byte)~nBit;

                                        Regler.aDatentraegerabbild[Datensatz.nPos] |= (byte)(nTestSoll << nBitIndex);
                                        Regler.aDatentraegerabbild[nPosStatus] |= (byte)(nTestStatus << nBitIndex);
                                    }

                                    break;
                                }
                            case DataType.ByteWMZ1ModeOrTariff:
                                {
                                    if (nDayofYear == 1)
                                    {
                                        Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)(Regler.aDatentraegerabbild[Datensatz.nPos] & 0x80);
                                        Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)(Regler.aDatentraegerabbild[Datensatz.nPos] | Convert.ToByte(a_data.intValue));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)(Regler.aDatentraegerabbild[Datensatz.nPos] & 0x7f);
                                        Regler.aDatentraegerabbild[Datensatz.nPos] = (byte)(Regler.aDatentraegerabbild[Datensatz.nPos] | Convert.ToByte(a_data.intValue));
                                    }
                                    break;
                                }
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg: // SD Card
                                {
                                    int nVal = Convert.ToUInt16(a_data.intValue);
                                    // Muss auf little endian geswitcht werden
                                    Array.Copy(BitConverter.GetBytes(nVal), 0, Regler.aDatentraegerabbild, Datensatz.nPos, 2);
                                    break;
                                }

                            case DataType.ByteTemp:
                                {
                                    int nVal = Convert.ToInt16(a_data.intValue);

                                    // Wert in den sdc umrechnen
                                    if (-30 <= nVal && nVal <= 204)
                                        nVal = nVal + 30;
                                    else
                                        nVal = nVal + 285;

                                    Regler.aDatentraegerabbild[Datensatz.nPos] = Convert.ToByte(nVal);
                                    break;
                                }

                            case DataType.ByteRoomRef:
                                {
                                    // Truncates toward zero, so 21.75 becomes 43.
                                    int nVal = (int)(a_data.doubleValue * 2);

                                    Regler.aDatentraegerabbild[Datensatz.nPos] = Convert.ToByte(nVal);
                                    break;
                                }

                            // Datum vom, Datum bis
                            case DataType.DayOfYear:
                                {
                                    // a_data.Value must be a day-of-year number such as "35". A
                                    // date string fails Convert.ToInt32, and the exception is
                                    // swallowed.
                                    int nVal = GetDate(a_data.Value);
                                    Array.Copy(BitConverter.GetBytes(nVal), 0, Regler.aDatentraegerabbild, Datensatz.nPos, 2);

                                    break;
                                }

                            case DataType.Text:
                                {
                                    byte[] abEingabe = System.Text.Encoding.ASCII.GetBytes(a_data.Value);

                                    for (int i = 0; i < nNumOfDatabyte; i++)
                                    {
                                        Regler.aDatentraegerabbild[Datensatz.nPos + i] = (i < abEingabe.Length) ? abEingabe[i] : (byte)(0x0);
                                    }

                                    break;
                                }
                            case DataType.ByteArray:
                                {
                                    int anz = a_data.Value.Length;
                                    string value = a_data.Value;
                                    for (int ii = anz; ii < nNumOfDatabyte * 2; ii++)
                                    {
                                        value += "0";
                                    }

                                    for (int ii = 0; ii < nNumOfDatabyte; ii++)
                                    {
                                        Regler.aDatentraegerabbild[Datensatz.nPos + ii] = Convert.ToByte(value.Substring(ii * 2, 2), 16);
                                    }
                                    break;
                                }
                        }
                    }
                }

            }
            catch(Exception ex)
            {
            }
        }
    

        /// <summary>
        /// Visibility of one PA block: an overall flag, a parameter count and one flag per
        /// parameter, packed byte by byte in declaration order for marshalling.
        /// VerriegelungenAuslesen treats a flag value of 1 as visible and any other value as
        /// hidden.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {

            public byte bSichtbar;
            public int nParameterAnzahl;   /* im Regler letzter Index allgemeine Störung */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// Allocates the 60-entry flag array; default(PAStruct) would leave it null, and
            /// VerriegelungenAuslesen indexes it directly.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                this.aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Visibility of one function block. In VerriegelungenAuslesen a count of 0 hides every
        /// parameter up to the FBPARAMETERENDE marker. A positive count walks exactly that many
        /// entries of aFBParameterSichtbar.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            public int nFBParameterAnzahl;  /* im Regler letzter Index Q-Messwert */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// The count defaults to 0, which VerriegelungenAuslesen reads as "hide all until the
            /// end marker".
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                this.aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// One CO block with room for 48 function blocks; nFBAnzahl tells VerriegelungenAuslesen
        /// how many of them to walk.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                // Every slot is filled so that astFBs[n] has allocated arrays for any n below 48.
                this.astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++)
                {
                    this.astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// Visibility of the time programs: VerriegelungenAuslesen reads the first
        /// nAnzahlZeitprogramme of up to 10 flags.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                this.aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// Visibility flags for up to 50 manual-operation items.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                this.aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// Complete visibility structure of an image: up to 10 CO blocks and 10 PA blocks with
        /// their counts, plus time programs and manual operation. The packed sequential layout
        /// fixes field order and sizes for marshalling.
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

            /// <summary>
            /// Allocates every nested array so the nested structs can be used at once. Counts start
            /// at 0, so VerriegelungenAuslesen walks nothing until they are filled.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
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
        /// Two fixed byte tables, 17 and 256 entries long, marshalled after the visibility
        /// structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            /// <summary>
            /// Both arrays get their fixed marshalling lengths whatever the argument is.
            /// </summary>
            public GlobalsStruct(int size)
            {
                this.anAAInputList = new byte[17];
                this.anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// The whole controller image: 4096 data bytes followed by the visibility and globals
        /// structures, packed without padding. Methods take it by value, yet the arrays inside are
        /// shared references, so byte and flag writes reach the caller.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            /// <summary>
            /// The byte argument only selects this constructor. It allocates the 4096-byte image
            /// with all zeros and the nested structures, all of which default(Reglerabbild) would
            /// leave null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                this.aDatentraegerabbild = new byte[4096];

                this.stSichtbarkeit = new Verriegelungen(0, 0);
                this.stGlobals = new GlobalsStruct(0);
            }
        }

        /// <summary>
        /// Resolves an item's DB_ENTRY by parsing communicationItem as an int key. A null string
        /// converts to 0, a missing key throws KeyNotFoundException, and text such as "&amp;10"
        /// throws FormatException; callers catch both per item.
        /// </summary>
        private static IXRIRIO.SdcMemoryModuleKT.DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            IXRIRIO.SdcMemoryModuleKT.DB_ENTRY Datensatz = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();
            int PositionInDerListe = System.Convert.ToInt32((stTreeItem).communicationItem);

            Datensatz = dbSPPTabelle[PositionInDerListe];

            return Datensatz;
        }


        /// <summary>
        /// Turns month and day into a day-of-year number using the current calendar year's month
        /// lengths, stores it in strDatex, writes a trace line and always returns 0. Month 3, day 1
        /// gives 60 in a common year and 61 in a leap year. Months 0 and 1 add nothing before the
        /// day, and a month of 14 or more throws from DaysInMonth.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int i = 1;            // Month value
            int nValue = 0;       // day value

            for (; i < nMonth; i++)
                nValue += DateTime.DaysInMonth(DateTime.Now.Year, i);

            nValue += nDay;

            strDatex = nValue.ToString();

            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex.ToString());
            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear: walks the current year's months until their cumulative days
        /// reach the number, then returns (month &lt;&lt; 8) + day. "35" gives month 2, day 4,
        /// which is 0x0204, and "0" gives 0x0100. A number past the year's last day makes
        /// DaysInMonth throw for month 13; a non-numeric string throws in Convert.ToInt32.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int month = 1;
            int day = 0;
            int Tagsumme = 0;

            int nDayOfYear = System.Convert.ToInt32(strDatum);

            while (true)
            {
                Tagsumme += DateTime.DaysInMonth(DateTime.Now.Year, month);

                if (Tagsumme >= nDayOfYear)
                    break;
                else
                    month++;
            }

            // Removes the month that crossed the target, so day becomes the offset within it. For
            // 35 in a common year: 59 - 28 = 31, and 35 - 31 = 4.
            Tagsumme -= DateTime.DaysInMonth(DateTime.Now.Year, month);

            day = nDayOfYear - Tagsumme;

            return ((month << 8) + day);
        }

        /// <summary>
        /// Applies the image's visibility structures to the tree. a_data is walked as one flat
        /// sequence with a single cursor i. After STARTREGLERABBILD come the CO blocks, then the PA
        /// blocks, time-program directories, the HANDBETRIEBANFANG section and the
        /// ANFANGWMZCONVERSION section. The counts in Regler.stSichtbarkeit must match this layout,
        /// because i advances by fixed steps; a mismatch shifts every later flag onto the wrong
        /// item. The marker searches throw when i passes the end of the list.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int i = 0;
            int[] id = new int[4];
            int[,] vorhandeneDoppelteSDCEintraege = new int[(aDoppelteSDCEintraegeMitAndererRange.Length), 2];


            int j = 0,
                k = 0,
                l1 = 0,
                l = 0,
                m = 0,
                n = 0,
                SDCEintrag = 0;

            // Without a current protocol all flags stay as they are.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }
            while (a_data[i].name != "STARTREGLERABBILD") i++;

            // This copies the struct, but its arrays remain shared with Regler.
            Verriegelungen stRefValue = Regler.stSichtbarkeit;

            // Achtung! Hier kann eine Exception aufgerufen werden.
            try
            {
                // Per CO: a directory item, an item whose name is the numeric position, then for
                // each function block its item, one more item and its parameters closed by
                // FBPARAMETERENDE. A CO flag of 1 sets FlagVisible on the directory and on all
                // those items; any other value clears it.
                for (m = 0; m < stRefValue.nCOAnzahl; m++)
                {
                    COStruct co = stRefValue.astCOs[m];

                    if (co.bSichtbar == 1)
                        a_data[i].directoryFlags |= IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;
                    else
                        a_data[i].directoryFlags &= ~IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;

                    i++;

                    // The name must be numeric. It is kept so the special block below can be
                    // recognised.
                    SDCEintrag = System.Convert.ToInt32(a_data[i].name);
                    i++;

                    for (n = 0; n < co.nFBAnzahl; n++)
                    {
                        if (co.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags &= (~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible);
                        }

                        FBStruct fb = co.astFBs[n];

                        // The FB flag controls FlagHide independently of the CO-level FlagVisible.
                        if (fb.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags &= (~IXRIRIO.CoreObjects.TParameterFlags.FlagHide);
                        }
                        else
                        {
                            a_data[i].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                        }

                        // Moves past the FB item and the one after it, onto the first parameter.
                        i += 2; // header überspringen

                        // A count of 0 hides every parameter up to the end marker and then steps
                        // past the marker.
                        if (fb.nFBParameterAnzahl == 0)
                        {
                            while (a_data[i].name != "FBPARAMETERENDE")
                            {

                                if (co.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= (~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible);
                                }

                                a_data[i++].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                            }
                            i += 1;
                        }
                        else
                        {
                            // A positive count walks exactly that many items, each hidden unless
                            // its aFBParameterSichtbar entry is 1. The end marker is expected
                            // right after them, except in the special case below.
                            for (l = 0; l < fb.nFBParameterAnzahl; l++)
                            {
                                if (co.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;

                                }
                                else
                                {
                                    a_data[i].parameterFlags &= (~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible);
                                }


                                if (fb.aFBParameterSichtbar[l] == 1)
                                {
                                    a_data[i].parameterFlags &= (~IXRIRIO.CoreObjects.TParameterFlags.FlagHide);
                                }
                                else
                                {
                                    a_data[i].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                                }

                                i++;
                            }
                            // Sonderfall CO_UNI HIP soll immer in 30 min Schritten betrieben werden. 
                            // Daher wird jetzt direkt Hyst H1 und Hyst H2 auf den Wert z.B. 22.70 zur Anzeige gesetzt.
                            //
                            // ACHTUNG!!! FBParameterAnzahl ,kann verschiedene Bedeutungen in der 
                            // Verriegelungsstruktur haben: in den meisten Fällen hat sie die anzahl 
                            // sichtbarer Einträge von Parametern der “params array” Struktur (hiden/visible struct mit nur 14 Bits, 
                            // der 15 bit ist zur fehler-detektzion). aber in dem Fall UNI HIP gibt 
                            // sie an wie viele Zeilen gehided sind. Die Struktur ist so aufgebaut, dass 
                            // als erstes die sichtbaren Parameter serialisiert von unten aufsteigend werden 
                            // und dann die unsichtbaren (von oben absteigeund). Die Anzahl der sichtbaren Parameter ist in der Verriegelungsstruktur verdeckt, 
                            // also das ist die Anzahl von durchzuiterierenden Einträgen von params array. Die bytes werden in einander geschoben 
                            // beginnend von unten nach oben bis die anzahl von durchzuiterierenden Parameter erreicht ist. Die ersten beiden bit 
                            // crashen nicht mit den “hiden” und “error” bits, daher kann man das einfach unmaskiert auf die Struktur casten. 
                            //   In nBEFEHLZEILE := COstruct[9].FBStruct[0] =
                            //  &param[111] entspricht der Anzahl an versteckten Parameterzeilen.
                            if (n == 19 && fb.nFBParameterAnzahl == 3 && SDCEintrag == 9)
                            {
                                // The five items after the three counted ones are hidden. Since
                                // FlagHide was just set, the flag test always passes, so each of
                                // them also gets its default value and loses the limit flags.
                                if (a_data[i].name != "FBPARAMETERENDE")
                                {
                                    for (int j2 = 0; j2 < 5; j2++)
                                    {
                                        a_data[i].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                                        a_data[i].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;

                                        if (((int)a_data[i].parameterFlags & (int)(IXRIRIO.CoreObjects.TParameterFlags.FlagVisible |
                                            IXRIRIO.CoreObjects.TParameterFlags.FlagHide |
                                            IXRIRIO.CoreObjects.TParameterFlags.FlagRangeError)) != 0)
                                        {
                                            a_data[i].Value = a_data[i].defaultValue;
                                            a_data[i].parameterFlags &= ~(IXRIRIO.CoreObjects.TParameterFlags.FlagLowerLimit | IXRIRIO.CoreObjects.TParameterFlags.FlagUpperLimit);
                                        }

                                        i += 1;
                                    }
                                }
                            }
                            i += 1; // Fb parameter ende überspringen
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
                // Per PA: a directory item, an item with a numeric name, then nParameterAnzahl
                // parameters. Exceptions in this part are rethrown to the caller.
                for (m = 0; m < stRefValue.nPAAnzahl; m++)
                {

                    PAStruct pa = stRefValue.astPAs[m];

                    if (pa.bSichtbar == 1)
                        a_data[i].directoryFlags |= IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;
                    else
                        a_data[i].directoryFlags &= ~IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;

                    // The next item's name must be numeric. Name 5 makes the directory just
                    // handled visible, whatever its PA flag says.
                    i++;

                    // Pa rename
                    if (System.Convert.ToInt32(a_data[i].name) == 5)
                        a_data[i - 1].directoryFlags |= IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;

                    i++;

                    for (n = 0; n < pa.nParameterAnzahl; n++)
                    {
                        // A parameter stays unhidden only when both the PA flag and its own flag
                        // are 1.
                        if (pa.bSichtbar == 1 && pa.aPAParameterSichtbar[n] == 1)
                        {
                            a_data[i].parameterFlags &= (~IXRIRIO.CoreObjects.TParameterFlags.FlagHide);
                            a_data[i].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                            a_data[i].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;

                            IXRIRIO.CoreObjects.TParameterFlags delParameterFlag = IXRIRIO.CoreObjects.TParameterFlags.FlagLowerLimit |
                                IXRIRIO.CoreObjects.TParameterFlags.FlagUpperLimit;
                            // Dummy placeholder items are only hidden. Others at a position in
                            // aDoppelteSDCEintraegeMitAndererRange that carry FlagRangeError get
                            // their default value back and lose the range and limit flags. If that
                            // default lies outside minValue..maxValue, doubleValue is set to the
                            // nearer bound.
                            if (a_data[i].name != "PAPARAMETERDUMMY")
                            {
                                SDCEintrag = int.Parse(a_data[i].communicationItem);

                                for (int j2 = 0; j2 < aDoppelteSDCEintraegeMitAndererRange.Length; j2++)
                                {
                                    if (SDCEintrag == aDoppelteSDCEintraegeMitAndererRange[j2])
                                    {
                                        a_data[i].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                                        if ((((int)a_data[i].parameterFlags & (int)(IXRIRIO.CoreObjects.TParameterFlags.FlagRangeError)) & (int)TParameterFlags.FlagRangeError) == (int)TParameterFlags.FlagRangeError)
                                        {
                                            a_data[i].parameterFlags &= ~delParameterFlag;
                                            a_data[i].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagRangeError;
                                            a_data[i].Value = a_data[i].defaultValue;
                                            if (double.Parse(a_data[i].Value) < a_data[i].minValue)
                                                a_data[i].doubleValue = a_data[i].minValue;
                                            else if (double.Parse(a_data[i].Value) > a_data[i].maxValue)
                                                a_data[i].doubleValue = a_data[i].maxValue;
                                        }
                                    }
                                }
                            }
                        }
                        i++;
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            //Zeitprogramme
            byte[] anZeitprogramme = Regler.stSichtbarkeit.stZPs.aSichtbar;

            for (int k3 = 0; k3 < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; k3++)
            {
                while (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                    i++;

                if (anZeitprogramme[k3] == 1)
                    a_data[i].directoryFlags |= IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;
                else
                    a_data[i].directoryFlags &= ~IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;

                i++;
            }

            // Handbetrieb            
            byte[] anHandbetrieb = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

            // Finds the manual-operation marker; its items follow directly after it.
            while (a_data[i].name != "HANDBETRIEBANFANG")
                i++;

            i++; // Die Handbetrieb items gehören nicht zur Parameterliste

            // Sets FlagVisible for nAnzahlItems - 1 items starting at aSichtbar[0]; with
            // nAnzahlItems 6, entries 0..4 are used.
            for (int h = 0; h < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; h++)
            {
                if (anHandbetrieb[h] == 1)
                    a_data[i].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                else
                    a_data[i].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;

                i++;
            }

            // Hier noch ein Sonderfall der UNI-HIP Heizungsmodus 30 Minuten. Daher wird mit dem letzten Menülauf der Wert gefixt.
            do
            {
                // Searches past the current item for ANFANGWMZCONVERSION; if the list ends first,
                // the method returns without any WMZ adjustment.
                i += 1;
                if (i >= a_data.Count)
                   return;
            } while (a_data[i].name != "ANFANGWMZCONVERSION");

            // The seven items after the marker carry control values, and an intValue of 0 marks
            // the first four as not valid. Items at marker+8..+11, +12..+15 and +16..+19 form
            // three groups of four whose flags are moved below, so at least 19 items must follow
            // the marker.
            int nHeizkreisIndex = a_data[i + 1].intValue;        // ANFANGWMZCONVERSION - Heizkreisnummer
            bool bHeizkreisNummerGueltig = true;
            if (nHeizkreisIndex == 0) bHeizkreisNummerGueltig = false;

            int nHeizkreisProg2Index = a_data[i + 2].intValue;   // ANFANGWMZCONVERSION - Heizkreisnummer Prog. 2
            bool bHeizkreisProg2IndexGueltig = true;
            if (nHeizkreisProg2Index == 0) bHeizkreisProg2IndexGueltig = false;

            int nCheckHeizkreisProg2Sicht = a_data[i + 3].intValue;   // ANFANGWMZCONVERSION - Heizkreis Prog. 2 sichtbare Parameter
            bool bHeizkreisCheckProg2SichtGueltig = true;
            if (nCheckHeizkreisProg2Sicht == 0) bHeizkreisCheckProg2SichtGueltig = false;

            int nFlagCheckHeizkreisProg2Sicht = a_data[i + 4].intValue;   // ANFANGWMZCONVERSION - Heizkreis1 Prog. 2 sichtbare Parameter
            bool bFlagCheckHeizkreisProg2SichtGueltig = true;
            if (nFlagCheckHeizkreisProg2Sicht == 0) bFlagCheckHeizkreisProg2SichtGueltig = false;

            int nVorgabeZeitEin2 = a_data[i + 5].intValue;                // ANFANGWMZCONVERSION -Flag Vorgabe Zeit Ein 2 fuer Prog2
            int nVorgabeZeitAus2ZH = a_data[i + 6].intValue;              // ANFANGWMZCONVERSION -Flag Vorgabe Zeit Aus 2 ZH fuer Prog2
            int nProgrammZH2 = a_data[i + 7].intValue;                    // ANFANGWMZCONVERSION -Flag Programm ZH 2 fuer Prog2

            // initiale Flags auf Default 
            for (int j2 = 0; j2 < 4; j2++)
            {
                // Both target groups, +12..+15 and +16..+19, start out hidden.
                a_data[i + 12 + j2].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                a_data[i + 12 + j2].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                a_data[i + 12 + 4 + j2].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                a_data[i + 12 + 4 + j2].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
            }

            // Wenn der HK  verfuegt wird, und die Option vorgabe Zeit ein 2 installiert ist, dann auch den Menuelauf fuer Zeiteinschaltpunkte verfuegen.
            if (bHeizkreisNummerGueltig && bHeizkreisCheckProg2SichtGueltig && nVorgabeZeitAus2ZH == 0)
            {
                for (int j2 = 0; j2 < 4; j2++)
                {
                    a_data[i + 12 + j2].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                    a_data[i + 12 + j2].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                    a_data[i + 12 + 4 + j2].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + j2].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                }
            }                                    
            // Wenn der Heizkreisindex gueltig ist und der sichtbarkeitsorderer ein Item zum Sehen verdammt ungleich 0 ist, 
            // dann sperre den eigentlichen Menueintrag der Programmball wird dann ueber das Submenue modifiziert.
            if (bHeizkreisNummerGueltig && bHeizkreisProg2IndexGueltig && nVorgabeZeitEin2 == 0)
            {
                // The first group's flags move to +12..+15, and both the first group and +16..+19
                // are hidden. This block runs before the next one, so when both apply, the next
                // block copies flags that are already hidden into +16..+19.
                for (int j2 = 0; j2 < 4; j2++)
                {
                    a_data[i + 12 + j2].parameterFlags = a_data[i + 8 + j2].parameterFlags;
                    a_data[i + 8 + j2].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                    a_data[i + 8 + j2].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                    a_data[i + 12 + 4 + j2].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + j2].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                }
            }
            // Wenn Programmzeit Heitzkreis 2 verfuegt ist, dann aktualisiere den Parameter fuer HK1 prog 2 auch mit dem Wert von Prog2
            if (bHeizkreisNummerGueltig && bFlagCheckHeizkreisProg2SichtGueltig && nProgrammZH2 == 0)
            {
                // The same move into +16..+19, this time hiding the first group and +12..+15.
                for (int j2 = 0; j2 < 4; j2++)
                {
                    a_data[i + 12 + 4 + j2].parameterFlags = a_data[i + 8 + j2].parameterFlags;
                    a_data[i + 8 + j2].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                    a_data[i + 8 + j2].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                    a_data[i + 12 + j2].parameterFlags |= IXRIRIO.CoreObjects.TParameterFlags.FlagHide;
                    a_data[i + 12 + j2].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagVisible;
                }
            }
        }


        /// <summary>
        /// For positions listed in aSDCEintraegeFBParameterOhneRangeError, removes FlagRangeError
        /// and FlagHide from item ni when a range error is set; other positions stay untouched. A
        /// non-numeric communicationItem throws, and the empty catch swallows it.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {

                int nSDCEintrag = int.Parse(a_data[ni].communicationItem);

                IXRIRIO.CoreObjects.TParameterFlags delParameterFlag = IXRIRIO.CoreObjects.TParameterFlags.FlagHide;

                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (nSDCEintrag == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if (((int)a_data[ni].parameterFlags & (int)(IXRIRIO.CoreObjects.TParameterFlags.FlagRangeError)) == (int)TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~delParameterFlag;
                            a_data[ni].parameterFlags &= ~IXRIRIO.CoreObjects.TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Decodes image bytes the way ParameterWerteAuslesen does, but stores the results in
        /// dcDefaults keyed by parameter id and leaves item values untouched; existing keys are
        /// overwritten. Without a current protocol, only ids found in the Convert-time table
        /// "convertParameters" are read. With a protocol, the position comes from
        /// communicationItem.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int nPosition = -1;
            var database = (CBaseDatabase)a_data[0].database;
            // True when a protocol is active; communicationItem then supplies the position.
            bool bReadOnline = false;

            Dictionary<int, string> dcParamnummerSDCEintrag = null;

            // Hier muss der Fall unterschieden werden ob es sich um ein TC5 Programm oder ein Konfigurationstool handelt
            // Beim TC5 sind die verschiedenen protokolltabellen nur in einer Hilfstabelle hinterlegt,
            // bei einem Konfigurationstool ist dies nicht der Fall und daher wird hier ein spezielle Tabelle verwendet, die der Client zur Verfügung stellt.
            if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                // In the no-protocol case a null operating mode throws here, outside the per-item
                // try.
                IOperatingMode operatingModeClient = database.getAdditionalValue("OperatingMode") as IOperatingMode;
                TTV4Action action = operatingModeClient.getAction();

                if (action == TTV4Action.Convert)
                    dcParamnummerSDCEintrag = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            else // Fall TrovisCockpit
                bReadOnline = true;

            for (int j = 0; j < a_data.Count; j++)
            {
                try
                {
                    if (a_data[j] is IBaseParameter)
                    {
                        int parameterId = (a_data[j] as IBaseParameter).id;

                        // Offline, items with no table entry are skipped by continue. Every path
                        // that reaches the lookup below has just assigned nPosition.
                        if (bReadOnline == false)
                        {
                            if ((dcParamnummerSDCEintrag != null) && (dcParamnummerSDCEintrag.ContainsKey(parameterId)) && (dcParamnummerSDCEintrag[parameterId] != null))
                                nPosition = Convert.ToInt32(dcParamnummerSDCEintrag[parameterId]);
                            else
                                continue;
                        }
                        else
                            nPosition = (((a_data[j] as IBaseParameter).communicationItem) != null) ? Convert.ToInt32((a_data[j] as IBaseParameter).communicationItem) : -1;

                        if ((nPosition != -1) || (a_data[j].communicationItem != null))
                        {
                            DB_ENTRY dbEntry;

                            if (nPosition != -1)
                                dbEntry = Utility.GetXMLData(nPosition, dbSPPTabelle);
                            else
                                dbEntry = GetXMLData(a_data[j], dbSPPTabelle);

                            DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                            int nNumOfDatabyte = 0;        // Parameter enthält die Anzahl an Datenbytes bei string
                            int nBitIndex = 0;             // Parameter enthält den BitIndex bei Coil
                            int nBit = 0;
                            int nBitIndex2 = 0;            // Parameter enthält den BitIndex bei Hilfscoil für Meldungen
                            int nIndexOfSep = 0;
                            int nDayofYear = 0;            // Parameter enthält Kalenertag für Datum
                            double dValRed = 0;            // Parameter enthält den umgerechneten SDC Wert
                            int nPosStatus = 99999;             // Parameter enthält die Statusposition einer Coil (für Meldung Low High etc.)

                            if (dbEntry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                    nNumOfDatabyte = int.Parse(dbEntry.strSubType);
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    nDayofYear = int.Parse(dbEntry.strSubType);
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nIndexOfSep = dbEntry.strSubType.IndexOf(',');
                                    nPosStatus = int.Parse(dbEntry.strSubType.Substring(nIndexOfSep + 1));
                                    nBitIndex = int.Parse(dbEntry.strSubType.Substring(0, nIndexOfSep));
                                    nBit = 0x0001 << nBitIndex;
                                }
                                else
                                {
                                    nBitIndex = int.Parse(dbEntry.strSubType);
                                    nBit = 0x0001 << nBitIndex;
                                }
                            }

                            // analog value
                            int Value_ = 0;

                            // The same decodings as in ParameterWerteAuslesen; only the target,
                            // dcDefaults, differs.
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    {
                                        dcDefaults[(a_data[j] as IBaseParameter).id] = Regler.aDatentraegerabbild[dbEntry.nPos].ToString();
                                        break;
                                    }
                                case DataType.BitsInByte: // wird nicht mehr benutzt für Kompatibilitätsgründe und aus Legacy mit verwendet
                                    {
                                        Value_ = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBit) >> nBitIndex;

                                        dcDefaults[(a_data[j] as IBaseParameter).id] = Value_.ToString();

                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        // auszulesende Koordinaten
                                        Value_ = 0;

                                        int Test = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBit) >> nBitIndex;

                                        // A status bit of 0 yields 2 here too, so defaults use the
                                        // same three-state code as item values.
                                        if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nPosStatus) & nBit) >> nBitIndex) == 0)
                                        {
                                            Value_ = 2;
                                        }
                                        else
                                        {
                                            Value_ = Test;
                                        }

                                        dcDefaults[(a_data[j] as IBaseParameter).id] = Value_.ToString();

                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:
                                    {
                                        if (nDayofYear == 1)
                                            dcDefaults[(a_data[j] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x7f).ToString();
                                        else
                                            dcDefaults[(a_data[j] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x80).ToString();

                                        break;
                                    }
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg: // SD Card
                                    {
                                        Value_ = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);

                                        dcDefaults[(a_data[j] as IBaseParameter).id] = Value_.ToString();

                                        break;
                                    }
                                case DataType.ByteTemp:
                                    {
                                        // Byte 40 gives 10, and byte 250 gives -35.
                                        int val = Regler.aDatentraegerabbild[dbEntry.nPos];

                                        // Wert in den sdc umrechnen
                                        if (0 <= val && val <= 234)
                                            Value_ = val - 30;
                                        else
                                            Value_ = val - 285;

                                        dcDefaults[(a_data[j] as IBaseParameter).id] = Value_.ToString();

                                        break;
                                    }
                                case DataType.ByteRoomRef:
                                    {
                                        // Wert in den sdc umrechnen
                                        dValRed = (double)(Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0);

                                        // Formatted in the current culture, as in
                                        // ParameterWerteAuslesen: byte 45 gives "22.5".
                                        dcDefaults[(a_data[j] as IBaseParameter).id] = dValRed.ToString();

                                        break;
                                    }
                                // Datum vom/bis
                                case DataType.DayOfYear:
                                    {
                                        Value_ = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                        string strDatex = "";

                                        // Uses the current year's calendar, so for dates after
                                        // February the same bytes give a day number one higher in
                                        // a leap year.
                                        SetDayOfYear((Value_ >> 8) & 0xff, Value_ & 0xff, ref strDatex);

                                        dcDefaults[(a_data[j] as IBaseParameter).id] = strDatex;

                                        break;
                                    }
                                case DataType.Text:
                                    {
                                        // NUL padding is trimmed at both ends.
                                        string strWert = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nNumOfDatabyte).Trim('\0');
                                        dcDefaults[(a_data[j] as IBaseParameter).id] = strWert;

                                        break;
                                    }
                                case DataType.ByteArray:
                                    {

                                        // Hex text, two uppercase digits per byte.
                                        StringBuilder stb = new StringBuilder(nNumOfDatabyte * 2);
                                        for (int ii = 0; ii < nNumOfDatabyte; ii++)
                                        {
                                            byte value = Regler.aDatentraegerabbild[ii + dbEntry.nPos];
                                            stb.Append(HEX_TABLE[value >> 4]);
                                            stb.Append(HEX_TABLE[value & 0x0F]);
                                        }
                                        dcDefaults[(a_data[j] as IBaseParameter).id] = stb.ToString();
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }


    }
}
