using System;
using System.Linq;
//----------------------------------------------------------------
// using statements
//
//
using System.IO;                // using for IO routines like directory check
using System.Windows;           // MessageBox Text
using System.Xml;               // Everything to do with XML.
using System.Xml.XPath;         // For XPath navigator.
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using IXRIRIO.SdcMemoryModuleKT;
namespace IXRIRIO.Trovis5576_TV4
{
    //==============================================================================================
    // XMLDBase
    //
    // Initializes the XML databases for file access.
    //
    //==============================================================================================
    public class XMLDBase
    {
        /// <summary>
        /// Zero means no document is loaded. It is non-zero only between a successful XMLOpenDB and
        /// the next XMLCloseDB, and every query returns false while it is zero.
        /// </summary>
        private IntPtr m_XMLDocHandle;

        /// <summary>
        /// Keeps the parsed XPathDocument reachable; the queries get it back through Target. It is
        /// only valid while m_XMLDocHandle is non-zero.
        /// </summary>
        private GCHandle m_GCHandle;

        public XMLDBase()
        {
            // A new object starts closed, so queries return false until XMLOpenDB succeeds.
            m_XMLDocHandle = (IntPtr)0;
        }


        // XML functions

        //===============================================================================
        // XMLOpenDB
        //
        // Input    : No parameters.
        // Output   : true if the database file was loaded, otherwise false.  The error
        //            text is stored in m_strError.
        //          
        // Remarks  : Loads the database file m_strDataBase from the directory m_strPath
        //            and keeps a handle to the document for later queries.
        //===============================================================================
        public bool XMLOpenDB()
        {
            bool ok = true;
            try
            {
                // Both m_strPath and m_strDataBase must be set first. They are joined with a
                // backslash, e.g. path "D:\Daten" and database "de.xml" give "D:\Daten\de.xml".
                string strFilePath = String.Format("{0}\\{1}", m_strPath, m_strDataBase);


                // Document handle is stored internally
                XmlReaderSettings settings = new XmlReaderSettings();
                // Parsing lets documents that contain a DOCTYPE load instead of being rejected.
                // With XmlResolver null, no external DTD or entity is fetched, so only
                // declarations inside the file take effect.
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.XmlResolver = null;
                XPathDocument doc;
                // The reader is disposed once the document is built. XPathDocument holds the whole
                // content in memory, so the file is not kept open.
                using (XmlReader reader = XmlReader.Create(strFilePath, settings))
                {
                    doc = new XPathDocument(reader);
                }

                // The document is kept only through this handle. The IntPtr form is what IsOpened
                // and the queries test.
                m_GCHandle = GCHandle.Alloc(doc);
                m_XMLDocHandle = GCHandle.ToIntPtr(m_GCHandle);
            }
            catch (SystemException ex)
            {
                // XmlException and IOException both derive from SystemException, so a missing file
                // and malformed XML both end here. Only m_strError is set; m_bError is left as it
                // was.
                string strError = ex.Message;
                m_strError = strError;
                ok = false;
            }

            return ok;
        }

        //===============================================================================
        // IsOpened  [instance method]
        //
        // Description  :   Checks whether the database is opened or not by verifying 
        //                  XML document handle is the same as the nullpointer handle.
        // Input        :   No parameters
        // Output       :   bool - whether or not the XML database is open.
        //===============================================================================
        public bool IsOpened()
        {
            return (m_XMLDocHandle != (IntPtr)0);
        }

        //=======================================================
        //
        //  XMLCloseDB   [PUBLIC]
        //
        //=======================================================

        public bool XMLCloseDB()
        {
            // Closing when nothing is open returns false without touching m_GCHandle, because
            // freeing an unallocated GCHandle throws InvalidOperationException.
            if (m_XMLDocHandle == (IntPtr)0)
            {
                return false;
            }

            // Free comes before zeroing the IntPtr. After this, Target can no longer be used, and
            // the zero handle is what keeps the queries away from it.
            m_GCHandle.Free();

            m_XMLDocHandle = (IntPtr)0;

            return true;
        }

        // Fetch routines.


        //===================================================================
        //
        // XMLGetTable  [PRIVATE]
        //
        // This query finds the main XML table name that is linked to the current
        // XMLTopic that has been set in the tranlsation database the function is
        // operating on. It uses the m_strTopic variable to control the found
        // node.
        //===================================================================

        bool XMLGetTable(string strTable)
        {
            if (m_XMLDocHandle == (IntPtr)0)
            {
                return false;
            }

            // XML property.
            string sXMLQuery;
            // Selects Geraeteliste elements whose Topic child text equals m_strTopic.
            sXMLQuery = string.Format("descendant::Geraeteliste[Topic = \"{0}\"]", m_strTopic);

            try
            {
                // Get handle to main document node for XPath querying.
                XPathDocument doc = (XPathDocument)(m_GCHandle.Target);

                // Create navigator 
                XPathNavigator nav = doc.CreateNavigator();

                // go to root of document, and evaluate query
                nav.MoveToRoot();
                XPathExpression expr = nav.Compile(sXMLQuery);

                // For a descendant:: location path Compile reports NodeSet, so that branch is the
                // one that reads data for this query.
                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        {
                            nav.Evaluate(expr);
                            break;
                        }

                    case XPathResultType.NodeSet:
                        {
                            XPathNodeIterator Iter = nav.Select(expr);
                            while (Iter.MoveNext())
                            {
                                XPathNavigator nav2 = Iter.Current.Clone();

                                //move to children nodes and obtain values.
                                XPathNodeIterator childIter = nav2.SelectChildren("Tabelle", "");
                                while (childIter.MoveNext())
                                {
                                    // When several Tabelle children or several matching entries
                                    // exist, the last one read wins.
                                    strTable = string.Format("{0}", childIter.Current.Value.ToString());
                                    m_strTable = strTable;
                                }
                            }
                            break;
                        }

                    case XPathResultType.Boolean:
                        {
                            nav.Evaluate(expr);
                            break;
                        }

                    case XPathResultType.String:
                        {

                            break;
                        }

                    default:
                        // A plain Exception is not caught by the XPathException handler below, so
                        // it reaches the caller.
                        throw (new Exception("Invalid XPathResultType"));

                }
            }
            catch (XPathException e)
            {
                // An invalid expression, for example from a topic or table name that breaks the
                // XPath syntax, is recorded here with its full text, and the call returns false.
                m_strError = e.ToString();
                m_bError = true;
                return false;

            }

            return true;
        }

        //===================================================================
        //
        // XMLGetItemData [PUBLIC]
        //
        // This query finds information about a record in a translation database.
        // It keys itself to the current table name that is part of the local 
        // database object. It returns the record position in the table, the
        // type of the record and its read/write/reset access rights.
        //
        // Inputs:
        //          ID - integer that is the unique identifier of the record.
        // Outputs:
        //          DB_ENTRY object that will be filled with the information held
        //          in the translation database.
        //===================================================================

        public bool XMLGetItemData(int nID, ref DB_ENTRY dbEntry)
        {
            if (m_XMLDocHandle == (IntPtr)0)
            {
                return false;
            }

            // XML property.
            string sXMLQuery;

            // m_strTable is used as an element name, so it must be a valid XML name, or Compile
            // throws XPathException. nID is compared as text with SPP_ID, so 5 matches "5" but not
            // "05".
            sXMLQuery = string.Format("descendant::{0}[SPP_ID = \"{1}\"]", m_strTable, nID);
            try
            {
                // Get handle to main document node for XPath querying.
                XPathDocument doc = (XPathDocument)(m_GCHandle.Target);

                // Create navigator 
                XPathNavigator nav = doc.CreateNavigator();

                // go to root of document, and evaluate query
                nav.MoveToRoot();
                XPathExpression expr = nav.Compile(sXMLQuery);

                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        {
                            nav.Evaluate(expr);
                            break;
                        }

                    case XPathResultType.NodeSet:
                        {
                            XPathNodeIterator Iter = nav.Select(expr);
                            // Several records with the same SPP_ID are read in document order, so
                            // later ones overwrite fields set by earlier ones.
                            while (Iter.MoveNext())
                            {
                                XPathNavigator nav2 = Iter.Current.Clone();
                                //move to children nodes and obtain values.

                                XPathNodeIterator childIter = nav2.SelectChildren("", "");
                                while (childIter.MoveNext())
                                {
                                    // Child names are compared case-sensitively. Unknown children
                                    // are ignored, and a field with no matching child keeps the
                                    // value dbEntry already held.
                                    if (string.Compare(childIter.Current.Name, "Position") == 0)
                                    {
                                        // Non-numeric text throws FormatException. Only
                                        // XPathException is caught here, so it reaches the caller.
                                        dbEntry.nPos = Convert.ToInt32(childIter.Current.Value);
                                    }
                                    else if (string.Compare(childIter.Current.Name, "Typ_SPP") == 0)
                                    {
                                        dbEntry.strType = childIter.Current.Value;
                                    }
                                    else if (string.Compare(childIter.Current.Name, "Online-Read") == 0)
                                    {
                                        // Convert.ToBoolean accepts only "True" or "False" (any
                                        // case, surrounding spaces allowed). "1" or "0" throws
                                        // FormatException, which is not caught here.
                                        dbEntry.bOnlineRead = Convert.ToBoolean(childIter.Current.Value);
                                    }
                                    else if (string.Compare(childIter.Current.Name, "Offline-Read") == 0)
                                    {
                                        dbEntry.bOfflineRead = Convert.ToBoolean(childIter.Current.Value);
                                    }
                                    else if (string.Compare(childIter.Current.Name, "Online-Write") == 0)
                                    {
                                        dbEntry.bOnlineWrite = Convert.ToBoolean(childIter.Current.Value);
                                    }
                                    else if (string.Compare(childIter.Current.Name, "Offline-Write") == 0)
                                    {
                                        dbEntry.bOfflineWrite = Convert.ToBoolean(childIter.Current.Value);
                                    }
                                    else if (string.Compare(childIter.Current.Name, "Online-Reset") == 0)
                                    {
                                        dbEntry.bOnlineReset = Convert.ToBoolean(childIter.Current.Value);
                                    }
                                }
                            }
                            break;
                        }

                    case XPathResultType.Boolean:
                        {
                            nav.Evaluate(expr);
                            break;
                        }

                    case XPathResultType.String:
                        {

                            break;
                        }

                    default:
                        throw (new Exception("Invalid XPathResultType"));

                }
            }
            catch (XPathException e)
            {
                m_strError = e.ToString();
                m_bError = true;
                return false;
            }

            return true;
        }

        //================================================================================
        //
        //  XMLGetTranslatedString
        //
        //  strID is the ID=<N> variable to find.
        //  strXted is the receiving string.
        //  Printf-style parameters such as %d and %s are replaced by .NET
        //  placeholders {0}, {1}, ...
        //================================================================================
        public bool XMLGetTranslatedString(string strID, ref string strXted)
        {

            if (m_XMLDocHandle == (IntPtr)0)
            {
                return false;
            }

           
            // Selects _LANGUAGE elements whose ID child equals strID. strID is placed inside
            // double quotes, so an ID containing a double quote makes Compile fail and ends in the
            // catch below.
            string sXMLQuery;


             // xpath query format
            sXMLQuery = string.Format("descendant::_LANGUAGE[ID = \"{0}\"]", strID);

            try
            {
                //get handle to main document node for XPath querying
                XPathDocument doc = (XPathDocument)m_GCHandle.Target;

                // Create navigator 
                XPathNavigator nav = doc.CreateNavigator();

                // go to root of document, and evaluate query
                nav.MoveToRoot();
                XPathExpression expr = nav.Compile(sXMLQuery);

                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        {
                            nav.Evaluate(expr);
                            break;
                        }

                    case XPathResultType.NodeSet:
                        {
                            XPathNodeIterator Iter = nav.Select(expr);
                            while (Iter.MoveNext())
                            {
                                XPathNavigator nav2 = Iter.Current.Clone();
                                //move to children nodes and obtain values.

                                XPathNodeIterator childIter = nav2.SelectChildren("", "");
                                while (childIter.MoveNext())
                                {
                                    if (string.Compare(childIter.Current.Name, "Name") == 0)
                                    {
                                        // Each Name child overwrites strXted and is converted at
                                        // once. If no record or no Name child matches, strXted
                                        // keeps its input value and the method still returns true.
                                        strXted = string.Format("{0}", childIter.Current.Value);
                                        MFCFormatToDotNet(ref strXted);

                                    }
                                }
                            }
                            break;
                        }

                    case XPathResultType.Boolean:
                        {
                            nav.Evaluate(expr);
                            break;
                        }

                    case XPathResultType.String:
                        {

                            break;
                        }

                    default:
                        throw (new Exception("Invalid XPathResultType"));

                }
            }
            catch (XPathException e)
            {
                m_strError = e.ToString();
                m_bError = true;
                // Unlike the other queries, this one also shows the error text to the user before
                // returning false.
                MessageBox.Show(m_strError);
                return false;
            }



            return true;
        }


        
        //================================================================================
        //----
        //----   MFC: Format -- core function
        //----
        //----   Input    : string containing the MFC string formatter using
        //----              '%' characters.  Only "%d", "%<digits>d" and "%s"
        //----              are converted.
        //----
        //================================================================================


        public void MFCFormatToDotNet(ref string strIn)
        {

            // Note :  C# uses {} notation for arg ID's.
            // Every match gets the next argument number.

            // Find all "%d" and "%s" args.  building {0} {1} {2}  etc.
            System.Text.RegularExpressions.Regex redd = new System.Text.RegularExpressions.Regex("(%(\\d)*d|%s)");

            // Reset so each call numbers from {0} again. Example: "Wert %d von %5d: %s" becomes
            // "Wert {0} von {1}: {2}". Width digits are dropped, so %5d gives no padding, and
            // other specifiers such as %f or %x stay unchanged.
            m_rxcnt = 0; /* init index count used in the replacer. */
            System.Text.RegularExpressions.MatchEvaluator cb = new System.Text.RegularExpressions.MatchEvaluator(Replacer);
            strIn = redd.Replace(strIn, cb);

        }

        /// <summary>
        /// Shared through the instance between MFCFormatToDotNet and Replacer. Two conversions
        /// running at once on the same object would advance one counter.
        /// </summary>
        public int m_rxcnt;           // count of argument replacements.
        public string Replacer(System.Text.RegularExpressions.Match m)
        {
            string strRep = "";
            // Post-increment, so the first match becomes {0}, the second {1}, and so on.
            strRep = "{" + string.Format("{0}", m_rxcnt++) + "}";
            return strRep;
        }

        //================================================================================
        //
        //  GetGerdaetID
        //================================================================================
        public bool XMLGetGeraetID(ref int nGID)
        {
            if (m_XMLDocHandle == (IntPtr)0)
            {
                return false;
            }



            // XML property.
            string sXMLQuery;

            // xpath query format.
            sXMLQuery = string.Format("descendant::IDS[Name = \"{0}\"]", "GeraetID");

            try
            {
                // Get handle to main document node for XPath querying.
                XPathDocument doc = (XPathDocument)(m_GCHandle.Target);

                // Create navigator 
                XPathNavigator nav = doc.CreateNavigator();

                // go to root of document, and evaluate query
                nav.MoveToRoot();
                XPathExpression expr = nav.Compile(sXMLQuery);

                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        {
                            nav.Evaluate(expr);
                            break;
                        }

                    case XPathResultType.NodeSet:
                        {
                            XPathNodeIterator Iter = nav.Select(expr);
                            while (Iter.MoveNext())
                            {
                                XPathNavigator nav2 = Iter.Current.Clone();
                                //move to children nodes and obtain values.

                                XPathNodeIterator childIter = nav2.SelectChildren("Value", "");
                                while (childIter.MoveNext())
                                {
                                    // The last Value child read wins. Non-numeric text throws
                                    // FormatException, which is not caught here, and nGID is left
                                    // unchanged when nothing matches.
                                    nGID = Convert.ToInt32(childIter.Current.Value);
                                    // This query is a single line anyway.
                                }
                            }
                            break;
                        }

                    case XPathResultType.Boolean:
                        {
                            nav.Evaluate(expr);
                            break;
                        }

                    case XPathResultType.String:
                        {

                            break;
                        }

                    default:
                        throw (new Exception("Invalid XPathResultType"));

                }
            }
            catch (XPathException e)
            {
                m_strError = e.ToString();
                m_bError = true;
                return false;
            }



            return true;
        }

        //================================================================================
        //
        //  XMLGetGeraetVersion
        //================================================================================
        bool XMLGetGeraetVersion(string strTopic, ref int nVersion)
        {
            if (m_XMLDocHandle == (IntPtr)0)
            {
                return false;
            }


            // XML property.
            string sXMLQuery;

            // xpath query format.
            sXMLQuery = string.Format("descendant::Geraeteliste[Topic = \"{0}\"]", strTopic);

            try
            {
                // Get handle to main document node for XPath querying.
                XPathDocument doc = (XPathDocument)m_GCHandle.Target;

                // Create navigator 
                XPathNavigator nav = doc.CreateNavigator();

                // go to root of document, and evaluate query
                nav.MoveToRoot();
                XPathExpression expr = nav.Compile(sXMLQuery);

                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        {
                            nav.Evaluate(expr);
                            break;
                        }
                    case XPathResultType.NodeSet:
                        {
                            XPathNodeIterator Iter = nav.Select(expr);
                            while (Iter.MoveNext())
                            {
                                XPathNavigator nav2 = Iter.Current.Clone();
                                //move to children nodes and obtain values.

                                XPathNodeIterator childIter = nav2.SelectChildren("VonVersion", "");
                                while (childIter.MoveNext())
                                {
                                    nVersion = (int)(Convert.ToDouble(childIter.Current.Value) * 1.0);
                                    // This query is a single line anyway.
                                }
                            }
                            break;
                        }
                    case XPathResultType.Boolean:
                        {
                            nav.Evaluate(expr);
                            break;
                        }
                    case XPathResultType.String:
                        {

                            break;
                        }
                    default:
                        throw (new Exception("Invalid XPathResultType"));
                }
            }
            catch (XPathException e)
            {
                m_strError = e.ToString();
                m_bError = true;
                return false;
            }



            return true;
        }




        // Local helpers for XML queries
        public string m_strPath;       // Strored to construct the datbase file paths.
        /// <summary>
        /// File name only; XMLOpenDB joins it to m_strPath.
        /// </summary>
        public string m_strDataBase;
        public string m_strError;
        /// <summary>
        /// Read by XMLGetTable to pick the Geraeteliste entry.
        /// </summary>
        public string m_strTopic;
        /// <summary>
        /// Set to true by the queries on an XPath error and never reset in this class, so callers
        /// must clear it themselves.
        /// </summary>
        public bool m_bError;
        /// <summary>
        /// Element name of the record type that XMLGetItemData searches for.
        /// </summary>
        public string m_strTable;
        public string m_strLangauge;
    }

}
