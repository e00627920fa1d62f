using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// The ordered parameters that make up the data of a command.
    /// </summary>
    public class CStruct<R, W>
        where R : class, IReadWriteCommand<R, W>, new()
        where W : class, IReadWriteCommand<R, W>, new()
    {
        private string m_strName;
        private List<CParameter<R, W>> m_parameters = new List<CParameter<R, W>>();

        public CStruct(string a_strName)
        {
            m_strName = a_strName;
        }

        public string name
        {
            get { return m_strName; }
        }

        public List<CParameter<R, W>> parameters
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// False when a parameter has no fixed size (a string that takes the rest of the data).
        /// </summary>
        public bool isFixedSize
        {
            get
            {
                foreach (CParameter<R, W> parameter in m_parameters)
                {
                    if (parameter.size < 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public CStructSize size
        {
            get
            {
                int nBytes = 0;
                foreach (CParameter<R, W> parameter in m_parameters)
                {
                    if (parameter.size > 0)
                    {
                        nBytes += parameter.size;
                    }
                }
                return new CStructSize(nBytes);
            }
        }

        public bool setParameterValuesFromByteArray(byte[] a_nData, int a_nOffset, int a_nLength)
        {
            return setParameterValuesFromByteArray(a_nData, a_nOffset, a_nLength, true);
        }

        /// <summary>
        /// Splits the data onto the parameters in order. A variable sized parameter takes what the
        /// fixed ones leave. With a_bExactSize the data must have exactly the struct's size,
        /// otherwise it may be longer. Returns false when the data doesn't fit.
        /// </summary>
        public bool setParameterValuesFromByteArray(byte[] a_nData, int a_nOffset, int a_nLength, bool a_bExactSize)
        {
            if (a_nLength < 0 || a_nOffset + a_nLength > a_nData.Length)
            {
                return false;
            }
            int nFixedBytes = size.totalBytes;
            if (a_nLength < nFixedBytes || (a_bExactSize && isFixedSize && a_nLength != nFixedBytes))
            {
                return false;
            }
            int nPos = a_nOffset;
            foreach (CParameter<R, W> parameter in m_parameters)
            {
                int nCount = parameter.size >= 0 ? parameter.size : a_nLength - nFixedBytes;
                if (!parameter.setValueFromBytes(a_nData, nPos, nCount))
                {
                    return false;
                }
                nPos += nCount;
            }
            return true;
        }

        public byte[] getByteArrayFromParameterValues()
        {
            MemoryStream stream = new MemoryStream();
            foreach (CParameter<R, W> parameter in m_parameters)
            {
                byte[] nBytes = parameter.getBytesFromValue();
                stream.Write(nBytes, 0, nBytes.Length);
            }
            return stream.ToArray();
        }
    }
}
