/*
 * Turns a database entry that describes a memory-module variable into a parsed access command. The
 * constructor first calls XlateId, which builds text of the form prefix, address, ';', type and an
 * optional ':' extra from the entry's type string and position. The constructor then parses that
 * text back into address, data type, EEPROM size, mask, shift and byte length. The entry must be
 * stored before XlateId runs, because XlateId reads and rewrites its type and subtype fields, and
 * the constructor reads the subtype again afterwards. GetType5Param separately pulls three numbers
 * out of a type-5 style string.
 */
#region using

using System;
using IXRIRIO.BaseInterfacesAndTypes;

#endregion

namespace IXRIRIO.SdcMemoryModuleKT
{
    internal class CCommunicationCommand
	{
		private CReadWriteParameter _rwParameter { get; set; }
		private DataType _dataType;
		private int _address { get; set; }
		private int _byteLength { get; set; }
		/// <summary>
		/// Bit mask applied to the value. It is -1, with all bits set, when the command carries no
		/// mask text after ':'.
		/// </summary>
		private int _mask;
		/// <summary>
		/// Bit position of a single-bit value; in that case mask is 1 &lt;&lt; shift.
		/// </summary>
		private int _shift;
		/// <summary>
		/// Set by the 's' or 'l' prefix of the translated command; the constructor's default covers
		/// text that has neither prefix.
		/// </summary>
		private bool _largeEeprom;
        /// <summary>
        /// XlateId splits and writes back this entry's type and subtype strings, and the
        /// constructor later reads the subtype.
        /// </summary>
        private DB_ENTRY _dbEntry;

        #region "Properties"

		public CReadWriteParameter rwParameter
		{
			get { return _rwParameter; }
			private set { _rwParameter = value; }
		}
        public DB_ENTRY m_dbEntry
        {
            get { return _dbEntry; }
            private set { _dbEntry = value; }
        }
		/// <summary>
		/// True for numeric and bit types, which use mask and shift. False for Text and ByteArray,
		/// which use byteLength instead. Any other DataType value throws.
		/// </summary>
		public bool isMaskedType
		{
			get
			{
				switch (_dataType)
				{
					case DataType.ByteNoOffset:
					case DataType.Byte:
					case DataType.Int16Intel:
					case DataType.ByteTemp:
					case DataType.ByteRoomRef:
					case DataType.ErrMsgCodeFrom2Reg:
					case DataType.Int16IntelMDBReg:
                    case DataType.Int16IntelMDBSollIst:
                    case DataType.DayOfYear:
                    case DataType.Int16IntelElement:
                    case DataType.BitsInByte:
                    case DataType.ByteWMZ1ModeOrTariff:
						return true;
					case DataType.Text:
					case DataType.ByteArray:
						return false;
					default:
						throw new Exception("Unknown Datatype!");
				}
			}
		}

		public int address
		{
			get { return _address; }
			private set { _address = value; }
		}
		public int byteLength
		{
			get { return _byteLength; }
			private set { _byteLength = value; }
		}
		public DataType dataType
		{
			get { return _dataType; }
			private set { _dataType = value; }
		}
		public int mask
		{
			get { return _mask; }
			private set { _mask = value; }
		}
		public int shift
		{
			get { return _shift; }
			private set { _shift = value; }
		}
		public bool largeEeprom
		{
			get { return _largeEeprom; }
			private set { _largeEeprom = value; }
		}

        #endregion
        #region XlateId - Transforms Dialog entries into parameters used for variable access
        /// <summary>
        /// Splits the entry's type string at its first colon into type and subtype, writes both
        /// back into the entry, then switches on the type number. The prefix is 's' when the
        /// resulting address, or address plus offset, is below 2043, and 'l' otherwise. Unlisted
        /// type numbers return an empty string.
        /// </summary>
        public String XlateId(String strID)
        {
            string strReturnValue = String.Empty;
            m_dbEntry.strSubType = String.Empty;
            // A colon at index 0 is not taken as a separator, so the whole string stays as the
            // type.
            int nColonPos = m_dbEntry.strType.IndexOf(":");
            if (nColonPos > 0)
            {
                string strTemp = m_dbEntry.strType.Substring(0, nColonPos);
                m_dbEntry.strSubType = m_dbEntry.strType.Substring(nColonPos + 1);
                m_dbEntry.strType = strTemp;
            }
            string strLocType = m_dbEntry.strType.Trim();
            string strLocSubType = m_dbEntry.strSubType.Trim();

            int nAddr = m_dbEntry.nPos;
            // Every type except 0 and 17 adds this two-position skip to the address.
            int nSkipRegs = 2;

            int nOffset;
            // int.Parse throws if the type part is not a plain integer.
            switch (int.Parse(strLocType.Trim()))
            {
                case 0:
                    // Type 0 keeps the raw position, for example nPos 100 gives 's100;0'.
                    strReturnValue = String.Format("{0}{1};0", (nAddr < 2043 ? "s" : "l"), nAddr);
                    break;
                case 1:
                    strReturnValue = String.Format("{0}{1};1", (nAddr + nSkipRegs < 2043 ? "s" : "l"), nAddr + nSkipRegs);   // skip first 2 bytes
                    break;
                // Only the number after the comma is used, as a doubled distance from this entry.
                // For example, subtype '3,120' with nPos 100 gives 2 * (120 - 100) = 40 and
                // 's102;5:40'. Without a comma IndexOf returns -1 and the whole subtype is parsed.
                case 5:
                    {
                        int commaPos = strLocSubType.IndexOf(',');
                        nOffset = int.Parse(strLocSubType.Substring(commaPos + 1));
                        nOffset = 2 * (nOffset - nAddr);
                        strReturnValue = String.Format("{0}{1};5:{2}", (nAddr + nSkipRegs < 2043 ? "s" : "l"), nAddr + nSkipRegs, nOffset);    // skip first 2 bytes
                    }
                    break;
                // For example, strType '21:7' with nPos 100 gives length 7 and end 109, which is
                // below 2043, so the result is 's102;21:7'.
                case 21:
                    strLocSubType = m_dbEntry.strSubType;   // Length is in subtype
                    nOffset = int.Parse(strLocSubType);
                    strReturnValue = String.Format("{0}{1};21:{2}", (nAddr + nSkipRegs + nOffset < 2043 ? "s" : "l"), nAddr + nSkipRegs, nOffset);    // skip first 2 bytes
                    break;
                // Here the offset moves the address itself and no ':' part is added. For example,
                // subtype '4' with nPos 100 gives 's106;2'. An empty subtype means offset 0.
                case 2:
                    if (strLocSubType == String.Empty)
                        nOffset = 0;
                    else
                        nOffset = int.Parse(strLocSubType);
                    strReturnValue = String.Format("{0}{1};{2}", (nAddr + nSkipRegs + nOffset < 2043 ? "s" : "l"), nAddr + nOffset + nSkipRegs, strLocType); // skip first 2 bytes
                    break;
                // The offset moves the address as for type 2, and the literal ';6' follows the
                // address.
                case 6:
                    if (strLocSubType == String.Empty)
                        nOffset = 0;
                    else
                        nOffset = int.Parse(strLocSubType);
                    strReturnValue = String.Format("{0}{1};6", (nAddr + nSkipRegs + nOffset < 2043 ? "s" : "l"), nAddr + nOffset + nSkipRegs, strLocType);    // skip first 2 bytes
                    break;
                case 7:
                    if (strLocSubType == String.Empty)
                        nOffset = 0;
                    else
                        nOffset = int.Parse(strLocSubType);
                    strReturnValue = String.Format("{0}{1};7", (nAddr + nSkipRegs + nOffset < 2043 ? "s" : "l"), nAddr + nOffset + nSkipRegs, strLocType);    // skip first 2 bytes
                    break;
                case 3:
                    strReturnValue = String.Format("{0}{1};3", (nAddr + nSkipRegs < 2043 ? "s" : "l"), nAddr + nSkipRegs);
                    break;
                case 4:
                    strReturnValue = String.Format("{0}{1};4", (nAddr + nSkipRegs < 2043 ? "s" : "l"), nAddr + nSkipRegs);    // skip first 2 bytes
                    break;
                case 10:
                    strReturnValue = String.Format("{0}{1};10", (nAddr + nSkipRegs < 2043 ? "s" : "l"), nAddr + nSkipRegs);    // skip first 2 bytes
                    break;
                // Types 15, 16 and 20 need a numeric subtype, and an empty one throws. The offset
                // only affects the s/l choice and is appended after ':', while the address stays
                // at position plus two.
                case 15:
                    nOffset = int.Parse(strLocSubType);
                    strReturnValue = String.Format("{0}{1};15:{2}", (nAddr + nSkipRegs + nOffset < 2043 ? "s" : "l"), nAddr + nSkipRegs, nOffset);    // skip first 2 bytes
                    break;
                case 16:
                    nOffset = int.Parse(strLocSubType);
                    strReturnValue = String.Format("{0}{1};16:{2}", (nAddr + nSkipRegs + nOffset < 2043 ? "s" : "l"), nAddr + nSkipRegs, nOffset);    // skip first 2 bytes
                    break;
                // An empty result makes the constructor's int.Parse of the address throw.
                case 17:
                    break;
                case 20:
                    nOffset = int.Parse(strLocSubType);
                    strReturnValue = String.Format("{0}{1};20:{2}", (nAddr + nSkipRegs + nOffset < 2043 ? "s" : "l"), nAddr + nSkipRegs, nOffset);    // skip first 2 bytes
                    break;
            }
            return strReturnValue;
        }

        #endregion
        #region "Constructor"
        /// <summary>
        /// The parsed text has an optional 's'/'l' prefix, an address, an optional ';' datatype
        /// that defaults to 1, and optional ':' mask text. For example, 's102;21:7' gives
        /// largeEeprom false, address 102, datatype 21 and mask text '7'.
        /// </summary>
        public CCommunicationCommand(CReadWriteParameter a_rwParameter, bool a_bDefaultEEpromIsLarge, DB_ENTRY dbEntry)
        {
            m_dbEntry = dbEntry;

            rwParameter = a_rwParameter;
            string strCommandString = XlateId(a_rwParameter.id);

            largeEeprom = a_bDefaultEEpromIsLarge;
            string datatype = "1";
            string mask = "";

            // Kommando auflösen

            string strCommand = strCommandString.Trim();

            // Check if Large or Small Eeprom is forced
            if (strCommand.StartsWith("s"))
            {
                // The prefix is removed so that only digits remain before the separator.
                largeEeprom = false;
                strCommand = strCommand.Substring(1);
            }

            if (strCommand.StartsWith("l"))
            {
                largeEeprom = true;
                strCommand = strCommand.Substring(1);
            }


            // Resolve command
            int i = strCommand.IndexOfAny(new Char[] { ';', ':' });
            string addressString;
            // With no separator the whole text is the address and datatype stays 1.
            if (i < 0)
                addressString = strCommand.Trim();
            else if (strCommand[i] == ';')
            {
                int j = strCommand.IndexOf(':');
                if (j < 0)
                {
                    addressString = strCommand.Substring(0, i).Trim();
                    datatype = strCommand.Substring(i + 1).Trim();
                }
                else
                {
                    // created if new Datatype should be read
                    addressString = strCommand.Substring(0, i).Trim();							    //Address is before ";" = 0
                    datatype = strCommand.Substring(i + 1, j - i - 1).Trim();					    // datatype is before ":" = 21
                    mask = strCommand.Substring(j + 1).Trim();									    // nr of bytes are after ":" = 7
                }
            }
            else
            {
                // ':' comes before any ';', so there is no datatype part. The default 1 stays, and
                // everything after the colon is mask text.
                addressString = strCommand.Substring(0, i).Trim();
                mask = strCommand.Substring(i + 1).Trim();
            }
            address = int.Parse(addressString);


            // The cast accepts any integer. A value outside the listed types makes isMaskedType
            // throw later.
            dataType = (DataType)int.Parse(datatype);

            // Determine mask / length values
            if (mask.StartsWith("0x"))
            {
                // Hex text such as '0x7F' sets the mask directly to 127, with no shift.
                this.mask = Convert.ToInt32(mask.Substring(2), 16);
                shift = 0;
            }
            else if (mask != "")
            {
                // True for ByteArray, Text and ErrMsgCodeFrom2Reg. For these the text after ':' is
                // a byte count, not a bit position.
                if (!(dataType != DataType.ByteArray && dataType != DataType.Text) || dataType == DataType.ErrMsgCodeFrom2Reg)
                {
                    byteLength = int.Parse(mask);
                    if (dataType == DataType.ErrMsgCodeFrom2Reg)
                    {
                        // The shift comes from the part of the subtype before its comma, which
                        // XlateId set. For example, '3,120' gives shift 3 and mask 8. A subtype
                        // without a comma makes Substring throw.
                        int commaPos = this.m_dbEntry.strSubType.IndexOf(",");
                        string shiftString = this.m_dbEntry.strSubType.Substring(0, commaPos);
                        shift = int.Parse(shiftString);
                        this.mask = 1 << shift;
                    }
                }
                else if (dataType == DataType.ByteWMZ1ModeOrTariff)
                {
                    // Mode 1 selects bits 0 to 6, and any other number selects bit 7.
                    int nXstMode = int.Parse(mask);
                    if (nXstMode == 1)
                    {
                        shift = 0;
                        this.mask = 0x7F; // Bit 0 - 6
                    }
                    else
                    {
                        shift = 0;
                        this.mask = 0x80; // Bit 7 !!!
                    }
                }
                else
                {
                    // The remaining types read the text as a single bit number. For example, '3'
                    // gives shift 3 and mask 8.
                    shift = int.Parse(mask);
                    this.mask = 1 << shift;
                }
            }
            else
                this.mask = -1;
        }
        #endregion

        /// <summary>
        /// Finds numbers of the form a:b,c and ignores the whitespace around them. For '12;5:3,40'
        /// the match is '5:3,40', giving type '5', bit position '3' and second address '40'. When
        /// several matches occur the last one wins. With no match the ref arguments keep their
        /// incoming values.
        /// </summary>
        public void GetType5Param(String strTypeIn, ref String strType, ref String strBitPos, ref string strAddr2)
        {
            String strPattern = "\\s*(\\d+)\\s*\\:\\s*(\\d+)\\s*\\,\\s*(\\d+)\\s*";
            // Search for 3 numbers with separators
            // <ID>;5:<Bit#>,<2nd val-ID>

            System.Text.RegularExpressions.Regex rx;
            rx = new System.Text.RegularExpressions.Regex(strPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // Find matches.
            String strSearch = strTypeIn;
            System.Text.RegularExpressions.MatchCollection matches = rx.Matches(strSearch);
            if (matches.Count > 0)
            {
                // if a match was found
                foreach (System.Text.RegularExpressions.Match m in matches)
                {
                    System.Text.RegularExpressions.GroupCollection groups = m.Groups;
                    // Each match of this pattern has four groups: the whole match plus the three
                    // captures.
                    if (groups.Count == 4)
                    {
                        strType = groups[1].Value;
                        strBitPos = groups[2].Value;
                        strAddr2 = groups[3].Value;
                    }
                }
            }
        }


    }
}
