using System;
using System.Collections.Generic;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// A device of a shipped module over the emulator pipe, reached through the program's control
    /// manager (the module loaded as the start loads it, its communication library set to the
    /// emulator's connection, which on Windows the device detection stores): a write stores its
    /// payload in the register of its subcommand, a read answers with it.
    /// </summary>
    internal sealed class CEmulatedDevice : IDisposable
    {
        private readonly string m_strSuffix = "_" + Guid.NewGuid().ToString("N");
        // the device's end of the emulator pipe
        public readonly SSPTests.CFakeDevice pipe;
        // the device's registers by the subcommand of their read and write commands
        public readonly Dictionary<byte, byte[]> registers = new Dictionary<byte, byte[]>();
        public readonly List<byte> written = new List<byte>();
        public readonly CTV4ApplicationControlManager manager;

        public CEmulatedDevice(string a_strFamily, string a_strModule)
        {
            manager = DeviceCommunicationTests.startModule(a_strFamily, a_strModule);
            manager.communicationManager.communicationInterface.setCommunicationParameters(new SortedList<string, string>() { { "Connection", "EMULATOR" + m_strSuffix } });
            pipe = new SSPTests.CFakeDevice("IXRIRIO.SSPEmulator" + m_strSuffix) { defaultAnswer = answer };
        }

        public void Dispose()
        {
            manager.communicationManager.shutDownCommunication();
            pipe.Dispose();
        }

        private CTurboDataTable deviceDatabaseTable(string a_strTable)
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            dataSet.readXml(manager.communicationManager.communicationInterface.getCommunicationParameter("DeviceDatabase"));
            return dataSet.getTable(a_strTable);
        }

        /// <summary>
        /// The subcommand of the register that holds the item, from the module's SSP device database.
        /// </summary>
        public byte registerOf(string a_strItem)
        {
            CTurboDataTable commands = deviceDatabaseTable("Commands");
            int nRow = commands.findRowIndex("STRUCT", a_strItem);
            return Convert.ToByte((commands.getItem("READ_COMMAND", nRow) + commands.getItem("WRITE_COMMAND", nRow)).Substring(3, 2), 16);
        }

        /// <summary>
        /// The register that holds the item.
        /// </summary>
        public byte[] this[string a_strItem]
        {
            get { return registers[registerOf(a_strItem)]; }
            set { registers[registerOf(a_strItem)] = value; }
        }

        /// <summary>
        /// A new device: each item of the SSP device database holds zeros (a string or a byte array
        /// its length, a byte array of no given length none).
        /// </summary>
        public void clear()
        {
            CTurboDataTable parameters = deviceDatabaseTable("Parameters");
            for (int i = 0; i < parameters.rowCount; i++)
            {
                string strType = parameters.getItem("TYPE", i);
                int nSize = strType.StartsWith("ASCII STRING") ? int.Parse(strType.Substring(13)) : strType.StartsWith("BYTE ARRAY") ? (strType.Length > 11 ? int.Parse(strType.Substring(11)) : 0) : strType.EndsWith("BYTE") ? 1 : strType.EndsWith("DWORD") ? 4 : strType.EndsWith("WORD") ? 2 : 4;
                this[parameters.getItem("ID", i)] = new byte[nSize];
            }
        }

        /// <summary>
        /// A write (command 2) stores its payload in the register of its subcommand; a read
        /// (command 1) answers with the register, an unknown one with the error "unknown command".
        /// </summary>
        public byte[] answer(byte[] a_nRequest)
        {
            byte nRegister = a_nRequest[8];
            lock (registers)
            {
                if (a_nRequest[7] == 0x02)
                {
                    registers[nRegister] = a_nRequest[9..^2];
                    written.Add(nRegister);
                    return SSPTests.answer(a_nRequest, 1, 0x02, nRegister);
                }
                byte[] nValue;
                return registers.TryGetValue(nRegister, out nValue) ? SSPTests.answer(a_nRequest, 1, 0x01, nRegister, nValue) : SSPTests.answer(a_nRequest, 1, 0x00, 0x01);
            }
        }

        public AsyncCommResult writeCompleteDevice()
        {
            return DeviceCommunicationTests.run(c => manager.beginWriteCompleteDevice(c, null, false));
        }
    }
}
