/*
 * Maps one histogram set onto consecutive database parameters and converts between device strings
 * and integer values. The parameter for interval i is at firstObjectParameterIndex + i, with the
 * object ID in the upper 16 bits and the first parameter ID in the lower 16 bits. For object 5 and
 * first ID 0x1000, interval 3 is 0x51003.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using System;
namespace IXRIRIO.CalsaLor.Histogram
{
    internal class CHistogramSet
    {
        private int m_nObjectID;
        public int firstObjectParameterIndex { get { return (m_nObjectID << 16) | m_nFirstParameterID; } }
        private UInt16 m_nFirstParameterID;
        private IBaseDatabase m_database;
        private int m_nIntervalCount;

        

        public CHistogramSet(int a_nObjectID, UInt16 a_nFirstParameterID, int a_nIntervalCount, IBaseDatabase a_database)
        {
            this.m_nIntervalCount = a_nIntervalCount;
            this.m_nObjectID = a_nObjectID;
            this.m_nFirstParameterID = a_nFirstParameterID;
            this.m_database = a_database;
        }

        /// <summary>
        /// Each interval takes twice the descriptor size in characters; with size 4 and 10
        /// intervals the string must be exactly 80 characters long. Otherwise it is ignored and
        /// nothing is written. Decoded values are stored with device as their source.
        /// </summary>
        public void setData(string a_strData, CDataDescriptorBase a_descriptor)
        {
            int nSignalNumberLength = a_descriptor.size * 2;
            if (a_strData.Length != m_nIntervalCount * nSignalNumberLength)
            {
                return;
            }
            int nCurrentPos = 0;
            for (int nCurrentValue = 0; nCurrentValue < m_nIntervalCount; nCurrentValue++)
            {
                string strData = a_strData.Substring(nCurrentPos, nSignalNumberLength);
                nCurrentPos += nSignalNumberLength;
                // it is hex data
                int nCurrentData = a_descriptor.extractInteger(strData, true);

                setData(nCurrentValue, nCurrentData, TParameterDataSource.device);

            }
        }

       

        /// <summary>
        /// Writes the value and the source into the interval's database parameter; only a file
        /// source clears the modified flag.
        /// </summary>
        public void setData(int a_nInterval, int a_nValue, TParameterDataSource a_source)
        {
            IBaseParameter parameter = m_database.currentParameterTable.parameters[this.firstObjectParameterIndex + a_nInterval];
            parameter.intValue=a_nValue;
            parameter.parameterSource = a_source;
            if (a_source == TParameterDataSource.file)
            {
                parameter.modifiedFlag = false; // prevent that file data is taken as new data from connected device
            }
        }

        /// <summary>
        /// Reads the value back from the same parameter slot that setData writes.
        /// </summary>
        public int getData(int a_nInterval)
        {
            return (m_database.currentParameterTable.parameters[this.firstObjectParameterIndex + a_nInterval]).intValue;
        }

        /// <summary>
        /// Sets every interval to 0 with file as the source, so cleared values are not flagged as
        /// modified.
        /// </summary>
        public void clear()
        {
            for (int npos = 0; npos < m_nIntervalCount; npos++)
            {
                setData(npos, 0, TParameterDataSource.file);
            }
        }
    }
}
