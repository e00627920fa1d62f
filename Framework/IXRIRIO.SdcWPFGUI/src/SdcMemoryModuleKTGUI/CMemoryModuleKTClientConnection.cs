using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.SdcWPFGUI.SdcMemoryModuleKTGUI
{
    /// <summary>
    /// Connection to the KT memory module, which holds a copy of a KT controller's memory image.
    /// The items are the SPP ids of the image; the device database gives each its image position
    /// and data type as the KT SPP tables do (table "Parameters": ID, Position, Typ_SPP) and the
    /// blocks of the module's EEPROMs (table "Blocks": tokens "s|l&lt;checksum&gt;=&lt;start&gt;:&lt;end&gt;").
    /// An item is translated to its EEPROM address (CCommunicationCommand.XlateId) and read from,
    /// or written into, the block that holds it, which is read and written whole with its
    /// checksum (CEEpromBlock).
    /// </summary>
    public class CMemoryModuleKTClientConnection : CMemoryClientConnection
    {
        private Dictionary<string, CTurboDataTableRow> m_entries = new Dictionary<string, CTurboDataTableRow>();
        private List<string> m_blocks = new List<string>();

        public CMemoryModuleKTClientConnection(string a_strConnection)
            : base(a_strConnection)
        {
        }

        protected override void loadDatabase(CTurboDataSet a_database)
        {
            m_entries = rowsById(a_database, "Parameters");
            m_blocks = blocks(a_database);
        }

        /// <summary>
        /// The command of an item, from a new entry of the SPP table each time (the translation
        /// changes the entry); null for an id the table lacks.
        /// </summary>
        private CCommunicationCommand command(CReadWriteParameter a_parameter)
        {
            CTurboDataTableRow row;
            if (a_parameter.id == null || !m_entries.TryGetValue(a_parameter.id, out row))
            {
                return null;
            }
            DB_ENTRY entry = new DB_ENTRY() { nPos = int.Parse(row["Position"]), strType = row["Typ_SPP"], strSPP_ID = a_parameter.id, strID = a_parameter.id };
            return new CCommunicationCommand(a_parameter, false, entry);
        }

        /// <summary>
        /// Each block that holds items is read once; a write puts the items into it and writes it
        /// back with its new checksum. With FillWithZero a write starts from an empty block
        /// instead of the one read.
        /// </summary>
        protected override void transferItems(IList<CReadWriteParameter> a_items, bool a_bWrite)
        {
            List<CEEpromBlock> blocks = m_blocks.Select(s => new CEEpromBlock(s, m_rm)).ToList();
            Dictionary<CEEpromBlock, List<CCommunicationCommand>> commandsByBlock = new Dictionary<CEEpromBlock, List<CCommunicationCommand>>();
            foreach (CReadWriteParameter parameter in a_items)
            {
                try
                {
                    CCommunicationCommand command = this.command(parameter);
                    CEEpromBlock block = command == null ? null : blocks.FirstOrDefault(b => b.containsCommand(command));
                    if (block == null)
                    {
                        fail(parameter, RWParameterErrorEnum.ERROR_UNKNOWN, m_rm.getString("strUnknownItem") + " " + parameter.id);
                        continue;
                    }
                    if (!commandsByBlock.ContainsKey(block))
                    {
                        commandsByBlock[block] = new List<CCommunicationCommand>();
                    }
                    commandsByBlock[block].Add(command);
                }
                catch (Exception x)
                {
                    fail(parameter, RWParameterErrorEnum.ERROR_EXCEPTION, x.Message);
                }
            }
            foreach (KeyValuePair<CEEpromBlock, List<CCommunicationCommand>> blockCommands in commandsByBlock)
            {
                transferBlock(blockCommands.Key, blockCommands.Value, a_bWrite);
            }
        }

        private void transferBlock(CEEpromBlock a_block, List<CCommunicationCommand> a_commands, bool a_bWrite)
        {
            try
            {
                if (a_bWrite && m_bFillWithZero)
                {
                    a_block.fillWithZero();
                }
                else
                {
                    a_block.readBlock(m_memory, null);
                    if (!a_block.m_bRead)
                    {
                        a_commands.ForEach(c => fail(c.rwParameter, RWParameterErrorEnum.ERROR_COMMUNICATION, m_rm.getString("strBlockNotRead")));
                        return;
                    }
                }
                foreach (CCommunicationCommand command in a_commands)
                {
                    if (a_bWrite)
                    {
                        a_block.setData(command);
                    }
                    else
                    {
                        a_block.getData(command);
                    }
                }
                if (a_bWrite)
                {
                    a_block.writeBlock(m_memory, null);
                    a_commands.ForEach(c => succeed(c.rwParameter));
                }
            }
            catch (Exception x)
            {
                a_commands.ForEach(c => fail(c.rwParameter, RWParameterErrorEnum.ERROR_EXCEPTION, x.Message));
            }
        }
    }
}
