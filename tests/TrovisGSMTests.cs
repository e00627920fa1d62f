using System;
using System.IO;
using System.Reflection;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisGSM_TV4;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS GSM module: its device menu offers the upload of a symbol table, whose
    /// global hook is the upload of the GSM assembly. The hook opens a window, so it is not called here.
    /// </summary>
    public class TrovisGSMTests
    {
        [Fact]
        public void TheUploadEntryOfTheDeviceMenuNamesTheUploadHookOfTheGSMAssembly()
        {
            CBaseDatabase database = new CBaseDatabase();
            database.language = "eng";
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "GSM", "TrovisGSM", "TrovisGSM.xml"));

            int nEntry = Array.IndexOf(database.currentMenuTable.names, "UploadFile");
            Assert.True(database.currentMenuTable.isVisible(nEntry));
            Assert.False(database.currentMenuTable.isSeparator(nEntry));

            CHookCall hook = new CHookCall(database.currentMainTable.getValue(database.currentMenuTable.names[nEntry]));
            MethodInfo upload = typeof(CMain).GetMethod("uploadFile", BindingFlags.Public | BindingFlags.Static);
            Assert.Equal(upload.DeclaringType.Assembly.GetName().Name + ":" + upload.DeclaringType.FullName + "." + upload.Name + "()", hook.definition);
            Assert.Equal(3, upload.GetParameters().Length);
            Assert.Equal("TROVIS GSM", database.moduleName);
        }

        /// <summary>
        /// The main window reads the texts of the device menu from "&lt;translated module
        /// name&gt;_Menu.xml", a name without folder, found beside the program.
        /// </summary>
        [Theory]
        [InlineData("GSM", "TrovisGSM", "UploadFile", "Upload symbol table...")]
        [InlineData("Level", "Trovis5006", "MediaReset", "Reset media")]
        public void TheEntriesOfTheDeviceMenuHaveTheirTexts(string a_strFamily, string a_strModule, string a_strEntry, string a_strText)
        {
            CBaseDatabase database = new CBaseDatabase();
            database.language = "eng";
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", a_strFamily, a_strModule, a_strModule + ".xml"));

            CBaseLanguageResourceManager menuTexts = new CBaseLanguageResourceManager(string.Format("{0}_Menu.xml", database.moduleName));
            menuTexts.setLanguage(database.language);

            Assert.Contains(a_strEntry, database.currentMenuTable.names);
            Assert.All(database.currentMenuTable.names, n => Assert.True(menuTexts.containsString(n)));
            Assert.Equal(a_strText, menuTexts.getString(a_strEntry));
        }
    }
}
