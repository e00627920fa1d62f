/*
 * Keeps a local copy of one contiguous EEPROM address range, moves it to and from a device through
 * IMemModCommunication, and converts between its raw bytes and the text values carried by
 * CCommunicationCommand parameters. A block is built either from an address and length or from a
 * token that may name a CRC byte. The token form widens the range to take in that CRC byte when it
 * lies outside the checked range. readBlock fills m_data and, for CRC blocks, compares
 * makeByteCrc's additive checksum with the device's CRC byte; writeBlock sends m_data with a
 * freshly computed checksum. Callers use containsCommand to find the block that owns a command,
 * then getData or setData to decode or patch fields in m_data, so edits reach the device only on
 * the next writeBlock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SdcMemoryModuleKT
{
    class CEEpromBlock
    {
        // warning if you change this : code does not support blocks smaller than 8 bytes 
        // readed during readblock  and write in communcatin class
        public byte[] m_data;
        /// <summary>
        /// One flag per byte of m_data. setData sets it in the ByteWMZ1ModeOrTariff case, and
        /// getData and fillWithFF clear it; it decides whether a later write to that byte replaces
        /// it or ORs bits into it.
        /// </summary>
        private bool[] m_modified;
        /// <summary>
        /// Inclusive device addresses of the first and last byte held in m_data; index 0 of m_data
        /// is the byte at m_nStartAddress.
        /// </summary>
        private int m_nStartAddress;
        private int m_nEndAddress;
        /// <summary>
        /// Range summed by makeByteCrc. Only the token constructor sets it; the address/length
        /// constructor leaves both at 0, so makeByteCrc's loop does not run and returns 0 there.
        /// </summary>
        private int m_nCRCStartAddress;
        private int m_nCRCEndAddress;
        /// <summary>
        /// In large EEPROM blocks, getData and setData place command addresses two bytes lower in
        /// m_data, and commands flagged largeEeprom are accepted by containsCommand.
        /// </summary>
        private bool m_bInLargeEEProm = false;
        private bool m_bHasCRC = false ;  // weather the data is CRC protected
        /// <summary>
        /// Device address of the checksum byte; it is only read when m_bHasCRC is true.
        /// </summary>
        private int m_nCRCAddress;

        /// <summary>
        /// Caller's progress callback, stored on each read or write so progressCallback can forward
        /// totals to it.
        /// </summary>
        private progressDelegate m_progressDelegate;
        private bool m_bCRCCommunication; // variable to distinguish CRC- stuff from data stuff during communictaion for progressDelegate
        private CBaseLanguageResourceManager m_rm;
        /// <summary>
        /// Both branches return m_data.Length, which already counts a CRC byte that the token
        /// constructor pulled into the range.
        /// </summary>
        public int length
        {
            get
            {
                if (m_bHasCRC) return m_data.Length;
                else return m_data.Length;
            }
        }
        /// <summary>
        /// Indexed by nibble value for getData's ByteArray case; for example, byte 0xA3 gives 'A'
        /// from index 10 and '3' from index 3.
        /// </summary>
        private static readonly char[] HEX_TABLE = {  '0','1','2','3','4','5',
                                               '6','7','8','9','A','B',
                                               'C','D','E','F' };

        private long _timeStamp;
        /// <summary>
        /// readBlock skips the device read while less than 1000 ms have passed since this value,
        /// and refreshes it on a skipped or successful read.
        /// </summary>
        public long timeStamp  // the time when this block was read from the device in millisenconds on a progress counter
        {
            get
            {
                return _timeStamp;
            }
            set
            {
                _timeStamp = value;
            }
        }

        /// <summary>
        /// Static, so all blocks share one object, and every constructor call replaces it.
        /// </summary>
        private static object semaphore;
        /// <summary>
        /// Set true only after a read with no CRC or a matching CRC. A failed read or CRC mismatch
        /// sets it false, and a read skipped as recent leaves it unchanged.
        /// </summary>
        public bool m_bRead;

        public bool inLargEEProm
        {
            get { return m_bInLargeEEProm; }
        }

        public int startAddress
        {
            get { return m_nStartAddress; }
        }
        public int endAddress
        {
            get { return m_nEndAddress; }
        }
        /// notice on CRCs: if the address of the CRC is in the array the CRC is appended below
        /// if the CRC is out of the array the CRC is appeded after the last byte
        /// <param name="a_nAddress"></param>
        /// <param name="a_nLength"></param>
        public CEEpromBlock(int a_nAddress, int a_nLength, int a_nCRCAdddress, bool a_bInLargeEEprom, CBaseLanguageResourceManager a_rm)
        {
            Trace.WriteLine("CEEpromBlock: CEEpromBlock (a_nAddress=" + a_nAddress + ",a_nLength=" + a_nLength + ",,,.....)");
            m_rm = a_rm;
            m_nStartAddress = a_nAddress;
            // The end address is inclusive: address 100 with length 8 gives 107 and an 8-byte
            // m_data.
            m_nEndAddress = m_nStartAddress + a_nLength - 1;
            m_data = new byte[a_nLength];
            m_modified = new bool[a_nLength];
            m_nCRCAddress = a_nCRCAdddress;
            m_bInLargeEEProm = a_bInLargeEEprom;
            // A CRC is assumed whatever a_nCRCAdddress holds. Because the CRC range fields stay 0,
            // the checksum this block computes is 0.
            m_bHasCRC = true;
            timeStamp = CPerformanceCounter.getAbsoluteMS() - 1000; //Guarantees it will be read next time, but undefined
            m_bRead = false;
            semaphore = new object();
        }

        /// <summary>
        /// CEEpromBlock
        /// </summary>
        /// <param name="a_strToken"></param>
        /// <param name="a_rm"></param>
        /// m_data contains there area that will be read/written. If the command contains a crc
        /// m_data will contain the  CRC at the first place and will be the data at the CRC address (even if it  is not addes to the
        /// CRC range
        public CEEpromBlock(String a_strToken, CBaseLanguageResourceManager a_rm )
        {
            Trace.WriteLine("CEEpromBlock: CEEpromBlock (a_strToken=" + a_strToken + ",...)");
            semaphore = new object();
            timeStamp = CPerformanceCounter.getAbsoluteMS() - 1000; //Guarantees it will be read next time, but undefined
            m_bRead = false;
            m_rm = a_rm;
            // The first character selects the EEPROM: "s" means not large, and any other character
            // means large. The character is then dropped before parsing.
            m_bInLargeEEProm = ! a_strToken.StartsWith("s");
            a_strToken = a_strToken.Substring(1);

            // After the prefix the token is "start:end" or "crc=start:end". For example,
            // "s10=11:20" gives CRC address 10 and checked range 11..20.
            int nIndex = a_strToken.IndexOf("=");
            
            if (nIndex < 0) // no crc part, so only on adress given
            {
                m_bHasCRC = false;
            }
            else
            {
                m_bHasCRC = true;
                // int.Parse with default style, so each address must be plain decimal text.
                m_nCRCAddress = int.Parse(a_strToken.Substring(0, nIndex));
                a_strToken = a_strToken.Substring(nIndex + 1); // remove the CRC part
            }

            // If there is no ":", nSeparator is -1 and the Substring call below throws.
            int nSeparator = a_strToken.IndexOf(":");
            
            // the eemp file defines two addresses if a crc is controlled:
            // the address of the actual crc byte and the range for the crc
            // if the m_nCRCAddress is out of the range the crc byte is appended below the area

            m_nStartAddress=m_nCRCStartAddress = int.Parse(a_strToken.Substring(0, nSeparator));
            // The CRC range keeps the token's addresses. Only m_nStartAddress and m_nEndAddress
            // are widened next to cover the CRC byte.
            m_nEndAddress=m_nCRCEndAddress = int.Parse(a_strToken.Substring(nSeparator + 1));
            
            // the communication blocks often folow the rule: the crc is the byte _below_ the block
            // this rule is programmed into the memModKT app and has to be followed here, the definition
            // ;FC00=0xfc00:0xfc48;
            // would be more natural but as long as this rules are being used:
            // in the CRC area the crc crc will not be written, that allows also to write disjunct areas
            // if a crc is set for this block it will be appended
            if (m_bHasCRC && m_nCRCAddress < m_nStartAddress)
            {
                // "s10=11:20" moves the start to 10, so the CRC byte becomes m_data[0] and the
                // block is 11 bytes long.
                m_nStartAddress = m_nCRCAddress;
            }
            if (m_bHasCRC && m_nCRCAddress > m_nEndAddress)
            {
                // A CRC address above the range becomes the new end. A CRC inside the range
                // changes neither bound.
                m_nEndAddress = m_nCRCAddress;
            }

            // Sized from the possibly widened bounds. A CRC inside the range adds no byte.
            m_data = new byte[m_nEndAddress - m_nStartAddress + 1];
            m_modified = new bool[m_nEndAddress - m_nStartAddress + 1];

            Trace.Write("CEEpromBlock: CEEpromBlock () new block created with lenght=" + m_data.Length + ", address =" + m_nStartAddress);
            if (m_bHasCRC)
                Trace.Write(" with CRC");
            Trace.WriteLine("");
            if (m_bInLargeEEProm)
                m_data[1] = 0; // sets the control byte

        }

        /// <summary>
        /// Returns false when the command starts outside the block, or targets large EEPROM while
        /// this block is not large. A non-large command may still match a large block.
        /// </summary>
        public bool containsCommand(CCommunicationCommand a_command)
        {
            Trace.WriteLine("CEEpromBlock: containsCommand (id = " + a_command.rwParameter.id + ")");
            if (((!m_bInLargeEEProm && a_command.largeEeprom) || (a_command.address < m_nStartAddress))
                || 
                (a_command.address > (m_nStartAddress + m_data.Length - 1)))
            {
                Trace.WriteLine("CEEpromBlock: " + m_nStartAddress + " - " + length + "  : >> does not contains Command => command.address = " + a_command.address + " a_command.byteLength = " + a_command.byteLength + "  a_command.rwParameter.id = " + a_command.rwParameter.id);
                return false;
            }
            else
            {
                // The command starts inside but must also end inside. With block 100..107, a
                // 2-byte command at 106 passes (108 <= 108), while a 3-byte one throws.
                if (a_command.address + a_command.byteLength > m_nStartAddress + m_data.Length)
                {
                    Trace.WriteLine("CEEpromBlock: containsCommand => command.address = " + a_command.address + " a_command.byteLength = " + a_command.byteLength + "  a_command.rwParameter.id = " + a_command.rwParameter.id);
                    throw new Exception("Data overflows CRC area");
                }
                return true;
            }
        }

        #region read
        /// <summary>
        /// Fills m_data from the device, then for CRC blocks verifies the checksum. The outcome is
        /// left in m_bRead and timeStamp, or a CRC exception is raised.
        /// </summary>
        public void readBlock(IMemModCommunication a_memPenCommunication, progressDelegate a_progressDelegate)
        {
           long timer = CPerformanceCounter.getAbsoluteMS();
            Trace.WriteLine("CEEpromBlock: readBlock ... m_nStartAddress = " + m_nStartAddress + "  length = " + length
                + "  (current time - timeStamp) = " + (timer - timeStamp));

            // Within 1000 ms of the last read the cached data is reused. The stamp is renewed, so
            // calls made in quick succession keep postponing the next real read.
            if (((timer - timeStamp) < 1000))
            {
                timeStamp = CPerformanceCounter.getAbsoluteMS();
                Trace.WriteLine("CEEpromBlock: readBlock ... block read not long ago");
                return;
            }
            m_progressDelegate = a_progressDelegate;
            // Data phase, so progressCallback reports byte counts as they come.
            m_bCRCCommunication = false;
            // A null result means the transport failed. A returned array shorter than m_data would
            // make the copy below throw.
            byte[] returnBytes = a_memPenCommunication.read(m_nStartAddress, m_data.Length, m_bInLargeEEProm, new progressDelegate(progressCallback));
            if (returnBytes == null)
            {
                Trace.WriteLine("CEEpromBlock: readBlock  error raeding Block");
                m_bRead = false;
                return;
            }
           
            // Only the first m_data.Length bytes of the reply are kept.
            Array.ConstrainedCopy(returnBytes, 0, m_data, 0, m_data.Length);

            if (!m_bHasCRC)
            {
                m_bRead = true;
                timeStamp = CPerformanceCounter.getAbsoluteMS();
                Trace.WriteLine("CEEpromBlock: readBlock  OK but  block has no CRC");
                return;
            }
            // The checksum is computed from the freshly read bytes before the device's CRC byte is
            // fetched.
            byte crcByte = makeByteCrc();
            // From here on, progressCallback adds m_data.Length to the reported count.
            m_bCRCCommunication = true;
            byte[] crcFromDevice = null;
            // When the CRC byte was read with the data, it is taken from m_data. For "s10=11:20"
            // the CRC is address 10, equal to the start, so it is m_data[0] and no second read
            // happens. The test uses < m_nEndAddress, so a CRC at the last address is fetched by
            // the separate read.
            if ((m_nStartAddress <= m_nCRCAddress) && (m_nCRCAddress < m_nEndAddress))
            {
                    crcFromDevice = new byte[1];
                    crcFromDevice[0] = m_data[m_nCRCAddress - m_nStartAddress];
                
            }
            else
            {
                // A CRC outside the data gets its own one-byte read.
                crcFromDevice = a_memPenCommunication.read(m_nCRCAddress, 1, m_bInLargeEEProm, new progressDelegate(progressCallback));
            }
            
            if (crcFromDevice == null)
            {
                m_bRead = false;
                Trace.WriteLine("CEEpromBlock: readBlock  error raeding CRC");
                return;
            }

            byte crcFD = crcFromDevice[0];

            // On mismatch, m_bRead goes false and the localized "strCRCError" message is thrown.
            // timeStamp is not renewed, so the next call reads again.
            if (crcByte != crcFD)
            {
                m_bRead = false;
                Trace.WriteLine("CEEpromBlock: CRC error " +
                    string.Format(" {0:X2} != {1:X2}", crcByte,crcFD) + "  Exception will be called");
                throw new Exception(m_rm.getString("strCRCError"));
            }
        
              Trace.WriteLine("CEEpromBlock: readBlock  CRC OK");
                // The stamp is renewed only after a verified read, which starts the 1000 ms reuse
                // window.
                timeStamp = CPerformanceCounter.getAbsoluteMS();
                Trace.WriteLine("CEEpromBlock: readBlock  TimeStamp = " + timeStamp);
                m_bRead=true ;          
            
        }
        #endregion read
        #region write
        /// <summary>
        /// Writes the block with a recomputed checksum, either inside the data or as a separate
        /// one-byte write after it.
        /// </summary>
        internal void writeBlock(IMemModCommunication a_memPenCommunication, progressDelegate a_progressDelegate)
        {
            Trace.WriteLine("CEEpromBlock: writeBlock");
            m_progressDelegate = a_progressDelegate;

            m_bCRCCommunication = false;

            // Working on a copy keeps the inserted CRC out of the cached m_data.
            byte[] data = (byte[])m_data.Clone();

            // The byte checksum is widened to a 2-byte char. On a little-endian platform crc[0] is
            // the checksum byte, and that byte is the one written.
            byte[] crc = BitConverter.GetBytes((char)makeByteCrc());
            // If the CRC is within the range of block => we shouldn't overwrite at it => it can happen when we
            // read CRC stuff from device . Data is then invalid once again and cannot be compared...
            // we write the crc in the range then it is overriden here 
            bool bControllerCRC = m_bHasCRC && (m_nStartAddress <= m_nCRCAddress) && (m_nEndAddress >= m_nCRCAddress);
            if (bControllerCRC && crc != null)
            {
                int index;
               // When the start is 0, m_nCRCAddress - m_nStartAddress equals m_nCRCAddress, so
               // both branches give the same index.
               if (m_nStartAddress != 0) 
                 index = m_nCRCAddress - m_nStartAddress;
               else
                 index = m_nCRCAddress;  // SCI Block  start address 0, crc index=crc address

               data[index] = crc[0];
            }

            // The whole block, including an in-range CRC, goes out in one write.
            a_memPenCommunication.write(m_nStartAddress, data, m_bInLargeEEProm, new progressDelegate(progressCallback));
            // Non-short-circuit OR. It returns when there is no CRC or the CRC already went out
            // inside the block.
            if (!m_bHasCRC | bControllerCRC)
                return;

            m_bCRCCommunication = true;
            // Otherwise the checksum is written on its own at m_nCRCAddress, and progress is
            // offset by the data length.
            byte[] tmp = new byte[1];
                tmp[0] = crc[0];
                

            a_memPenCommunication.write(m_nCRCAddress, tmp, m_bInLargeEEProm, new progressDelegate(progressCallback));

         }
        #endregion write
        /// <summary>
        /// Turns the transport's per-phase byte count into a total for the caller. In the CRC phase
        /// of an 11-byte block, a report of 1 becomes 12.
        /// </summary>
        private void progressCallback(int a_nByteProgress, out bool a_bAbort)
        {
            Trace.WriteLine("CEEpromBlock: progressCallback  nBytes=" + a_nByteProgress);
            // Abort stays false unless the caller's delegate sets it.
            a_bAbort = false;

            int nSumProgress = (!m_bCRCCommunication)?a_nByteProgress:(m_data.Length + a_nByteProgress);
            if (m_progressDelegate != null)
            {
               m_progressDelegate(nSumProgress, out a_bAbort);
            }
        }

        /// <summary>
        /// Makes the CRC for all Data
        /// </summary>
        /// <returns></returns>
        private ushort makeCrc()
        {
            ushort uHelper;
            // Shift-right CRC-16 with initial value 0xFFFF and reflected polynomial 0xA001, the
            // CRC-16/MODBUS form. It runs from m_nStartAddress up to but not including
            // m_nEndAddress.
            ushort crc = 0xffff;
            ushort polynomial = 0xA001;

            for (ushort idx = (ushort)(m_nStartAddress); idx < (m_nEndAddress); idx++)
            {
                crc = (ushort)(m_data[idx - m_nStartAddress] ^ crc);
                for (ushort jdx = 0; jdx < 8; jdx++)
                {
                    uHelper = crc;
                    crc >>= 1;
                    if ((uHelper & 0x0001) == 1)
                        crc ^= polynomial;
                }
            }
            return crc;
        }

        private byte makeByteCrc()
        {
            // Additive checksum, modulo 256 because byte addition wraps. Bytes 0x80 and 0x90 sum
            // to 0x10.
            byte crc=0;
            Trace.WriteLine("CEEpromBlock:  makeByteCrc  length " + m_data.Length);
            // Runs from the CRC start up to but not including the CRC end, and skips the CRC
            // address. For "s10=11:20" it sums addresses 11..19, which are m_data indices 1..9,
            // because indices are relative to m_nStartAddress.
            for (ushort idx = (ushort)(m_nCRCStartAddress); idx < (m_nCRCEndAddress); idx++)
            {
                if(idx==m_nCRCAddress)
                    continue;
                crc += m_data[idx - m_nStartAddress];

            }
            Trace.WriteLine("CEEpromBlock:  makeByteCrc  CRC = " + string.Format("{0:X2}",crc));
            return crc;
        }
        #region getSetData
        /// <summary>
        /// Decodes one command's field from the cached m_data into rwParameter.data and marks it OK
        /// with a fresh timestamp. It does not touch the device, so readBlock must have filled
        /// m_data first.
        /// </summary>
        internal void getData(CCommunicationCommand a_command)
        {
            Trace.WriteLine("CEEpromBlock: getData ->  command : " + a_command.rwParameter.id + ", dataType = " + a_command.dataType);
            Trace.WriteLine("CEEpromBlock: getData ->  command.address : " + a_command.address + ", block address = " + m_nStartAddress);

            Trace.WriteLine("CEEpromBlock: getData ->  index = (a_command.address - block.m_nStartAddress): " + (a_command.address - m_nStartAddress));

            // In a large block, ByteNoOffset returns without setting data, errorEnum or timestamp.
            if((a_command.dataType==DataType.ByteNoOffset)&&m_bInLargeEEProm ) // this is used for the AM04 History ADR block, first byte is laready used as control(5), 2nd not used okay, bit ugly in this place
                return;

            // Large blocks sit two bytes lower: block start 100 and command address 104 give index
            // 2.
            int nOffset = ((a_command.dataType != DataType.ByteNoOffset) && m_bInLargeEEProm) ? (-2) : 0; // skip the address and control bytes
            int nIndex = a_command.address - m_nStartAddress + nOffset;
            Trace.WriteLine("CEEpromBlock: getData -> data at(" + nIndex + ") = " + m_data[nIndex]);
            // Clearing the flag means the next ByteWMZ1ModeOrTariff setData on this byte replaces
            // it instead of merging.
            m_modified[nIndex] = false;
            switch (a_command.dataType)
            {
                case DataType.ByteNoOffset:
                case DataType.Byte:
                    // Mask 0x0C with shift 2 turns byte 0x0E into 0x0C >> 2 = 3.
                    int result = m_data[nIndex];
                    int needShift = maskAndShiftIntForRead(a_command, result);
                    a_command.rwParameter.data = needShift.ToString();
                    break;
  
                case DataType.Int16Intel:
                case DataType.Int16IntelElement:
                    // BitConverter uses host byte order, which is low byte first on little-endian
                    // machines. The value is sign-extended before masking, so with mask -1 a
                    // negative value stays negative.
                    int result2 = (int)BitConverter.ToInt16(m_data, nIndex);
                    needShift = maskAndShiftIntForRead(a_command, result2);
                    a_command.rwParameter.data = needShift.ToString();
                    break;
 
                // These types leave data unchanged, yet still end marked OK with a new timestamp.
                case DataType.Int16IntelMDBReg:
                case DataType.Int16IntelMDBSollIst:
                    break;
                case DataType.ByteTemp:    // we transfer temperatures as degC + 30 but displayed
                    result = m_data[nIndex];
                    needShift = maskAndShiftIntForRead(a_command, result);
                    // Stored values 0..234 map to -30..204, and 235..255 map to -50..-30. For
                    // example, 50 gives 20 and 240 gives -45.
                    int nTemp = (0 <= needShift && needShift <= 234) ? (needShift - 30) : (needShift - 285);
                    a_command.rwParameter.data = nTemp.ToString();
                    break;
                case DataType.ByteRoomRef:    // to offer higher resolution we transmit the values divided by 2 displayed times 2
                    result = m_data[nIndex];
                    needShift = maskAndShiftIntForRead(a_command, result);
                    // A stored 45 gives 22.5, formatted with the current culture's decimal
                    // separator.
                    double db = ((double)needShift) / 2;
                    a_command.rwParameter.data = db.ToString();
                    break;

                case DataType.DayOfYear:
                    // High byte is the month and low byte the day. Bytes [15, 3] give 0x030F, so
                    // March 15, which is day 74 in a non-leap current year.
                    int nYear = BitConverter.ToInt16(m_data, nIndex);
                    String strDateX = "";
                    SetDayOfYear((nYear >> 8) & 0xFF, nYear & 0xFF, ref strDateX);
                    a_command.rwParameter.data = strDateX;
                    break;

                case DataType.Text:
                    // Takes byteLength bytes as ASCII. Trim removes NULs at both ends, not only
                    // trailing ones.
                    String text = Encoding.ASCII.GetString(m_data, nIndex, a_command.byteLength);
                    // remove trailing null caracter
                    text = text.Trim('\0');
                    a_command.rwParameter.data = text;
                    break;

                case DataType.ByteArray:
                    // Two uppercase hex characters per byte, high nibble first.
                    StringBuilder strBuilder = new StringBuilder(a_command.byteLength * 2);
                    for (int i = 0; i < a_command.byteLength; i++)
                    {
                        byte b = m_data[i + nIndex];
                        strBuilder.Append(HEX_TABLE[(b >> 4) & 0x0F]);   // nibble high
                        strBuilder.Append(HEX_TABLE[b & 0x0F]);    // nibble low
                    }
                    a_command.rwParameter.data = strBuilder.ToString();
                    break;

                case DataType.BitsInByte:
                    result = m_data[nIndex];
                    needShift = maskAndShiftIntForRead(a_command, result);
                    a_command.rwParameter.data = needShift.ToString();
                    break;
                case DataType.ErrMsgCodeFrom2Reg:
                    //bit ugly direct access to the value are the other bit can be whatever
                    result2 = (int)BitConverter.ToInt16(m_data, nIndex);
                    int firstRegisterValue = maskAndShiftIntForRead(a_command, result2);

                    int sepIndex = a_command.m_dbEntry.strSubType.IndexOf(',');
                    string strAddr = a_command.m_dbEntry.strSubType.Substring(sepIndex + 1);
                    int nAddr = int.Parse(strAddr) + ((m_bInLargeEEProm) ? 0 : 2);
                    int result3 = (int)BitConverter.ToInt16(m_data, nAddr);
                    int secondRegisterValue = maskAndShiftIntForRead(a_command, result3);

                    int displayedValue = 0;
                    if (secondRegisterValue == 0)
                        displayedValue = 2;
                    else 
                        displayedValue = firstRegisterValue;
                    a_command.rwParameter.data = displayedValue.ToString();
                    break; 
                case DataType.ByteWMZ1ModeOrTariff:
                    int byteValue = m_data[nIndex];
                    // Masked but not shifted.
                    int maskedValue = byteValue & a_command.mask;
                    a_command.rwParameter.data = maskedValue.ToString();
                    break; 
               default:
                    Trace.WriteLine("CEEpromBlock::getData : Unknown DataType");
                    // Throwing here leaves errorEnum and timestamp unset.
                    throw new Exception("Unknown DataType:" + a_command.dataType);
           }
            Trace.WriteLine("CEEpromBlock: getData ->  a_command.rwParameter.data : " + a_command.rwParameter.data);
            a_command.rwParameter.errorEnum = RWParameterErrorEnum.OK;
            a_command.rwParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
        }

        #region ByteOrder switching
        /// <summary>
        /// Reverses a_nLength bytes of m_data in place: [1,2,3,4] becomes [4,3,2,1], and an odd
        /// middle byte stays where it is.
        /// </summary>
        private void switchByteOrder(int a_nAddr, int a_nLength)
        {
            for (int i = 0; i < a_nLength / 2; i++)
            {
                byte tmp = m_data[a_nAddr + i];
                m_data[a_nAddr + i] = m_data[a_nAddr + a_nLength - i - 1];
                m_data[a_nAddr + a_nLength - i - 1] = tmp;
            }
        }
        /// <summary>
        /// Same reversal applied to the given array instead of m_data.
        /// </summary>
        private void switchByteOrder(int a_nAddr, int a_nLength, ref byte[] bytes)
        {
            for (int i = 0; i < a_nLength / 2; i++)
            {
                byte tmp = bytes[a_nAddr + i];
                bytes[a_nAddr + i] = bytes[a_nAddr + a_nLength - i - 1];
                bytes[a_nAddr + a_nLength - i - 1] = tmp;
            }
        }
        #endregion ByteOrder switching

        /// <summary>
        /// Keeps the mask bits, then shifts right arithmetically, so a negative value stays
        /// negative.
        /// </summary>
        private int maskAndShiftIntForRead(CCommunicationCommand a_command, int a_nValue)
        {
            a_nValue &= a_command.mask;
            a_nValue >>= a_command.shift;
            return a_nValue;
        }
        /// <summary>
        /// Replaces only the mask bits of the current value. Current 0xF3, mask 0x0C, shift 2 and
        /// new value 2 give 8 &amp; 0x0C = 8, then 0xF3 &amp; ~0x0C = 0xF3, so the result is 0xFB.
        /// Bits of the new value outside the mask are dropped.
        /// </summary>
        private int maskAndShiftIntForWrite(CCommunicationCommand a_command, int a_nCurrentValue, int a_nNewValue)
        {
            a_nNewValue <<= a_command.shift;
            a_nNewValue &= a_command.mask;

            a_nCurrentValue &= ~a_command.mask;
            a_nCurrentValue |= a_nNewValue;
            return a_nCurrentValue;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_commands"></param>
        /// <returns>true if the block is used only partly </returns>
        internal bool isPartelyUsedByCommands(IList<CCommunicationCommand> a_commands)
        {
            // BlkEno is indexed with 2 independent of IsLargeEEprom, because there a
            // more data in from the All registers block that belongs to the whole system,no separation
            // of intEE and E2 but moved by 2 => isPartelyUsedByCommands returns true and the all whole
            // block is transmitted
            bool[] usedMark = new bool[m_data.Length * 8];
            // One flag per bit of the block, indexed byteOffset * 8 + bit.
            for (int i = 0; i < usedMark.Length; i++) usedMark[i] = false;

            bool isUsedSomewhere=false ;
            // Commands outside the block are skipped. A command that overflows the block makes
            // containsCommand throw, and that exception propagates from here.
            foreach (CCommunicationCommand command in a_commands)
            {
                int nOffset = command.address - m_nStartAddress;
                if (this.containsCommand(command))
                {
                    // Any contained command at address 1 makes the answer true at once.
                    if (command.address == 1) return true;
                    // Masked commands mark only the bits set in the mask, counted from the
                    // command's first byte. A mask of -1 is treated like an unmasked command.
                    if (command.isMaskedType && command.mask != -1)
                    {
                        for (int j = 0; j < command.byteLength * 8; j++)
                            if ((command.mask & (1 << j)) != 0)
                            {
                                isUsedSomewhere = true;
                                usedMark[nOffset * 8 + j] = true;
                            }
                    }
                    else
                    {
                        // Unmasked commands mark every bit of their byteLength.
                        for (int j = 0; j < command.byteLength * 8; j++)
                        {
                            isUsedSomewhere = true;
                            usedMark[nOffset * 8 + j] = true;
                        }
                    }
                }
            }
            // The BlkEno has no commands associated, but nevertheless it is used for all products
            // Except maybe some old SCI's
            if (!isUsedSomewhere)
                return false;

            // see if some parts of this block is not used by commands
            for (int i = 0; i < usedMark.Length; i++)
            {
                // Any unmarked bit means partial use. For example, an 8-byte block whose commands
                // cover bytes 0..5 leaves bits 48..63 unmarked, so the result is true.
                if (!usedMark[i]) return true;
            }
            // Every bit is covered by some command.
            return false;
        }
        /// <summary>
        /// Encodes rwParameter.data into the cached m_data only; writeBlock must be called
        /// afterwards to send it.
        /// </summary>
        internal void setData(CCommunicationCommand a_command)
        {
            string str = "";
            if (m_bInLargeEEProm == true)
                str=" id=" + a_command.rwParameter.id + ", data = " + a_command.rwParameter.data ;
            Trace.WriteLine("CEEpromBlock: setData" + str);

            int nIndex = a_command.address - m_nStartAddress;

            if (m_bInLargeEEProm)
                nIndex -= 2;
            // A negative index, possible after the large-block shift of two, is ignored silently.
            if (nIndex < 0)
                return;

            // For non-large blocks when CSerialPInvoke.SCIIs8KModule() reports true and bit 4 of
            // m_data[1] is clear, bit 4 is set before any field is written. A value of 0x01
            // becomes 0x10, while 0x02 becomes 0x12.
            if ((!m_bInLargeEEProm) && (CSerialPInvoke.SCIIs8KModule()) && ((m_data[1] & 0x10) == 0))
            {
                if (m_data[1] == 0x01)     // BLK6 is originally set to write, while BLK0 is read ( in the eemp file)
                    m_data[1] = 0;     // so we clear it the very first time
                m_data[1] |= 0x1 << 4;
            }

            switch (a_command.dataType)
            {

                case DataType.ByteNoOffset:
                case DataType.Byte:
                {
                    System.Globalization.NumberStyles style = System.Globalization.NumberStyles.HexNumber;
                    int current = m_data[nIndex];
                    int newone = 0;
                    // Text containing any of the letters a-f is parsed as hex after leading '0',
                    // 'x' and 'X' are trimmed, so "0x1F" gives 31. Other text is parsed as
                    // decimal, so "0x10" throws a FormatException. Values above 255 throw in both
                    // cases.
                    if (a_command.rwParameter.data.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                    {
                        style = System.Globalization.NumberStyles.HexNumber;
                        newone = byte.Parse(a_command.rwParameter.data.TrimStart(new Char[] { '0', 'x', 'X' }), style);
                    }
                    else
                    {
                        style = System.Globalization.NumberStyles.Number;
                        newone = byte.Parse(a_command.rwParameter.data, style);
                    }
                    int afterChanged = maskAndShiftIntForWrite(a_command, current, newone);
                    // Byte index 1 keeps bit 4 set on that module whatever the mask wrote.
                    if ((nIndex == 1) && (!m_bInLargeEEProm) && (CSerialPInvoke.SCIIs8KModule()))
                        afterChanged |= 0x10;     //bit4=0 --> write form PEN to controller for SCI 8K
                    m_data[nIndex] = (byte)afterChanged;
                    break;
                }  
                case DataType.BitsInByte:
                {
                    int current = m_data[nIndex];
                    int newone = 0 ;
                    System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Number;  
                    // Decimal only. Text outside 0..255 throws.
                    newone = byte.Parse(a_command.rwParameter.data, style);
                        
                    int afterChanged = 0;
                    afterChanged = maskAndShiftIntForWrite(a_command, current, newone);
                    m_data[nIndex] = (byte)afterChanged;
                    break;
                }
                case DataType.ByteWMZ1ModeOrTariff:
                    {
                        // current is always 0 in this case, so the first write after getData or
                        // fillWithFF stores (value << shift) & mask and clears the other bits.
                        // Later writes OR the raw parsed value into the byte without mask or
                        // shift. With mask 0x0F and shift 0, writing 3 and then 4 leaves 0x07.
                        int current = 0;
                        int newone = 0;
                        System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Number;
                        newone = byte.Parse(a_command.rwParameter.data, style);
                        int afterChanged = 0;
                        string debugstr;
                        if (m_modified[nIndex] == false)
                        {
                            debugstr = string.Format("CEEpromBlock:  BYTE FLAG setData modified = false,  old value: {0:X4}, new value: {1:X4}", current, newone);
                            Trace.WriteLine(debugstr);
                                 
                            afterChanged = maskAndShiftIntForWrite(a_command, current, newone);
                            m_data[nIndex] = (byte)afterChanged;
                            Trace.WriteLine(string.Format("result = {0:X4}", afterChanged)); 
                             
                        }
                        else
                        {
                            debugstr = string.Format("CEEpromBlock:  BYTE FLAG setData modified = true,  old value: {0:X4}, new value: {1:X4}", current, newone);
                            Trace.WriteLine(debugstr);
                            m_data[nIndex] |= (byte)(current | newone);
                            Trace.WriteLine(string.Format("result = {0:X4}", m_data[nIndex]));

                        }

                        m_modified[nIndex] = true;

                        debugstr = " id=" + a_command.rwParameter.id + ", data = " + m_data[nIndex];
                        Trace.WriteLine("CEEpromBlock:  BYTE FLAG setData" + debugstr);

                    }
                    break;
              
                case DataType.ErrMsgCodeFrom2Reg:
                    //read current data bytes because of the other value in this integer
                    int registerValue = (int)BitConverter.ToInt16(m_data, nIndex);

                    // 0 writes first 0 and second 1, and 1 writes 1 to both. Any other value
                    // writes 0 to both registers. The second register is located the same way as
                    // in getData.
                    int newValue = int.Parse(a_command.rwParameter.data);
                    int firstRegisterNewValue = 0;
                    int secondRegisterNewValue = 0;
                    if (newValue == 0x0)
                    {
                        firstRegisterNewValue = 0x0;
                        secondRegisterNewValue = 0x1; // value error is in the second register
                    }
                    else if (newValue == 0x1)
                    {
                        firstRegisterNewValue = 0x1;
                        secondRegisterNewValue = 0x1; // value error is in the second register
                    }

                    BitConverter.GetBytes((short)maskAndShiftIntForWrite(a_command, registerValue, firstRegisterNewValue)).CopyTo(m_data, nIndex);

                    int sepIndex = a_command.m_dbEntry.strSubType.IndexOf(',');
                    string strAddr = a_command.m_dbEntry.strSubType.Substring(sepIndex + 1);
                    int nAddr = int.Parse(strAddr) + ((m_bInLargeEEProm) ? 0 : 2);

                    registerValue = (int)BitConverter.ToInt16(m_data, nAddr);

                    BitConverter.GetBytes((short)maskAndShiftIntForWrite(a_command, registerValue, secondRegisterNewValue)).CopyTo(m_data, nAddr);
                    break;
                
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                case DataType.Int16IntelMDBSollIst:
                case DataType.Int16IntelElement:
                    // Parsed as int and cast to short after masking, so values outside the 16-bit
                    // range lose their high bits. Written in host byte order.
                    int currentInt16Value = (int)BitConverter.ToInt16(m_data, nIndex);
                    // data is signed and converted as signed
                    int newInt16Value = int.Parse(a_command.rwParameter.data);

                    BitConverter.GetBytes((short)maskAndShiftIntForWrite(a_command, currentInt16Value, newInt16Value)).CopyTo(m_data, nIndex);
                    break;

                case DataType.ByteTemp:
                    int currentTempByte = m_data[nIndex];
                    int newTemp = int.Parse(a_command.rwParameter.data);
                    // Inverse of getData: 20 is stored as 50 and -50 as 235. Numbers outside
                    // -30..204 take the +285 branch and are cut to a byte after masking.
                    newTemp = (-30 <= newTemp && newTemp <= 204) ? (newTemp + 30) : (newTemp + 285);
                    int changedTempByte = maskAndShiftIntForWrite(a_command, currentTempByte, newTemp);
                    m_data[nIndex] = (byte)changedTempByte;
                    break;

                case DataType.ByteRoomRef:
                    int currentRoomRefByte = m_data[nIndex];

                    System.Globalization.NumberStyles ns = System.Globalization.NumberStyles.Number;
                    string separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    string roomRefText = a_command.rwParameter.data;
                    // '.' is turned into the culture's decimal separator so "22.5" parses in
                    // cultures that use a comma. The value is doubled and truncated, so 22.5 and
                    // 22.7 both store 45.
                    roomRefText = roomRefText.Replace(".", separator);
                    int newRoomRef = (int)(2.0 * double.Parse(roomRefText, ns));
                    int changedRoomRefByte = maskAndShiftIntForWrite(a_command, currentRoomRefByte, newRoomRef);
                    m_data[nIndex] = (byte)changedRoomRefByte;
                    break;

                case DataType.DayOfYear:
                    // Day goes to nIndex and month to nIndex+1, matching getData's low and high
                    // bytes. In a non-leap year, 74 stores 15 and 3. Numbers outside 1..366 store
                    // 0 in both bytes.
                    short day = short.Parse(a_command.rwParameter.data);
                    m_data[nIndex] = GetMonthDay(day, 0);
                    m_data[nIndex + 1] = GetMonthDay(day, 1);
                    break;

                case DataType.Text:
                    // ASCII bytes, cut at byteLength and padded with zero bytes.
                    byte[] gothere = Encoding.ASCII.GetBytes(a_command.rwParameter.data);
                    for (int i = 0; i < a_command.byteLength; i++)
                        m_data[nIndex + i] = (i < gothere.Length) ? gothere[i] : (byte)0;
                    break;

                case DataType.ByteArray:
                    // temp adds 0 if nib empty
                    int kkk = a_command.rwParameter.data.Length;
                    string hallo = a_command.rwParameter.data;
                    for (int i = kkk; i < a_command.byteLength * 2; i++)
                        hallo += "0";

                    for (int i = 0; i < a_command.byteLength; i++)
                        m_data[nIndex + i] = System.Convert.ToByte(hallo.Substring(i * 2, 2), 16);
                    break;

                default:
                    throw new Exception("Unknown DataType:" + a_command.dataType);
            }
            
        } // void setData(CCommunicationCommand a_command)
        /// <summary>
        /// Clears the data only; the m_modified flags are kept.
        /// </summary>
        internal void fillWithZero()
        {
            Array.Clear(m_data, 0, this.m_data.Length);
        }
        /// <summary>
        /// Unlike fillWithZero, this also resets every m_modified flag, so the next
        /// ByteWMZ1ModeOrTariff write replaces its byte.
        /// </summary>
        internal void fillWithFF()
        {
            for (int i = 0; i < m_data.Length; i++)
            {
                m_data[i] = 0xFF;
                m_modified[i] = false;
            }
        }
        #endregion getSetData
        #region Message and DataType helpers
        /// <summary>
        /// Returns -1 for an odd length and leaves the array unchanged. Otherwise i advances by 2
        /// up to the word count and the two bytes of word i are exchanged; for length 8, bytes 0/1
        /// and 4/5 are exchanged while 2/3 and 6/7 stay.
        /// </summary>
        private int SwapWords(ref byte[] bytes, int length)
        {
            if (length % 2 != 0)
            {
                return -1;
            }
            int wordcount = length / 2;
            for (int i = 0; i < wordcount; i += 2)
            {
                byte tmp = bytes[i * 2];
                bytes[i * 2] = bytes[i * 2 + 1];
                bytes[i * 2 + 1] = tmp;
            }
            return 0;
        }

        /// <summary>
        /// Builds the two bytes high first and reads them back in host order. On a little-endian
        /// machine 0x1234 becomes 0x3412.
        /// </summary>
        private short SwapWord(short word)
        {
            byte high = System.Convert.ToByte((word >> 8) & 0xff);
            byte low = System.Convert.ToByte(word & 0xff);
            return BitConverter.ToInt16(new byte[] { high, low }, 0);
        }

        /// <summary>
        /// Adds the days of the months before nMonth in the current year, then nDay. March 15 gives
        /// 31+29+15=75 in a leap year. Month 0 or 1 adds no month days, and a month above 13 makes
        /// DaysInMonth throw. The return value is always 0.
        /// </summary>
        private int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int i = 1;
            int nDayOfYear = 0;

            while (i < nMonth)
            {
                nDayOfYear += DateTime.DaysInMonth(DateTime.Now.Year, i);
                i++;
            }
            nDayOfYear += nDay;
            strDatex = nDayOfYear.ToString();

            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);

            return 0;
        }

        /// <summary>
        /// Returns the month when nMonthOrDay is nonzero, otherwise the day of month, for the
        /// current year. Out-of-range input returns 0.
        /// </summary>
        private byte GetMonthDay(int nDayOfYear, int nMonthOrDay)
        {
            if (nDayOfYear < 1 || nDayOfYear > 366)
                return 0;

            // initialisation
            bool bMatch = false;

            int i = 1;
            int nCurYear = DateTime.Now.Year;
            // Day 366 in a non-leap year is treated as 365, so it becomes December 31.
            if (nDayOfYear == 366 && DateTime.IsLeapYear(nCurYear) == false)
                nDayOfYear--;

            do
            {
                // Subtracts whole months until the remainder fits. For 74 in a non-leap year,
                // 74-31=43, then 43-28=15, and March has 31 days, so the result is month 3, day
                // 15.
                int nDaysInMonth = DateTime.DaysInMonth(nCurYear, i);
                if (nDaysInMonth < nDayOfYear)
                {
                    nDayOfYear -= nDaysInMonth;
                    i++;
                    continue;
                }
                bMatch = true;

                if (nMonthOrDay != 0)
                    return (byte)i;
                else
                    return (byte)nDayOfYear;
                
            } while (bMatch == false);
            
            return 0xff;
        }
        #endregion
    }


}
