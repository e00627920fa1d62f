using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.FirmwareUpdateAddOn;
using IXRIRIO.TrovisView4Logic;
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
        private CEmulatedDevice m_device;
        private CTV4BaseDatabase m_database;
        private CTV4ApplicationControlManager m_applicationControlManager;

        public void Dispose()
        {
            m_device?.Dispose();
        }

        /// <summary>
        /// The shipped module as the start loads it, with its device over the emulator pipe.
        /// </summary>
        private void loadModule(string a_strFamily, string a_strModule)
        {
            m_device = new CEmulatedDevice(a_strFamily, a_strModule);
            m_applicationControlManager = m_device.manager;
            m_database = m_applicationControlManager.database;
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

            Assert.Equal("FV-4711", Encoding.ASCII.GetString(m_device["TagNumber"]).TrimEnd('\0'));
        }

        [Fact]
        public void theCompleteDeviceIsReadIntoTheTree()
        {
            loadModule("Positioner", "Trovis3730");
            m_device.clear();
            m_device["TagNumber"] = Encoding.ASCII.GetBytes("LV-0815".PadRight(16, '\0'));
            m_device["RatedTravel"] = new byte[] { 0x41, 0xF0, 0x00, 0x00 }; // 30.0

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
            m_device.clear();
            m_device["Firmware"] = Encoding.ASCII.GetBytes("1.10".PadRight(8, '\0'));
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
            m_device.clear();
            m_device["SwitchPositions"] = new byte[] { 0xC0 }; // input 4 at position 3, inputs 1 to 3 at 0
            m_database.getParameter(14).intValue = 6; // input 3: Pt100 needs position 3

            Assert.Equal(AsyncCommResult.UserAbort, run(c => m_applicationControlManager.beginWriteCompleteDevice(c, null, false)));
            Assert.Equal(new[] { "The input signals do not match the switch positions of the device." }, messages.texts);
            Assert.Empty(m_device.written);

            m_database.getParameter(14).intValue = 1; // 4 - 20 mA
            m_database.getParameter(15).intValue = 7; // input 4: Pt1000 at position 3

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginWriteCompleteDevice(c, null, false)));
            Assert.Equal(new byte[] { 0x00, 0x01 }, m_device["ApplyInputSignals"]);
            Assert.Equal(new byte[] { 0x00, 0x07 }, m_device["In4Signal"]);
        }
    }
}
