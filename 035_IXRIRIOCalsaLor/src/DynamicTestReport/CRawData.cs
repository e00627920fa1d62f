using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    /// <summary>
    /// The values of one record of a report (or of the configuration): one value for each data
    /// descriptor, held in the parameter at the descriptor's parameter ID plus the record's index.
    /// The device sends a record as hex text, the values of the enabled descriptors one after the
    /// other.
    /// </summary>
    public abstract class CRawData
    {
        /// <summary>The flags a report carries besides its values.</summary>
        public enum enumReportFlags
        {
            FLAG_REPORT_VALID,
            FLAG_REPORT_WRITE_PROTECTED,
            FLAG_REPORT_REFERENCE
        }

        protected readonly CDataDescriptor[] m_descriptors;
        protected readonly IApplicationInfo m_appInfo;
        protected readonly int m_nRawDataIndex;

        protected CRawData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo, int a_nRawDataIndex)
        {
            m_descriptors = a_descriptors;
            m_appInfo = a_appInfo;
            m_nRawDataIndex = a_nRawDataIndex;
        }

        public int descriptorsCount
        {
            get { return m_descriptors.Length; }
        }

        /// <summary>The parameter that holds the value of the descriptor for this record.</summary>
        public IBaseParameter getParameter(int a_nDescriptor)
        {
            return m_appInfo.getDatabase().currentParameterTable.parameters[m_descriptors[a_nDescriptor].parameterStartID + m_nRawDataIndex];
        }

        /// <summary>The name of the value (its parameter's name in the current language).</summary>
        public string getLabel(int a_nDescriptor)
        {
            return getParameter(a_nDescriptor).name ?? "";
        }

        /// <summary>The value as the tree shows it.</summary>
        public string getFormatedProcessedValue(int a_nDescriptor)
        {
            return getParameter(a_nDescriptor).getProcessed();
        }

        /// <summary>The value as the device holds it.</summary>
        public int getRawIntValue(int a_nDescriptor)
        {
            return getParameter(a_nDescriptor).intValue;
        }

        public void setRawValue(int a_nDescriptor, string a_strRawValue, TParameterDataSource a_source)
        {
            getParameter(a_nDescriptor).setValueAndParameterSource(a_strRawValue, a_source);
        }

        /// <summary>
        /// Takes the record as the device sends it, on the GUI thread: the enabled descriptors'
        /// values in their order, each swapped from Intel byte order.
        /// </summary>
        public void setAllDataInvoked(string a_strData)
        {
            invoke(() => {
                int nOffset = 0;
                for (int i = 0; i < m_descriptors.Length; i++)
                {
                    if (!m_descriptors[i].enabled)
                    {
                        continue;
                    }
                    int nLength = m_descriptors[i].size * 2;
                    if (nOffset + nLength > a_strData.Length)
                    {
                        break;
                    }
                    setRawValue(i, m_descriptors[i].extractData(a_strData.Substring(nOffset, nLength)), TParameterDataSource.device);
                    nOffset += nLength;
                }
            });
        }

        /// <summary>Sets all values of the record to their defaults, on the GUI thread.</summary>
        public void clearAllDataInvoked()
        {
            invoke(() => {
                for (int i = 0; i < m_descriptors.Length; i++)
                {
                    getParameter(i).loadDefault();
                }
            });
        }

        private void invoke(Action a_action)
        {
            IApplicationControlManagerBase remote = m_appInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationControlManagerBase;
            if (remote?.invokeObject != null && remote.invokeObject.isInvokeRequired)
            {
                remote.invokeObject.invoke(a_action);
            }
            else
            {
                a_action();
            }
        }
    }
}
