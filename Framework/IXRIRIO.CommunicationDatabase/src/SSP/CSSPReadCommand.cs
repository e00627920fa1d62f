using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase.SSP
{
    /// <summary>
    /// SSP read command. Columns: READ_COMMAND (hex bytes), READ_VIRTUAL ("1"), READ_INDEX
    /// (parameter IDs separated by ';' whose values are sent with the request, e.g. an array index).
    /// </summary>
    public class CSSPReadCommand : CSSPCommand, IReadWriteCommand<CSSPReadCommand, CSSPWriteCommand>
    {
        private List<CParameter<CSSPReadCommand, CSSPWriteCommand>> m_indexParameters = new List<CParameter<CSSPReadCommand, CSSPWriteCommand>>();

        public bool hasIndexParameters
        {
            get { return m_indexParameters.Count > 0; }
        }

        public List<CParameter<CSSPReadCommand, CSSPWriteCommand>> indexParameters
        {
            get { return m_indexParameters; }
        }

        /// <summary>
        /// Bytes of the request frame.
        /// </summary>
        public int size
        {
            get
            {
                int nSize = FRAME_OVERHEAD + Math.Max(command.Length - 2, 0);
                foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in m_indexParameters)
                {
                    // A variable sized index parameter (-1) counts as no bytes.
                    nSize += Math.Max(parameter.size, 0);
                }
                return nSize;
            }
        }

        /// <summary>
        /// The request frame; the index parameters' current values follow the command bytes.
        /// </summary>
        public byte[] getSSPCommand(UInt16 a_nDeviceType, int a_nSerialNumber)
        {
            MemoryStream data = new MemoryStream();
            // Index values go in READ_INDEX order. A numeric index parameter without a value makes
            // getBytesFromValue throw.
            foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in m_indexParameters)
            {
                byte[] nBytes = parameter.getBytesFromValue();
                data.Write(nBytes, 0, nBytes.Length);
            }
            return buildFrame(a_nDeviceType, a_nSerialNumber, data.ToArray());
        }

        public void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict)
        {
            parseCommand(a_CommandTable, a_nRow, "READ_COMMAND", "READ_VIRTUAL");
            string strIndex = getItem(a_CommandTable, "READ_INDEX", a_nRow);
            if (strIndex != null)
            {
                // Empty entries are skipped and IDs trimmed: "A; B;;" gives A and B.
                foreach (string strID in strIndex.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // An ID that is not in the dictionary throws KeyNotFoundException.
                    m_indexParameters.Add(a_parameterDict[strID.Trim()]);
                }
            }
        }

        public void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>> a_parameterDict)
        {
            loadCommand(a_binaryReader);
            // After the command: an Int32 count, then that many IDs as BinaryReader strings. The
            // writer has to keep this order.
            int nCount = a_binaryReader.ReadInt32();
            for (int i = 0; i < nCount; i++)
            {
                m_indexParameters.Add(a_parameterDict[a_binaryReader.ReadString()]);
            }
        }
    }
}
