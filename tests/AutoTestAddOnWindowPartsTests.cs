using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.TrendViewerAddOn;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The parts of the automated test add-on's window that run without WPF: the parameters it adds
    /// to the tree to steer the program from a test, and the comparison of a display check.
    /// </summary>
    public class AutoTestAddOnWindowPartsTests
    {
        /// <summary>
        /// The three add-on parameters are built in this order, and the folder is expected to list
        /// them in the same order.
        /// </summary>
        [Fact]
        public void AddOnParametersInTheTreeSteerTheProgram()
        {
            CTV4BaseDatabase database = new CTV4BaseDatabase("Positioner\\Trovis3730");
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            CTV4ApplicationControlManager manager = new CTV4ApplicationControlManager(database, null);
            ITV4DirectoryTreeNode folder = manager.createVirtualDirectory(database.currentTreeTable.rootNode, CTrendViewerDirectoryType.singelton);

            CUserLevelParameter userLevel = new CUserLevelParameter(database, manager, folder);
            CTrendViewerCloseAllWindows closeAll = new CTrendViewerCloseAllWindows(database, manager, folder);
            CTrendViewerLogFileName fileName = new CTrendViewerLogFileName(database, manager, folder);

            // Children of the folder follow creation order, so reordering the constructors breaks
            // this assertion.
            Assert.Equal(new[] { userLevel.TV4TreeNode, closeAll.TV4TreeNode, fileName.TV4TreeNode }, folder.childNodes);
            // The first add-on parameter takes the id right after the add-on offset. This keeps it
            // clear of the ids of the loaded module.
            Assert.Equal(CAddonParameterBase.ADDON_PARAMETER_ID_OFFSET + 1, userLevel.TV4TreeNode.id);

            // A level two above the current one is written. Afterwards the parameter and the
            // database user level must agree.
            userLevel.TV4TreeNode.treeItemParameter.Value = (database.userLevel + 2).ToString();
            Assert.Equal(userLevel.TV4TreeNode.treeItemParameter.doubleValue, database.userLevel);

            closeAll.TV4TreeNode.treeItemParameter.Value = "0";
            // The raw value "0" is shown processed as "Off".
            Assert.Equal("Off", closeAll.TV4TreeNode.treeItemParameter.getProcessed());

            fileName.TV4TreeNode.treeItemParameter.Value = "run1";
            // The entered name gets the ".log" extension appended.
            Assert.Equal("run1.log", fileName.FileName);
        }

        [Fact]
        public void ADisplayCheckComparesThePixelsInsideItsAreas()
        {
            // 4 x 2 pixels, Bgr32; the live image differs in pixel (1, 0) and in (3, 1), outside the area.
            byte[] reference = new byte[4 * 2 * 4];
            byte[] live = (byte[])reference.Clone();
            // Pixel (x 1, y 0) starts at byte (0 * 4 + 1) * 4 = 4. Its first byte is the blue
            // channel of Bgr32.
            live[(0 * 4 + 1) * 4] = 0xFF;
            // Pixel (3, 1) starts at byte (1 * 4 + 3) * 4 = 28, and byte 30 is red. It lies
            // outside the 2 x 2 area, so it must not count.
            live[(1 * 4 + 3) * 4 + 2] = 0xFF;
            CDisplayCheckArea area = new CDisplayCheckArea { Position = new System.Drawing.Point(0, 0), Size = new System.Drawing.Size(2, 2), Tolerance = 0.5 };

            (byte[] mask, bool successful) = CDisplayComparer.Compare(live, reference, new[] { area }, 4, 2);

            // Three of the four pixels in the area match, giving 0.75, which meets the tolerance
            // of 0.5.
            Assert.Equal(0.75, area.MatchSimilarity);
            Assert.True(successful);
            // Only pixel index 1 is marked in the mask. The differing pixel 7 is outside the area.
            Assert.Equal(new[] { 1 }, Enumerable.Range(0, 8).Where(i => mask[i * 4] != 0));

            area.Tolerance = 0.9;
            // With a tolerance of 0.9, the same 0.75 fails.
            Assert.False(CDisplayComparer.Compare(live, reference, new[] { area }, 4, 2).Successful);
        }
    }
}
