using System;
using System.Collections.Generic;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// The communication database of a device with the choice of the commands that read or write a
    /// set of parameters and their planned durations.
    /// </summary>
    public class CCommunicationDatabaseManager<R, W> : CCommunicationDatabase<R, W>
        where R : class, IReadWriteCommand<R, W>, new()
        where W : class, IReadWriteCommand<R, W>, new()
    {
        private int m_nBytesPerSecond = 960;
        private int m_nStop;
        private int m_nReadCommandDuration;
        private int m_nWriteCommandDuration;

        protected override void loaded()
        {
            updateDurations();
        }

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
