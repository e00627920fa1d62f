using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.FirmwareUpdateAddOn;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The complete device read and write of a shipped module as the main window starts them: the
    /// control manager's communication manager loads the module's protocol library, which gets the
    /// module's SSP device database, and talks to a device played over the emulator pipe.
    /// </summary>
    public partial class DeviceCommunicationTests : IDisposable
    {
        private readonly string m_strSuffix = "_" + Guid.NewGuid().ToString("N");
        private readonly SSPTests.CFakeDevice m_device;
        // the device's registers by the subcommand of their read and write commands
        private readonly Dictionary<byte, byte[]> m_registers = new Dictionary<byte, byte[]>();
        private readonly List<byte> m_writtenRegisters = new List<byte>();
        private CTV4BaseDatabase m_database;
        private CTV4ApplicationControlManager m_applicationControlManager;

        public DeviceCommunicationTests()
        {
            m_device = new SSPTests.CFakeDevice("IXRIRIO.SSPEmulator" + m_strSuffix);
            m_device.defaultAnswer = answer;
        }

        public void Dispose()
        {
            m_applicationControlManager?.communicationManager.shutDownCommunication();
            m_device.Dispose();
        }

        /// <summary>
        /// A write (command 2) stores its payload in the register of its subcommand; a read
        /// (command 1) answers with the register, an unknown one with the error "unknown command".
        /// </summary>
        private byte[] answer(byte[] a_nRequest)
        {
            byte nRegister = a_nRequest[8];
            lock (m_registers)
            {
                if (a_nRequest[7] == 0x02)
                {
                    m_registers[nRegister] = a_nRequest.Skip(9).Take(a_nRequest.Length - 11).ToArray();
                    m_writtenRegisters.Add(nRegister);
                    return SSPTests.answer(a_nRequest, 1, 0x02, nRegister);
                }
                byte[] nValue;
                return m_registers.TryGetValue(nRegister, out nValue) ? SSPTests.answer(a_nRequest, 1, 0x01, nRegister, nValue) : SSPTests.answer(a_nRequest, 1, 0x00, 0x01);
            }
        }

        /// <summary>
        /// The shipped module as the start loads it, with the additional values its hooks use; the
        /// connection the communication library starts with is the emulator's (on Windows the
        /// device detection stores it).
        /// </summary>
        private void loadModule(string a_strFamily, string a_strModule)
        {
            m_applicationControlManager = startModule(a_strFamily, a_strModule);
            m_database = m_applicationControlManager.database;
            m_applicationControlManager.communicationManager.communicationInterface.setCommunicationParameters(new SortedList<string, string>() { { "Connection", "EMULATOR" + m_strSuffix } });
        }

        /// <summary>
        /// The shipped module as the start loads it, with the additional values its hooks use, and
        /// the control manager that runs its device jobs.
        /// </summary>
        internal static CTV4ApplicationControlManager startModule(string a_strFamily, string a_strModule)
        {
            CTV4BaseDatabase database = new CTV4BaseDatabase(a_strFamily + "\\" + a_strModule);
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", a_strFamily, a_strModule, a_strModule + ".xml"));
            database.language = "eng";
            database.userLevel = 2;
            // The provider's constructor reads the machine registry, which exists on Windows only;
            // loading a communication library does not use what it reads.
            ITrovisView4LogicProvider provider = (ITrovisView4LogicProvider)RuntimeHelpers.GetUninitializedObject(typeof(CWindowsTrovisView4LogicProvider));
            CTV4ApplicationControlManager applicationControlManager = new CTV4ApplicationControlManager(database, provider);
            database.setAdditionalValue("ModuleDirectory", database.moduleDirectory);
            database.setAdditionalValue("OperatingMode", applicationControlManager.operatingMode);
            database.setAdditionalValue("EasyCommunicationAdapter", new CEasyCommunicationAdapterFactory(applicationControlManager.communicationManager));
            database.setAdditionalValue("ApplicationRemoteControl", applicationControlManager);
            database.setAdditionalValue("ClientServerContext", EClientServerContexts.Local);
            // the main window hands its GUI thread; here the screen modules' work runs where it is asked for
            applicationControlManager.invokeObject = new CDirectInvoke();
            return applicationControlManager;
        }

        private CTurboDataTable deviceDatabaseTable(string a_strTable)
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            dataSet.readXml(m_applicationControlManager.communicationManager.communicationInterface.getCommunicationParameter("DeviceDatabase"));
            return dataSet.getTable(a_strTable);
        }

        /// <summary>
        /// The subcommand of the register that holds the item, from the module's SSP device database.
        /// </summary>
        private byte registerOf(string a_strItem)
        {
            CTurboDataTable commands = deviceDatabaseTable("Commands");
            int nRow = commands.findRowIndex("STRUCT", a_strItem);
            string strCommand = commands.getItem("READ_COMMAND", nRow);
            if (String.IsNullOrEmpty(strCommand))
            {
                strCommand = commands.getItem("WRITE_COMMAND", nRow);
            }
            return Convert.ToByte(strCommand.Split(' ')[1], 16);
        }

        /// <summary>
        /// A new device: each item of the SSP device database holds zeros (a string or a byte array
        /// its length, a byte array of no given length none).
        /// </summary>
        private void clearDevice()
        {
            CTurboDataTable parameters = deviceDatabaseTable("Parameters");
            for (int i = 0; i < parameters.rowCount; i++)
            {
                string strType = parameters.getItem("TYPE", i);
                int nSize = strType.StartsWith("ASCII STRING") ? int.Parse(strType.Substring(13)) : strType.StartsWith("BYTE ARRAY") ? (strType.Length > 11 ? int.Parse(strType.Substring(11)) : 0) : strType.EndsWith("BYTE") ? 1 : strType.EndsWith("DWORD") ? 4 : strType.EndsWith("WORD") ? 2 : 4;
                m_registers[registerOf(parameters.getItem("ID", i))] = new byte[nSize];
            }
        }

        internal static AsyncCommResult run(Action<asyncCommunicationDelegate> a_command)
        {
            TaskCompletionSource<AsyncCommResult> done = new TaskCompletionSource<AsyncCommResult>();
            a_command((result, bVersionConverted, tag) => done.SetResult(result));
            Assert.True(done.Task.Wait(30000));
            return done.Task.Result;
        }

        [Fact]
        public void aChangedValueIsWrittenToTheDevice()
        {
            loadModule("Positioner", "Trovis3730");
            m_database.getParameter(4).Value = "FV-4711";

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginWriteCompleteDevice(c, null, false)));

            Assert.Equal("FV-4711", Encoding.ASCII.GetString(m_registers[registerOf("TagNumber")]).TrimEnd('\0'));
        }

        [Fact]
        public void theCompleteDeviceIsReadIntoTheTree()
        {
            loadModule("Positioner", "Trovis3730");
            clearDevice();
            m_registers[registerOf("TagNumber")] = Encoding.ASCII.GetBytes("LV-0815".PadRight(16, '\0'));
            m_registers[registerOf("RatedTravel")] = new byte[] { 0x41, 0xF0, 0x00, 0x00 }; // 30.0

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));

            Assert.Equal("LV-0815", m_database.getParameter(4).Value);
            Assert.Equal("30", m_database.getParameter(10).Value);
            Assert.Equal(TParameterDataSource.device, m_database.getParameter(10).parameterSource);
            Assert.Equal("0", m_database.getParameter(45).Value);
        }

        /// <summary>
        /// The firmware update's first step: the firmware read from the device selects the update
        /// lines of the module's firmware update configuration.
        /// </summary>
        [Fact]
        public void theFirmwareReadFromTheDeviceSelectsTheUpdateLinesOfTheModule()
        {
            loadModule("Positioner", "Trovis3730");
            clearDevice();
            m_registers[registerOf("Firmware")] = Encoding.ASCII.GetBytes("1.10".PadRight(8, '\0'));
            m_database.getParameter(3).Value = "";
            CFirmwareUpdatesConfigFile configFile = new CFirmwareUpdatesConfigFile(Path.Combine(m_database.moduleDirectory, "Trovis3730_FirmwareUpdates.xml"), m_database, "eng");
            CReadFirmwareInfosManager reader = new CReadFirmwareInfosManager(m_database, configFile, true);
            bool bCompleted = false;
            reader.readCompletedEvent += (s, e) => bCompleted = true;

            reader.startRead(true);
            reader.waitForComplete();
            reader.disconnect(false);

            Assert.True(bCompleted);
            Assert.Equal("1.10", configFile.getFirmwareParameter().Value);
            Assert.Equal(new[] { 0 }, configFile.getPossibleUpdateLineIndexes(configFile.getFirmwareParameter().Value, ""));
            Assert.False(configFile.isUpdateAvailable(0));
            Assert.Empty(configFile.getPossibleUpdateLineIndexes("1.00", ""));
        }

        [Fact]
        public void aWriteOfInputSignalsThatTheSwitchPositionsDoNotAllowIsRefused()
        {
            loadModule("Controller", "Trovis6495");
            Trovis6495Tests.CMessageBoxRecorder messages = (Trovis6495Tests.CMessageBoxRecorder)(object)DispatchProxy.Create<IMessageBoxProvider, Trovis6495Tests.CMessageBoxRecorder>();
            m_database.setAdditionalValue("MessageBoxProvider", messages);
            clearDevice();
            m_registers[registerOf("SwitchPositions")] = new byte[] { 0xC0 }; // input 4 at position 3, inputs 1 to 3 at 0
            m_database.getParameter(14).intValue = 6; // input 3: Pt100 needs position 3

            Assert.Equal(AsyncCommResult.UserAbort, run(c => m_applicationControlManager.beginWriteCompleteDevice(c, null, false)));
            Assert.Equal(new[] { "The input signals do not match the switch positions of the device." }, messages.texts);
            Assert.Empty(m_writtenRegisters);

            m_database.getParameter(14).intValue = 1; // 4 - 20 mA
            m_database.getParameter(15).intValue = 7; // input 4: Pt1000 at position 3

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginWriteCompleteDevice(c, null, false)));
            Assert.Equal(new byte[] { 0x00, 0x01 }, m_registers[registerOf("ApplyInputSignals")]);
            Assert.Equal(new byte[] { 0x00, 0x07 }, m_registers[registerOf("In4Signal")]);
        }
    }
}
