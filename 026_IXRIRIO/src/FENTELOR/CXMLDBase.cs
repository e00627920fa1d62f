using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.FENTELOR
{
    /// <summary>
    /// The XML database that maps SPP ids to controller registers. The list "Geraeteliste" names for
    /// each topic (e.g. "5578_2_250") the table that holds its records; a record gives its
    /// "SPP_ID", "Position", "Typ_SPP" and the "Online-Read", "Offline-Read", "Online-Write",
    /// "Offline-Write" and "Online-Reset" rights.
    /// </summary>
    public class CXMLDBase
    {
        private XPathDocument m_doc;

        public string m_strPath;
        public string m_strDataBase;
        public string m_strTopic;
        public string m_strTable;
        public string m_strError;

        public CXMLDBase()
        {
            m_doc = null;
        }

        /// <summary>
        /// Loads m_strDataBase from the directory m_strPath; on failure the reason is kept in
        /// m_strError.
        /// </summary>
        public bool XMLOpenDB()
        {
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(Path.Combine(m_strPath, m_strDataBase), settings))
                {
                    m_doc = new XPathDocument(reader);
                }
            }
            catch (SystemException ex)
            {
                m_strError = ex.Message;
                m_doc = null;
                return false;
            }
            return true;
        }

        public bool IsOpened()
        {
            return m_doc != null;
        }

        public bool XMLCloseDB()
        {
            if (m_doc == null)
            {
                return false;
            }
            m_doc = null;
            return true;
        }

        /// <summary>
        /// The table of the entry of "Geraeteliste" whose "Topic" is m_strTopic; empty when there
        /// is none.
        /// </summary>
        public bool XMLGetTable(out string strTable)
        {
            strTable = string.Empty;
            if (m_doc == null)
            {
                return false;
            }
            try
            {
                XPathNodeIterator iter = m_doc.CreateNavigator().Select(
                    string.Format("descendant::Geraeteliste[Topic = \"{0}\"]/Tabelle", m_strTopic));
                while (iter.MoveNext())
                {
                    strTable = iter.Current.Value;
                }
            }
            catch (XPathException e)
            {
                m_strError = e.ToString();
                return false;
            }
            return strTable.Length > 0;
        }

        /// <summary>
        /// Fills dbEntry from the record of table m_strTable whose "SPP_ID" is nID; false when the
        /// database is closed or has no such record.
        /// </summary>
        public bool XMLGetItemData(int nID, ref DB_ENTRY dbEntry)
        {
            if (m_doc == null)
            {
                return false;
            }
            bool bFound = false;
            try
            {
                XPathNodeIterator iter = m_doc.CreateNavigator().Select(
                    string.Format("descendant::{0}[SPP_ID = \"{1}\"]", m_strTable, nID));
                while (iter.MoveNext())
                {
                    bFound = true;
                    XPathNodeIterator childIter = iter.Current.SelectChildren(XPathNodeType.Element);
                    while (childIter.MoveNext())
                    {
                        string strValue = childIter.Current.Value;
                        switch (childIter.Current.Name)
                        {
                            case "SPP_ID":
                                dbEntry.strSPP_ID = strValue;
                                break;
                            case "Position":
                                dbEntry.nPos = Convert.ToInt32(strValue);
                                break;
                            case "Typ_SPP":
                                dbEntry.strType = strValue;
                                break;
                            case "Online-Read":
                                dbEntry.bOnlineRead = Convert.ToBoolean(strValue);
                                break;
                            case "Offline-Read":
                                dbEntry.bOfflineRead = Convert.ToBoolean(strValue);
                                break;
                            case "Online-Write":
                                dbEntry.bOnlineWrite = Convert.ToBoolean(strValue);
                                break;
                            case "Offline-Write":
                                dbEntry.bOfflineWrite = Convert.ToBoolean(strValue);
                                break;
                            case "Online-Reset":
                                dbEntry.bOnlineReset = Convert.ToBoolean(strValue);
                                break;
                        }
                    }
                }
            }
            catch (XPathException e)
            {
                m_strError = e.ToString();
                return false;
            }
            return bFound;
        }
    }
}
