/*
 * Loads an XML device database from disk and answers lookups against it with XPath. XMLOpenDB
 * parses the file at m_strPath\m_strDataBase into an XPathDocument and holds it through a
 * GCHandle, whose pointer doubles as the opened flag that every query checks first. Each query
 * builds a descendant:: path from its key, walks the children of the matching elements, and copies
 * values into a ref argument or a field. XMLGetTable must set m_strTable from m_strTopic before
 * XMLGetItemData can find items. XMLCloseDB frees the handle.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;


namespace IXRIRIO.Trovis5575_TV4
{
    public class XMLDBase
    {
        /// <summary>
        /// Zero while no document is loaded; in that state the query methods return false at once.
        /// </summary>
        private IntPtr m_XMLDocHandle;
        /// <summary>
        /// Keeps the parsed XPathDocument reachable; queries get it back through Target.
        /// </summary>
        GCHandle m_GCHandle;
        
        public String m_strPath = null;
        public String m_strDataBase = null;
        public String m_strError = null;
        public String m_strTopic = null;
        public bool m_bError = false;
        /// <summary>
        /// Element name of the item table. XMLGetTable fills it, and XMLGetItemData reads it to
        /// build its path.
        /// </summary>
        public String m_strTable = null;
        public String m_strLangauge = null;
        /// <summary>
        /// Placeholder counter shared between MFCFormatToDotNet and Replacer.
        /// </summary>
        public Int32 m_rxcnt;
        
        public XMLDBase()
        {
            m_XMLDocHandle = IntPtr.Zero;
        }

        
        public bool XMLOpenDB()
        {
            bool bRVal = true;
            
            try 
            {
                string strPath;
                string strDataBase;
                string strDBFullName;
                
                strDataBase = m_strDataBase;
                strPath = m_strPath;
                
                // Path and file name are joined with a backslash, e.g. "C:\Db" and "x.xml" become
                // "C:\Db\x.xml".
                strDBFullName = String.Format("{0}\\{1}",strPath,strDataBase);
                Trace.WriteLine(String.Format("Open DBase >> {0}\n", strDBFullName));

                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are parsed, but with no resolver, external files they reference are not
                // fetched.
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.XmlResolver = null;

                XPathDocument myXPathDoc;
                using (XmlReader reader = XmlReader.Create(strDBFullName, settings))
                {
                    myXPathDoc = new XPathDocument(reader);
                }
                // The pointer becomes nonzero only after the parse has succeeded, so IsOpened
                // turns true only for a loaded document.
                m_GCHandle = GCHandle.Alloc(myXPathDoc);
                m_XMLDocHandle = GCHandle.ToIntPtr(m_GCHandle);
            }
            catch (System.SystemException e)
            {
                // File and XML parse errors land here. The method returns false with the message
                // in m_strError and leaves the earlier handle as it was.
                m_strError =  e.Message;
                
                Trace.WriteLine(String.Format("Open DBase >> {0}\n", m_strError));
                bRVal = false;
            }
                
            return bRVal;
        }


        /// <summary>
        /// True between a successful XMLOpenDB and the next XMLCloseDB.
        /// </summary>
        public bool IsOpened()
        {
            return m_XMLDocHandle != IntPtr.Zero;
        }
        
        public bool XMLCloseDB()
        {
            // Returns false if nothing is open, so a second close does not free the handle again.
            if (m_XMLDocHandle == IntPtr.Zero)
                return false;
            
            m_GCHandle.Free();
            m_XMLDocHandle = IntPtr.Zero;

            return true;
        }
        
        /// <summary>
        /// Finds the Geraeteliste entry whose Topic equals m_strTopic and stores its Tabelle text
        /// in m_strTable. The argument's incoming value is never read. If several Tabelle children
        /// match, the last one in document order wins. If none match, m_strTable keeps its old
        /// value and the method still returns true.
        /// </summary>
        bool XMLGetTable(String strTable)
        {
            if (m_XMLDocHandle == IntPtr.Zero)
                return false;
            
            // m_strTopic is placed between double quotes, so a topic that itself contains a double
            // quote makes Compile throw an XPathException, which is caught below.
            String strExpression = String.Format("descendant::Geraeteliste[Topic = \"{0}\"]",m_strTopic);
            Trace.WriteLine(strExpression);

            try
            {
                // The document is fetched from the handle on each call, so queries can follow one
                // another without reopening.
                XPathDocument myXPathDoc = (XPathDocument)m_GCHandle.Target;
                XPathNavigator myXPathNav = myXPathDoc.CreateNavigator();
                myXPathNav.MoveToRoot();              
                
                XPathExpression expr = myXPathNav.Compile(strExpression);
                
                // A descendant:: path with a predicate compiles to a node set, so only that branch
                // reads data; the other branches just trace.
                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        myXPathNav.Evaluate(expr);
                        Trace.WriteLine("Number\n");
                        break;
                        
                    case XPathResultType.NodeSet:
                        Trace.WriteLine("\nNodeSet\n");

                        XPathNodeIterator iter = myXPathNav.Select(expr);
                        while (iter.MoveNext()) {
                            Trace.WriteLine("<" + iter.Current.Name + ">" + iter.Current.Value);

                            XPathNavigator myTable = iter.Current.Clone();
                            XPathNodeIterator iter2 = myTable.SelectChildren("Tabelle", "");
                            while(iter2.MoveNext())
                            {
                                Trace.WriteLine("<" + iter2.Current.Name + ">" + iter2.Current.Value);
                                
                                strTable = String.Format("{0}",iter2.Current.Value.ToString());
                                m_strTable = strTable;
                            }
                    
                        }
                        break;
                        
                    case XPathResultType.Boolean:
                        Trace.WriteLine("Boolean\n");
                    myXPathNav.Evaluate(expr);
                        break;
                        
                    case XPathResultType.String:
                        Trace.WriteLine("String\n");
                        Trace.WriteLine(String.Format("XMLGetGeraetVersion ={0}",myXPathNav.Evaluate(expr)));
                        break;
                        
                    default:
                        Trace.WriteLine("default\n"); 
                        // This plain Exception is not an XPathException, so it is not caught below
                        // and reaches the caller.
                        throw new Exception("Invalid XPathResultType");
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

        /// <summary>
        /// Fills dbEntry from the children of the m_strTable element whose SPP_ID equals nID;
        /// XMLGetTable must run first so that m_strTable names a real element. Fields without a
        /// matching child keep their previous values. With no match at all, the method returns true
        /// and dbEntry is unchanged.
        /// </summary>
        public bool XMLGetItemData(Int32 nID, ref DB_ENTRY dbEntry)
        {
            if (m_XMLDocHandle == IntPtr.Zero)
                return false;
            
            // nID 17 with table "T" gives descendant::T[SPP_ID = "17"].
            String strExpression = String.Format("descendant::{0}[SPP_ID = \"{1}\"]",m_strTable,nID);
            Trace.WriteLine(strExpression);

            try
            {
                XPathDocument myXPathDoc = (XPathDocument)m_GCHandle.Target;
                XPathNavigator myXPathNav = myXPathDoc.CreateNavigator();
                myXPathNav.MoveToRoot();              
                
                XPathExpression expr = myXPathNav.Compile(strExpression);
                
                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        myXPathNav.Evaluate(expr);
                        Trace.WriteLine("Number\n");
                        break;
                        
                    case XPathResultType.NodeSet:
                        Trace.WriteLine("\nNodeSet\n");

                        XPathNodeIterator iter = myXPathNav.Select(expr);
                        while (iter.MoveNext()) {
                            Trace.WriteLine("<" + iter.Current.Name + ">" + iter.Current.Value);

                            XPathNavigator myTable = iter.Current.Clone();
                            // An empty name and namespace select every child element, and the name
                            // checks below then sort them.
                            XPathNodeIterator iter2 = myTable.SelectChildren("", "");
                            while (iter2.MoveNext()) {
                                if(String.Compare(iter2.Current.Name, "Position") == 0)
                                {
                                    dbEntry.nPos = Convert.ToInt32(iter2.Current.Value);
                                }
                                else if(String.Compare(iter2.Current.Name, "Typ_SPP") == 0)
                                {
                                    dbEntry.strType = iter2.Current.Value;
                                }
                                else if(String.Compare(iter2.Current.Name, "Online-Read") == 0)
                                {
                                    // Convert.ToBoolean accepts "True" or "False" in any case.
                                    // Other text, such as "1", throws a FormatException, which
                                    // this method does not catch.
                                    dbEntry.bOnlineRead = Convert.ToBoolean(iter2.Current.Value);
                                }
                                else if(String.Compare(iter2.Current.Name, "Offline-Read") == 0)
                                {
                                    dbEntry.bOfflineRead = Convert.ToBoolean(iter2.Current.Value);
                                }
                                else if(String.Compare(iter2.Current.Name, "Online-Write") == 0)
                                {
                                    dbEntry.bOnlineWrite = Convert.ToBoolean(iter2.Current.Value);
                                }
                                else if(String.Compare(iter2.Current.Name, "Offline-Write") == 0)
                                {
                                    dbEntry.bOfflineWrite = Convert.ToBoolean(iter2.Current.Value);
                                }
                                else if(String.Compare(iter2.Current.Name, "Online-Reset") == 0)
                                {
                                    dbEntry.bOnlineReset = Convert.ToBoolean(iter2.Current.Value);
                                }   else
                                {
                                }
                                    
                                // Children with unknown names are skipped, apart from this trace.
                                Trace.WriteLine("<" + iter2.Current.Name + ">" + iter2.Current.Value);
                            }
                                
                            
                        }
                        
                        // The trace shows the field values after all matches were applied, so a
                        // later match overrides an earlier one.
                        String strTrace = String.Format("ID={0} Position={1} Type={2}",nID,dbEntry.nPos,dbEntry.strType);
                    
                        Trace.WriteLine(String.Format("XMLGetItemData {0}\n",strTrace));
                        break;
                        
                    case XPathResultType.Boolean:
                        Trace.WriteLine("Boolean\n");
                    myXPathNav.Evaluate(expr);
                        break;
                        
                    case XPathResultType.String:
                        Trace.WriteLine("String\n");
                        Trace.WriteLine(String.Format("XMLGetGeraetVersion ={0}",myXPathNav.Evaluate(expr)));
                        break;
                        
                    default:
                        Trace.WriteLine("default\n"); 
                        throw new Exception("Invalid XPathResultType");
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

        
        /// <summary>
        /// Looks up the _LANGUAGE entry with the given ID and returns its Name text in strXted,
        /// with its placeholders converted to .NET format. Unlike the other queries, it also shows
        /// an XPath error in a message box. With no match, strXted keeps its incoming value.
        /// </summary>
        public bool XMLGetTranslatedString(String strID, ref String strXted)
        {
            if (m_XMLDocHandle == IntPtr.Zero)
                return false;
            
            String strExpression = String.Format("descendant::_LANGUAGE[ID = \"{0}\"]",strID);
            Trace.WriteLine(strExpression);

            try
            {
                XPathDocument myXPathDoc = (XPathDocument)m_GCHandle.Target;
                XPathNavigator myXPathNav = myXPathDoc.CreateNavigator();
                myXPathNav.MoveToRoot();              
                
                XPathExpression expr = myXPathNav.Compile(strExpression);
                
                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        myXPathNav.Evaluate(expr);
                        Trace.WriteLine("Number\n");
                        break;
                        
                    case XPathResultType.NodeSet:
                        Trace.WriteLine("\nNodeSet\n");

                        XPathNodeIterator iter = myXPathNav.Select(expr);
                        while (iter.MoveNext()) {
                            XPathNavigator myTable = iter.Current.Clone();
                            XPathNodeIterator iter2 = myTable.SelectChildren("", "");
                            while (iter2.MoveNext()) {
                                if(String.Compare(iter2.Current.Name, "Name") == 0)
                                {
                                    strXted = String.Format("{0}",iter2.Current.Value);
                                    // Converting right after each read numbers the placeholders of
                                    // each string from {0}.
                                    MFCFormatToDotNet(ref strXted);
                                }   
                                else
                                {
                                }
                                    
                                Trace.WriteLine("<" + iter2.Current.Name + ">" + iter2.Current.Value);
                            }
                                
                            
                        }
                        break;
                        
                    case XPathResultType.Boolean:
                        Trace.WriteLine("Boolean\n");
                    myXPathNav.Evaluate(expr);
                        break;
                        
                    case XPathResultType.String:
                        Trace.WriteLine("String\n");
                        Trace.WriteLine(String.Format("XMLGetGeraetVersion ={0}",myXPathNav.Evaluate(expr)));
                        break;
                        
                    default:
                        Trace.WriteLine("default\n"); 
                        throw new Exception("Invalid XPathResultType");
                }
            }

            catch (XPathException e)
            {
                m_strError = e.ToString();
                m_bError = true;
                
                // The message box blocks until the user dismisses it; only then does the method
                // return false.
                MessageBox.Show(m_strError);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Rewrites printf-style placeholders (%d, %d with width digits, and %s) into numbered .NET
        /// placeholders in order of appearance. For example, "Value %d of %s" becomes "Value {0} of
        /// {1}", and "%3d" becomes "{0}" with its width dropped.
        /// </summary>
        public void MFCFormatToDotNet(ref String strIn)
        {
            Regex rgx = new Regex("(%(\\d)*d|%s)");
            // The counter is reset before Replace because Replacer numbers each match from it;
            // without the reset, numbering would continue from the previous string.
            m_rxcnt = 0;
            MatchEvaluator evaluator = new MatchEvaluator (Replacer);
            strIn = rgx.Replace (strIn,  evaluator);

        }

        /// <summary>
        /// Called once per regex match, left to right. It returns "{n}" with the current counter
        /// value and then increments the counter.
        /// </summary>
        public String Replacer (Match m)
        {
            String result = "";
                
            result = "{" + String.Format("{0}",m_rxcnt++) + "}";
            return result;
        }


        /// <summary>
        /// Reads the Value child of the IDS entry named GeraetID into nGID. With several Value
        /// children the last one wins; with none, nGID is unchanged.
        /// </summary>
        public bool XMLGetGeraetID(ref Int32 nGID)
        {
            if (m_XMLDocHandle == IntPtr.Zero)
                return false;
            
            String strExpression = String.Format("descendant::IDS[Name = \"{0}\"]","GeraetID");
            Trace.WriteLine(strExpression);

            try
            {
                XPathDocument myXPathDoc = (XPathDocument)m_GCHandle.Target;
                XPathNavigator myXPathNav = myXPathDoc.CreateNavigator();
                myXPathNav.MoveToRoot();              
                
                XPathExpression expr = myXPathNav.Compile(strExpression);
                
                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        myXPathNav.Evaluate(expr);
                        Trace.WriteLine("Number\n");
                        break;
                        
                    case XPathResultType.NodeSet:
                        Trace.WriteLine("\nNodeSet\n");

                        XPathNodeIterator iter = myXPathNav.Select(expr);
                        while (iter.MoveNext()) {
                            Trace.WriteLine("<" + iter.Current.Name + ">" + iter.Current.Value);

                            XPathNavigator myTable = iter.Current.Clone();
                            XPathNodeIterator iter2 = myTable.SelectChildren("Value", "");
                            while (iter2.MoveNext()) {
                                    
                                    Trace.WriteLine("<" + iter2.Current.Name + ">" + iter2.Current.Value);
                                    // Non-numeric text throws a FormatException here, and that
                                    // exception is not caught by the XPathException handler.
                                    nGID = Convert.ToInt32(iter2.Current.Value); 
                                
                            }
                                        
                        }
                        break;
                        
                    case XPathResultType.Boolean:
                        Trace.WriteLine("Boolean\n");
                    myXPathNav.Evaluate(expr);
                        break;
                        
                    case XPathResultType.String:
                        Trace.WriteLine("String\n");
                        Trace.WriteLine(String.Format("XMLGetGeraetVersion ={0}",myXPathNav.Evaluate(expr)));
                        break;
                        
                    default:
                        Trace.WriteLine("default\n"); 
                        throw new Exception("Invalid XPathResultType");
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

        /// <summary>
        /// Reads the VonVersion child of the Geraeteliste entry for strTopic into nVersion as a
        /// whole number. With no match, nVersion is unchanged and the method returns true.
        /// </summary>
        bool XMLGetGeraetVersion(String strTopic, ref Int32 nVersion)
        {
            if (m_XMLDocHandle == IntPtr.Zero)
                return false;
            
            String strExpression = String.Format("descendant::Geraeteliste[Topic = \"{0}\"]",strTopic);
            Trace.WriteLine(strExpression);

            try
            {
                XPathDocument myXPathDoc = (XPathDocument)m_GCHandle.Target;
                XPathNavigator myXPathNav = myXPathDoc.CreateNavigator();
                myXPathNav.MoveToRoot();              
                
                XPathExpression expr = myXPathNav.Compile(strExpression);
                
                switch (expr.ReturnType)
                {
                    case XPathResultType.Number:
                        myXPathNav.Evaluate(expr);
                        Trace.WriteLine("Number\n");
                        break;
                        
                    case XPathResultType.NodeSet:
                        Trace.WriteLine("\nNodeSet\n");

                        XPathNodeIterator iter = myXPathNav.Select(expr);
                        while (iter.MoveNext()) {
                            Trace.WriteLine("<" + iter.Current.Name + ">" + iter.Current.Value);

                            XPathNavigator myTable = iter.Current.Clone();
                            XPathNodeIterator iter2 = myTable.SelectChildren("VonVersion", "");
                            while (iter2.MoveNext()) {
                                    
                                    Trace.WriteLine("<" + iter2.Current.Name + ">" + iter2.Current.Value);
                                    // The text is parsed as a double and cast through Int64, which
                                    // drops any fractional part toward zero. Multiplying by 1.0
                                    // does not change the value.
                                    nVersion = (Int32)(Int64)(Convert.ToDouble(iter2.Current.Value) * (Double)1.0); 
                                
                            }
                                        
                        }
                        break;
                        
                    case XPathResultType.Boolean:
                        Trace.WriteLine("Boolean\n");
                    myXPathNav.Evaluate(expr);
                        break;
                        
                    case XPathResultType.String:
                        Trace.WriteLine("String\n");
                        Trace.WriteLine(String.Format("XMLGetGeraetVersion ={0}",myXPathNav.Evaluate(expr)));
                        break;
                        
                    default:
                        Trace.WriteLine("default\n"); 
                        throw new Exception("Invalid XPathResultType");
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
    }
}
