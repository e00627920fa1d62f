using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// Links "&amp;[T][0x]id[.column]" and the aliases of a "_LINKS" table are resolved to the
    /// current values of a module database.
    /// </summary>
    public class LinksTableTests : IDisposable
    {
        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "LinksTableTests_" + Guid.NewGuid().ToString("N"));
        private readonly CTV4BaseDatabase m_database;

        public LinksTableTests()
        {
            Directory.CreateDirectory(m_strDirectory);
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_Main", new[] { "ID", "Value" }, new[] { "ModuleKey", "Module" }, new[] { "ModuleName", "Module" }));
            ds.addTable(table("_Versions", new[] { "Nr", "Name", "Released" }, new[] { "1", "V1", "1" }));
            ds.addTable(table("_Levels", new[] { "ID", "Name", "Visible" }, new[] { "0", "User", "1" }, new[] { "1", "Service", "1" }));
            ds.addTable(table("_Parameters", new[] { "ID", "Type", "Name", "Unit", "Help", "Default" },
                new[] { "1", "VALUE", "Travel", "mm", "TravelHelp", "15" },
                new[] { "2", "STRING", "Factor", "", "", "2,5" }));
            // Nodes 2 and 3 both show parameter 1, but node 2 is visible only from level 1 on.
            ds.addTable(table("_Tree", new[] { "ID", "Parent", "Type", "Parameter", "Name", "VisibleLevel" },
                new[] { "1", "", "DIR", "", "Module" },
                new[] { "2", "1", "PAR", "1", "", "1" },
                new[] { "3", "1", "PAR", "1" },
                new[] { "4", "1", "PAR", "2" }));
            string strFile = Path.Combine(m_strDirectory, "Module.xml");
            ds.saveXml(strFile);

            m_database = new CTV4BaseDatabase("Family\\Module");
            m_database.loadDatabase(strFile);
            m_database.setAdditionalValue("ApplicationRemoteControl", new CTV4ApplicationControlManager(m_database, null));
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        private static CLinksTable links(params string[][] a_rows)
        {
            return new CLinksTable(table("_LINKS", new[] { "ID", "Link" }, a_rows));
        }

        [Fact]
        public void ALinkGivesItsKindAndNumberAndABadOneIsRefused()
        {
            CTroDBLink link = new CTroDBLink();
            List<string> changed = new List<string>();
            link.PropertyChanged += (object s, PropertyChangedEventArgs e) => changed.Add(e.PropertyName);

            // "T" marks a tree link and 0x1A is 26. The three change events come in this order.
            link.rawLink = "&T0x1A";
            Assert.True(link.isTreeLink);
            Assert.Equal(26, link.linkID);
            Assert.Equal(new[] { "rawLink", "isTreeLink", "linkID" }, changed);

            link.rawLink = "&42";
            Assert.False(link.isTreeLink);
            Assert.Equal(42, link.linkID);

            // A refused link leaves rawLink at its last good value, "&42".
            Assert.ThrowsAny<Exception>(() => link.rawLink = "T42");
            Assert.ThrowsAny<Exception>(() => link.rawLink = "&T0xZZ");
            Assert.Equal("&42", link.rawLink);
        }

        [Fact]
        public void LinksAndAliasesResolveToTheCurrentValues()
        {
            CLinkResolver resolver = new CLinkResolver(m_database, links(new[] { "Travel", "&T0x3" }));

            // The alias and the link both reach node 3, which shows parameter 1's value as a
            // double.
            Assert.Equal(15.0, resolver.getCurrentValueAsObject("&T0x3", null));
            Assert.Equal(15.0, resolver.getCurrentValueAsObject("&Travel", null));
            // The column after the dot is matched without regard to case: ".help" reads the Help
            // column.
            Assert.Equal("mm", resolver.getCurrentValueAsObject("&Travel.Unit", null));
            Assert.Equal("TravelHelp", resolver.getCurrentValueAsObject("&Travel.help", null));
            Assert.Equal(2.5, resolver.getCurrentValueAsObject("&2", null));

            m_database.getParameter(1).Value = "20";
            Assert.Equal(20.0, resolver.getCurrentValueAsObject("&1", null));
        }

        [Fact]
        public void SpecialLinksGiveUserLevelVersionAndTheLastValue()
        {
            CLinkResolver resolver = new CLinkResolver(m_database, null);
            // Level 1 is "Service" in the _Levels table.
            m_database.userLevel = 1;

            Assert.Equal(1, resolver.getCurrentValueAsObject("&%UserLevel%", null));
            Assert.Equal("Service", resolver.getCurrentValueAsObject("&%UserLevelName%", null));
            Assert.Equal(1, resolver.getCurrentValueAsObject("&%Version%", null));
            Assert.Equal("V1", resolver.getCurrentValueAsObject("&%VersionName%", null));
            // LastPropertyValue gives back the value passed as the second argument.
            Assert.Equal("last", resolver.getCurrentValueAsObject("&%LastPropertyValue%", "last"));
            Assert.Equal(false, resolver.getCurrentValueAsObject("&%OnlineMode%", null));
            // An unknown special link comes back unchanged, while the unknown ids below throw.
            Assert.Equal("&%Unknown%", resolver.getCurrentValueAsObject("&%Unknown%", null));
        }

        [Fact]
        public void AParameterLinkFindsTheVisibleNodeShowingIt()
        {
            CLinkResolver resolver = new CLinkResolver(m_database, null);

            // At level 0 a lookup by parameter id finds node 3, since node 2 is hidden; "T2" names
            // the node directly.
            Assert.Same(m_database.currentTreeTable.nodeDictionary[3], resolver.getTreeNodeByName("1"));
            Assert.Same(m_database.currentTreeTable.nodeDictionary[2], resolver.getTreeNodeByName("T2"));
        }

        [Fact]
        public void ReadingOnlineBuildsAVirtualFolderOfTheLinkedNodes()
        {
            IBaseDirectoryTreeNode root = m_database.currentTreeTable.rootNode;
            int nChildren = root.childNodes.Count;

            // The third argument set to true adds one folder as the root's last child. Its nodes
            // follow the order of the _LINKS rows.
            CLinkResolver resolver = new CLinkResolver(m_database, links(new[] { "Travel", "&T0x3" }, new[] { "Factor", "&2" }), true);

            Assert.Equal(nChildren + 1, root.childNodes.Count);
            ITV4DirectoryTreeNode folder = (ITV4DirectoryTreeNode)root.childNodes[nChildren];
            Assert.Same(resolver, folder.directoryType);
            Assert.Equal(new[] { m_database.getParameter(1), m_database.getParameter(2) },
                folder.childNodes.Select(n => (CBaseParameter)n.treeItemParameter).ToArray());
        }

        [Fact]
        public void UnknownOrMalformedLinksThrow()
        {
            CLinkResolver resolver = new CLinkResolver(m_database, null);

            Assert.Throws<ArgumentException>(() => resolver.getCurrentValueAsObject("T0x3", null));
            Assert.Throws<ArgumentException>(() => resolver.getCurrentValueAsObject("&", null));
            Assert.Throws<ArgumentException>(() => resolver.getCurrentValueAsObject("&T0x99", null));
            Assert.Throws<ArgumentException>(() => resolver.getCurrentValueAsObject("&99", null));
            // A link without "&" is refused as soon as the table is read.
            Assert.ThrowsAny<Exception>(() => links(new[] { "Travel", "T0x3" }));
        }

        [Fact]
        public void AChangeOfUserLevelOrLanguageAsksToApplyTheDataAgain()
        {
            CLinkResolver resolver = new CLinkResolver(m_database, null);
            int nCount = 0;
            resolver.applyDataEvent += (object s, EventArgs e) => nCount++;

            m_database.userLevel = 1;
            // Toggled so that the language really changes; each change raises the event once.
            m_database.language = m_database.language == "deu" ? "eng" : "deu";
            Assert.Equal(2, nCount);
        }
    }
}
