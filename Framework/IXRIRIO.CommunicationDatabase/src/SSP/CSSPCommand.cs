using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase.SSP
{
    /// <summary>
    /// Common part of SSP read and write commands: the command bytes and the frame around them.
    /// A frame is: device type (2 bytes, big endian), address = serial number (4 bytes, big endian),
    /// length of the rest (1 byte), command, subcommand, payload, CRC (2 bytes, big endian, CRC-16
    /// CCITT with start value 0xFFFF over all bytes before it).
    /// </summary>
    public abstract class CSSPCommand
    {
        public const int FRAME_OVERHEAD = 11;

        private byte[] m_nCommand = new byte[0];
        private bool m_bIsVirtualCommand;

        /// <summary>
        /// Command byte, then subcommand byte (0 when missing), then fixed payload bytes.
        /// </summary>
        public byte[] command
        {
            get { return m_nCommand; }
            set { m_nCommand = value; }
        }

        /// <summary>
        /// A virtual command is not sent; its values come from the database alone.
        /// </summary>
        public bool isVirtualCommand
        {
            get { return m_bIsVirtualCommand; }
            set { m_bIsVirtualCommand = value; }
        }

        public static ushort calcCRC(byte[] a_nData, int a_nCount)
        {
            ushort nCRC = 0xFFFF;
            for (int i = 0; i < a_nCount; i++)
            {
                nCRC ^= (ushort)(a_nData[i] << 8);
                for (int nBit = 0; nBit < 8; nBit++)
                {
                    nCRC = (nCRC & 0x8000) != 0 ? (ushort)((nCRC << 1) ^ 0x1021) : (ushort)(nCRC << 1);
                }
            }
            return nCRC;
        }

        /// <summary>
        /// Writes the CRC of the frame into its last two bytes.
        /// </summary>
        public static void setCRC(byte[] a_nFrame)
        {
            ushort nCRC = calcCRC(a_nFrame, a_nFrame.Length - 2);
            a_nFrame[a_nFrame.Length - 2] = (byte)(nCRC >> 8);
            a_nFrame[a_nFrame.Length - 1] = (byte)nCRC;
        }

        /// <summary>
        /// True when the last two bytes of the frame hold the CRC of the bytes before them.
        /// </summary>
        public static bool checkCRC(byte[] a_nFrame)
        {
            if (a_nFrame == null || a_nFrame.Length < 3)
            {
                return false;
            }
            ushort nCRC = calcCRC(a_nFrame, a_nFrame.Length - 2);
            return a_nFrame[a_nFrame.Length - 2] == (byte)(nCRC >> 8) && a_nFrame[a_nFrame.Length - 1] == (byte)nCRC;
        }

        /// <summary>
        /// Builds the frame of the command bytes followed by a_nData.
        /// </summary>
        protected byte[] buildFrame(UInt16 a_nDeviceType, int a_nSerialNumber, byte[] a_nData)
        {
            int nPayload = Math.Max(m_nCommand.Length - 2, 0) + a_nData.Length;
            byte[] nFrame = new byte[FRAME_OVERHEAD + nPayload];
            if (nFrame.Length - 7 > 255)
            {
                throw new Exception("SSP frame too long: " + nFrame.Length + " bytes.");
            }
            nFrame[0] = (byte)(a_nDeviceType >> 8);
            nFrame[1] = (byte)a_nDeviceType;
            nFrame[2] = (byte)(a_nSerialNumber >> 24);
            nFrame[3] = (byte)(a_nSerialNumber >> 16);
            nFrame[4] = (byte)(a_nSerialNumber >> 8);
            nFrame[5] = (byte)a_nSerialNumber;
            nFrame[6] = (byte)(nFrame.Length - 7);
            nFrame[7] = m_nCommand.Length > 0 ? m_nCommand[0] : (byte)0;
            nFrame[8] = m_nCommand.Length > 1 ? m_nCommand[1] : (byte)0;
            int nPos = 9;
            for (int i = 2; i < m_nCommand.Length; i++)
            {
                nFrame[nPos++] = m_nCommand[i];
            }
            Array.Copy(a_nData, 0, nFrame, nPos, a_nData.Length);
            setCRC(nFrame);
            return nFrame;
        }

        /// <summary>
        /// Hex bytes, with or without blanks: "D7 00" or "D700".
        /// </summary>
        protected static byte[] parseHex(string a_strHex)
        {
            string strHex = a_strHex.Replace(" ", "");
            byte[] nBytes = new byte[strHex.Length / 2];
            for (int i = 0; i < nBytes.Length; i++)
            {
                nBytes[i] = byte.Parse(strHex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return nBytes;
        }

        protected static string getItem(CTurboDataTable a_table, string a_strColumn, int a_nRow)
        {
            if (!a_table.containsColumn(a_strColumn))
            {
                return null;
            }
            string strValue = a_table.getItem(a_strColumn, a_nRow);
            return string.IsNullOrEmpty(strValue) ? null : strValue;
        }

        protected void parseCommand(CTurboDataTable a_table, int a_nRow, string a_strCommandColumn, string a_strVirtualColumn)
        {
            string strCommand = getItem(a_table, a_strCommandColumn, a_nRow);
            m_nCommand = strCommand == null ? new byte[0] : parseHex(strCommand);
            m_bIsVirtualCommand = getItem(a_table, a_strVirtualColumn, a_nRow) == "1";
        }

        protected void loadCommand(BinaryReader a_binaryReader)
        {
            m_nCommand = a_binaryReader.ReadBytes(a_binaryReader.ReadInt32());
            m_bIsVirtualCommand = a_binaryReader.ReadBoolean();
        }
    }
}
