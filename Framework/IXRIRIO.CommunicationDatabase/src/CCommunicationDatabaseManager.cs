using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// The loaded communication database of a device: parameters, structs and commands, and the
    /// choice of the commands that read or write a set of parameters.
    ///
    /// XML form (a CTurboDataSet): table "Parameters" (ID, TYPE, NAME_D, CONST), table "Commands"
    /// (ID, STRUCT = parameter IDs separated by ';', READABLE, WRITEABLE = "1" or "0",
    /// READ_TIMEOUT, WRITE_TIMEOUT in ms, RESP_CODE_TABLE, and the columns the protocol commands
    /// parse), table "ResponseCodes" (TABLE, CODE = values separated by ';', LANGUAGE, TEXT).
    /// Binary form: the same content written with a BinaryWriter in the order read by loadBinary.
    /// </summary>
    public class CCommunicationDatabaseManager<R, W>
        where R : class, IReadWriteCommand<R, W>, new()
        where W : class, IReadWriteCommand<R, W>, new()
    {
        public const int DEFAULT_TIMEOUT = 1000;

        private Dictionary<string, CCommunicationCommand<R, W>> m_commandsDict = new Dictionary<string, CCommunicationCommand<R, W>>();
        private Dictionary<string, CParameter<R, W>> m_parameterDict = new Dictionary<string, CParameter<R, W>>();
        private Dictionary<string, CStruct<R, W>> m_structDict = new Dictionary<string, CStruct<R, W>>();
        private int m_nBytesPerSecond = 960;
        private int m_nStop;
        private int m_nReadCommandDuration;
        private int m_nWriteCommandDuration;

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
            updateDurations();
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
            updateDurations();
        }

        #endregion

        #region durations

        /// <summary>
        /// Sets the line speed in bytes per second, the extra byte times per frame, and the delays
        /// in ms that read and write commands take besides their bytes; the commands' planned
        /// durations follow from them.
        /// </summary>
        public void setDurationParams(int a_nBytesPerSecond, int a_nStop, int a_nReadCommandDuration, int a_nWriteCommandDuration)
        {
            m_nBytesPerSecond = a_nBytesPerSecond > 0 ? a_nBytesPerSecond : 1;
            m_nStop = a_nStop;
            m_nReadCommandDuration = a_nReadCommandDuration;
            m_nWriteCommandDuration = a_nWriteCommandDuration;
            updateDurations();
        }

        private void updateDurations()
        {
            foreach (CCommunicationCommand<R, W> command in m_commandsDict.Values)
            {
                if (command.Struct == null)
                {
                    continue;
                }
                int nDataBytes = command.Struct.size.totalBytes;
                if (command.readCommand != null)
                {
                    int nBytes = command.readCommand.size + nDataBytes + 2 * m_nStop;
                    command.Struct.readDuration = nBytes * 1000 / m_nBytesPerSecond + m_nReadCommandDuration;
                }
                if (command.writeCommand != null)
                {
                    int nBytes = command.writeCommand.size + 2 * nDataBytes + 2 * m_nStop;
                    command.Struct.writeDuration = nBytes * 1000 / m_nBytesPerSecond + m_nWriteCommandDuration;
                }
            }
        }

        #endregion

        #region command choice

        private static bool canRead(CCommunicationCommand<R, W> a_command)
        {
            return a_command.isReadable && a_command.readCommand != null;
        }

        private static bool canWrite(CCommunicationCommand<R, W> a_command)
        {
            return a_command.isWriteable && a_command.writeCommand != null;
        }

        private bool isParameterIn(string a_strParameterID, Predicate<CCommunicationCommand<R, W>> a_filter)
        {
            CParameter<R, W> parameter;
            if (!m_parameterDict.TryGetValue(a_strParameterID, out parameter))
            {
                return false;
            }
            foreach (CStruct<R, W> parameterStruct in parameter.structs)
            {
                CItemStruct<R, W> itemStruct = parameterStruct as CItemStruct<R, W>;
                if (itemStruct != null && itemStruct.command != null && a_filter(itemStruct.command))
                {
                    return true;
                }
            }
            return false;
        }

        public bool isParameterReadable(string a_strParameterID)
        {
            return isParameterIn(a_strParameterID, canRead);
        }

        public bool isParameterWriteable(string a_strParameterID)
        {
            return isParameterIn(a_strParameterID, canWrite);
        }

        private List<CCommunicationCommand<R, W>> getCommandsOf(string a_strParameterID, Predicate<CCommunicationCommand<R, W>> a_filter)
        {
            List<CCommunicationCommand<R, W>> commands = new List<CCommunicationCommand<R, W>>();
            CParameter<R, W> parameter;
            if (m_parameterDict.TryGetValue(a_strParameterID, out parameter))
            {
                foreach (CStruct<R, W> parameterStruct in parameter.structs)
                {
                    CItemStruct<R, W> itemStruct = parameterStruct as CItemStruct<R, W>;
                    if (itemStruct != null && itemStruct.command != null && a_filter(itemStruct.command) && !commands.Contains(itemStruct.command))
                    {
                        commands.Add(itemStruct.command);
                    }
                }
            }
            if (commands.Count == 0)
            {
                throw new Exception("There is no command for parameter " + a_strParameterID);
            }
            return commands;
        }

        private static int countIn(CCommunicationCommand<R, W> a_command, HashSet<string> a_parameterIDs)
        {
            int nCount = 0;
            foreach (CParameter<R, W> parameter in a_command.Struct.parameters)
            {
                if (a_parameterIDs.Contains(parameter.id))
                {
                    nCount++;
                }
            }
            return nCount;
        }

        private static void removeCovered(CCommunicationCommand<R, W> a_command, HashSet<string> a_parameterIDs)
        {
            foreach (CParameter<R, W> parameter in a_command.Struct.parameters)
            {
                a_parameterIDs.Remove(parameter.id);
            }
        }

        /// <summary>
        /// The read commands that together read all given parameters: the forced commands first,
        /// then for GOOD per parameter the fastest command holding it, for OPTIMAL repeatedly the
        /// command with the least duration per parameter still missing. Throws when a parameter
        /// has no read command.
        /// </summary>
        public IList<CCommunicationCommand<R, W>> getReadCommands(IList<string> a_parameterIDs, TStructAnalyseQuality a_quality, IList<CCommunicationCommand<R, W>> a_forcedCommands)
        {
            List<CCommunicationCommand<R, W>> result = new List<CCommunicationCommand<R, W>>();
            HashSet<string> missing = new HashSet<string>(a_parameterIDs);
            if (a_forcedCommands != null)
            {
                foreach (CCommunicationCommand<R, W> command in a_forcedCommands)
                {
                    result.Add(command);
                    removeCovered(command, missing);
                }
            }
            if (a_quality == TStructAnalyseQuality.GOOD)
            {
                foreach (string strParameterID in a_parameterIDs)
                {
                    if (!missing.Contains(strParameterID))
                    {
                        continue;
                    }
                    CCommunicationCommand<R, W> best = null;
                    foreach (CCommunicationCommand<R, W> command in getCommandsOf(strParameterID, canRead))
                    {
                        if (best == null || command.Struct.readDuration < best.Struct.readDuration ||
                            (command.Struct.readDuration == best.Struct.readDuration && countIn(command, missing) > countIn(best, missing)))
                        {
                            best = command;
                        }
                    }
                    result.Add(best);
                    removeCovered(best, missing);
                }
                return result;
            }
            List<CCommunicationCommand<R, W>> candidates = new List<CCommunicationCommand<R, W>>();
            foreach (string strParameterID in missing)
            {
                foreach (CCommunicationCommand<R, W> command in getCommandsOf(strParameterID, canRead))
                {
                    if (!candidates.Contains(command))
                    {
                        candidates.Add(command);
                    }
                }
            }
            while (missing.Count > 0)
            {
                CCommunicationCommand<R, W> best = null;
                double dBestCost = double.MaxValue;
                foreach (CCommunicationCommand<R, W> command in candidates)
                {
                    int nCovered = countIn(command, missing);
                    if (nCovered == 0)
                    {
                        continue;
                    }
                    double dCost = (double)Math.Max(command.Struct.readDuration, 1) / nCovered;
                    if (dCost < dBestCost)
                    {
                        best = command;
                        dBestCost = dCost;
                    }
                }
                result.Add(best);
                removeCovered(best, missing);
            }
            return result;
        }

        /// <summary>
        /// The write commands that together write all given parameters, the forced commands first.
        /// Per parameter the command holding most of the given parameters is taken, then the one
        /// needing fewest other values. a_parameterDependsOnOtherParameter gets the other
        /// parameters of the chosen commands, which must be read before writing.
        /// </summary>
        public IList<CCommunicationCommand<R, W>> getWriteCommands(IList<string> a_parameterIDs, out IList<string> a_parameterDependsOnOtherParameter, IList<CCommunicationCommand<R, W>> a_forcedCommands)
        {
            List<CCommunicationCommand<R, W>> result = new List<CCommunicationCommand<R, W>>();
            HashSet<string> wanted = new HashSet<string>(a_parameterIDs);
            HashSet<string> missing = new HashSet<string>(a_parameterIDs);
            if (a_forcedCommands != null)
            {
                foreach (CCommunicationCommand<R, W> command in a_forcedCommands)
                {
                    result.Add(command);
                    removeCovered(command, missing);
                }
            }
            foreach (string strParameterID in a_parameterIDs)
            {
                if (!missing.Contains(strParameterID))
                {
                    continue;
                }
                CCommunicationCommand<R, W> best = null;
                foreach (CCommunicationCommand<R, W> command in getCommandsOf(strParameterID, canWrite))
                {
                    if (best == null)
                    {
                        best = command;
                        continue;
                    }
                    int nCovered = countIn(command, missing);
                    int nBestCovered = countIn(best, missing);
                    int nOthers = command.Struct.parameters.Count - countIn(command, wanted);
                    int nBestOthers = best.Struct.parameters.Count - countIn(best, wanted);
                    if (nCovered > nBestCovered || (nCovered == nBestCovered && nOthers < nBestOthers))
                    {
                        best = command;
                    }
                }
                result.Add(best);
                removeCovered(best, missing);
            }
            List<string> dependsOn = new List<string>();
            foreach (CCommunicationCommand<R, W> command in result)
            {
                foreach (CParameter<R, W> parameter in command.Struct.parameters)
                {
                    if (!wanted.Contains(parameter.id) && !parameter.isDummyValue && !parameter.isConstParameter && !dependsOn.Contains(parameter.id))
                    {
                        dependsOn.Add(parameter.id);
                    }
                }
            }
            a_parameterDependsOnOtherParameter = dependsOn;
            return result;
        }

        #endregion
    }
}
