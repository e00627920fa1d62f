using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.TrendViewerAddOn;
using Xunit;

namespace IXRIRIO.Tests
{
    public partial class DeviceCommunicationTests
    {
        /// <summary>
        /// The trend viewer's own online mode as its window runs it: a connection of its own, then
        /// reads of its trend folders through the control manager; each value read from the device
        /// becomes a point of the parameter's graph, at its time since the first read.
        /// </summary>
        [Fact]
        public void aTrendParameterIsSampledOnlineFromTheDevice()
        {
            loadModule("Positioner", "Trovis3730");
            m_device.clear();
            m_device["SetPoint"] = new byte[] { 0x42, 0x2A, 0x00, 0x00 }; // 42.5
            ITV4DirectoryTreeNode folder = m_applicationControlManager.createVirtualDirectory(m_database.currentTreeTable.rootNode, CTrendViewerDirectoryType.singelton);
            IBaseTreeNode setPoint = m_database.currentTreeTable.nodeList.First(n => n.treeItemType == TTreeItemTypes.cParameter && n.treeItemParameter.id == 21);
            m_applicationControlManager.addVirtualTreeNode(folder, setPoint, CTrendViewerDirectoryType.singelton, true);
            CLoggingDataCore dataCore = new CLoggingDataCore();
            CTrendViewerSampler sampler = new CTrendViewerSampler(new CAxeCore());
            sampler.addTarget(21, dataCore, new CAxeCore());
            sampler.updateSubscriptions(folder.childNodes);
            sampler.start();
            List<IBaseTreeNode> folders = new List<IBaseTreeNode>() { folder };

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginConnectToDevice(Guid.NewGuid(), c, true, true, null)));
            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadTreeNodes(folders, true, false, false, true, GUIModeHandling.Normal, c)));
            m_device["SetPoint"] = new byte[] { 0x42, 0x64, 0x00, 0x00 }; // 57
            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadTreeNodes(folders, true, false, false, true, GUIModeHandling.Normal, c)));

            Assert.Equal(2, dataCore.graphPoints.Count);
            Assert.Equal(new TGraphPoint() { x = 0, y = 42.5, isVisible = true }, dataCore.graphPoints[0]);
            Assert.Equal(57, dataCore.graphPoints[1].y);
            Assert.True(dataCore.graphPoints[1].x > 0);
        }
    }
}
