using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// The loaded communication database of a device: its parameters, structs and commands.
    ///
    /// XML form (a CTurboDataSet): table "Parameters" (ID, TYPE, NAME_D, CONST), table "Commands"
    /// (ID, STRUCT = parameter IDs separated by ';', READABLE, WRITEABLE = "1" or "0",
    /// READ_TIMEOUT, WRITE_TIMEOUT in ms, RESP_CODE_TABLE, and the columns the protocol commands
    /// parse), table "ResponseCodes" (TABLE, CODE = values separated by ';', LANGUAGE, TEXT).
    /// Binary form: the same content written with a BinaryWriter in the order read by loadBinary.
    /// </summary>
    public class CCommunicationDatabase<R, W>
        where R : class, IReadWriteCommand<R, W>, new()
        where W : class, IReadWriteCommand<R, W>, new()
    {
        public const int DEFAULT_TIMEOUT = 1000;

        protected Dictionary<string, CCommunicationCommand<R, W>> m_commandsDict = new Dictionary<string, CCommunicationCommand<R, W>>();
        protected Dictionary<string, CParameter<R, W>> m_parameterDict = new Dictionary<string, CParameter<R, W>>();
        protected Dictionary<string, CStruct<R, W>> m_structDict = new Dictionary<string, CStruct<R, W>>();

        public Dictionary<string, CCommunicationCommand<R, W>> commandsDict { get { return m_commandsDict; } }
        public Dictionary<string, CParameter<R, W>> parameterDict { get { return m_parameterDict; } }
        public Dictionary<string, CStruct<R, W>> structDict { get { return m_structDict; } }

        #region loading

        private void clear()
        {
            m_commandsDict.Clear();
            m_parameterDict.Clear();
            m_structDict.Clear();
        }

        private static string getItem(CTurboDataTable a_table, string a_strColumn, int a_nRow)
        {
            if (!a_table.containsColumn(a_strColumn))
            {
                return null;
            }
            string strValue = a_table.getItem(a_strColumn, a_nRow);
            return string.IsNullOrEmpty(strValue) ? null : strValue;
        }

        private static int getInt(CTurboDataTable a_table, string a_strColumn, int a_nRow, int a_nDefault)
        {
            string strValue = getItem(a_table, a_strColumn, a_nRow);
            return strValue == null ? a_nDefault : int.Parse(strValue, CultureInfo.InvariantCulture);
        }

        private static int[] parseCodes(string a_strCodes)
        {
            string[] parts = a_strCodes.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            int[] nCodes = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                nCodes[i] = int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
            }
            return nCodes;
        }

        /// <summary>
        /// Loads a database in the XML form and replaces the current content.
        /// </summary>
        public void loadXML(string a_strFilename)
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            dataSet.readXml(a_strFilename);
            clear();

            CTurboDataTable parameterTable = dataSet.getTable("Parameters");
            if (parameterTable == null)
            {
                throw new Exception("The database " + a_strFilename + " has no table Parameters.");
            }
            for (int nRow = 0; nRow < parameterTable.rowCount; nRow++)
            {
                CParameter<R, W> parameter = new CParameter<R, W>(getItem(parameterTable, "ID", nRow), getItem(parameterTable, "TYPE", nRow));
                parameter.nameD = getItem(parameterTable, "NAME_D", nRow);
                parameter.constValue = getItem(parameterTable, "CONST", nRow);
                m_parameterDict.Add(parameter.id, parameter);
            }

            Dictionary<string, CResponseCodeTable> respCodeTables = new Dictionary<string, CResponseCodeTable>();
            CTurboDataTable respCodeTable = dataSet.getTable("ResponseCodes");
            if (respCodeTable != null)
            {
                for (int nRow = 0; nRow < respCodeTable.rowCount; nRow++)
                {
                    string strTable = getItem(respCodeTable, "TABLE", nRow);
                    int[] nCodes = parseCodes(getItem(respCodeTable, "CODE", nRow));
                    CResponseCodeTable table;
                    if (!respCodeTables.TryGetValue(strTable, out table))
                    {
                        table = new CResponseCodeTable(strTable);
                        respCodeTables.Add(strTable, table);
                    }
                    CResponseCode code = table.getMatchingResponseCode(nCodes);
                    if (code == null)
                    {
                        code = new CResponseCode(nCodes);
                        table.codes.Add(code);
                    }
                    code.setText(getItem(respCodeTable, "LANGUAGE", nRow) ?? "", getItem(respCodeTable, "TEXT", nRow));
                }
            }

            CTurboDataTable commandTable = dataSet.getTable("Commands");
            if (commandTable == null)
            {
                throw new Exception("The database " + a_strFilename + " has no table Commands.");
            }
            for (int nRow = 0; nRow < commandTable.rowCount; nRow++)
            {
                CCommunicationCommand<R, W> command = new CCommunicationCommand<R, W>();
                command.id = getItem(commandTable, "ID", nRow);
                command.isReadable = getItem(commandTable, "READABLE", nRow) == "1";
                command.isWriteable = getItem(commandTable, "WRITEABLE", nRow) == "1";
                command.readTimeout = getInt(commandTable, "READ_TIMEOUT", nRow, DEFAULT_TIMEOUT);
                command.writeTimeout = getInt(commandTable, "WRITE_TIMEOUT", nRow, DEFAULT_TIMEOUT);
                string strRespCodeTable = getItem(commandTable, "RESP_CODE_TABLE", nRow);
                if (strRespCodeTable != null)
                {
                    command.respCodeTable = respCodeTables[strRespCodeTable];
                }
                string strStruct = getItem(commandTable, "STRUCT", nRow) ?? "";
                addStruct(command, strStruct.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                if (command.isReadable)
                {
                    command.readCommand = new R();
                    command.readCommand.parse(commandTable, nRow, m_parameterDict);
                }
                if (command.isWriteable)
                {
                    command.writeCommand = new W();
                    command.writeCommand.parse(commandTable, nRow, m_parameterDict);
                }
                m_commandsDict.Add(command.id, command);
            }
            loaded();
        }

        private void addStruct(CCommunicationCommand<R, W> a_command, string[] a_strParameterIDs)
        {
            CItemStruct<R, W> itemStruct = new CItemStruct<R, W>(a_command.id);
            foreach (string strParameterID in a_strParameterIDs)
            {
                CParameter<R, W> parameter;
                if (!m_parameterDict.TryGetValue(strParameterID.Trim(), out parameter))
                {
                    throw new Exception("Command " + a_command.id + " names the unknown parameter " + strParameterID);
                }
                itemStruct.parameters.Add(parameter);
                parameter.structs.Add(itemStruct);
            }
            itemStruct.command = a_command;
            a_command.Struct = itemStruct;
            m_structDict.Add(itemStruct.name, itemStruct);
        }

        /// <summary>
        /// Loads a database in the binary form and replaces the current content.
        /// </summary>
        public void loadBinary(string a_strFilename)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(a_strFilename)))
            {
                clear();
                int nParameterCount = reader.ReadInt32();
                for (int i = 0; i < nParameterCount; i++)
                {
                    CParameter<R, W> parameter = new CParameter<R, W>(reader.ReadString(), reader.ReadString());
                    parameter.nameD = reader.ReadString();
                    if (reader.ReadBoolean())
                    {
                        parameter.constValue = reader.ReadString();
                    }
                    m_parameterDict.Add(parameter.id, parameter);
                }
                Dictionary<string, CResponseCodeTable> respCodeTables = new Dictionary<string, CResponseCodeTable>();
                int nTableCount = reader.ReadInt32();
                for (int i = 0; i < nTableCount; i++)
                {
                    CResponseCodeTable table = new CResponseCodeTable(reader.ReadString());
                    int nCodeCount = reader.ReadInt32();
                    for (int j = 0; j < nCodeCount; j++)
                    {
                        int[] nCodes = new int[reader.ReadInt32()];
                        for (int k = 0; k < nCodes.Length; k++)
                        {
                            nCodes[k] = reader.ReadInt32();
                        }
                        CResponseCode code = new CResponseCode(nCodes);
                        int nTextCount = reader.ReadInt32();
                        for (int k = 0; k < nTextCount; k++)
                        {
                            code.setText(reader.ReadString(), reader.ReadString());
                        }
                        table.codes.Add(code);
                    }
                    respCodeTables.Add(table.name, table);
                }
                int nCommandCount = reader.ReadInt32();
                for (int i = 0; i < nCommandCount; i++)
                {
                    CCommunicationCommand<R, W> command = new CCommunicationCommand<R, W>();
                    command.id = reader.ReadString();
                    string[] strParameterIDs = new string[reader.ReadInt32()];
                    for (int j = 0; j < strParameterIDs.Length; j++)
                    {
                        strParameterIDs[j] = reader.ReadString();
                    }
                    addStruct(command, strParameterIDs);
                    command.isReadable = reader.ReadBoolean();
                    command.isWriteable = reader.ReadBoolean();
                    command.readTimeout = reader.ReadInt32();
                    command.writeTimeout = reader.ReadInt32();
                    if (reader.ReadBoolean())
                    {
                        command.respCodeTable = respCodeTables[reader.ReadString()];
                    }
                    if (command.isReadable)
                    {
                        command.readCommand = new R();
                        command.readCommand.loadCommandBinary(reader, m_parameterDict);
                    }
                    if (command.isWriteable)
                    {
                        command.writeCommand = new W();
                        command.writeCommand.loadCommandBinary(reader, m_parameterDict);
                    }
                    m_commandsDict.Add(command.id, command);
                }
            }
            loaded();
        }

        #endregion

        /// <summary>
        /// Called after a database has been loaded.
        /// </summary>
        protected virtual void loaded()
        {
        }
    }
}
