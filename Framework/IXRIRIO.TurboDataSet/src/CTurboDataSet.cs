using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace IXRIRIO.TurboDataSet
{
    /// <summary>
    /// A set of named tables of named string columns, kept in an XML file:
    /// <code>
    /// &lt;TurboDataSet&gt;
    ///   &lt;Table Name="_Settings"&gt;
    ///     &lt;Column Name="ID" /&gt;
    ///     &lt;Column Name="Value" /&gt;
    ///     &lt;Row&gt;&lt;Item&gt;family&lt;/Item&gt;&lt;Item&gt;Trovis&lt;/Item&gt;&lt;/Row&gt;
    ///   &lt;/Table&gt;
    /// &lt;/TurboDataSet&gt;
    /// </code>
    /// The items of a row follow the column order; items missing at the end of a row are empty.
    /// </summary>
    public class CTurboDataSet
    {
        private const string ELEMENT_DATASET = "TurboDataSet";
        private const string ELEMENT_TABLE = "Table";
        private const string ELEMENT_COLUMN = "Column";
        private const string ELEMENT_ROW = "Row";
        private const string ELEMENT_ITEM = "Item";
        private const string ATTRIBUTE_NAME = "Name";

        private readonly List<CTurboDataTable> m_tables = new List<CTurboDataTable>();

        public CTurboDataSet()
        {
        }

        /// <summary>
        /// A set with a name, kept as the attribute Name of the file's root.
        /// </summary>
        public CTurboDataSet(string a_strName)
        {
            name = a_strName;
        }

        public string name { get; private set; } = string.Empty;

        /// <summary>
        /// The tables of the set in the order they were read or added.
        /// </summary>
        public IEnumerable<CTurboDataTable> tables
        {
            get { return m_tables.AsReadOnly(); }
        }

        /// <summary>
        /// The table of that name, or null if the set holds none.
        /// </summary>
        public CTurboDataTable getTable(string a_strName)
        {
            return m_tables.FirstOrDefault(t => t.name == a_strName);
        }

        /// <summary>
        /// Adds a table; a table of the same name already in the set is replaced.
        /// </summary>
        public void addTable(CTurboDataTable a_table)
        {
            if (a_table == null)
            {
                throw new ArgumentNullException(nameof(a_table));
            }
            int nIndex = m_tables.FindIndex(t => t.name == a_table.name);
            if (nIndex >= 0)
            {
                m_tables[nIndex] = a_table;
            }
            else
            {
                m_tables.Add(a_table);
            }
        }

        public int tableCount
        {
            get { return m_tables.Count; }
        }

        /// <summary>
        /// A new set with the tables of the file.
        /// </summary>
        public static CTurboDataSet createFromFile(string a_strFileName)
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(a_strFileName);
            return ds;
        }

        /// <summary>
        /// Replaces the tables of this set by those of the file.
        /// </summary>
        public void readXml(string a_strFileName)
        {
            readXml(a_strFileName, false);
        }

        /// <summary>
        /// Reads the tables of the file: with a_bMerge they are added to the set (a table of the
        /// same name is replaced), else they replace the tables of the set.
        /// </summary>
        public void readXml(string a_strFileName, bool a_bMerge)
        {
            readDocument(XDocument.Load(a_strFileName, LoadOptions.PreserveWhitespace), a_strFileName, a_bMerge);
        }

        /// <summary>
        /// Replaces the tables of this set by those of the stream.
        /// </summary>
        public void readXml(Stream a_stream)
        {
            readDocument(XDocument.Load(a_stream, LoadOptions.PreserveWhitespace), "the stream", false);
        }

        private void readDocument(XDocument a_doc, string a_strFileName, bool a_bMerge)
        {
            XElement root = a_doc.Root;
            if (root == null || root.Name.LocalName != ELEMENT_DATASET)
            {
                throw new InvalidDataException("'" + a_strFileName + "' is no " + ELEMENT_DATASET + " file.");
            }

            List<CTurboDataTable> tables = new List<CTurboDataTable>();
            foreach (XElement tableElement in root.Elements(ELEMENT_TABLE))
            {
                CTurboDataTable table = new CTurboDataTable((string)tableElement.Attribute(ATTRIBUTE_NAME) ?? string.Empty);
                foreach (XElement columnElement in tableElement.Elements(ELEMENT_COLUMN))
                {
                    table.addColumn((string)columnElement.Attribute(ATTRIBUTE_NAME) ?? string.Empty);
                }
                foreach (XElement rowElement in tableElement.Elements(ELEMENT_ROW))
                {
                    List<string> cells = rowElement.Elements(ELEMENT_ITEM).Select(e => e.Value).ToList();
                    if (cells.Count > table.columnCount)
                    {
                        throw new InvalidDataException("A row of table '" + table.name + "' in '" + a_strFileName + "' has more items than the table has columns.");
                    }
                    table.addRow(cells);
                }
                tables.RemoveAll(t => t.name == table.name);
                tables.Add(table);
            }

            if (!a_bMerge)
            {
                name = (string)root.Attribute(ATTRIBUTE_NAME) ?? string.Empty;
                m_tables.Clear();
            }
            foreach (CTurboDataTable table in tables)
            {
                addTable(table);
            }
        }

        /// <summary>
        /// Writes all tables of this set to the file (UTF-8), replacing it.
        /// </summary>
        public void saveXml(string a_strFileName)
        {
            using (XmlWriter writer = XmlWriter.Create(a_strFileName, writerSettings))
            {
                new XDocument(createDocumentRoot()).Save(writer);
            }
        }

        /// <summary>
        /// Writes all tables of this set to the stream (UTF-8); the stream stays open.
        /// </summary>
        public void saveXml(Stream a_stream)
        {
            using (XmlWriter writer = XmlWriter.Create(a_stream, writerSettings))
            {
                new XDocument(createDocumentRoot()).Save(writer);
            }
        }

        private static XmlWriterSettings writerSettings
        {
            get { return new XmlWriterSettings() { Indent = true, Encoding = new UTF8Encoding(false), CloseOutput = false }; }
        }

        private XElement createDocumentRoot()
        {
            XElement root = new XElement(ELEMENT_DATASET);
            if (name.Length > 0)
            {
                root.Add(new XAttribute(ATTRIBUTE_NAME, name));
            }
            foreach (CTurboDataTable table in m_tables)
            {
                XElement tableElement = new XElement(ELEMENT_TABLE, new XAttribute(ATTRIBUTE_NAME, table.name));
                foreach (string strColumn in table.columns)
                {
                    tableElement.Add(new XElement(ELEMENT_COLUMN, new XAttribute(ATTRIBUTE_NAME, strColumn)));
                }
                for (int nRow = 0; nRow < table.rowCount; nRow++)
                {
                    XElement rowElement = new XElement(ELEMENT_ROW);
                    for (int nColumn = 0; nColumn < table.columnCount; nColumn++)
                    {
                        rowElement.Add(new XElement(ELEMENT_ITEM, table.getItem(nColumn, nRow)));
                    }
                    tableElement.Add(rowElement);
                }
                root.Add(tableElement);
            }
            return root;
        }
    }
}
