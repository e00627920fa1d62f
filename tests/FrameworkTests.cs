using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The additional values the start registers for the hooks: the operating mode tells a hook
    /// the action the program runs and the user level.
    /// </summary>
    public class FrameworkTests : IDisposable
    {
        /// <summary>
        /// Static because the hook is called by name as a static method. It is locked since the
        /// hook runs inside the asynchronous read.
        /// </summary>
        private static readonly List<string> s_recordedModes = new List<string>();

        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "FrameworkTests_" + Guid.NewGuid().ToString("N"));

        public FrameworkTests()
        {
            Directory.CreateDirectory(m_strDirectory);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        /// <summary>
        /// Global hook: records the action and user level the operating mode tells.
        /// </summary>
        public static CSimpleActionResult recordOperatingMode(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            lock (s_recordedModes)
            {
                s_recordedModes.Add(operatingMode.getAction() + ":" + operatingMode.getUserLevel());
            }
            return true;
        }

        [Fact]
        public void AReadOfTheWholeDeviceRunsItsGlobalHooksInActionAllWithTheUserLevel()
        {
            // Hook reference format: assembly name, a colon, the full type name, then the method
            // name with "()".
            string strHook = typeof(FrameworkTests).Assembly.GetName().Name + ":" + typeof(FrameworkTests).FullName + ".recordOperatingMode()";
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_Main", new[] { "ID", "Value" }, new[] { "ModuleKey", "Module" }, new[] { "ModuleName", "Module" }, new[] { "GlobalPreRead", strHook }));
            ds.addTable(table("_Versions", new[] { "Nr", "Name", "Released" }, new[] { "1", "V1", "1" }));
            // A second level makes 1 a valid user level different from the default 0.
            ds.addTable(table("_Levels", new[] { "ID", "Name", "Visible" }, new[] { "0", "User", "1" }, new[] { "1", "Service", "1" }));
            ds.addTable(table("_Parameters", new[] { "ID", "Type", "Name", "Default" }, new[] { "1", "VALUE", "Travel", "15" }));
            ds.addTable(table("_Tree", new[] { "ID", "Parent", "Type", "Parameter", "Name" }, new[] { "1", "", "DIR", "", "Module" }, new[] { "2", "1", "PAR", "1" }));
            string strFile = Path.Combine(m_strDirectory, "Module.xml");
            ds.saveXml(strFile);

            CTV4BaseDatabase database = new CTV4BaseDatabase("Family\\Module");
            database.loadDatabase(strFile);
            CTV4ApplicationControlManager applicationControlManager = new CTV4ApplicationControlManager(database, null);
            // Registering the operating mode as an additional value is how the hook reaches it
            // through the application info.
            database.setAdditionalValue("OperatingMode", applicationControlManager.operatingMode);
            database.userLevel = 1;

            TaskCompletionSource<AsyncCommResult> done = new TaskCompletionSource<AsyncCommResult>();
            // The callback hands the result to the test thread, which waits at most 10 s.
            applicationControlManager.beginReadCompleteDevice((result, bVersionConverted, tag) => done.SetResult(result), null);

            Assert.True(done.Task.Wait(10000));
            Assert.Equal(AsyncCommResult.OK, done.Task.Result);
            Assert.Equal(new[] { "All:1" }, s_recordedModes);
            // The action is reset to None once the read has ended.
            Assert.Equal(TTV4Action.None, ((IOperatingMode)database.getAdditionalValue("OperatingMode")).getAction());
        }
    }
}
