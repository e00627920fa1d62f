using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase.SSP
{
    /// <summary>
    /// SSP write command. Columns: WRITE_COMMAND (hex bytes), WRITE_VIRTUAL ("1"),
    /// NO_WRITE_RESPONSE ("1" when the device does not answer).
    /// </summary>
    public class CSSPWriteCommand : CSSPCommand, IReadWriteCommand<CSSPReadCommand, CSSPWriteCommand>
    {
        private bool m_bNoWriteResponse;

        public bool noWriteResponse
        {
            get { return m_bNoWriteResponse; }
            set { m_bNoWriteResponse = value; }
        }

        /// <summary>
        /// Bytes of the frame without the struct data.
        /// </summary>
        public int size
        {
            get { return FRAME_OVERHEAD + Math.Max(command.Length - 2, 0); }
        }

        /// <summary>
        /// The frame that writes a_nData.
        /// </summary>
        public byte[] getSSPCommand(UInt16 a_nDeviceType, int a_nSerialNumber, byte[] a_nData)
        {
            return buildFrame(a_nDeviceType, a_nSerialNumber, a_nData);
        }

        public void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict)
        {
            parseCommand(a_CommandTable, a_nRow, "WRITE_COMMAND", "WRITE_VIRTUAL");
            m_bNoWriteResponse = getItem(a_CommandTable, "NO_WRITE_RESPONSE", a_nRow) == "1";
        }

        public void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict)
        {
            loadCommand(a_binaryReader);
            m_bNoWriteResponse = a_binaryReader.ReadBoolean();
        }
    }
}
