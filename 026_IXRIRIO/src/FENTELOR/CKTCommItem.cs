/*
 * Maps one configured data point onto 16-bit device registers or coils, and converts its text
 * value to and from those registers. initialize turns a DB entry's type code, sub type and byte
 * position into an address list with one keep mask per address. It picks the area offset from the
 * topic and from m_version and m_hwversion, which the caller must set beforehand.
 * AddRegistersToBlocks then attaches those addresses to shared C55xxBlock buffers. ReadData fills
 * the buffers from the device or from a byte image, and GetValue decodes m_DataMap into
 * m_strValue; SetValue and AddDataToBlocks encode m_strValue back into the buffers that WriteData
 * sends. Block time stamps against DECAY_TIME decide whether an access reaches the device or
 * reuses the buffer, and m_version below 121 selects the older one-byte-per-register layout in
 * every stage.
 */
using IXRIRIO.PureBaseTools;
using IXRIRIO.SdcMemoryModuleKT;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;

namespace IXRIRIO.FENTELOR
{
    /// <summary>
    /// Each instance owns its address list, masks and value map. The C55xxBlock objects it maps to
    /// are shared with every other item whose addresses fall into the same block, so a read, write
    /// or time stamp reset by one item changes what the others see.
    /// </summary>
    class CKTCommItem
    {
        /// <summary>
        /// Milliseconds a block buffer counts as fresh, compared against
        /// CPerformanceCounter.getAbsoluteMS differences. ReadData and WriteData go to the device
        /// only when at least this long has passed since the block's time stamp. Several methods
        /// backdate a stamp by exactly this amount to force the next access.
        /// </summary>
        public const int DECAY_TIME = 5000;

        /// <summary>
        /// Item identifier. GetValue runs int.Parse on it, so decoding needs numeric text.
        /// WriteData also compares its numeric value with the range 2000 to 2086, and a few log
        /// lines fire only for particular IDs.
        /// </summary>
        public string m_strID;
        /// <summary>
        /// Set by initialize from the type code, and ReadData, WriteData and AddDataToBlocks branch
        /// on it. GetValue and SetValue switch on the type code kept in m_DBData instead, so the
        /// two can differ: ByteWMZAllBits stores Int16IntelMDBRegArray here, and SetValue turns
        /// Int16IntelElement into TypeUnknown.
        /// </summary>
        public DataType m_type;
        /// <summary>
        /// Device addresses the item occupies, appended by initialize in ascending order. InEEPROM,
        /// AddRegistersToBlocks, ReadData and GetValue sort it in place, and index i here pairs
        /// with index i in m_masks.
        /// </summary>
        List<UInt32> m_registers;
        /// <summary>
        /// Keep masks, one per address. AddDataToBlocks keeps the block bits that are set in the
        /// mask and takes the rest from the item's word. A mask of 0 means the item owns the whole
        /// register; 0xFF00 means it owns only the low byte.
        /// </summary>
        List<UInt16> m_masks;
        List<UInt32> m_Coils;
        /// <summary>
        /// Maps each of the item's addresses to the shared block that holds it. Several addresses
        /// usually map to the same block, so loops over this map visit one block once per address.
        /// </summary>
        Dictionary<UInt32, C55xxBlock> m_BlockMap;
        /// <summary>
        /// One 16-bit word per address for this item. ReadData fills it from the blocks before
        /// GetValue decodes it, and SetValue rebuilds it from m_strValue before AddDataToBlocks
        /// merges it into the blocks.
        /// </summary>
        Dictionary<UInt32, UInt16> m_DataMap;
        /// <summary>
        /// Local copy made by copyDBData, with the type code split from the sub type at the colon.
        /// </summary>
        public DB_ENTRY m_DBData;
        /// <summary>
        /// True when the item starts in the low byte of its first register, that is when the
        /// position is even with a factor of 2. With a factor of 1 every position counts as a
        /// low-byte start.
        /// </summary>
        private bool m_bLowByte;
        /// <summary>
        /// The same parity test applied to the second position that follows the comma in the sub
        /// type.
        /// </summary>
        private bool m_bLowByte1;
        /// <summary>
        /// HR by default; initialize switches it to COIL only for CoilByte. It decides between
        /// register and coil calls and between the HR and COIL block ranges.
        /// </summary>
        public MDBTYPE m_MDBtype;
        CLogger m_Logger;
        /// <summary>
        /// Cleared by GetValue when a register it needs has no word in m_DataMap; SetValue sets it
        /// at the start of encoding.
        /// </summary>
        public bool m_bValueOK;
        public bool m_bWritten;
        /// <summary>
        /// Result of the last WriteData. WriteData treats 1 as success, which is also the starting
        /// value.
        /// </summary>
        public int m_nWriteError;
        private bool m_bInitialized;
        public string m_strValue;
        /// <summary>
        /// Item-level time of the last successful write. Coil writes and the older register write
        /// path renew this stamp instead of the block's.
        /// </summary>
        public long timeStamp;
        public UInt16 m_version;
        public UInt16 m_hwversion;
        /// <summary>
        /// Set by initialize_internal whenever an address is only partly owned (non-zero mask).
        /// initialize_internal_old sets it only for the bit-level types.
        /// </summary>
        public bool m_bMustReadBeforeWrite;
        public string m_strTopic;
        /// <summary>
        /// When true, WriteData on the newer register path sends only this item's addresses, one
        /// register per call, for IDs outside 2000 to 2086.
        /// </summary>
        public bool m_bOnline;
        /// <summary>
        /// First device address of the parameter area, 4000 or 50000 as chosen by initialize. Every
        /// area-relative address adds it.
        /// </summary>
        int SPM_OFFSET = 4000;
        /// <summary>
        /// With an offset of 4000, block reads and writes stop at SPM_OFFSET + MAX_EEPROM / 2. The
        /// value 2800 gives 5400 and 3200 gives 5600.
        /// </summary>
        int MAX_EEPROM = 2800;
        /// <summary>
        /// Bytes per register: 2 from version 121 on, 1 before. Dividing the byte position by it
        /// gives the register, and the remainder gives the byte half.
        /// </summary>
        int SPM_FACTOR = 2;

		/// <summary>
		/// Only allocates empty lists and sets defaults; no address exists until initialize runs.
		/// m_version and m_hwversion stay 0 until the caller sets them, and that has to happen
		/// before initialize because it reads both.
		/// </summary>
		public CKTCommItem(string topic, CLogger logger = null, bool bOnline = false)
		{
			this.m_registers = new List<UInt32>();
			this.m_masks = new List<UInt16>();
			this.m_Coils = new List<UInt32>();
			this.m_BlockMap = new Dictionary<UInt32, C55xxBlock>();
			this.m_DataMap = new Dictionary<UInt32, UInt16>();
			this.m_DBData = new DB_ENTRY();
			this.m_MDBtype = MDBTYPE.HR;
			this.timeStamp = 0;
			this.m_bValueOK = false;
			this.m_bInitialized = false;
			this.m_bWritten = false;
			// Starts at the value WriteData treats as success.
			this.m_nWriteError = 1;

			this.m_strTopic = topic;
			this.m_version = 0;
			this.m_hwversion = 0;
			// A missing logger is replaced by one built from an empty string, so m_Logger is never
			// null afterwards.
			this.m_Logger = logger ?? new CLogger(string.Empty);
			this.m_bOnline = bOnline;
		}

		/// <summary>
		/// Chooses the register area from the topic and the versions, then builds the address and
		/// mask lists through the old or new layout. The lists are only appended to, so a second
		/// run on the same instance would add duplicates unless the m_bInitialized guard stops it.
		/// </summary>
		public void initialize(DB_ENTRY dbEntry, string id)
		{
			// Returns early when m_bInitialized is set and leaves the lists untouched.
			if (m_bInitialized)
			{
				Trace.WriteLine("initialize item:" + id + " already initialized");
				return;
			}

			// The topic needs exactly three underscore-separated parts for either special case
			// below; any other shape keeps the default offset of 4000.
			string[] strTopicItems = m_strTopic.Split('_');
			UInt16[] mv_valids = { 1, 9, 10, 32, 34 };

			//set SPM parametes
			if (strTopicItems.Length == 3 && strTopicItems[0] == "5578" && (strTopicItems[1] == "2" || strTopicItems[1] == "3") && m_version >= 250 && mv_valids.Contains(m_hwversion)) //M4
			{
				SPM_OFFSET = 50000;
				MAX_EEPROM = 3200;
			}
			else
			{
				// MAX_EEPROM is not touched here, so it keeps its current value, which is 2800 on
				// a new instance.
				SPM_OFFSET = 4000;
			}

			// This check runs after the first one and can override it. It sets 4000 and 3200 when
			// the first part is "5573" and the second is "1" or "3".
			if (strTopicItems.Length == 3 && strTopicItems[0] == "5573")
			{
				if (strTopicItems[1] == "1" || strTopicItems[1] == "3")//Hercules
				{
					SPM_OFFSET = 4000;
					MAX_EEPROM = 3200;
				}
			}

			// Version 121 separates the one-byte-per-register layout from the two-byte layout.
			// GetValue and SetValue use the same threshold, so m_version must not change after
			// this call.
			if (m_version < 121)
			{
				this.initialize_internal_old(dbEntry, id);
				return;
			}
			this.initialize_internal(dbEntry, id);
		}

		/// <summary>
		/// Builds the two-byte layout: the position counts bytes from the area start, two bytes
		/// share one register, and the remainder picks the low or high half. Each case appends
		/// addresses in ascending order, adds one mask per address and returns. A type code that
		/// matches no case leaves both lists empty.
		/// </summary>
		private void initialize_internal(DB_ENTRY dbEntry, string id)
        {
            m_bWritten = false;
            m_bMustReadBeforeWrite = false;
            m_nWriteError = 1;

			// Always 2 on this path, because initialize sends only version 121 and later here.
			SPM_FACTOR = m_version < 121 ? 1 : 2;

            Trace.WriteLine("initialize 1");

            // Has to run before the fields below are read, since it is what splits the raw type
            // string into type code and sub type.
            copyDBData(dbEntry);

            Trace.WriteLine("initialize 2");
            m_strID = id;

            string strType = m_DBData.strType.Trim();
            string strSubType = m_DBData.strSubType.Trim();
            int nRegister = m_DBData.nPos;
            int nRegister1 = 0;

			// Example: position 7 gives remainder 1, so the item starts in the high byte of
			// register (7 - 1) / 2 + 4000 = 4003. Position 6 gives the low byte of that same
			// register.
			int nOffset = nRegister % SPM_FACTOR;

            m_bLowByte = (nOffset == 0 || nRegister == 0);
            m_bLowByte1 = true;

            Trace.WriteLine("initialize 3 item:" + m_strID + "  strType : " + strType + " strSubType:" + strSubType);
            m_Logger.Log("initialize 3 item:" + m_strID + "  strType : " + strType + " strSubType:" + strSubType);

			int nstrSubLen = 0;
            string strPos1 = string.Empty;

            // A sub type such as "5,10" carries a bit or length number before the comma and a
            // second byte position after it. Only the ErrMsgCodeFrom2Reg case uses the second
            // position.
            int nIndexSub = strSubType.IndexOf(',');
            if (nIndexSub != -1)
            {
                strPos1 = strSubType.Substring(0, nIndexSub).Trim();
                // TryParse leaves nRegister1 at 0 when the text after the comma is not a number,
                // and 0 counts as a low-byte start.
                int.TryParse(strSubType.Substring(nIndexSub + 1).Trim(), out nRegister1);
                strSubType = strPos1;

                m_bLowByte1 = (nRegister1 % SPM_FACTOR == 0 || nRegister1 == 0);

            }

            // An empty sub type gives 0. Non-numeric text makes int.Parse throw FormatException,
            // which propagates out of initialize.
            int nSub = strSubType == string.Empty ? 0 : int.Parse(strSubType);


			// The cast accepts any integer, and int.Parse throws on a non-numeric type code.
			switch ((DataType)int.Parse(strType.Trim()))
			{
				case DataType.ByteNoOffset:
					{
						m_type = DataType.ByteNoOffset;
						UInt32 n = (UInt32)((nRegister - nOffset) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						// A low-byte item keeps the block's high byte (0xFF00) and a high-byte
						// item keeps the low byte (0x00FF). The partner byte survives the merge in
						// AddDataToBlocks, which is why the current block contents must be read
						// before writing.
						this.m_masks.Add((UInt16)(m_bLowByte ? 65280 : 255));
						this.m_bMustReadBeforeWrite = true;
					}
					return;
				case DataType.Byte:
					{
						m_type = DataType.Byte;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						this.m_masks.Add((UInt16)(m_bLowByte ? 65280 : 255));
						this.m_bMustReadBeforeWrite = true;
					}
					return;
				case DataType.ByteWMZ1ModeOrTariff:
					{
						m_type = DataType.ByteWMZ1ModeOrTariff;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						// The mask keeps every bit except bit nSub of the item's byte. With nSub
						// 3, a low-byte item gets 0xFFF7 and a high-byte item gets 0xF7FF, so a
						// write touches a single bit.
						this.m_masks.Add((UInt16)(m_bLowByte ? 65280 | ~(1 << nSub) : 255 | ~(256 << nSub)));
						this.m_bMustReadBeforeWrite = true;
					}
					return;
				case DataType.Int16Intel:
					{
						m_type = DataType.Int16Intel;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						// A 16-bit value that starts in a high byte straddles two registers. Its
						// low byte sits in the high half of n and its high byte in the low half of
						// n+1, hence masks 0x00FF and 0xFF00. A low-byte start fits in one whole
						// register with mask 0.
						if (!m_bLowByte)
						{
							this.m_registers.Add(n + 1);
							this.m_masks.Add((UInt16)(255));
							this.m_masks.Add((UInt16)(65280));
							this.m_bMustReadBeforeWrite = true;
						}
						else
							m_masks.Add((UInt16)0);
					}
					return;
				case DataType.ErrMsgCodeFrom2Reg:
					{
						m_type = DataType.ErrMsgCodeFrom2Reg;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						// The second word comes from the position after the comma, converted the
						// same way. Example: position 8 with sub type "5,10" gives registers 4004
						// and 4005, both masked to clear only bit 5.
						UInt32 n1 = (UInt32)((nRegister1 + nstrSubLen - nRegister1 % SPM_FACTOR) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						this.m_registers.Add(n1);
						this.m_masks.Add((UInt16)~(1 << nSub));
						this.m_masks.Add((UInt16)~(1 << nSub));
						this.m_bMustReadBeforeWrite = true;
					}
					return;
				case DataType.Int16IntelMDBReg:
					{
						m_type = DataType.Int16IntelMDBReg;
						// The MDB types use the position directly as the register address, with no
						// area offset and no halving.
						UInt32 n = (UInt32)(nRegister);
						this.m_registers.Add(n);
						this.m_masks.Add((UInt16)0);
					}
					return;
				case DataType.Int16IntelMDBSollIst:
					{
						m_type = DataType.Int16IntelMDBSollIst;
						UInt32 n = (UInt32)(nRegister);
						this.m_registers.Add(n );
						if (!m_bLowByte)
						{
							this.m_registers.Add(n + 1);
							this.m_masks.Add((UInt16)(255));
							this.m_masks.Add((UInt16)(65280));
                            this.m_bMustReadBeforeWrite = true;
						}
						else
							m_masks.Add((UInt16)0);
					}
					return;
				case DataType.ByteTemp:
					{
						m_type = DataType.ByteTemp;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						this.m_masks.Add((UInt16)(m_bLowByte ? 65280 : 255));
						this.m_bMustReadBeforeWrite = true;
					}
					return;
				case DataType.ByteRoomRef:
					{
						m_type = DataType.ByteRoomRef;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						this.m_masks.Add((UInt16)(m_bLowByte ? 65280 : 255));
						this.m_bMustReadBeforeWrite = true;
					}
					return;
				case DataType.DayOfYear:
					{
						m_type = DataType.DayOfYear;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						if (!m_bLowByte)
						{
							this.m_registers.Add(n + 1);
							this.m_masks.Add((UInt16)(255));
							this.m_masks.Add((UInt16)(65280));
							this.m_bMustReadBeforeWrite = true;
						}
						else
							m_masks.Add((UInt16)0);
					}
					return;
				case DataType.Text:
					{
						m_type = DataType.Text;
						// Text and ByteArray reserve enough registers for nSub bytes, counted from
						// the item's starting byte half.
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);

						int size = 0;

						if (nSub == 1)
							size = 1;
						else
						{
							int int1 = nSub / 2;
							// int2 is 0 only when nSub is even and the item starts on a low byte.
							// So nSub 4 takes 2 registers from a low byte and 3 from a high byte,
							// and nSub 5 takes 3 either way.
							int int2 = (nSub % 2 == 0) && (((nSub % 2) != 0) || m_bLowByte) ? 0 : 1;
							size = int1 + int2;
						}

						for (UInt32 i = 0; i < size; i++)
						{
							this.m_registers.Add(n + i);

							// The first register is fully owned unless the item starts in its high
							// byte or is a single low byte. Middle registers are fully owned.
							if (i == 0)
							{
								if (m_bLowByte)
								{
									if (nSub == 1)
									{
										this.m_masks.Add((UInt16)(65280));
										this.m_bMustReadBeforeWrite = true;
									}
									else
										this.m_masks.Add((UInt16)0);
								}
								else
								{
									this.m_masks.Add((UInt16)(255));
									this.m_bMustReadBeforeWrite = true;
								}
							}
							else if (i + 1 < size)
								this.m_masks.Add((UInt16)0);
							else if ((nSub % 2) == 0)
							{
								if (m_bLowByte)
									this.m_masks.Add((UInt16)(0));
								else
								{
									this.m_masks.Add((UInt16)(65280));
									this.m_bMustReadBeforeWrite = true;
								}
							}
							else
							{
								if (m_bLowByte)
									this.m_masks.Add((UInt16)(65280));
								else
									this.m_masks.Add((UInt16)(255));
								this.m_bMustReadBeforeWrite = true;
							}

						}
					}
					return;
				case DataType.ByteArray:
					{
						// Parsed again from the same text, so a non-empty sub type gives the same
						// nSub. Unlike the parse above, this one throws on an empty sub type.
						nSub = int.Parse(strSubType);
						m_type = DataType.ByteArray;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);

						int size = 0;

						if (nSub == 1)
							size = 1;
						else
						{
							int int1 = nSub / 2;
							int int2 = (nSub % 2 == 0) && (((nSub % 2) != 0) || m_bLowByte) ? 0 : 1;
							size = int1 + int2;
						}

						for (UInt32 i = 0; i < size; i++)
						{
							this.m_registers.Add(n + i);

							if (i == 0)
							{
								if (m_bLowByte)
								{
									if (nSub == 1)
									{
										this.m_masks.Add((UInt16)(65280));
										this.m_bMustReadBeforeWrite = true;
									}
									else
										this.m_masks.Add((UInt16)0);
								}
								else
								{
									this.m_masks.Add((UInt16)(255));
									this.m_bMustReadBeforeWrite = true;
								}
							}
							else if (i + 1 < size)
								this.m_masks.Add((UInt16)0);
							else if ((nSub % 2) == 0)
							{
								if (m_bLowByte)
									this.m_masks.Add((UInt16)(0));
								else
								{
									this.m_masks.Add((UInt16)(65280));
									this.m_bMustReadBeforeWrite = true;
								}
							}
							else
							{
								if (m_bLowByte)
									this.m_masks.Add((UInt16)(65280));
								else
									this.m_masks.Add((UInt16)(255));
								this.m_bMustReadBeforeWrite = true;
							}

						}
					}
					return;
				case DataType.Int16IntelElement:
					{
						m_type = DataType.Int16IntelElement;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						if (!m_bLowByte)
						{
							this.m_registers.Add(n + 1);
							this.m_masks.Add((UInt16)(255));
							this.m_masks.Add((UInt16)(65280));
							this.m_bMustReadBeforeWrite = true;
						}
						else
							m_masks.Add(0);
					}
					return;
				case DataType.ArrayOf12Bytes:
					{
						m_type = DataType.ArrayOf12Bytes;

						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						// Twelve bytes need six registers, or seven when the first byte lies in a
						// high half.
						int size = 6 + (m_bLowByte ? 0 : 1);

						for (UInt32 i = 0; i < size; i++)
						{
							this.m_registers.Add(n + i);

							if (i == 0)
							{
								if (m_bLowByte)
								{
									// The single-byte special case only applies when nSub is 1;
									// with nSub 0 from an empty sub type, the first register is
									// fully owned.
									if (nSub == 1)
									{
										this.m_masks.Add((UInt16)(65280));
										this.m_bMustReadBeforeWrite = true;
									}
									else
										this.m_masks.Add((UInt16)0);
								}
								else
								{
									this.m_masks.Add((UInt16)(255));
									this.m_bMustReadBeforeWrite = true;
								}
							}
							else if (i + 1 < size)
								this.m_masks.Add((UInt16)0);
							else if (m_bLowByte)
								this.m_masks.Add((UInt16)0);
							else
							{
								this.m_masks.Add((UInt16)(65280));
								this.m_bMustReadBeforeWrite = true;
							}
						}
					}
					return;
				case DataType.CoilByte:
					{
						m_type = DataType.CoilByte;
						// Only this case switches the item to coil access, and the raw position is
						// the coil number.
						m_MDBtype = MDBTYPE.COIL;

						UInt32 n = (UInt32)(nRegister);
						this.m_registers.Add(n);
						this.m_masks.Add((UInt16)0); /*This is not used for coils, yet provided for OOP consistency*/
					}
					return;
				case DataType.BitsInByte:
					{
						m_type = DataType.BitsInByte;
						UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
						this.m_registers.Add(n);
						// A bit number above 7 addresses the whole 16-bit word, so the mask clears
						// only that bit; nSub 10 gives 0xFBFF. Bits 0 to 7 are taken inside the
						// item's byte, as in ByteWMZ1ModeOrTariff.
						if (nSub > 7)
						{
							this.m_masks.Add((UInt16)~(1 << nSub));
						}
						else
						{
							this.m_masks.Add((UInt16)(m_bLowByte ? 65280 | ~(1 << nSub) : 255 | ~(256 << nSub)));
							this.m_bMustReadBeforeWrite = true;
						}
					}
					return;
				case DataType.ByteWMZAllBits:
					{
						/***********Special digital bits for WMZ (Temperatuer controller-Einzelraumregelung************/
						nSub = int.Parse(strSubType);
						// m_type records Int16IntelMDBRegArray, while GetValue and SetValue still
						// see the ByteWMZAllBits code from m_DBData.
						m_type = DataType.Int16IntelMDBRegArray;
						UInt32 n = (UInt32)(nRegister);
						// nSub consecutive registers from the raw position, each fully owned.
						// Position 100 with nSub 3 gives 100, 101 and 102.
						for (UInt32 i = 0; i < nSub; i++)
						{
							this.m_registers.Add(n + i);
							this.m_masks.Add((UInt16)(0));
						}
					}						
					return;
			}
        }

        /// <summary>
        /// Builds the one-byte-per-register layout used below version 121. SPM_FACTOR is 1, so
        /// nOffset is 0, m_bLowByte is true and each byte position becomes its own register;
        /// position 7 gives 4007. Masks of 0xFF00 keep the high half, because each register carries
        /// its byte in the low half.
        /// </summary>
        private void initialize_internal_old(DB_ENTRY dbEntry, string id)
        {
            m_bWritten = false;
            m_bMustReadBeforeWrite = false;
            m_nWriteError = 1;

			// Always 1 on this path, because initialize sends only versions below 121 here.
			SPM_FACTOR = m_version < 121 ? 1 : 2;

            Trace.WriteLine("initialize 1");

            copyDBData(dbEntry);

            Trace.WriteLine("initialize 2");
            m_strID = id;

            string strType = m_DBData.strType.Trim();
            string strSubType = m_DBData.strSubType.Trim();
            int nRegister = m_DBData.nPos;
            int nRegister1 = 0;

            int nOffset = nRegister % SPM_FACTOR;


            m_bLowByte = (nOffset == 0 || nRegister == 0);
            m_bLowByte1 = true;


            Trace.WriteLine("initialize 3 item:" + m_strID + "  strType : " + strType + " strSubType:" + strSubType);
            m_Logger.Log("initialize 3 item:" + m_strID + "  strType : " + strType + " strSubType:" + strSubType);


            int nstrSubLen = 0;
            string strPos1 = string.Empty;

            int nIndexSub = strSubType.IndexOf(',');
            if (nIndexSub != -1)
            {
                strPos1 = strSubType.Substring(0, nIndexSub).Trim();
                int.TryParse(strSubType.Substring(nIndexSub + 1).Trim(), out nRegister1);
                strSubType = strPos1;

                m_bLowByte1 = (nRegister1 % SPM_FACTOR == 0 || nRegister1 == 0);

            }

            int nSub = strSubType == string.Empty ? 0 : int.Parse(strSubType);



            switch ((DataType)int.Parse(strType.Trim()))
            {
                case DataType.ByteNoOffset:
                    {
                        m_type = DataType.ByteNoOffset;
                        UInt32 n = (UInt32)((nRegister - nOffset) / SPM_FACTOR + SPM_OFFSET);
                        m_registers.Add(n);
                        m_masks.Add((UInt16)(m_bLowByte ? 0xFF00 : 0x00FF));
                        m_bMustReadBeforeWrite = false;
                    }
                    return;
                case DataType.Byte:
                    {
                        m_type = DataType.Byte;
                        UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
                        m_registers.Add(n);
                        m_masks.Add((UInt16)(m_bLowByte ? 0xFF00 : 0x00FF));
                        m_bMustReadBeforeWrite = false;
                    }
                    return;
                case DataType.ByteWMZ1ModeOrTariff:
                    {
                        m_type = DataType.ByteWMZ1ModeOrTariff;
                        UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
                        m_registers.Add(n);
                        m_masks.Add((UInt16)(m_bLowByte ? 0xFF00 | ~(1 << nSub) : 0x00FF | ~(0x100 << nSub)));
                        m_bMustReadBeforeWrite = true;
                    }
                    return;
                case DataType.Int16Intel:
                    {
                        m_type = DataType.Int16Intel;
                        UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
                        m_registers.Add(n);
                        if (m_version < 121)
                        {
                            // The value's two bytes go to consecutive registers, low byte first,
                            // each in the low half; SetValue_Internal_Old fills them the same way.
                            m_registers.Add(n + 1);
                            m_masks.Add((UInt16)(0xFF00));
                            m_masks.Add((UInt16)(0xFF00));
                            m_bMustReadBeforeWrite = false;
                        }
                        else
                        {
                            if (!m_bLowByte)
                            {
                                m_registers.Add(n + 1);
                                m_masks.Add((UInt16)(0x00FF));
                                m_masks.Add((UInt16)(0xFF00));
                                m_bMustReadBeforeWrite = false;
                            }
                            else
                                m_masks.Add((UInt16)0);
                        }
                    }
                    return;
                case DataType.ErrMsgCodeFrom2Reg:
                    {
                        m_type = DataType.ErrMsgCodeFrom2Reg;
                        UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
                        // The old layout lists four registers, n+1, n1+1, n and n1. Once sorted,
                        // with n1 above n+1, GetValue_Internal_Old reads bits 0 to 7 from the
                        // first and third. It reads bits 8 to 15, as nSub modulo 8, from the
                        // second and fourth.
                        m_registers.Add(n + 1);
                        m_masks.Add((UInt16)(0xFF00));
                        m_masks.Add((UInt16)(0xFF00));
                        m_bMustReadBeforeWrite = true;
                        UInt32 n1 = (UInt32)((nRegister1 + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
                        m_registers.Add(n1 + 1);
                        m_masks.Add((UInt16)(0xFF00));
                        m_masks.Add((UInt16)(0xFF00));
                        m_bMustReadBeforeWrite = true;
                        m_registers.Add(n);
                        m_registers.Add(n1);
                        m_masks.Add((UInt16)~(1 << nSub));
                        m_masks.Add((UInt16)~(1 << nSub));
                        m_bMustReadBeforeWrite = true;
                    }
                    return;
                case DataType.Int16IntelMDBReg:
                    {
                        m_type = DataType.Int16IntelMDBReg;
                        // As in the newer layout, the raw position is the register address.
                        UInt32 n = (UInt32)(nRegister);
                        this.m_registers.Add(n);
                        this.m_masks.Add((UInt16)0);
                    }
                    return;
                case DataType.Int16IntelMDBSollIst:
                    {
                        m_type = DataType.Int16IntelMDBSollIst;
                        UInt32 n = (UInt32)(nRegister);
                        m_registers.Add(n);

                        if (m_version < 121)
                        {
                            m_registers.Add(n + 1);
                            m_masks.Add((UInt16)(255));
                            m_masks.Add((UInt16)(255));
                            m_bMustReadBeforeWrite = false;
                        }
                        else
                        {
                            if (!m_bLowByte)
                            {
                                m_registers.Add(n + 1);
                                m_masks.Add((UInt16)(255));
                                m_masks.Add((UInt16)(65280));
                                m_bMustReadBeforeWrite = false;
                            }
                            else
                                m_masks.Add((UInt16)0);
                        }

                    }
                    return;
                case DataType.ByteTemp:
                    {
                        m_type = DataType.ByteTemp;
                        UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
                        m_registers.Add(n);
                        m_masks.Add((UInt16)(m_bLowByte ? 0xFF00 : 0x00FF));
                        m_bMustReadBeforeWrite = false;
                    }
                    return;
                case DataType.ByteRoomRef:
                    {
                        m_type = DataType.ByteRoomRef;
                        UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
                        m_registers.Add(n);
                        m_masks.Add((UInt16)(m_bLowByte ? 0xFF00 : 0x00FF));
                        m_bMustReadBeforeWrite = false;
                    }
                    return;
                case DataType.DayOfYear:
                    {
                        m_type = DataType.DayOfYear;
                        UInt32 n = (UInt32)((nRegister + nstrSubLen - nOffset) / SPM_FACTOR + SPM_OFFSET);
                        m_registers.Add(n);
                        if (m_version < 121)
                        {
                            m_registers.Add(n + 1);
                            m_masks.Add((UInt16)(255));
                            m_masks.Add((UInt16)(255));
                            m_bMustReadBeforeWrite = false;
                        }
                    }
                    return;
                case DataType.Text:
                    {
                        m_type = DataType.Text;
                        // Text, ByteArray and ArrayOf12Bytes take one register per byte here:
                        // nSub, nSub and 12 of them. Each mask keeps the high half, and the
                        // address is the position plus the offset with no halving.
                        UInt32 n = (UInt32)(nRegister + nstrSubLen + SPM_OFFSET);

                        int size = nSub;

                        for (UInt32 i = 0; i < size; i++)
                        {
                            this.m_registers.Add(n + i);
                            this.m_masks.Add((UInt16)(0xFF00));
                            m_bMustReadBeforeWrite = false;

                        }
                    }
                    return;
                case DataType.ByteArray:
                    {
                        nSub = int.Parse(strSubType);
                        m_type = DataType.ByteArray;
                        UInt32 n = (UInt32)(nRegister + nstrSubLen + SPM_OFFSET);

                        int size = nSub;

                        for (UInt32 i = 0; i < size; i++)
                        {
                            this.m_registers.Add(n + i);
                            this.m_masks.Add((UInt16)(0xFF00));
                            m_bMustReadBeforeWrite = false;
                        }
                    }
                    return;
                case DataType.Int16IntelElement:
                    {
                        m_type = DataType.Int16IntelElement;
                        UInt32 n = (UInt32)(nRegister + nstrSubLen + SPM_OFFSET);
                        m_registers.Add(n);
                        m_registers.Add(n + 1);
                        m_masks.Add((UInt16)(0xFF00));
                        m_masks.Add((UInt16)(0xFF00));
                        m_bMustReadBeforeWrite = false;
                    }
                    return;
                case DataType.ArrayOf12Bytes:
                    {
                        m_type = DataType.ArrayOf12Bytes;

                        UInt32 n = (UInt32)(nRegister + nstrSubLen + SPM_OFFSET);

                        int size = 12;

                        for (UInt32 i = 0; i < size; i++)
                        {
                            this.m_registers.Add(n + i);
                            this.m_masks.Add((UInt16)(0xFF00));
                            m_bMustReadBeforeWrite = false;
                        }
                    }
                    return;
                case DataType.CoilByte:
                    {
                        m_type = DataType.CoilByte;
                        m_MDBtype = MDBTYPE.COIL;

                        UInt32 n = (UInt32)(nRegister);
                        this.m_registers.Add(n);
                        this.m_masks.Add((UInt16)0);
                        // Coils get no read-before-write on this path.
                        m_bMustReadBeforeWrite = false; //Item is not to be read prior to write
                    }
                    return;
                case DataType.BitsInByte:
                    {
                        m_type = DataType.BitsInByte;
                        UInt32 n = (UInt32)(nRegister + nstrSubLen + SPM_OFFSET);

                        int nSubMod = nSub % 8; //deal only with the bit number not the word so to say.


                        // Bits 8 to 15 move to the next register, so nSub 10 clears bit 2 of
                        // register n+1 with mask 0xFFFB.
                        if (nSub > 7)
                        {
                            this.m_registers.Add(n + 1);
                            m_masks.Add((UInt16)~(1 << nSubMod));
                        }
                        else
                        {
                            this.m_registers.Add(n);
                            m_masks.Add((UInt16)~(1 << nSubMod));
                            m_bMustReadBeforeWrite = true;
                        }
                    }
                    return;
            }
        }

        /// <summary>
        /// Copies the DB entry and splits its type string at colons, keeping the first two parts.
        /// "7:5,10" becomes type code "7" and sub type "5,10", and a string without a colon gives
        /// an empty sub type. Any exception is only traced, which can leave m_DBData partly filled.
        /// </summary>
        private void copyDBData(DB_ENTRY dbEntry)
        {
            try
            {
                string[] types;
                char delimiter = ":".ToCharArray()[0];
                types = dbEntry.strType.Split(delimiter);
                m_DBData.nPos = dbEntry.nPos;
                m_DBData.strSubType = types.Length > 1 ? types[1] : string.Empty;
                m_DBData.strType = types[0];
                m_DBData.bOfflineWrite = dbEntry.bOfflineWrite;
                m_DBData.bOnlineWrite = dbEntry.bOnlineWrite;
                m_DBData.bOfflineRead = dbEntry.bOfflineRead;
                m_DBData.bOnlineRead = dbEntry.bOnlineRead;
                m_DBData.bOnlineReset = dbEntry.bOnlineReset;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("tom was hast du denn gemacht >> " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Tells whether the item's address range lies inside the parameter area. The first address
        /// must be at least SPM_OFFSET, and first address plus count must not exceed 6000 (old
        /// layout, offset 4000), 6047 (newer layout, offset 4000) or 52624 (offset 50000). Example:
        /// addresses 4003 to 4005 give 4003 + 3 = 4006, inside. It sorts m_registers as a side
        /// effect and throws on an empty list.
        /// </summary>
        public bool InEEPROM()
        {
            m_registers.Sort();

            // Log lines written for one particular ID only.
            if (this.m_strID == "7150")
                this.m_Logger.Log(string.Format("CKTCommItem : ID = {0} InEEPROM : {1} ", this.m_strID, "entring"));

            if (this.m_strID == "7150")
                this.m_Logger.Log(string.Format("CKTCommItem : ID = {0} InEEPROM : {1} ", this.m_strID, "leaving"));

			bool bInEEPROM = (m_registers[0] >= (UInt32)SPM_OFFSET &&
              m_registers[0] + m_registers.Count <= (SPM_OFFSET == 4000 ? (m_version < 121 ? 6000 : 6047) : 52624));

			if (!bInEEPROM)
				this.m_Logger.Log(string.Format("InEEPROM  m_strID={0}  m_registers[0]={1}  Count={2}", this.m_strID, m_registers[0], m_registers.Count));

			return bInEEPROM;
		}

        /// <summary>
        /// Returns SPM_OFFSET narrowed to 16 bits; both values initialize can set, 4000 and 50000,
        /// fit.
        /// </summary>
        public UInt16 GetEepromStart()
        {
            return (UInt16)SPM_OFFSET;
        }

        /// <summary>
        /// Attaches each of the item's addresses to a block in the shared list, reusing one that
        /// already covers all of them or appending a new one, and records each pairing in
        /// m_BlockMap. m_BlockMap.Add throws on an address that is already mapped, so a second call
        /// for the same item throws.
        /// </summary>
        public void AddRegistersToBlocks(ref List<C55xxBlock> theList)
        {
            // A fresh block is forced when the list is empty, and for MDB register items below
            // version 185, so each of those gets a block of its own.
            if (theList.Count == 0 ||
                ((m_type == DataType.Int16IntelMDBReg ||
                m_type == DataType.Int16IntelMDBSollIst) &&
                m_version < 185))
            {
                C55xxBlock aBlock = new C55xxBlock();
                if (m_registers.Count == 0)
                    Trace.WriteLine("AddRegistersToBlocks : empty registers by item : " + m_strID);
                else
                    Trace.WriteLine("AddRegistersToBlocks : none-empty " + m_registers.Count + " registers by item : " + m_strID);

                m_registers.Sort();

                // Below version 185 the block spans exactly the item's sorted addresses, for
                // example 4003 to 4004 for two registers.
                if (m_version < 185)
                {
                    aBlock.nStart = (int)m_registers[0];
                    aBlock.nEnd = aBlock.nStart + m_registers.Count - 1;
                }
                else if (m_MDBtype == MDBTYPE.COIL)
                {
                    // From version 185 on, the block takes the predefined range from Konstants
                    // that contains the first address, so later items in that range can share it.
                    BlockRange theRange = Konstants.COIL_Blocks.Find(c => c.Contains((int)m_registers[0]));


                    aBlock.nStart = theRange.start;
                    aBlock.nEnd = theRange.end;
                    Trace.WriteLine("AddRegistersToBlocks : COILS BLock[start = " + theRange.start + ",  end =  " + theRange.end + "]");
                }
                else
                {
                    BlockRange theRange = Konstants.HR_Blocks.Find(c => c.Contains((int)m_registers[0]));

                    aBlock.nStart = theRange.start;
                    aBlock.nEnd = theRange.end;
                    Trace.WriteLine("AddRegistersToBlocks : HR BLock[start = " + theRange.start + ",  end =  " + theRange.end + "]");
                }

                theList.Add(aBlock);

                for (int i = 0; i < m_registers.Count; i++)
                {
                    m_BlockMap.Add(m_registers[i], aBlock);
                }

                Trace.WriteLine("AddRegistersToBlocks : a new block start=" + aBlock.nStart + "  end=" + aBlock.nEnd);
                return;
            }

            bool bFound = false;

            Trace.WriteLine("AddRegistersToBlocks : stage 2 at item : " + m_strID);

            // Reuses the first block whose range covers both the item's lowest and highest
            // address; a partial overlap does not count.
            foreach (var item in theList)
            {
                m_registers.Sort();
                if (item.nStart <= (int)m_registers[0] && item.nEnd >= (int)m_registers[m_registers.Count - 1])
                {
                    if (m_MDBtype == MDBTYPE.COIL)
                        Trace.WriteLine("AddRegistersToBlocks : COILS BLock[start = " + item.nStart + ",  end =  " + item.nEnd + "]");
                    bFound = true;

                    for (int i = 0; i < m_registers.Count; i++)
                        m_BlockMap.Add(m_registers[i], item);

                    // Backdating the stamp by DECAY_TIME makes the next ReadData treat the block
                    // as stale and reload it, now including the new addresses.
                    item.timeStamp = CPerformanceCounter.getAbsoluteMS() - DECAY_TIME;
                }
                if (bFound)
                    break;
            }

            Trace.WriteLine("AddRegistersToBlocks : stage 3 at item : " + m_strID + "  found =" + bFound.ToString());


            if (!bFound)
            {
                C55xxBlock aBlock = new C55xxBlock();
                m_registers.Sort();

                if (m_registers.Count == 0)
                    Trace.WriteLine("AddRegistersToBlocks : empty registers by item : " + m_strID);

                if (m_MDBtype == MDBTYPE.COIL)
                {
                    BlockRange theRange = Konstants.COIL_Blocks.Find(c => c.Contains((int)m_registers[0]));

                    aBlock.nStart = theRange.start;
                    aBlock.nEnd = theRange.end;
                    Trace.WriteLine("AddRegistersToBlocks : COILS BLock[start = " + theRange.start + ",  end =  " + theRange.end + "]");
                }
                else
                {
                    try
                    {
                        // The two-argument Contains receives both ends of the item's range. When
                        // no predefined range is found, or the range ends before the highest
                        // address, the block covers only the item's own addresses.
                        BlockRange theRange = Konstants.HR_Blocks.Find(c => c.Contains((int)m_registers[0], (int)m_registers[m_registers.Count - 1]));

                        if (theRange != null && theRange.end >= (int)m_registers[m_registers.Count - 1])
                        {
                            aBlock.nStart = theRange.start;
                            aBlock.nEnd = theRange.end;
                        }
                        else
                        {
                            aBlock.nStart = (int)m_registers[0];
                            aBlock.nEnd = (int)m_registers[m_registers.Count - 1];
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is only shown to the user, and the block is still appended
                        // with whatever bounds it already has.
                        CFENTELOR.showMessage(ex.Message);
                    }
                }

                theList.Add(aBlock);

                for (int i = 0; i < m_registers.Count; i++)
                {
                    m_BlockMap.Add(m_registers[i], aBlock);
                }
                bFound = true;
            }
        }

        /// <summary>
        /// Encodes m_strValue through SetValue, then merges each register word into its block. The
        /// new word is the item's word OR the block bits selected by the mask, and the modified
        /// flags record which halves changed. Example: block word 0x1234, low-byte item word 0x0056
        /// and mask 0xFF00 give 0x1256 with flag 1.
        /// </summary>
        public void AddDataToBlocks()
        {
            Trace.WriteLine("AddDataToBlocks 1");
            SetValue();
            Trace.WriteLine("AddDataToBlocks 2");
            foreach (var reg in m_registers)
            {
                C55xxBlock aBlock;
                // Addresses that have no block are traced and skipped.
                if (m_BlockMap.TryGetValue(reg, out aBlock))
                {
                    UInt16 nValue = 0;
                    // An address missing from m_DataMap contributes 0, so its unmasked bits end up
                    // cleared.
                    m_DataMap.TryGetValue(reg, out nValue);
                    Trace.WriteLine("AddDataToBlocks Block[" + aBlock.nStart + ", " + aBlock.nEnd + "]");
                    Trace.WriteLine("AddDataToBlocks 3 length=" + aBlock.data.Length + " regigiter - aBlockstart =" + (int)(reg - aBlock.nStart));
                    // A buffer shorter than the address offset needs, for example length 2 for
                    // offset 3, is grown to offset + 1 with the new slots zeroed in both arrays.
                    if (aBlock.data.Length < (UInt32)(reg - aBlock.nStart + 1))
                    {
                        Trace.WriteLine("AddDataToBlocks 3.5 item " + m_strID + " will assert unconditionaly");
                        int oldLength = aBlock.data.Length;
                        Array.Resize<UInt16>(ref aBlock.data, ((int)reg - aBlock.nStart + 1));
                        aBlock.data[reg - aBlock.nStart] = 0;
                        Array.Resize<byte>(ref aBlock.modified, ((int)reg - aBlock.nStart + 1));
                        aBlock.modified[reg - aBlock.nStart] = 0;
                        Trace.WriteLine("AddDataToBlocks Block[" + aBlock.nStart + ", " + aBlock.nEnd + "]  Old Length = " + oldLength + " new length = " + aBlock.data.Length);
                        for (int i = oldLength; i < aBlock.data.Length; i++)
                        {
                            aBlock.data[i] = 0;
                            aBlock.modified[i] = 0;
                        }
                    }
                    Trace.WriteLine("AddDataToBlocks 3.5 item " + m_strID + " will assert if register: " + reg + " is more than 300 from start");
                    UInt16 nBlockValue = aBlock.data[reg - aBlock.nStart];
                    // The mask is looked up by position in m_registers, so it depends on m_masks
                    // matching the order m_registers has after sorting.
                    UInt16 nMask = m_masks[m_registers.IndexOf(reg)];
                    if (m_type == DataType.BitsInByte)
                    {
                        UInt16 nBitValue = (UInt16)(nValue | (nBlockValue & nMask));
                        string strNBV = String.Format("{0:X4}", nBlockValue);
                        string strNBL = String.Format("{0:X4}", nBitValue);
                        string strNM = String.Format("{0:X4}", nMask);
                        Trace.WriteLine("AddDataToBlocks Item:" + m_strID + " Register:" + reg + "  old value:" + strNBV + "  new Value:" + strNBL + " mask:" + strNM);
                        aBlock.data[reg - aBlock.nStart] = nBitValue;
                        Trace.WriteLine("AddDataToBlocks 4");
                        // Flag 1 marks the low half and 2 the high half. The choice comes from the
                        // item's start byte and is applied to every register of the item.
                        aBlock.modified[reg - aBlock.nStart] |= (byte)(m_bLowByte ? 1 : 2);
                    }
                    else
                    {
                        UInt16 nNewMDBValue = (UInt16)(nValue | (nBlockValue & nMask));
                        string strNBV = String.Format("{0:X4}", nBlockValue);
                        string strNBL = String.Format("{0:X4}", nNewMDBValue);
                        string strNM = String.Format("{0:X4}", nMask);
                        Trace.WriteLine("AddDataToBlocks Item:" + m_strID + " Register:" + reg + "  old value:" + strNBV + "  new Value:" + strNBL + " mask:" + strNM);
                        aBlock.data[reg - aBlock.nStart] = nNewMDBValue;
                        Trace.WriteLine("AddDataToBlocks 4");
                        aBlock.modified[reg - aBlock.nStart] |= (byte)(m_bLowByte ? 1 : 2);
                    }
                    if (m_type == DataType.ByteWMZ1ModeOrTariff || m_type == DataType.BitsInByte || m_type == DataType.ErrMsgCodeFrom2Reg)
                    {
                        aBlock.modified[reg - aBlock.nStart] |= (byte)(m_bLowByte ? 1 : 2);
                    }
                    // ErrMsgCodeFrom2Reg words get flag 3, which marks both halves as changed.
                    if (m_type == DataType.ErrMsgCodeFrom2Reg || (m_type == DataType.BitsInByte && m_masks[0] == 0))
                    {
                        aBlock.modified[reg - aBlock.nStart] = 3;
                    }
                }
                else
                {
                    Trace.WriteLine("AddDataToBlocks 3.5 item " + m_strID + " will assert becaus register: " + reg + " is not in a block");
                }
            }
        }

        /// <summary>
        /// Refreshes the item's blocks and copies its addresses into m_DataMap. For each map entry
        /// the block is reloaded only if its stamp is at least DECAY_TIME old; a successful read
        /// renews the stamp, so later entries of the same block in this loop reuse the buffer.
        /// Codes -1 to -3 are logged and treated as success, and any other non-zero code is
        /// returned. With bBuffersOnly the final GetValue is skipped.
        /// </summary>
        public int ReadData(bool bBuffersOnly = false)
        {
            int nError = 0;

            if (bBuffersOnly)
                m_Logger.Log(string.Format("CKTCommItem : ReadData ID={0} bBuffersOnly={1} Data-Type={2}", m_strID, bBuffersOnly, m_type));

            foreach (var aBlockKeyvalue in m_BlockMap)
            {
                C55xxBlock aBlock = aBlockKeyvalue.Value;
                bool bResult = false;
                bool bDoTransform = true;

                Trace.WriteLine(string.Format("CKTCommItem : ReadData Time={0} - TimeStamp={1} = {2} ", CPerformanceCounter.getAbsoluteMS(), aBlock.timeStamp, CPerformanceCounter.getAbsoluteMS() - aBlock.timeStamp));
                m_Logger.Log(string.Format("CKTCommItem : ReadData Time={0} - TimeStamp={1} = {2} ", CPerformanceCounter.getAbsoluteMS(), aBlock.timeStamp, CPerformanceCounter.getAbsoluteMS() - aBlock.timeStamp));

                if ((CPerformanceCounter.getAbsoluteMS() - aBlock.timeStamp) >= DECAY_TIME)
				{
                    // A reloaded block starts as all 0xFFFF with no modified flags, so addresses
                    // the device read does not cover keep 0xFFFF.
                    aBlock.data = Enumerable.Repeat<UInt16>(0xFFFF, (aBlock.nEnd - aBlock.nStart) + 1).ToArray();
                    aBlock.modified = Enumerable.Repeat<byte>(0x00, (aBlock.nEnd - aBlock.nStart) + 1).ToArray();

                    string strTest = "reading block[" + aBlock.nStart + " - " + aBlock.nEnd + "] ";

                    if (m_MDBtype == MDBTYPE.HR)
                    {
                        m_registers.Sort();
                        if (m_version < 121)
                        {
                            // Below version 121, a two-register MDB block or an address under 4000
                            // is read in one call of at most 2000 registers.
                            if (((aBlock.data.Length == 2) &&
                            (m_type == DataType.Int16IntelMDBReg || m_type == DataType.Int16IntelMDBSollIst)) ||
                            m_registers[0] < 4000)
                            {
                                nError += CKTCommPInvoke.EvteRiaPIReadHRBlock((UInt32)(aBlock.nStart), (UInt32)Math.Min(aBlock.data.Length, 2000), aBlock.data);

                                if (nError != 0)
                                    m_Logger.Log(string.Format("CKTCommItem : ID = {0}  data read with nError = {1} ", m_strID, nError));
                            }
                            else
                            {
                                // bDoTransform stays false on this branch. The block is not copied
                                // into m_DataMap in this call, and GetValue decodes the map as it
                                // already was.
                                bDoTransform = false;
                                if (bBuffersOnly)
                                    m_Logger.Log(string.Format("CKTCommItem : ID = {0}  reading data  {1} ", m_strID, strTest));

                                if (m_type == DataType.Int16IntelMDBReg ||
                                    m_type == DataType.Int16IntelMDBSollIst || (InEEPROM()))
                                {
                                    // The length is capped so the read ends at address 6000: a
                                    // block at 5990 reads at most 10 registers.
                                    nError += CKTCommPInvoke.EvteRiaPIReadHRBlock((UInt32)(aBlock.nStart), (UInt32)Math.Min(aBlock.data.Length, 6000 - aBlock.nStart), aBlock.data);
                                    m_Logger.Log(string.Format("CKTCommItem : ID = {0}  start={1}   length = {2}  Error={3}", m_strID, aBlock.nStart, aBlock.data.Length, nError));
                                }
                                else
                                {
                                    // Addresses outside the parameter area that are not MDB types
                                    // yield -60, which ReadData returns.
                                    if (!InEEPROM())
                                        nError = -60;
                                }
                            }
                        }
						else if ((m_version >= 185) ||
                            ((aBlock.data.Length < 2) &&
                            (m_type == DataType.Int16IntelMDBReg)) ||
                            (m_registers[0] >= 4000))
                        {
                            // With an offset of 4000 only blocks starting at or below SPM_OFFSET +
                            // MAX_EEPROM / 2 are read, which is 5400 with 2800. Later blocks count
                            // as success without any device access and keep 0xFFFF.
                            if((SPM_OFFSET != 4000)  || (aBlock.nStart <= SPM_OFFSET + (MAX_EEPROM / 2)))
                            { 
                                m_Logger.Log(string.Format("CKTCommItem : ID = {0}  before reading  block.nStart = {1}, block.nEnd = {2}  nError = {3} ", m_strID, aBlock.nStart, aBlock.nEnd, nError));
                                nError += CKTCommPInvoke.EvteRiaPIReadHRBlock((UInt32)aBlock.nStart, (UInt32)aBlock.data.Length, aBlock.data);

                                if (nError == -1 || nError == -2 || nError == -3)
                                {
                                    string strError = nError == -1 ? " illegal function" : nError == -2 ? "illegal data adddress" : "illegal data value";
                                    Trace.WriteLine("CKTCommItem : ReadData item :" + m_strID + "error : " + strError);
                                    m_Logger.Log("CKTCommItem : ReadData item :" + m_strID + "error : " + strError);
                                    nError = 0;
                                }

                                m_Logger.Log(string.Format("CKTCommItem : ID = {0}  data read with .... nError = {1} ", m_strID, nError));
                            }
                            else
                                nError = 0;
                        }
                        else
                        {
                            bDoTransform = false;

                            if (m_type == DataType.Int16IntelMDBReg || m_type == DataType.Int16IntelMDBSollIst || (InEEPROM()))
                            {
                                // Reads one register per call into the buffer. The three protocol
                                // codes are reset to 0, and any other code adds up in nError.
                                for (int i = 0; i < aBlock.data.Length; i++)
                                {
                                    ushort[] value = new ushort[] { 0 };
                                    nError += CKTCommPInvoke.EvteRiaPIReadHRBlock((UInt32)(aBlock.nStart + i), 1, value);
                                    if (nError == -1 || nError == -2 || nError == -3)
                                    {
                                        string strError = nError == -1 ? " illegal function" : nError == -2 ? "illegal data adddress" : "illegal data value";
                                        Trace.WriteLine("CKTCommItem : ReadData item :" + m_strID + "error : " + strError);
                                        m_Logger.Log("CKTCommItem : ReadData item :" + m_strID + "error : " + strError);
                                        nError = 0;
                                    }
                                    aBlock.data[i] = value[0];
                                }
                            }
                            else
                            {
                                if (!InEEPROM())
                                    nError = -1;
                            }
                        }
                        bResult = true;
                    }
                    else
                    {
                        m_registers.Sort();

                        if (m_version >= 185 || (m_registers[0] >= (UInt32)SPM_OFFSET))
                        {
							// With an offset of 4000 only coil blocks starting at address 69 or
							// lower are read.
							if (SPM_OFFSET != 4000 || aBlock.nStart <= 69)
								nError += CKTCommPInvoke.EvteRiaPIReadCoilBlock((UInt32)aBlock.nStart, (UInt32)aBlock.data.Length, aBlock.data);
							else
                                nError = 0;
                        }
                        else
                        {
                            Trace.WriteLine(string.Format("CKTCommItem : ReadData Coil:" + m_strID + " block length:" + aBlock.data.Length + " block start:" + aBlock.nStart, new object[0]));
                            for (int i = 0; i < aBlock.data.Length; i++)
                            {
                                // Coil addresses 41 to 56 and those above 69 are never read and
                                // keep 0xFFFF. nError is reset after every single read, so coil
                                // errors here never stop the loop.
                                if (i + aBlock.nStart <= 40 || i + aBlock.nStart >= 57)
                                {
                                    if (i + aBlock.nStart <= 69)
                                    {
                                        Trace.WriteLine("CKTCommItem : ReadData Coil:" + m_strID + " index: " + i);
                                        ushort[] value = new ushort[] { 0 };
                                        nError = CKTCommPInvoke.EvteRiaPIReadCoilBlock((UInt32)(aBlock.nStart + i), 1, value);
                                        nError = 0;
                                        aBlock.data[i] = value[0];
                                    }
                                }
                            }
                        }

                        bResult = true;
                    }
                }

                Trace.WriteLine("CKTCommItem : ReadData nError = " + nError);
                if (nError == 0)
                {
                    // Only an actual device access (bResult) renews the stamp. A block that was
                    // still fresh keeps its stamp, and its buffer is copied as it is.
                    if (bResult) aBlock.timeStamp = CPerformanceCounter.getAbsoluteMS();

                    if (!bDoTransform)
                        continue;

                    int nCount = 0;
                    for (int i = 0; i < m_registers.Count; i++)
                    {
                        Trace.WriteLine("CKTCommItem : id: " + m_strID + " ReadData  data index: " + (m_registers[i] - aBlock.nStart));
                        // Only addresses inside this block's range are copied, replacing any word
                        // stored earlier for the same address.
                        if ((UInt32)aBlock.nStart <= m_registers[i] && (UInt32)aBlock.nEnd >= m_registers[i])
                        {
                            if (m_DataMap.ContainsKey(m_registers[i]))
                                m_DataMap.Remove(m_registers[i]);
                            Trace.WriteLine("CKTCommItem : id: " + m_strID + " ReadData  data index: " + (m_registers[i] - aBlock.nStart));
                            m_DataMap.Add(m_registers[i], aBlock.data[m_registers[i] - aBlock.nStart]);
                            Trace.WriteLine("CKTCommItem : id: " + m_strID + " ReadData    register: " + m_registers[i] + " data: " + aBlock.data[m_registers[i] - aBlock.nStart]);
                        }
						nCount++;
                    }
                    if (nCount == m_registers.Count) /*No new blocs need to be present/created. Data has been set in existing blocks. finish by creating local data from blocks*/
						break;
				}
				else
				{
					// Protocol codes -1 to -3 are logged and the method returns 0 without
					// decoding; any other code is returned unchanged.
					if (nError == -1 || nError == -2 || nError == -3)
					{
						string strError = nError == -1 ? " illegal function" : nError == -2 ? "illegal data adddress" : "illegal data value";
						Trace.WriteLine("CKTCommItem : ReadData item :" + m_strID + "error : " + strError);
						m_Logger.Log("CKTCommItem : ReadData item :" + m_strID + " error : " + strError);
						nError = 0;
					}
					return nError;
				}
            }

            // Decoding happens only when every visited block succeeded and the caller asked for
            // the value.
            if (nError == 0 && !bBuffersOnly)
                GetValue();

            return nError;
        }

		/// <summary>
		/// Same flow as the other ReadData, except that register data is copied from aAbbild, a
		/// byte image of the parameter area, instead of being read from the device. Coils still go
		/// to the device. Any exception is shown to the user and returns -1.
		/// </summary>
		public int ReadData(byte[] aAbbild)
        {
            try
            {
                int nError = 0;

			    if (m_strID == "3403")
				    m_Logger.Log(String.Format("CKTCommItem : ID = {0} ReadData : {1} ", m_strID, " entring"));

			    foreach (var aBlockKeyvalue in m_BlockMap)
                {
                    C55xxBlock aBlock = aBlockKeyvalue.Value;
                    bool bResult = false;
                    bool bDoTransform = true;

                    Trace.WriteLine(string.Format("CKTCommItem : ReadData Time={0} - TimeStamp={1} = {2} ", CPerformanceCounter.getAbsoluteMS(), aBlock.timeStamp, CPerformanceCounter.getAbsoluteMS() - aBlock.timeStamp));

				    if (m_strID == "3403")
					    m_Logger.Log(String.Format("CKTCommItem : ID = {0} ReadData : {1} ", m_strID, " before if (CPerforma...."));

				    if ((CPerformanceCounter.getAbsoluteMS() - aBlock.timeStamp) >= DECAY_TIME)
                    {
					    aBlock.data      = Enumerable.Repeat<UInt16>(65535, ((aBlock.nEnd - aBlock.nStart) + 1)).ToArray();
					    aBlock.modified  = Enumerable.Repeat<Byte>(0, ((aBlock.nEnd - aBlock.nStart) + 1)).ToArray();

					    if (m_strID == "3403")
						    m_Logger.Log(String.Format("CKTCommItem : ID = {0} ReadData : {1} ", m_strID, ""));


					    if (m_MDBtype == MDBTYPE.HR)
                        {
                            m_registers.Sort();
						    // The image starts at SPM_OFFSET with two bytes per register. A block
						    // at 4010 with 5 registers copies 10 bytes from byte 20, while blocks
						    // outside the parameter area keep 0xFFFF. Buffer.BlockCopy moves raw
						    // bytes, so each word is assembled in the machine's byte order.
						    if (InEEPROM())
							    Buffer.BlockCopy(aAbbild, (aBlock.nStart - SPM_OFFSET) * 2, aBlock.data, 0, aBlock.data.Length * 2);

                            bResult = true;
                        }
                        else
                        {
                            m_registers.Sort();

						    if (m_version >= 185)
						    {
							    // Same limit as in the device-only ReadData: with an offset of
							    // 4000, only coil blocks starting at 69 or lower are read.
							    if (SPM_OFFSET != 4000 || aBlock.nStart <= 69)
								    nError += CKTCommPInvoke.EvteRiaPIReadCoilBlock((UInt32)aBlock.nStart, (UInt32)aBlock.data.Length, aBlock.data);
							    else
								    nError = 0;

							    if (nError == -1 || nError == -2 || nError == -3)
							    {
								    string strError = nError == -1 ? " illegal function" : nError == -2 ? "illegal data adddress" : "illegal data value";
								    Trace.WriteLine("CKTCommItem : ReadData item :" + m_strID + "error : " + strError);
								    m_Logger.Log("CKTCommItem : ReadData item :" + m_strID + "error : " + strError);
								    nError = 0;
							    }
						    }
						    else
						    {
							    // Single coil reads below version 185 skip addresses 41 to 56.
							    // Unlike the other overload there is no upper limit of 69, and
							    // every read's error code is discarded.
							    for (int i = 0; i < aBlock.data.Length; i++)
							    {
								    if (i + aBlock.nStart <= 40 || i + aBlock.nStart >= 57)
								    {
									    /* do not read the freeze coil and also do not read the reinit coil */
									    ushort[] value = new ushort[] { 0 };
									    nError = CKTCommPInvoke.EvteRiaPIReadCoilBlock((UInt32)(aBlock.nStart + i), 1, value);
									    nError = 0;
									    aBlock.data[i] = value[0];
								    }
							    }
						    }
						    bResult = true;
                        }

                    }

                    Trace.WriteLine("CKTCommItem : ReadData nError = " + nError);
                    if (nError == 0)
                    {
                        if (bResult) aBlock.timeStamp = CPerformanceCounter.getAbsoluteMS();

                        if (!bDoTransform)
                            continue;

                        int nCount = 0;
                        for (int i = 0; i < m_registers.Count; i++)
                        {
                            Trace.WriteLine("CKTCommItem : id: " + m_strID + " ReadData  data index: " + (m_registers[i] - aBlock.nStart));
                            if ((UInt32)aBlock.nStart <= m_registers[i] && (UInt32)aBlock.nEnd >= m_registers[i])
                            {
                                if (m_DataMap.ContainsKey(m_registers[i]))
                                    m_DataMap.Remove(m_registers[i]);
                                Trace.WriteLine("CKTCommItem : id: " + m_strID + " ReadData  data index: " + (m_registers[i] - aBlock.nStart));
                                m_DataMap.Add(m_registers[i], aBlock.data[m_registers[i] - aBlock.nStart]);
                                Trace.WriteLine("CKTCommItem : id: " + m_strID + " ReadData    register: " + m_registers[i] + " data: " + aBlock.data[m_registers[i] - aBlock.nStart]);
                            }
						    nCount++;
					    }
                        if (nCount == m_registers.Count) /*No new blocs need to be present/created. Data has been set in existing blocks. finish by creating local data from blocks*/
						    break;
				    }
				    else
                        return nError;
                }

                if (nError == 0)
                {
				    if (m_strID == "3040")
					    m_Logger.Log(String.Format("CKTCommItem : ID = {0} ReadData : {1} ", m_strID, " before GetValue().."));

                    GetValue();
                }
			    return nError;
            }
            catch (Exception ex)
            {
                CFENTELOR.showMessage(ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Sends the item's part of its blocks to the device; 1 counts as success here. Codes -1 to
        /// -3 are logged and turned into 1, and any other code stops the loop and is returned. A
        /// block is written only when its stamp is at least DECAY_TIME old or bInforce is set.
        /// Otherwise nError stays 1, so a skipped block still counts as written.
        /// </summary>
        public int WriteData(bool bInforce = false)
        {
            int nError = 1;

            foreach (var aBlockKeyvalue in m_BlockMap)
            {
                C55xxBlock aBlock = aBlockKeyvalue.Value;
                nError = 1;

                // The non-short-circuit | evaluates both operands; the result is the same as with
                // ||.
                if (((CPerformanceCounter.getAbsoluteMS() - aBlock.timeStamp) >= DECAY_TIME) | bInforce)
                {


                    m_Logger.Log("CKTCommItem : WriteData item :" + m_strID + "  data : " + m_strValue);

                    Trace.WriteLine("CKTCommItem : WriteData 1");
                    m_Logger.Log("CKTCommItem : WriteData 1");

                    if (m_MDBtype == MDBTYPE.HR)
                    {
                        m_Logger.Log("CKTCommItem : WriteData HR 1 bInforce=" + bInforce.ToString());
                        Trace.WriteLine("CKTCommItem : WriteData HR 1 bInforce=" + bInforce.ToString());
                        // From version 185, register items other than Int16IntelMDBReg are written
                        // as whole blocks or, for online items, address by address.
                        if ((m_version >= 185) &&
                            (m_type != DataType.Int16IntelMDBReg))
                        {
							/*write only the part that changed... the transaction id is too small to write all 1000*/
							if (SPM_OFFSET != 4000 || aBlock.nStart <= SPM_OFFSET + (MAX_EEPROM / 2))
							{
								int nItem = 0;
								// A block starting at 4000 is cut to MAX_EEPROM / 2 registers,
								// which is 1400 with 2800; blocks starting elsewhere are written
								// in full.
								int nLen = (((aBlock.nStart == 4000 ) && (aBlock.data.Length > MAX_EEPROM / 2)) ? MAX_EEPROM / 2 : aBlock.data.Length);

								// Online items whose numeric ID lies outside 2000 to 2086 write
								// only their own addresses, one register per call. All other
								// items, including non-numeric IDs, send the block.
								if (int.TryParse(m_strID, out nItem) && ((nItem < 2000) || (nItem > 2086)) && m_bOnline)
								{
									for (int i = 0; i < m_registers.Count; i++)
									{
										ushort[] value = new ushort[] { 0 };
										Int32 index = (Int32)(m_registers[i] - aBlock.nStart);
										// Each single write takes the merged word from the block
										// buffer, so AddDataToBlocks must run before WriteData.
										value[0] = aBlock.data[index];
										nError = CKTCommPInvoke.EvteRiaPIWriteHRBlock(m_registers[i], 1, value);
									}
								}
								else
								{
									nError = CKTCommPInvoke.EvteRiaPIWriteHRBlock((UInt32)aBlock.nStart, (UInt32)(nLen), aBlock.data);
								}

								if (nError == -1 || nError == -2 || nError == -3)
								{
									m_Logger.Log("CKTCommItem : WriteData HR block.nStart:" + aBlock.nStart + " length: " + nLen + " nError: " + nError);
									string strError = nError == -1 ? " illegal function" : nError == -2 ? "illegal data adddress" : "illegal data value";
									Trace.WriteLine("CKTCommItem : WriteData item :" + m_strID + "  error : " + strError);
									m_Logger.Log("CKTCommItem : WriteData item :" + m_strID + "  error : " + strError);
									nError = 1;
								}
							}
							else
								nError = 1;
                        }
						else
						{
							// On the older register path, each address gets its own call, but only
							// for addresses in the parameter area or for MDB types. If neither
							// holds, nothing is sent and nError stays 1.
							if (InEEPROM() || m_type == DataType.Int16IntelMDBReg || m_type == DataType.Int16IntelMDBSollIst)
							{
								for (int i = 0; i < m_registers.Count; i++)
								{
									ushort[] value = new ushort[] { 0 };
									Int32 index = (Int32)(m_registers[i] - aBlock.nStart);
									value[0] = aBlock.data[index];
									nError = CKTCommPInvoke.EvteRiaPIWriteHRBlock(m_registers[i], 1, value);

									if (nError == -1 || nError == -2 || nError == -3)
									{
										string strError = nError == -1 ? " illegal function" : nError == -2 ? "illegal data adddress" : "illegal data value";
										Trace.WriteLine("CKTCommItem : WriteData item :" + m_strID + "  error : " + strError);
										m_Logger.Log("CKTCommItem : WriteData item :" + m_strID + "  error : " + strError);
										nError = 1;
									}
									else if (nError != 1)
									{
										Trace.WriteLine("CKTCommItem : WriteData item :" + m_strID + "error : " + nError.ToString());
										m_Logger.Log("CKTCommItem : WriteData item :" + m_strID + "error : " + nError.ToString());
									}
								}
							}
						}

						Trace.WriteLine("CKTCommItem : WriteData HR 2");
                        m_Logger.Log("CKTCommItem : WriteData HR 2");
                    }
                    else
                    {
                        Trace.WriteLine("CKTCommItem : WriteData Coil 1");
						// Coil items write only their first address, with the same start limit of
						// 69 that ReadData uses.
						if (SPM_OFFSET != 4000 || aBlock.nStart <= 69)
						{
							ushort[] value = new ushort[] { 0 };
							Int32 index = (Int32)(m_registers[0] - aBlock.nStart);
							value[0] = aBlock.data[index];
							nError = CKTCommPInvoke.EvteRiaPIWriteCoilBlock(m_registers[0], 1, value);
							Trace.WriteLine("CKTCommItem : WriteData Coil 1");
							if (nError == -1 || nError == -2 || nError == -3)
							{
								string strError = nError == -1 ? " illegal function" : nError == -2 ? "illegal data adddress" : "illegal data value";
								Trace.WriteLine("CKTCommItem : WriteData item :" + m_strID + "  error : " + strError);
								m_Logger.Log("CKTCommItem : WriteData item :" + m_strID + "  error : " + strError);
								nError = 1;
							}
							else if (nError != 1)
							{
								m_Logger.Log("CKTCommItem : WriteData item :" + m_strID + "  error : " + nError.ToString());
							}
						}
						else
							nError = 1;
                    }
                }

                Trace.WriteLine("CKTCommItem : WriteData nError = " + nError);
                m_Logger.Log("CKTCommItem : WriteData nError = " + nError);

				// m_bWritten and m_nWriteError are set for each visited entry, so they reflect the
				// last block handled.
				m_bWritten = true;
                m_nWriteError = nError;

                // On the newer register path, success renews the block stamp, so a ReadData within
                // DECAY_TIME reuses the buffer. The other paths renew the item's own timeStamp
                // instead.
                if (nError == 1)
                {
                    if (m_MDBtype == MDBTYPE.HR)
                    {
                        if ((m_version >= 185) &&
                            (m_type != DataType.Int16IntelMDBReg))
                            aBlock.timeStamp = CPerformanceCounter.getAbsoluteMS();
                        else
                            timeStamp = CPerformanceCounter.getAbsoluteMS();
                    }
                    else
                    {
                        timeStamp = CPerformanceCounter.getAbsoluteMS();
                    }
                }
                else
                {
                    Trace.WriteLine("CKTCommItem : WriteData nError = " + nError + "at item:" + m_strID);
                    m_Logger.Log("CKTCommItem : WriteData nError = " + nError + "at item:" + m_strID);
                    return nError;
                }
            }

            return nError;
        }

        /// <summary>
        /// Decodes m_DataMap into m_strValue, using the same version threshold as initialize and
        /// SetValue.
        /// </summary>
        public void GetValue()
        {
            if (m_version < 121)
                GetValue_Internal_Old();
            else
                    GetValue_Internal();
        }

        /// <summary>
        /// Re-derives the byte half, nSub and type code from m_DBData and decodes each type. Words
        /// are split into bytes with BitConverter, so byte order follows the machine, little-endian
        /// on the usual platforms.
        /// </summary>
        private void GetValue_Internal()
        {
            UInt16 nRegValue = 0;
            string strType = m_DBData.strType.Trim();
            string ss = m_DBData.strSubType.Trim();
            int nRegister = m_DBData.nPos;
			int nOffset = nRegister % SPM_FACTOR;
			m_bLowByte = (nOffset == 0 || nRegister == 0);


            Trace.WriteLine("GetValue : item : " + m_strID);

            string strPos1 = string.Empty;

            int nIndexSub = ss.IndexOf(',');
            if (nIndexSub != -1)
            {
                strPos1 = ss.Substring(0, nIndexSub).Trim();
                ss.Substring(nIndexSub + 1).Trim();
                ss = strPos1;
            }
            int nSub = ss == string.Empty ? 0 : int.Parse(ss);
            // int.Parse on the ID throws FormatException for a non-numeric ID before any decoding
            // takes place.
            int i = int.Parse(m_strID);

            m_bValueOK = true;

            switch ((DataType)int.Parse(strType.Trim()))
            {
                case DataType.ByteNoOffset:
                case DataType.Byte:
                    {
                        if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                        {
                            Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + String.Format("{0:X4}", nRegValue));
                            // Example: word 0x1234 gives 52 (0x34) for a low-byte item and 18
                            // (0x12) for a high-byte item.
                            m_strValue = ((nRegValue >> (m_bLowByte ? 0 : 8)) & 0xFF).ToString();
                            m_bValueOK = true;
                        }
                        else
                        {
                            m_bValueOK = false;
                        }
                    }
                    return;
                case DataType.Int16Intel:
                case DataType.Int16IntelElement:
                    {
                        int intN = m_registers.Count;
                        m_bValueOK = true;
                        var resultArray = new byte[intN * 2];
                        int resultOffset = 0;
                        for (int jIndex = 0; jIndex < intN; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                Array.Copy(BitConverter.GetBytes(nRegValue), 0, resultArray, resultOffset, 2);
                                resultOffset += 2;
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }
                        // Drops the first byte after a high-byte start and keeps nSub bytes. Words
                        // 0x3400 and 0x0012 become bytes 00 34 12 00, then 34 12, which reads as
                        // 0x1234 = 4660.
                        Array.Copy(resultArray, (m_bLowByte ? 0 : 1), resultArray, 0, nSub);
                        Trace.WriteLine("GetValue : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + intN + "  " + m_bLowByte.ToString());
                        this.m_strValue = BitConverter.ToUInt16(resultArray, 0).ToString();
                    }
                    return;
                case DataType.ErrMsgCodeFrom2Reg:
                    {
                        UInt16 n, n1;
                        UInt16 retVal = 0;

                        Trace.WriteLine("GetValue : item : " + m_strID + " dir und fsr");

                        m_registers.Sort();

                        // If either word is missing the switch is left with m_strValue unchanged.
                        if (!m_DataMap.TryGetValue(m_registers[0], out n) || !m_DataMap.TryGetValue(m_registers[1], out n1))
                            break;

                        // Bit nSub of the lower address is the direction and the same bit of the
                        // higher address is the second flag. A clear flag gives "2"; otherwise the
                        // direction bit gives "1" or "0".
                        retVal = (UInt16)(n & (1 << nSub));
                        UInt16 fsrVal = (UInt16)(n1 & (1 << nSub));

                        Trace.WriteLine("GetValue : item : " + m_strID + " dir und fsr =" + String.Format("{0:X4}  {1:X4} ", n, n1));

                        if (fsrVal == 0)
                            m_strValue = "2";
                        else
                            m_strValue = retVal != 0 ? "1" : "0";

                        m_bValueOK = true;
                    }
                    return;
                case DataType.Int16IntelMDBReg:
                    {
                        if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                        {
                            // The word is read as signed, so 0xFFFE gives "-2".
                            Int16 nValue = (Int16)nRegValue;
                            this.m_strValue = nValue.ToString();
                            m_bValueOK = true;
                        }
                    }
                    return;
                case DataType.Int16IntelMDBSollIst:
                    {
                        if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                        {
                            Int16 nValue = (Int16)nRegValue;
                            this.m_strValue = nValue.ToString();
                            m_bValueOK = true;
                        }
                    }
                    return;
                case DataType.ByteTemp:
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + nRegValue.ToString("X4"));
                        // Example: raw byte 50 gives 20 and raw byte 250 gives -35;
                        // SetValue_Internal applies the inverse.
                        int nTemp = ((nRegValue >> (m_bLowByte ? 0 : 8)) & 0xFF);
                        nTemp = 0 <= nTemp && nTemp <= 234 ? nTemp - 30 : nTemp - 285; //Value range: -30to204 is plus 30..remaining values minus 285 
                        this.m_strValue = nTemp.ToString();
                        m_bValueOK = true;
                    }
                    else
                    {
                        m_bValueOK = false;
                    }
                    return;
                case DataType.ByteRoomRef:
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + nRegValue.ToString("X4"));
                        // Half units: raw 45 gives 22.5, formatted with the current culture's
                        // decimal separator.
                        this.m_strValue = (((nRegValue >> (m_bLowByte ? 0 : 8)) & 0xFF) / 2.0).ToString();
                        m_bValueOK = true;
                    }
                    else
                    {
                        m_bValueOK = false;
                    }
                    return;
                case DataType.DayOfYear:
                    {
                        int nN = m_registers.Count;
                        m_bValueOK = true;
                        var resultArray = new byte[nN * 2];
                        int resultOffset = 0;
                        for (int j = 0; j < nN; ++j)
                        {
                            if (m_DataMap.TryGetValue(m_registers[j], out nRegValue))
                            {
                                Array.Copy(BitConverter.GetBytes(nRegValue), 0, resultArray, resultOffset, 2);
                                resultOffset += 2;
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }
                        Array.Copy(resultArray, (m_bLowByte ? 0 : 1), resultArray, 0, nSub);
                        UInt16 nDayOfYear = BitConverter.ToUInt16(resultArray, 0);
                        string resultDayOfYear = "";
                        // The high byte is the month and the low byte the day, so 0x0301 in a
                        // non-leap year gives 31 + 28 + 1 = 60.
                        SetDayOfYear((nDayOfYear >> 8) & 0xFF, (nDayOfYear) & 0xFF, ref resultDayOfYear);
                        m_strValue = resultDayOfYear;
                    }
                    return;
                case DataType.Text:
                    {
                        int intN = m_registers.Count;
                        m_bValueOK = true;
                        var resultArray = new byte[intN * 2];
                        int resultOffset = 0;
                        for (int jIndex = 0; jIndex < intN; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                Array.Copy(BitConverter.GetBytes(nRegValue), 0, resultArray, resultOffset, 2);
                                resultOffset += 2;
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }
                        Array.Copy(resultArray, (m_bLowByte ? 0 : 1), resultArray, 0, nSub);
                        Trace.WriteLine("GetValue : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + intN + "  " + m_bLowByte.ToString());

                        // A buffer made up entirely of 0xFF bytes, as a block freshly reset by
                        // ReadData holds, is treated as an empty string.
                        if (resultArray.Where(b => b == 0xFF).ToArray().Length == intN * 2)
                        {
                            Trace.WriteLine("Item : " + m_strID + " consists of 0xff bytes");
                            Array.Clear(resultArray, 0, resultArray.Length);
                        }
                        // The text ends at the first zero byte or after nSub bytes, whichever
                        // comes first, and is then trimmed.
                        int nEnd = Array.IndexOf(resultArray, (byte)0x00);
                        if (nEnd < 0)
                            nEnd = nSub + 1;

                        this.m_strValue = System.Text.Encoding.ASCII.GetString(resultArray, 0, nEnd <= nSub ? nEnd : nSub).Trim();
                    }
                    return;
                case DataType.ByteArray:
                    {
                        nSub = int.Parse(ss);
                        int intN = m_registers.Count;
                        var resultArray = new byte[intN * 2];
                        int resultOffset = 0;
                        for (int jIndex = 0; jIndex < intN; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                Array.Copy(BitConverter.GetBytes(nRegValue), 0, resultArray, resultOffset, 2);
                                resultOffset += 2;
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }

                        Trace.WriteLine("GetValue : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + intN + "  " + m_bLowByte.ToString());
                        Array.Copy(resultArray, (m_bLowByte ? 0 : 1), resultArray, 0, nSub);
                        var sb = new StringBuilder(nSub * 2);
                        // Each of the nSub bytes becomes two upper-case hex digits, so 0x0A and
                        // 0x1B give "0A1B".
                        for (int jIndex = 0; jIndex < nSub; ++jIndex)
                            sb.Append(String.Format("{0:X2}", resultArray[jIndex]));
                        this.m_strValue = sb.ToString();
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + m_strValue);
                    }
                    return;
                case DataType.CoilByte:
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + String.Format("{0:X4}", nRegValue));
                        this.m_strValue = nRegValue.ToString();
                        m_bValueOK = true;
                    }
                    return;
                case DataType.BitsInByte:
                    {
                        if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                        {
                            Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + String.Format("{0:X4}", nRegValue));
                            byte nBitValue;

                            if (nSub > 7)
                            {
                                // Example: nSub 10 tests 0x0400 in the whole word. nSub 3 on a
                                // high-byte item tests bit 3 of the upper byte, so 0x0800 gives
                                // "1".
                                nBitValue = ((nRegValue & (1 << nSub)) != 0) ? (byte)1 : (byte)0;
                            }
                            else
                            {
                                nBitValue = (byte)((nRegValue >> (m_bLowByte ? 0 : 8)) & 0xFF);
                                nBitValue = (byte)(((nBitValue & (1 << nSub)) != 0) ? 1 : 0);
                            }

                            m_strValue = nBitValue.ToString();
                            m_bValueOK = true;
                        }
                    }
                    return;
                case DataType.ByteWMZ1ModeOrTariff:
                    {
                        if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                        {
                            Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + String.Format("{0:X4}", nRegValue));
                            // Only the item's byte is kept before the sub-type filters below; any
                            // other sub type returns the whole byte.
                            nRegValue = (UInt16)((nRegValue >> (m_bLowByte ? 0 : 8)) & 0xFF);
                            if (nSub == 1)
                                nRegValue &= 127; //-RAUM 7F Bit 6,5,4 ausfiltern
                            else if (nSub == 2)
                                nRegValue &= 128; //-QUA 80 Bit 7 ausfiltern
                            this.m_strValue = nRegValue.ToString();
                            m_bValueOK = true;
                        }
                        else
                        {
                            m_bValueOK = false;
                        }
                    }
                    return;
                case DataType.ByteWMZAllBits:
                    {
                        nSub = int.Parse(ss);
                        int intK = m_registers.Count;
                        StringBuilder sb1 = new StringBuilder(nSub * 2);
                        for (int jIndex = 0; jIndex < intK; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                // Each register is appended as a decimal of at least four digits,
                                // so words 7 and 12 give "00070012".
                                sb1.Append(String.Format("{0:d4}", nRegValue));
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }
                        this.m_strValue = sb1.ToString();
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + this.m_strValue);
                    }
                    return;
            }
        }

        /// <summary>
        /// Decodes the one-byte-per-register layout. Each register contributes only its low byte,
        /// so a k-byte value is read from k consecutive registers, and m_bLowByte is always true
        /// because SPM_FACTOR is 1.
        /// </summary>
        private void GetValue_Internal_Old()
        {
            UInt16 nRegValue = 0;
            string strType = m_DBData.strType.Trim();
            string ss = m_DBData.strSubType.Trim();
            int nRegister = m_DBData.nPos;
			int nOffset = nRegister % SPM_FACTOR;


			m_bLowByte = (nOffset == 0 || nRegister == 0);


            Trace.WriteLine("GetValue : item : " + m_strID);
            m_Logger.Log("GetValue_Internal_Old : item : " + m_strID + "  entering");

            string strPos1 = string.Empty;

            int nIndexSub = ss.IndexOf(',');
            if (nIndexSub != -1)
            {
                strPos1 = ss.Substring(0, nIndexSub).Trim();
                ss.Substring(nIndexSub + 1).Trim();
                ss = strPos1;
            }
            int nSub = ss == string.Empty ? 0 : int.Parse(ss);
            int i = int.Parse(m_strID);

            m_bValueOK = true;

            switch ((DataType)int.Parse(strType.Trim()))
            {
                case DataType.ByteNoOffset:
                case DataType.Byte:
                    {
                        if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                        {
                            Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + String.Format("{0:X4}", nRegValue));
                            this.m_strValue = ((nRegValue >> (m_bLowByte ? 0 : 8)) & 0xFF).ToString();
                            m_bValueOK = true;
                        }
                        else
                        {
                            m_bValueOK = false;
                        }
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelElement:
                    {
                        int intN = m_registers.Count;
                        m_bValueOK = true;
                        var resultArray = new byte[intN];
                        int resultOffset = 0;
                        for (int jIndex = 0; jIndex < intN; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                // The low byte of each register becomes the next byte, so
                                // registers 0x0034 and 0x0012 give 0x1234.
                                Array.Copy(BitConverter.GetBytes(nRegValue), 0, resultArray, resultOffset, 1);
                                resultOffset++;
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }
                        Trace.WriteLine("GetValue : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + intN + "  " + m_bLowByte.ToString());
                        this.m_strValue = BitConverter.ToUInt16(resultArray, 0).ToString();
                    }
                    break;
                case DataType.ErrMsgCodeFrom2Reg:
                    {
                        UInt16 n, n1;
                        UInt16 retVal = 0;


                        Trace.WriteLine("GetValue : item : " + m_strID + " dir und fsr");

                        m_registers.Sort();

                        // Bits 8 to 15 live in the second and fourth sorted registers at bit nSub
                        // modulo 8, and bits 0 to 7 in the first and third. This matches the four
                        // addresses initialize_internal_old lists.
                        if (nSub > 7)
                        {
                            if (m_DataMap.TryGetValue(m_registers[1], out n) && m_DataMap.TryGetValue(m_registers[3], out n1))
                            {
                                retVal = (UInt16)(n & (1 << (nSub % 8)));
                                UInt16 fsrVal = (UInt16)(n1 & (1 << (nSub % 8)));

                                Trace.WriteLine("GetValue : item : " + m_strID + " dir und fsr =" + String.Format("{0:X4}  {1:X4} ", n, n1));

                                if (fsrVal == 0)
                                    m_strValue = "2";
                                else
                                    m_strValue = retVal != 0 ? "1" : "0";

                                m_bValueOK = true;
                            }
                        }
                        else
                        {
                            if (m_DataMap.TryGetValue(m_registers[0], out n) && m_DataMap.TryGetValue(m_registers[2], out n1))
                            {
                                retVal = (UInt16)(n & (1 << (nSub)));
                                UInt16 fsrVal = (UInt16)(n1 & (1 << (nSub)));

                                Trace.WriteLine("GetValue : item : " + m_strID + " dir und fsr =" + String.Format("{0:X4}  {1:X4} ", n, n1));

                                if (fsrVal == 0)
                                    m_strValue = "2";
                                else
                                    m_strValue = retVal != 0 ? "1" : "0";

                                m_bValueOK = true;
                            }
                        }
                    }
                    break;
                case DataType.Int16IntelMDBReg:
                    {
                        if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                        {
                            Int16 nValue = (Int16)nRegValue;
                            this.m_strValue = nValue.ToString();
                            m_bValueOK = true;
                        }
                    }
                    break;
                case DataType.Int16IntelMDBSollIst:
                    {
                        int intN = m_registers.Count;
                        m_bValueOK = true;
                        var resultArray = new byte[intN];
                        int resultOffset = 0;
                        for (int jIndex = 0; jIndex < intN; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                Array.Copy(BitConverter.GetBytes(nRegValue), 0, resultArray, resultOffset, 1);
                                resultOffset++;
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }

                        Trace.WriteLine("GetValue : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + intN + "  " + m_bLowByte.ToString());
                        // Read as signed, so low bytes 0xFE and 0xFF give "-2".
                        this.m_strValue = BitConverter.ToInt16(resultArray, 0).ToString();

                    }
                    break;
                case DataType.ByteTemp:
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + nRegValue.ToString("X4"));
                        int nTemp = ((nRegValue >> (m_bLowByte ? 0 : 8)) & 0xFF);
                        nTemp = 0 <= nTemp && nTemp <= 234 ? nTemp - 30 : nTemp - 285; //Value range: -30to204 is plus 30..remaining values minus 285 
                        this.m_strValue = nTemp.ToString();
                        m_bValueOK = true;
                    }
                    else
                    {
                        m_bValueOK = false;
                    }
                    break;
                case DataType.ByteRoomRef:
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + nRegValue.ToString("X4"));
                        this.m_strValue = (((nRegValue >> (m_bLowByte ? 0 : 8)) & 0xFF) / 2.0).ToString();
                        m_bValueOK = true;
                    }
                    else
                    {

                        m_bValueOK = false;
                    }
                    break;
                case DataType.DayOfYear:
                    {
                        int intN = m_registers.Count;
                        m_bValueOK = true;
                        var resultArray = new byte[intN * 2];
                        int resultOffset = 0;
                        for (int jIndex = 0; jIndex < intN; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                Array.Copy(BitConverter.GetBytes(nRegValue), 0, resultArray, resultOffset, 2);
                                resultOffset = resultOffset + 2;
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }
                        Array.Copy(resultArray, (m_bLowByte ? 0 : 1), resultArray, 0, nSub);

                        UInt16 nDayOfYear = BitConverter.ToUInt16(resultArray, 0);

                        string resultDayOfYear = "";
                        SetDayOfYear((nDayOfYear >> 8) & 0xFF, (nDayOfYear) & 0xFF, ref resultDayOfYear);
                        m_strValue = resultDayOfYear;
                    }
                    break;
                case DataType.Text:
                    {
                        int intN = m_registers.Count;
                        m_bValueOK = true;
                        var resultArray = new byte[intN];
                        int resultOffset = 0;
                        for (int jIndex = 0; jIndex < intN; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                Array.Copy(BitConverter.GetBytes(nRegValue), 0, resultArray, resultOffset, 1);
                                resultOffset++;
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }

                        Trace.WriteLine("GetValue : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + intN + "  " + m_bLowByte.ToString());
                        // Exactly nSub characters are taken, without stopping at a zero byte, and
                        // then trimmed.
                        this.m_strValue = System.Text.Encoding.ASCII.GetString(resultArray, 0, nSub).Trim();
                    }
                    break;
                case DataType.ByteArray:
                    {
                        nSub = int.Parse(ss);
                        int intN = m_registers.Count;
                        var resultArray = new byte[intN];
                        int resultOffset = 0;
                        for (int jIndex = 0; jIndex < intN; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                Array.Copy(BitConverter.GetBytes(nRegValue), 0, resultArray, resultOffset, 1);
                                resultOffset++;
                            }
                            else
                            {
                                m_bValueOK = false;
                                break;
                            }
                        }

                        Trace.WriteLine("GetValue : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + intN + "  " + m_bLowByte.ToString());
                        Array.Copy(resultArray, (m_bLowByte ? 0 : 1), resultArray, 0, nSub);
                        var sb = new StringBuilder(nSub * 2);
                        for (int jIndex = 0; jIndex < nSub; ++jIndex)
                            sb.Append(String.Format("{0:X2}", resultArray[jIndex]));


                        m_strValue = sb.ToString();
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + m_strValue);
                    }
                    break;
                case DataType.CoilByte:
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + String.Format("{0:X4}", nRegValue));
                        this.m_strValue = nRegValue.ToString();
                        m_bValueOK = true;
                    }
                    break;
                case DataType.BitsInByte:
                    {
                        // nOffset is reused as the register count here, and the last register that
                        // has a word decides the result.
                        nOffset = m_registers.Count;

                        for (int jIndex = 0; jIndex < nOffset; ++jIndex)
                        {
                            if (m_DataMap.TryGetValue(m_registers[jIndex], out nRegValue))
                            {
                                Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + String.Format("{0:X4}", nRegValue));
                                byte nBitValue;
                                if (nSub > 7)
                                {
                                    nBitValue = ((nRegValue & (1 << (nSub % 8))) != 0) ? (byte)1 : (byte)0;
                                }
                                else
                                {
                                    // Only the low byte is tested, since every old-layout register
                                    // holds one byte.
                                    nBitValue = (byte)nRegValue;
                                    nBitValue = (byte)(((nBitValue & (1 << nSub)) != 0) ? 1 : 0);
                                }
                                m_strValue = nBitValue.ToString();
                                m_bValueOK = true;
                            }
                        }
                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        Trace.WriteLine("GetValue : item : " + m_strID + " Value=" + String.Format("{0:X4}", nRegValue));
                        nRegValue = (UInt16)((nRegValue >> (m_bLowByte ? 0 : 8)) & 0xFF);
                        if (nSub == 1)
                            nRegValue &= 127; //-RAUM 7F Bit 6,5,4 ausfiltern
                        else if (nSub == 2)
                            nRegValue &= 128; //-QUA 80 Bit 7 ausfiltern
                        this.m_strValue = nRegValue.ToString();
                        m_bValueOK = true;
                    }
                    else
                    {
                        m_bValueOK = false;
                    }
                    break;
            }

			m_Logger.Log("GetValue_Internal_old : item : " + m_strID + "  entering");
		}

        /// <summary>
        /// Encodes m_strValue into m_DataMap, choosing the layout by the same version threshold as
        /// GetValue.
        /// </summary>
        public void SetValue()
        {
            if (m_version < 121)
                SetValue_Internal_Old();
            else
                SetValue_Internal();
        }

        /// <summary>
        /// Clears m_DataMap and rebuilds it from m_strValue, one word per address, for
        /// AddDataToBlocks to merge through the masks. Where a Convert call sits inside a try
        /// block, unparsable text leaves the number at 0. The MDB, ErrMsgCodeFrom2Reg and CoilByte
        /// cases convert without a try, so bad text throws out of SetValue.
        /// </summary>
        private void SetValue_Internal()
        {
            int nBitlValue;
            int nRegLValue = 0;
            string strType = m_DBData.strType.Trim();
            string ss = m_DBData.strSubType.Trim();


            Trace.WriteLine("SetValue_Internal strType :" + strType + " strSubType:" + ss);
            int nRegister = m_DBData.nPos;
			int nRegister1 = 0;
			int nOffset = nRegister % SPM_FACTOR;
			m_bLowByte = (nOffset == 0 || nRegister == 0);

            string strPos1 = string.Empty;

            int nIndexSub = ss.IndexOf(',');
            if (nIndexSub != -1)
            {
                strPos1 = ss.Substring(0, nIndexSub).Trim();
                int.TryParse(ss.Substring(nIndexSub + 1).Trim(), out nRegister1);
                ss = strPos1;
            }

            Trace.WriteLine("SetValue_Internal 1");

            int nSub = ss == string.Empty ? 0 : int.Parse(ss);


            Trace.WriteLine("SetValue_Internal 2");

            m_bValueOK = true;
            // After this Clear, the TryGetValue calls below find no entry, so each register
            // receives only the newly built word.
            m_DataMap.Clear();

            var resultArray = new byte[] { };

            Trace.WriteLine("SetValue_Internal 3 : m_strValue=" + m_strValue);

			UInt16 nRegValue = 0;

            switch ((DataType)int.Parse(strType.Trim()))
            {
                case DataType.ByteNoOffset:
                case DataType.Byte:
                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    // Only the lowest 8 bits of the number are kept; "200" on a high-byte item
                    // becomes 0xC800.
                    nRegLValue = (nRegLValue & 0xff) << (m_bLowByte ? 0 : 8);
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }
                    else
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    nRegLValue = (nRegLValue & 0xff) << (m_bLowByte ? 0 : 8);
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }
                    else
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }
                    break;
                case DataType.Int16Intel:
                    nBitlValue = m_registers.Count;
                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }

                    if (!m_bLowByte)
                    {
                        byte[] byte2 = new byte[2];
                        int upperLimit = 2;
                        Array.Copy(BitConverter.GetBytes(nRegLValue), 0, byte2, 0, upperLimit);

                        for (int jIndex = 0; jIndex < nBitlValue; ++jIndex)
                        {
                            nRegValue = 0;
                            m_DataMap.TryGetValue(m_registers[0], out nRegValue);
                            // For a value starting on a high byte, the low byte goes into the high
                            // byte of register 0 and the high byte into the low byte of register 1.
                            m_DataMap.Add(m_registers[jIndex], (UInt16)(byte2[jIndex] << (jIndex == 0 ? 8 : 0)));

                        }
                    }
                    else
                    {
                        nRegValue = 0;
                        m_DataMap.TryGetValue(m_registers[0], out nRegValue);
                        // A low-byte start stores the whole number in one word, and the cast keeps
                        // its low 16 bits, so 4660 becomes 0x1234.
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }

                    Trace.WriteLine("SetValue_Internal : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + nBitlValue + "  " + m_bLowByte.ToString());
                    break;
                case DataType.Int16IntelMDBReg:
                    nRegLValue = System.Convert.ToInt32(m_strValue);
                    // Negative input is stored in two's complement, so -2 becomes 0xFFFE.
                    this.m_DataMap.Add(m_registers[0], (UInt16)nRegLValue);
                    break;
                case DataType.Int16IntelMDBSollIst:
                    nRegLValue = System.Convert.ToInt32(m_strValue);
                    this.m_DataMap.Add(m_registers[0], (UInt16)nRegLValue);
                    break;
                case DataType.ErrMsgCodeFrom2Reg:
                    {
                        UInt16 n0, n1;
                        int nDir = 0;
                        int nFSR = 0;

                        nRegLValue = System.Convert.ToInt32(m_strValue);

                        // A value other than 0 or 1 leaves both bits clear, which GetValue reads
                        // back as "2". An input of 1 sets both bits, which reads back as "1".
                        if (nRegLValue == 0)
                        {
                            nFSR = 1;
                        }
                        else if (nRegLValue == 1)
                        {
                            nDir = nFSR = 1;
                        }

                        m_registers.Sort();

                        if (m_DataMap.TryGetValue(m_registers[0], out n0))
                        {
                            n0 = (UInt16)((n0 & ~(1 << (nSub))) | (nDir << (nSub)));
                            m_DataMap.Add(m_registers[0], n0);
                        }
                        else
                        {
                            n0 = (UInt16)((n0 & ~(1 << (nSub))) | (nDir << (nSub)));
                            m_DataMap.Add(m_registers[0], n0);
                        }

                        if (m_DataMap.TryGetValue(m_registers[1], out n1))
                        {
                            n1 = (UInt16)((n1 & ~(1 << (nSub))) | (nFSR << (nSub)));
                            m_DataMap.Add(m_registers[1], n1);
                        }
                        else
                        {
                            n1 = (UInt16)((n1 & ~(1 << (nSub))) | (nFSR << (nSub)));
                            m_DataMap.Add(m_registers[1], n1);
                        }
                    }
                    break;
                case DataType.ByteTemp:
                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    // Inverse of the GetValue mapping: 20 becomes 50 and -35 becomes 250.
                    nRegLValue = -30 <= nRegLValue && nRegLValue <= 204 ? nRegLValue + 30 : nRegLValue + 285;
                    nRegValue = 0;
                    nRegLValue = (nRegLValue & 0xff) << (m_bLowByte ? 0 : 8);
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }
                    else
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }
                    break;
                case DataType.ByteRoomRef:
                    try
                    {
                        NumberStyles style = NumberStyles.Number;
                        string strSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        string strValue = m_strValue;
                        // A dot is replaced by the current culture's decimal separator before
                        // parsing. The doubled value is then truncated, so "22.5" gives 45.
                        strValue = strValue.Replace(".", strSeparator);
                        nRegLValue = (int)(2.0 * double.Parse(strValue, style));
                    }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    nRegValue = 0;
                    nRegLValue = (nRegLValue & 0xff) << (m_bLowByte ? 0 : 8);
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }
                    else
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }
                    break;
                case DataType.DayOfYear:
                    nBitlValue = m_registers.Count;
                    resultArray = new byte[2];

                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }

                    // The day goes to byte 0 and the month to byte 1. A low-byte item therefore
                    // stores the month in the high half: day 60 in a non-leap year gives 0x0301.
                    resultArray[0] = GetMonthDay(nRegLValue, 0);
                    resultArray[1] = GetMonthDay(nRegLValue, 1);

                    if (!m_bLowByte)
                    {
                        for (int jIndex = 0; jIndex < nBitlValue; ++jIndex)
                        {
                            nRegValue = 0;
                            if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                            {
                                m_DataMap.Add(m_registers[jIndex], (UInt16)(resultArray[jIndex] | nRegValue));
                            }
                            else
                            {
                                m_DataMap.Add(m_registers[jIndex], (UInt16)(resultArray[jIndex] | nRegValue));
                            }
                        }
                    }
                    else
                        m_DataMap.Add(m_registers[0], BitConverter.ToUInt16(resultArray, 0));
                    break;
                case DataType.Text:
                    int size = m_registers.Count * 2;
                    resultArray = new byte[size];
                    for (int jIndex = 0; jIndex < (m_registers.Count * 2); ++jIndex)
                        resultArray[jIndex] = 0;

                    // The ASCII bytes must fit into two bytes per register, or Array.Copy throws.
                    // Unused bytes stay 0, which GetValue treats as the end of the text.
                    var resultByteArray = System.Text.Encoding.ASCII.GetBytes(m_strValue.ToCharArray());
                    Array.Copy(resultByteArray, 0, resultArray, 0, resultByteArray.Length);

                    nBitlValue = m_registers.Count;
                    if ((resultArray.Length % 2) != 0) Array.Resize<byte>(ref resultArray, (resultArray.Length + 1));
                    if (!m_bLowByte)
                        Array.Copy(resultArray, 0, resultArray, 1, resultArray.Length - 1);

                    for (int jIndex = 0; jIndex < nBitlValue; ++jIndex)
                    {
                        nRegLValue = BitConverter.ToUInt16(resultArray, (jIndex * 2));
                        byte[] ConvertRegLValue = BitConverter.GetBytes(nRegLValue);
                        m_DataMap.Add(m_registers[jIndex], BitConverter.ToUInt16(ConvertRegLValue, 0));
                    }

                    Trace.WriteLine("SetValue_Internal : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + nBitlValue + "  " + m_bLowByte.ToString());
                    break;
                case DataType.ByteArray:
                    Trace.WriteLine("SetValue_Internal : item : " + m_strID + " nSub=" + nSub + " registers count=" + m_registers.Count + "  " + m_bLowByte.ToString());
                    resultArray = new byte[m_registers.Count * 2];
                    for (int jIndex = 0; jIndex < m_registers.Count * 2; ++jIndex)
                        resultArray[jIndex] = 0xff;

                    // Hex pairs fill the buffer from the start, and the remaining bytes stay 0xFF.
                    // An odd trailing digit is ignored and a non-hex pair throws; "0A1B" on a
                    // low-byte item gives the word 0x1B0A.
                    for (int jIndex = 0; jIndex < m_strValue.Length / 2; ++jIndex)
                        resultArray[jIndex] = Convert.ToByte(m_strValue.Substring(jIndex * 2, 2), 16);

                    if (!m_bLowByte)
                    {
                        Array.Resize<byte>(ref resultArray, (resultArray.Length + ((resultArray.Length % 2) != 0 ? 2 : 2)));
                        Array.Copy(resultArray, 0, resultArray, 1, resultArray.Length - 1);
                    }

                    nBitlValue = m_registers.Count;
                    for (int jIndex = 0; jIndex < nBitlValue; ++jIndex)
                    {
                        UInt16 registerValue = BitConverter.ToUInt16(resultArray, (jIndex * 2));
                        m_DataMap.Add(m_registers[jIndex], registerValue);
                    }
                    Trace.WriteLine("SetValue_Internal : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + nBitlValue + "  " + m_bLowByte.ToString());
                    Trace.WriteLine("SetValue_Internal : item : " + m_strID + " Value=" + m_strValue);
                    break;
                case DataType.Int16IntelElement:
                    // There is no encoding for this type: m_type becomes TypeUnknown and m_DataMap
                    // stays empty.
                    m_type = DataType.TypeUnknown;
                    break;
                case DataType.CoilByte:
                    nBitlValue = System.Convert.ToInt32(m_strValue);
                    this.m_DataMap.Add(m_registers[0], (UInt16)nBitlValue);
                    break;
                case DataType.ByteWMZAllBits:
                    Trace.WriteLine("SetValue_Internal : item : " + m_strID + " nSub=" + nSub + " registers count=" + m_registers.Count + "  ");
                    resultArray = new byte[m_registers.Count * 2];
                    for (int jIndex = 0; jIndex < m_registers.Count * 2; ++jIndex)
                        resultArray[jIndex] = 0xff;

                    // Hex pairs are parsed the same way as for ByteArray, with unused bytes left
                    // at 0xFF.
                    for (int jIndex = 0; jIndex < m_strValue.Length / 2; ++jIndex)
                        resultArray[jIndex] = Convert.ToByte(m_strValue.Substring(jIndex * 2, 2), 16);

                    if (!m_bLowByte)
                    {
                        Array.Resize<byte>(ref resultArray, (resultArray.Length + 2));
                        Array.Copy(resultArray, 0, resultArray, 1, resultArray.Length - 1);
                    }

                    nBitlValue = m_registers.Count;
                    for (int jIndex = 0; jIndex < nBitlValue; ++jIndex)
                    {
                        UInt16 registerValue = BitConverter.ToUInt16(resultArray, (jIndex * 2));
                        m_DataMap.Add(m_registers[jIndex], registerValue);
                    }
                    Trace.WriteLine("SetValue_Internal : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + nBitlValue + "  " + m_bLowByte.ToString());
                    Trace.WriteLine("SetValue_Internal : item : " + m_strID + " Value=" + m_strValue);
                    break;
                case DataType.BitsInByte:
                    m_Logger.Log("SetValue_Internal : item : " + m_strID + " Value=" + m_strValue);
                    nRegValue = 0;
                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    // Zero leaves the bit clear. A non-zero value sets bit nSub, shifted into the
                    // high byte for bits 0 to 7 of a high-byte item, so nSub 3 gives 0x0800.
                    if (nRegLValue != 0)
                    {
                        if (nSub > 7)
                        {
                            nRegLValue = 1 << nSub;
                        }
                        else
                        {
                            nRegLValue = 1 << (nSub);
                            nRegLValue <<= m_bLowByte ? 0 : 8;
                        }
                    }
                    if (m_DataMap.TryGetValue(m_registers[0], out nRegValue))
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                        Trace.WriteLine("SetValue_Internal : item : " + m_strID + " found in map");
                    }
                    else
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | nRegValue));
                    }
                    break;
            }
        }

        /// <summary>
        /// Old-layout counterpart of SetValue_Internal, where each register word carries one byte
        /// in its low half.
        /// </summary>
        private void SetValue_Internal_Old()
        {
            int nBitlValue;
            int nRegLValue = 0;
            string strType = m_DBData.strType.Trim();
            string ss = m_DBData.strSubType.Trim();

            m_Logger.Log("SetValue_Internal_Old : item : " + m_strID + " Value=" + m_strValue);
            Trace.WriteLine("SetValue_Internal_Old strType :" + strType + " strSubType:" + ss);
            int nRegister = m_DBData.nPos;
            int nRegister1 = 0;
			int nOffset = nRegister % SPM_FACTOR;
			m_bLowByte = (nOffset == 0 || nRegister == 0);

            string strPos1 = string.Empty;

            int nIndexSub = ss.IndexOf(',');
            if (nIndexSub != -1)
            {
                strPos1 = ss.Substring(0, nIndexSub).Trim();
                int.TryParse(ss.Substring(nIndexSub + 1).Trim(), out nRegister1);
                ss = strPos1;
            }

            Trace.WriteLine("SetValue_Internal_Old 1");

            int nSub = ss == string.Empty ? 0 : int.Parse(ss);


            Trace.WriteLine("SetValue_Internal_Old 2");

            m_bValueOK = true;
            m_DataMap.Clear();

            var resultArray = new byte[] { };

            Trace.WriteLine("SetValue_Internal_Old 3 : m_strValue=" + m_strValue);

            UInt16 n = 0;

            switch ((DataType)int.Parse(strType.Trim()))
            {
                case DataType.ByteNoOffset:
                case DataType.Byte:
                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    nRegLValue = (nRegLValue & 0xff) << (m_bLowByte ? 0 : 8);
                    if (m_DataMap.TryGetValue(m_registers[0], out n))
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | n));
                    }
                    else
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | n));
                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    nRegLValue = (nRegLValue & 0xff) << (m_bLowByte ? 0 : 8);
                    if (m_DataMap.TryGetValue(m_registers[0], out n))
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | n));
                    }
                    else
                    {
                        m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | n));
                    }
                    break;
                case DataType.Int16Intel:
                    nBitlValue = m_registers.Count;
                    try
                    {
                        nRegLValue = System.Convert.ToInt32(m_strValue);
                        byte[] byte2 = new byte[2];
                        int upperLimit = 2;
                        // The two value bytes go to the low halves of the first two registers, low
                        // byte first, so 4660 gives 0x34 and 0x12. A failing conversion is only
                        // traced.
                        Array.Copy(BitConverter.GetBytes(nRegLValue), 0, byte2, 0, upperLimit);

                        for (int jIndex = 0; jIndex < nBitlValue; ++jIndex)
                        {
                            n = 0;
                            m_DataMap.TryGetValue(m_registers[0], out n);
                            m_DataMap.Add(m_registers[jIndex], (UInt16)byte2[jIndex]);
                        }
                    }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    Trace.WriteLine("SetValue_Internal_Old : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + nBitlValue + "  " + m_bLowByte.ToString());
                    break;
                case DataType.Int16IntelMDBReg:
                    nRegLValue = System.Convert.ToInt32(m_strValue);
                    this.m_DataMap.Add(m_registers[0], (UInt16)nRegLValue);
                    break;
                case DataType.Int16IntelMDBSollIst:
                    nRegLValue = System.Convert.ToInt32(m_strValue);
                    this.m_DataMap.Add(m_registers[0], (UInt16)nRegLValue);
                    break;
                case DataType.ErrMsgCodeFrom2Reg:
                    {
                        UInt16 n0 = 0, n1 = 0;
                        int nDir = 0;
                        int nFSR = 0;

                        nRegLValue = System.Convert.ToInt32(m_strValue);

                        if (nRegLValue == 0)
                        {
                            nFSR = 1;
                        }
                        else if (nRegLValue == 1)
                        {
                            nDir = nFSR = 1;
                        }

                        m_registers.Sort();

                        // The bit placement mirrors GetValue_Internal_Old: bits 8 to 15 go to the
                        // second and fourth sorted registers as nSub modulo 8.
                        if (nSub > 7)
                        {

                            if (m_DataMap.TryGetValue(m_registers[1], out n0))
                            {
                                n0 = (UInt16)((n0 & ~(1 << (nSub % 8))) | (nDir << (nSub % 8)));
                                m_DataMap.Add(m_registers[1], n0);
                            }
                            else
                            {
                                n0 = (UInt16)((n0 & ~(1 << (nSub % 8))) | (nDir << (nSub % 8)));
                                m_DataMap.Add(m_registers[1], n0);
                            }

                            if (m_DataMap.TryGetValue(m_registers[3], out n1))
                            {
                                n1 = (UInt16)((n1 & ~(1 << (nSub % 8))) | (nFSR << (nSub % 8)));
                                m_DataMap.Add(m_registers[3], n1);
                            }
                            else
                            {
                                n1 = (UInt16)((n1 & ~(1 << (nSub % 8))) | (nFSR << (nSub % 8)));
                                m_DataMap.Add(m_registers[3], n1);
                            }
                        }
                        else
                        {
                            if (m_DataMap.TryGetValue(m_registers[0], out n0))
                            {
                                n0 = (UInt16)((n0 & ~(1 << (nSub))) | (nDir << (nSub)));
                                m_DataMap.Add(m_registers[0], n0);
                            }
                            else
                            {
                                n0 = (UInt16)((n0 & ~(1 << (nSub))) | (nDir << (nSub)));
                                m_DataMap.Add(m_registers[0], n0);
                            }

                            if (m_DataMap.TryGetValue(m_registers[2], out n1))
                            {
                                n1 = (UInt16)((n1 & ~(1 << (nSub))) | (nFSR << (nSub)));
                                m_DataMap.Add(m_registers[2], n1);
                            }
                            else
                            {
                                n1 = (UInt16)((n1 & ~(1 << (nSub))) | (nFSR << (nSub)));
                                m_DataMap.Add(m_registers[2], n1);
                            }
                        }
                    }
                    break;
                case DataType.ByteTemp:
                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    nRegLValue = -30 <= nRegLValue && nRegLValue <= 204 ? nRegLValue + 30 : nRegLValue + 285;
                    nRegLValue = (nRegLValue & 0xff) << (m_bLowByte ? 0 : 8);
                    // Stored directly, so the word carries this byte and nothing else.
                    m_DataMap.Add(m_registers[0], (UInt16)nRegLValue);
                    break;
                case DataType.ByteRoomRef:
                    try
                    {
                        NumberStyles style = NumberStyles.Number;
                        string strSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        string strValue = m_strValue;
                        strValue = strValue.Replace(".", strSeparator);
                        nRegLValue = (int)(2.0 * double.Parse(strValue, style));
                    }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    nRegLValue = (nRegLValue & 0xff) << (m_bLowByte ? 0 : 8);
                    m_DataMap.Add(m_registers[0], (UInt16)nRegLValue);
                    break;
                case DataType.DayOfYear:
                    nBitlValue = m_registers.Count;
                    resultArray = new byte[2];

                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }

                    resultArray[0] = GetMonthDay(nRegLValue, 0);
                    resultArray[1] = GetMonthDay(nRegLValue, 1);

                    for (int jIndex = 0; jIndex < nBitlValue; ++jIndex)
                    {
                        n = 0;
                        if (m_DataMap.TryGetValue(m_registers[jIndex], out n))
                        {
                            m_DataMap.Add(m_registers[jIndex], (UInt16)resultArray[jIndex]);
                        }
                        else
                        {
                            m_DataMap.Add(m_registers[jIndex], (UInt16)resultArray[jIndex]);
                        }
                    }
                    break;
                case DataType.Text:
                    resultArray = new byte[m_registers.Count];
                    for (int jIndex = 0; jIndex < m_registers.Count; ++jIndex)
                        resultArray[jIndex] = 0;

                    var resultByteArray = System.Text.Encoding.ASCII.GetBytes(m_strValue.ToCharArray());
                    Array.Copy(resultByteArray, 0, resultArray, 0, resultByteArray.Length);

                    nBitlValue = m_registers.Count;
                    // One character per register, padded with zeros; a string longer than the
                    // register count makes Array.Copy throw.
                    for (int jIndex = 0; jIndex < nBitlValue; ++jIndex)
                        m_DataMap.Add(m_registers[jIndex], (UInt16)resultArray[jIndex]);

                    Trace.WriteLine("SetValue_Internal_Old : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + nBitlValue + "  " + m_bLowByte.ToString());
                    break;
                case DataType.ByteArray:
                    Trace.WriteLine("SetValue_Internal_Old : item : " + m_strID + " nSub=" + nSub + " registers count=" + m_registers.Count + "  " + m_bLowByte.ToString());
                    resultArray = new byte[m_registers.Count];
                    for (int jIndex = 0; jIndex < m_registers.Count; ++jIndex)
                        resultArray[jIndex] = 0xff;

                    for (int jIndex = 0; jIndex < m_strValue.Length / 2; ++jIndex)
                        resultArray[jIndex] = Convert.ToByte(m_strValue.Substring(jIndex * 2, 2), 16);

                    nBitlValue = m_registers.Count;
                    for (int jIndex = 0; jIndex < nBitlValue; ++jIndex)
                    {
                        UInt16 registerValue = resultArray[jIndex];
                        m_DataMap.Add(m_registers[jIndex], registerValue);
                    }
                    Trace.WriteLine("SetValue_Internal_Old : item : " + m_strID + " nSub=" + nSub + "   byteArray length=" + resultArray.Length + " registers count=" + nBitlValue + "  " + m_bLowByte.ToString());
                    Trace.WriteLine("SetValue_Internal_Old : item : " + m_strID + " Value=" + m_strValue);
                    break;
                case DataType.Int16IntelElement:
                    m_type = DataType.TypeUnknown;
                    break;
                case DataType.CoilByte:
                    nBitlValue = System.Convert.ToInt32(m_strValue);
                    this.m_DataMap.Add(m_registers[0], (UInt16)nBitlValue);
                    break;
                case DataType.BitsInByte:
                    nRegLValue = 0;
                    n = 0;
                    try { nRegLValue = System.Convert.ToInt32(m_strValue); }
                    catch (Exception ex) { Trace.WriteLine(ex.Message); }
                    if (nRegLValue != 0)
                    {
                        if (nSub > 7)
                        {    //When higher than 7 it means that only resutls in 0x01 or 0x00 are expected
                            // With nSub 10 this sets bit 2 of the single register, which
                            // initialize_internal_old placed at n+1.
                            nRegLValue = 1 << (nSub % 8);
                            if (m_DataMap.TryGetValue(m_registers[0], out n))
                            {
                                m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | n));
                                Trace.WriteLine("SetValue_Internal_Old : item : " + m_strID + " found in map");
                            }
                            else
                            {
                                m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | n));
                            }
                        }
                        else
                        {
                            nRegLValue = 1 << (nSub);
                            nRegLValue <<= m_bLowByte ? 0 : 8;
                            if (m_DataMap.TryGetValue(m_registers[0], out n))
                            {
                                m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | n));
                                Trace.WriteLine("SetValue_Internal_Old : item : " + m_strID + " found in map");
                            }
                            else
                            {
                                m_DataMap.Add(m_registers[0], (UInt16)(nRegLValue | n));
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Turns a month and day into a day-of-year number using the current year's month lengths,
        /// and always returns 0. A month above 13 makes DaysInMonth throw, which is swallowed and
        /// leaves strDatex as it was. A word of 0xFFFF from a reset block therefore gives an empty
        /// value.
        /// </summary>
        private int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            try
            {
                int nDayOfYear = 0;
                for (int i = 1; i < nMonth; ++i)
                    nDayOfYear += System.DateTime.DaysInMonth(System.DateTime.Now.Year, i);

                nDayOfYear += nDay;
                strDatex = nDayOfYear.ToString();
            }
            catch (Exception)
            {
            }

            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear for the current year: returns the month when nMonthOrDay is
        /// non-zero, otherwise the day within that month. Input outside 1 to 366 gives 0, and 366
        /// in a non-leap year is treated as 365, which is 31 December. Example: 60 in a non-leap
        /// year subtracts 31 and then 28, leaving day 1 of month 3.
        /// </summary>
        private byte GetMonthDay(int nDayOfYear, int nMonthOrDay)
        {
            if (nDayOfYear < 1 || nDayOfYear > 366)
                return (byte)(0);
            bool bRun = false;
            int nMonth = 1;
            int nYear = System.DateTime.Now.Year;
            if ((366 == nDayOfYear) && (!System.DateTime.IsLeapYear(nYear)))
                --nDayOfYear;

            do
            {
                int nDays = System.DateTime.DaysInMonth(nYear, nMonth);
                if (nDays >= nDayOfYear)
                {
                    bRun = true;
                    return ((nMonthOrDay != 0) ? ((byte)nMonth) : ((byte)nDayOfYear));
                }
                nDayOfYear -= nDays;
                ++nMonth;
            } while (!bRun);

            return (byte)(0xFF);
        }

        /// <summary>
        /// Backdates every mapped block by DECAY_TIME, so the next ReadData or WriteData reaches
        /// the device whatever happened recently. The blocks are shared, so other items are
        /// affected too.
        /// </summary>
        public void ResetTimeStamps()
        {
            foreach (var aBlockKeyvalue in m_BlockMap)
            {
                C55xxBlock aBlock = aBlockKeyvalue.Value;
                aBlock.timeStamp = CPerformanceCounter.getAbsoluteMS() - DECAY_TIME;

                Trace.WriteLine("CKTCommItem : ResetTimeStamps");

            }
        }

        /// <summary>
        /// Returns the start of whichever block the dictionary enumerates first, or 40000 when no
        /// address has been mapped yet.
        /// </summary>
        public UInt16 GetStartRegister()
        {
            foreach (var aBlockKeyvalue in m_BlockMap)
            {
                C55xxBlock aBlock = aBlockKeyvalue.Value;
                return (UInt16)aBlock.nStart;
            }
            return 40000;
        }
    }
}
