using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.FENTELOR;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// A shipped KT module as the program talks to its controller: the module loaded as the start
    /// loads it, the KT protocol library created by the communication manager and set by the server
    /// dialog to the embedded communication server (the SCS2 stand-in), the controller played by the
    /// KT stand-in, whose holding registers the tests read and set.
    /// </summary>
    internal sealed class CKTController : IDisposable
    {
        private readonly KTProtocolLibraryTests.CServer m_server = new KTProtocolLibraryTests.CServer();
        public readonly CTV4ApplicationControlManager manager;

        public CKTController(string a_strModule)
        {
            manager = DeviceCommunicationTests.startModule("Controller", a_strModule);
            manager.communicationManager.communicationInterface.showServerDialog(false, m_server.startKey);
        }

        public void Dispose()
        {
            manager.goOffline();
            manager.communicationManager.shutDownCommunication();
            m_server.Dispose();
        }

        public CBaseParameter p(int a_nId)
        {
            return manager.database.getParameter(a_nId);
        }

        /// <summary>
        /// Connects to the controller, which then reports a_nVersions from register 3 on (its
        /// firmware version, then its hardware version).
        /// </summary>
        public void connect(params ushort[] a_nVersions)
        {
            Assert.Equal(AsyncCommResult.OK, DeviceCommunicationTests.run(c => manager.beginConnectToDevice(Guid.NewGuid(), c, false, false, null)));
            setRegisters(3, a_nVersions);
        }

        public List<IBaseTreeNode> nodesOf(params int[] a_nIds)
        {
            return manager.database.currentTreeTable.nodeList.Where(n => n.treeItemType == TTreeItemTypes.cParameter && a_nIds.Contains(n.treeItemParameter.id)).ToList();
        }

        public AsyncCommResult read(params int[] a_nIds)
        {
            return DeviceCommunicationTests.run(c => manager.beginReadTreeNodes(nodesOf(a_nIds), false, false, false, false, GUIModeHandling.Normal, c));
        }

        public AsyncCommResult write(params int[] a_nIds)
        {
            return DeviceCommunicationTests.run(c => manager.beginWriteTreeNodes(nodesOf(a_nIds), false, false, false, false, GUIModeHandling.Normal, c));
        }

        public static ushort[] registers(uint a_nFirst, uint a_nCount)
        {
            ushort[] values = new ushort[a_nCount];
            CKTCommPInvoke.EvteRiaPIReadHRBlock(a_nFirst, a_nCount, values);
            return values;
        }

        public static void setRegisters(uint a_nFirst, params ushort[] a_nValues)
        {
            CKTCommPInvoke.EvteRiaPIWriteHRBlock(a_nFirst, (uint)a_nValues.Length, a_nValues);
        }
    }
}
