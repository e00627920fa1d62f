using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TroFileManager
{
    /// <summary>
    /// A parameter file: the current parameter values of a module with header and customer data,
    /// kept as TurboDataSet file with the tables "_Header" and "_Project" (ID, Value),
    /// "_Parameters" (ID, Value, Processed, Type) and "_AdditionalFiles" (FileName, Data in
    /// base64). Screen modules add tables of their own to <see cref="dataSet"/>.
    /// </summary>
    public class CTroFile : ITroFile
    {
        private const string TABLE_HEADER = "_Header";
        private const string TABLE_PROJECT = "_Project";
        private const string TABLE_PARAMETERS = "_Parameters";
        private const string TABLE_ADDITIONAL_FILES = "_AdditionalFiles";

        public CTroFile()
            : this(new CTroProjectData(), new CTroHeaderData(), new CTroParameterData())
        {
        }

        public CTroFile(CTroProjectData a_projectData, CTroHeaderData a_headerData, CTroParameterData a_parameterData)
        {
            projectData = a_projectData;
            headerData = a_headerData;
            parameterData = a_parameterData;
        }

        public CTroProjectData projectData { get; private set; }

        public CTroHeaderData headerData { get; private set; }

        public CTroParameterData parameterData { get; private set; }

        /// <summary>
        /// This is replaced by the data set read from a file, so tables of screen modules in that
        /// file are kept and written back together with the standard tables.
        /// </summary>
        public CTurboDataSet dataSet { get; private set; } = new CTurboDataSet();

        /// <summary>
        /// Takes the values of the parameters below the tree node (or of the node itself) and the
        /// module and version of the database.
        /// </summary>
        public void readFromDatabase(CBaseDatabase a_database, IBaseTreeNode a_treeNode)
        {
            headerData.database = a_database.moduleKey;
            headerData.version = a_database.versionTable.currentVersionNr.ToString(CultureInfo.InvariantCulture);
            // The node itself comes first, then the nodes of a directory.
            List<IBaseTreeNode> nodes = new List<IBaseTreeNode> { a_treeNode };
            if (a_treeNode is IBaseDirectoryTreeNode directoryNode)
            {
                nodes.AddRange(directoryNode.getAllTreeNodesInDirectory(true));
            }
            // Cleared so that parameters of an earlier read do not remain.
            parameterData.clear();
            // Nodes without a CBaseParameter are dropped, and a parameter reached through several
            // nodes is added once. The type is always 0 here.
            foreach (CBaseParameter parameter in nodes.Select(n => n.treeItemParameter).OfType<CBaseParameter>().Distinct())
            {
                parameterData.add(new CTroParameter(parameter.id.ToString(CultureInfo.InvariantCulture), parameter.Value, parameter.getProcessed(), 0));
            }
        }

        /// <summary>
        /// Sets the parameters of the database to the values of the file; items the database
        /// lacks are left out. A file of another module is refused.
        /// </summary>
        public void writeToDatabase(CBaseDatabase a_database)
        {
            // Checked before any value is set, so a refused file leaves the database unchanged.
            if (headerData.database != a_database.moduleKey)
            {
                throw new InvalidDataException("The file belongs to module " + headerData.database + ", not to " + a_database.moduleKey);
            }
            foreach (CTroParameter troParameter in parameterData)
            {
                // An ID that is no integer is looked up as -1.
                CBaseParameter parameter = a_database.getParameter(CBaseDatabase.parseInt(troParameter.troItem, -1));
                if (parameter != null)
                {
                    parameter.Value = troParameter.Value;
                    parameter.parameterSource = TParameterDataSource.file;
                }
            }
        }

        public void readFromFile(string a_strFileName)
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(a_strFileName);
            readFromDataSet(ds);
        }

        /// <summary>
        /// Reads a file written with writeToStream (a screen module's data in the program's
        /// parameter file).
        /// </summary>
        public void readTrovisView3Stream(Stream a_stream)
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(a_stream);
            readFromDataSet(ds);
        }

        private void readFromDataSet(CTurboDataSet ds)
        {
            // Everything is read into locals and assigned only at the end. A missing header or
            // project table, an unreadable time or bad base64 therefore throws while this object
            // still holds its former content.
            CTroHeaderData header = new CTroHeaderData();
            Dictionary<string, string> values = readValues(ds.getTable(TABLE_HEADER));
            header.database = valueOf(values, "Database");
            header.version = valueOf(values, "Version");
            header.fileVersion = valueOf(values, "FileVersion");
            header.state = valueOf(values, "State");

            CTroProjectData project = new CTroProjectData();
            values = readValues(ds.getTable(TABLE_PROJECT));
            // Both times must be present: a missing key gives "", and DateTime.Parse throws on it.
            // RoundtripKind restores the kind that fillDataSet's "o" format carries.
            project.creationTime = DateTime.Parse(valueOf(values, "CreationTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            project.lastModifiedTime = DateTime.Parse(valueOf(values, "LastModifiedTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            project.projectName = valueOf(values, "Project");
            project.location = valueOf(values, "Where");
            project.author = valueOf(values, "Who");
            project.description = valueOf(values, "More");
            // fillDataSet writes this value as "1" or "0".
            project.consistentDataSet = CBaseDatabase.parseBool(valueOf(values, "ConsistentDataSet"), true);
            CTurboDataTable filesTable = ds.getTable(TABLE_ADDITIONAL_FILES);
            // The additional files and parameters tables may be missing; the lists then stay
            // empty.
            for (int i = 0; filesTable != null && i < filesTable.rowCount; i++)
            {
                project.additionalFileEntries.Add(new CAdditionalFileEntry(filesTable.getItem("FileName", i), Convert.FromBase64String(filesTable.getItem("Data", i))));
            }

            CTroParameterData parameters = new CTroParameterData();
            CTurboDataTable parameterTable = ds.getTable(TABLE_PARAMETERS);
            for (int i = 0; parameterTable != null && i < parameterTable.rowCount; i++)
            {
                parameters.add(new CTroParameter(parameterTable.getItem("ID", i), parameterTable.getItem("Value", i), parameterTable.getItem("Processed", i), CBaseDatabase.parseInt(parameterTable.getItem("Type", i), 0)));
            }

            headerData = header;
            projectData = project;
            parameterData = parameters;
            dataSet = ds;
        }

        /// <summary>
        /// Writes the file; the time of last change becomes now.
        /// </summary>
        public void writeToFile(string a_strFileName)
        {
            fillDataSet();
            dataSet.saveXml(a_strFileName);
        }

        /// <summary>
        /// Writes the file into the stream; see readTrovisView3Stream.
        /// </summary>
        public void writeToStream(Stream a_stream)
        {
            fillDataSet();
            dataSet.saveXml(a_stream);
        }

        private void fillDataSet()
        {
            // Local time, which the "o" format keeps as such.
            projectData.lastModifiedTime = DateTime.Now;
            dataSet.addTable(valueTable(TABLE_HEADER, new Dictionary<string, string>
            {
                { "Database", headerData.database },
                { "Version", headerData.version },
                { "FileVersion", headerData.fileVersion },
                { "State", headerData.state }
            }));
            dataSet.addTable(valueTable(TABLE_PROJECT, new Dictionary<string, string>
            {
                { "CreationTime", projectData.creationTime.ToString("o", CultureInfo.InvariantCulture) },
                { "LastModifiedTime", projectData.lastModifiedTime.ToString("o", CultureInfo.InvariantCulture) },
                { "Project", projectData.projectName },
                { "Where", projectData.location },
                { "Who", projectData.author },
                { "More", projectData.description },
                { "ConsistentDataSet", projectData.consistentDataSet ? "1" : "0" }
            }));

            // Table cells hold text, so file contents go in as base64.
            CTurboDataTable filesTable = new CTurboDataTable(TABLE_ADDITIONAL_FILES);
            filesTable.addColumn("FileName");
            filesTable.addColumn("Data");
            foreach (CAdditionalFileEntry entry in projectData.additionalFileEntries)
            {
                filesTable.addRow();
                filesTable.setItem("FileName", filesTable.rowCount - 1, entry.fileName);
                filesTable.setItem("Data", filesTable.rowCount - 1, Convert.ToBase64String(entry.data));
            }
            dataSet.addTable(filesTable);

            CTurboDataTable parameterTable = new CTurboDataTable(TABLE_PARAMETERS);
            foreach (string strColumn in new[] { "ID", "Value", "Processed", "Type" })
            {
                parameterTable.addColumn(strColumn);
            }
            foreach (CTroParameter parameter in parameterData)
            {
                parameterTable.addRow();
                int nRow = parameterTable.rowCount - 1;
                parameterTable.setItem("ID", nRow, parameter.troItem);
                parameterTable.setItem("Value", nRow, parameter.Value);
                parameterTable.setItem("Processed", nRow, parameter.processed);
                parameterTable.setItem("Type", nRow, parameter.type.ToString(CultureInfo.InvariantCulture));
            }
            dataSet.addTable(parameterTable);
        }

        private static CTurboDataTable valueTable(string a_strName, Dictionary<string, string> a_values)
        {
            CTurboDataTable table = new CTurboDataTable(a_strName);
            table.addColumn("ID");
            table.addColumn("Value");
            foreach (KeyValuePair<string, string> entry in a_values)
            {
                table.addRow();
                table.setItem("ID", table.rowCount - 1, entry.Key);
                table.setItem("Value", table.rowCount - 1, entry.Value);
            }
            return table;
        }

        private static Dictionary<string, string> readValues(CTurboDataTable a_table)
        {
            if (a_table == null)
            {
                throw new InvalidDataException("The parameter file lacks a table");
            }
            Dictionary<string, string> values = new Dictionary<string, string>();
            for (int i = 0; i < a_table.rowCount; i++)
            {
                // A repeated ID keeps the value of its last row.
                values[a_table.getItem("ID", i)] = a_table.getItem("Value", i);
            }
            return values;
        }

        private static string valueOf(Dictionary<string, string> a_values, string a_strId)
        {
            // A missing ID reads as "".
            return a_values.TryGetValue(a_strId, out string strValue) ? strValue : "";
        }
    }
}
