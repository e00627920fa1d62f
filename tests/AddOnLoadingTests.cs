using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The add-ons the configuration names are created by the application control manager from
    /// their assembly and class, and get their settings and the module database.
    /// </summary>
    [Collection(SettingsTests.COLLECTION)]
    public class AddOnLoadingTests
    {
        private readonly CTV4BaseDatabase m_database;
        private readonly CTV4ApplicationControlManager m_applicationControlManager;

        public AddOnLoadingTests()
        {
            // The add-on tests look up installed add-ons under MODULE_FULL_KEY, so the test
            // configuration is ensured before anything reads it.
            SettingsTests.CTestConfiguration.ensure();
            m_database = new CTV4BaseDatabase(SettingsTests.CTestConfiguration.MODULE_FULL_KEY);
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            // The manager gets the module database it hands to each add-on; the second argument is
            // left null.
            m_applicationControlManager = new CTV4ApplicationControlManager(m_database, null);
        }

        /// <summary>
        /// An add-on that records what the program hands it.
        /// </summary>
        public class CTestAddOn : ITV4AddOn
        {
            public IBaseDatabase database { get; private set; }

            public Dictionary<string, string> otherSettings { get; private set; }

            public List<string> calls { get; } = new List<string>();

            /// <summary>
            /// The test add-on contributes no windows, menu items, toolbar items or list view
            /// columns, so these lists are null.
            /// </summary>
            public IList<IAddOnWindow> addOnWindows { get { return null; } }

            public IList<IAddOnMenuItem> addOnMenuItems { get { return null; } }

            public IList<IAddOnToolBarItem> addOnToolBarItems { get { return null; } }

            public IList<IAddOnListViewColumn> addOnListViewColumns { get { return null; } }

            public void setDatabase(IBaseDatabase a_database)
            {
                database = a_database;
                calls.Add("setDatabase");
            }

            public void setOtherSettings(Dictionary<string, string> a_otherSettings)
            {
                otherSettings = a_otherSettings;
                calls.Add("setOtherSettings");
            }

            public void startAddOn()
            {
                calls.Add("startAddOn");
            }

            public void startAddOnsCompleted()
            {
                calls.Add("startAddOnsCompleted");
            }
        }

        [Fact]
        public void configuredAddOnIsCreatedWithSettingsDatabaseAndFilter()
        {
            IList<CAddOnDesc> addOnDescs = CSettingsManager.getInstalledAddOns(SettingsTests.CTestConfiguration.MODULE_FULL_KEY)
                .Where(a => a.name == SettingsTests.CTestConfiguration.ADDON_NAME).ToList();

            m_applicationControlManager.loadAddOns(addOnDescs);
            m_applicationControlManager.startAddOns();

            CTestAddOn addOn = Assert.IsType<CTestAddOn>(Assert.Single(m_applicationControlManager.addOns));
            Assert.Same(m_database, addOn.database);
            Assert.Equal("hello", addOn.otherSettings["Greeting"]);
            // The order is fixed: other settings before the database, then start, then
            // startAddOnsCompleted once all add-ons have started.
            Assert.Equal(new[] { "setOtherSettings", "setDatabase", "startAddOn", "startAddOnsCompleted" }, addOn.calls);
            // The user level filter of the add-on holds only level 1, and a version filter is only
            // present when one is configured.
            Assert.Equal(new[] { 1 }, m_applicationControlManager.addOnUserLevelFilterDict[addOn]);
            Assert.False(m_applicationControlManager.addOnVersionFilterDict.ContainsKey(addOn));
        }

        [Fact]
        public void automatedTestAddOnIsConfiguredFromItsAssemblyInTheProgramFolder()
        {
            CAddOnDesc desc = CSettingsManager.getInstalledAddOns(SettingsTests.CTestConfiguration.MODULE_FULL_KEY).Single(a => a.name == "AutoTestAddOnV2");

            // its window is WPF, so the add-on is not created here
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, desc.assembly + ".dll")));
            // The type is checked without creating it; GetType with throwOnError true makes a
            // missing type fail the test with an exception instead of a null.
            Assert.True(typeof(ITV4AddOn).IsAssignableFrom(System.Reflection.Assembly.Load(desc.assembly).GetType(desc.type, true)));
            Assert.False(desc.isDisabled);
        }

        [Fact]
        public void classThatIsNoAddOnIsRefused()
        {
            // A class of this test assembly that does not implement ITV4AddOn.
            CAddOnDesc desc = new CAddOnDesc("NoAddOn") { assembly = typeof(AddOnLoadingTests).Assembly.GetName().Name, type = typeof(AddOnLoadingTests).FullName };

            Assert.Throws<InvalidOperationException>(() => m_applicationControlManager.loadAddOns(new[] { desc }));
            // A refused add-on leaves no entry behind.
            Assert.Empty(m_applicationControlManager.addOns);
        }

        [Fact]
        public void unknownAssemblyIsNotLoaded()
        {
            // The assembly name keeps its ".dll" suffix, which resolves to no assembly.
            CAddOnDesc desc = new CAddOnDesc("Missing") { assembly = "NoSuchAddOnAssembly.dll", type = "NoSuch.CAddOn" };

            Assert.Throws<FileNotFoundException>(() => m_applicationControlManager.loadAddOns(new[] { desc }));
            Assert.Empty(m_applicationControlManager.addOns);
        }
    }
}
