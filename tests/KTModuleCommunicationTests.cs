using System;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped KT modules as the program talks to their controllers: the module loaded as the
    /// start loads it, the KT protocol library created by the communication manager and connected
    /// to the embedded communication server (the SCS2 stand-in) as the server dialog connects it,
    /// the controller played by the KT stand-in. The module's protocol settings reach the library
    /// through the program alone.
    /// </summary>
    public class KTModuleCommunicationTests : IDisposable
    {
        private CKTController m_controller;

        public void Dispose()
        {
            m_controller?.Dispose();
        }

        /// <summary>
        /// One module of each SPP table layout, its controller with the module's firmware version
        /// (register 3) and hardware version (register 4): the flow temperature (a temperature
        /// byte, -30 as 0) and the room temperature (half degrees) lie in the low and high byte of
        /// one register of the controller's memory (from 4000 on, the 5578's of hardware 10 from
        /// 50000 on).
        /// </summary>
        [Theory]
        [InlineData("Trovis5575", 260, 0, 4400)]
        [InlineData("Trovis5573_1", 310, 0, 4400)]
        [InlineData("Trovis5578_2", 300, 10, 52100)]
        public void twoParametersAreWrittenIntoTheControllersRegistersAndReadBack(string a_strModule, ushort a_nVersion, ushort a_nHardwareVersion, uint a_nRegister)
        {
            m_controller = new CKTController(a_strModule);
            m_controller.connect(a_nVersion, a_nHardwareVersion);
            m_controller.p(100).Value = "55";
            m_controller.p(101).Value = "21.5";

            Assert.Equal(AsyncCommResult.OK, m_controller.write(100, 101));
            Assert.Equal((43 << 8) | 85, CKTController.registers(a_nRegister, 1)[0]);

            CKTController.setRegisters(a_nRegister, (37 << 8) | 70);
            Assert.Equal(AsyncCommResult.OK, m_controller.read(100, 101));
            Assert.Equal("40", m_controller.p(100).Value);
            Assert.Equal(18.5, m_controller.p(101).doubleValue);
        }

        /// <summary>
        /// The connection dialog stores an empty port when none is chosen; the library's connect
        /// then leaves the controller unconnected.
        /// </summary>
        [Fact]
        public void aConnectWithoutAPortIsAnsweredAsNotConnected()
        {
            m_controller = new CKTController("Trovis5576");
            using (CRegistrySettingsKey settings = CRegistrySettingsKey.currentUser("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\KTSPPGUI"))
            {
                object port = settings.GetValue("COM");
                settings.SetValue("COM", "");
                try
                {
                    Assert.Equal(AsyncCommResult.Error, DeviceCommunicationTests.run(c => m_controller.manager.beginConnectToDevice(Guid.NewGuid(), c, false, false, null)));
                    Assert.False(m_controller.manager.communicationManager.communicationInterface.remoteClientConnection.isDeviceConnected);
                }
                finally
                {
                    settings.SetValue("COM", port ?? "COM1");
                }
            }
        }
    }
}
