using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.FENTELOR;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4Logic;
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
        private readonly KTProtocolLibraryTests.CServer m_server = new KTProtocolLibraryTests.CServer();
        private CTV4ApplicationControlManager m_applicationControlManager;

        public void Dispose()
        {
            m_applicationControlManager?.communicationManager.shutDownCommunication();
            m_server.Dispose();
        }

        private void loadModule(string a_strModule)
        {
            m_applicationControlManager = DeviceCommunicationTests.startModule("Controller", a_strModule);
            m_applicationControlManager.communicationManager.communicationInterface.showServerDialog(false, m_server.startKey);
        }

        private CBaseParameter p(int a_nId)
        {
            return m_applicationControlManager.database.getParameter(a_nId);
        }

        private List<IBaseTreeNode> nodesOf(params int[] a_nIds)
        {
            return m_applicationControlManager.database.currentTreeTable.nodeList.Where(n => n.treeItemType == TTreeItemTypes.cParameter && a_nIds.Contains(n.treeItemParameter.id)).ToList();
        }

        private static ushort register(uint a_nRegister)
        {
            ushort[] value = new ushort[1];
            CKTCommPInvoke.EvteRiaPIReadHRBlock(a_nRegister, 1, value);
            return value[0];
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
            loadModule(a_strModule);
            Assert.Equal(AsyncCommResult.OK, DeviceCommunicationTests.run(c => m_applicationControlManager.beginConnectToDevice(Guid.NewGuid(), c, false, false, null)));
            CKTCommPInvoke.EvteRiaPIWriteHRBlock(3, 2, new[] { a_nVersion, a_nHardwareVersion });
            p(100).Value = "55";
            p(101).Value = "21.5";

            Assert.Equal(AsyncCommResult.OK, DeviceCommunicationTests.run(c => m_applicationControlManager.beginWriteTreeNodes(nodesOf(100, 101), false, false, false, false, GUIModeHandling.Normal, c)));
            Assert.Equal((43 << 8) | 85, register(a_nRegister));

            CKTCommPInvoke.EvteRiaPIWriteHRBlock(a_nRegister, 1, new ushort[] { (37 << 8) | 70 });
            Assert.Equal(AsyncCommResult.OK, DeviceCommunicationTests.run(c => m_applicationControlManager.beginReadTreeNodes(nodesOf(100, 101), false, false, false, false, GUIModeHandling.Normal, c)));
            Assert.Equal("40", p(100).Value);
            Assert.Equal(18.5, p(101).doubleValue);
        }

        /// <summary>
        /// The connection dialog stores an empty port when none is chosen; the library's connect
        /// then leaves the controller unconnected.
        /// </summary>
        [Fact]
        public void aConnectWithoutAPortIsAnsweredAsNotConnected()
        {
            loadModule("Trovis5576");
            using (CRegistrySettingsKey settings = CRegistrySettingsKey.currentUser("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\KTSPPGUI"))
            {
                object port = settings.GetValue("COM");
                settings.SetValue("COM", "");
                try
                {
                    Assert.Equal(AsyncCommResult.Error, DeviceCommunicationTests.run(c => m_applicationControlManager.beginConnectToDevice(Guid.NewGuid(), c, false, false, null)));
                    Assert.False(m_applicationControlManager.communicationManager.communicationInterface.remoteClientConnection.isDeviceConnected);
                }
                finally
                {
                    settings.SetValue("COM", port ?? "COM1");
                }
            }
        }
    }
}
