using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.UserTreeAddOn;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The user tree's folders are written to a *.TroUserTree file and read back into the tree of
    /// another session of the same module.
    /// </summary>
    public class UserTreeAddOnTests : IDisposable
    {
        /// <summary>
        /// A directory of its own per test instance, removed with everything in it by Dispose.
        /// </summary>
        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "UserTreeAddOnTests_" + Guid.NewGuid().ToString("N"));
        private readonly string m_strDatabaseFile;

        public UserTreeAddOnTests()
        {
            Directory.CreateDirectory(m_strDirectory);
            CTurboDataSet ds = new CTurboDataSet();
            // A minimal module: one root folder holding the two parameters Travel and Speed.
            ds.addTable(table("_Main", new[] { "ID", "Value" }, new[] { "ModuleKey", "Module" }, new[] { "ModuleName", "Module" }));
            ds.addTable(table("_Versions", new[] { "Nr", "Name", "Released" }, new[] { "1", "V1", "1" }));
            ds.addTable(table("_Levels", new[] { "ID", "Name", "Visible" }, new[] { "0", "User", "1" }));
            ds.addTable(table("_Parameters", new[] { "ID", "Type", "Name", "Unit", "Help", "Default" },
                new[] { "1", "VALUE", "Travel", "mm", "", "15" },
                new[] { "2", "VALUE", "Speed", "mm/s", "", "3" }));
            ds.addTable(table("_Tree", new[] { "ID", "Parent", "Type", "Parameter", "Name" },
                new[] { "1", "", "DIR", "", "Module" },
                new[] { "2", "1", "PAR", "1", "" },
                new[] { "3", "1", "PAR", "2", "" }));
            m_strDatabaseFile = Path.Combine(m_strDirectory, "Module.xml");
            ds.saveXml(m_strDatabaseFile);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        private CTV4ApplicationControlManager openModule(out CTV4BaseDatabase a_database)
        {
            a_database = new CTV4BaseDatabase("Family\\Module");
            a_database.loadDatabase(m_strDatabaseFile);
            CTV4ApplicationControlManager manager = new CTV4ApplicationControlManager(a_database, null);
            a_database.setAdditionalValue("ApplicationRemoteControl", manager);
            return manager;
        }

        private static List<ITV4DirectoryTreeNode> userFolders(IBaseDatabase a_database)
        {
            // Only singelton user folders directly under the root count; the module's own
            // directory nodes are not included.
            return a_database.currentTreeTable.rootNode.childNodes.OfType<ITV4DirectoryTreeNode>()
                .Where(d => d.directoryType == CUserTreeDirectoryType.singelton).ToList();
        }

        [Fact]
        public void AUserFolderWithItsParametersComesBackFromATroUserTreeFile()
        {
            CTV4ApplicationControlManager manager = openModule(out CTV4BaseDatabase database);
            IBaseTreeNode root = database.currentTreeTable.rootNode;
            ITV4DirectoryTreeNode folder = manager.createVirtualDirectory((IBaseDirectoryTreeNode)root, CUserTreeDirectoryType.singelton);
            // Child 1 of the root is the tree node of parameter 2, Speed.
            manager.addVirtualTreeNodesWithSubParameters(folder, new List<IBaseTreeNode> { root.childNodes[1] }, CUserTreeDirectoryType.singelton);
            CTurboDataSet saved = new CTurboDataSet();
            manager.saveVirtualTreeToDataset(saved, CUserTreeDirectoryType.singelton);
            string strFile = Path.Combine(m_strDirectory, "Module_v1_UserTree.TroUserTree");
            saved.saveXml(strFile);

            CTV4ApplicationControlManager other = openModule(out CTV4BaseDatabase otherDatabase);
            // The second session starts without user folders, so the folder found afterwards comes
            // only from the file.
            Assert.Empty(userFolders(otherDatabase));
            CTurboDataSet read = new CTurboDataSet();
            read.readXml(strFile, false);
            other.loadVirtualTreeFromDataset(read, CUserTreeDirectoryType.singelton);

            ITV4DirectoryTreeNode loaded = Assert.Single(userFolders(otherDatabase));
            IBaseTreeNode parameter = Assert.Single(loaded.childNodes);
            Assert.Equal(TTreeItemTypes.cParameter, parameter.treeItemType);
            // Only the last part of the full name is compared, because the separator in it may be
            // either slash.
            Assert.Equal("Speed", ((ITV4TreeNode)parameter).fullName.Split('\\', '/').Last());
        }
    }
}
