using System;
using System.IO;
using System.Reflection;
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
    }
}
