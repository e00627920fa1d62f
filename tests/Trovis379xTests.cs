using System;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 379x module: its database names the default hook of the second module's
    /// regulation mode, which the database calls when the defaults are loaded.
    /// </summary>
    public class Trovis379xTests
    {
        private static CBaseDatabase loadModule()
        {
            CBaseDatabase database = new CBaseDatabase();
            database.language = "eng";
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis379x", "Trovis379x.xml"));
            return database;
        }

        [Fact]
        public void LoadingTheDefaultsGivesTheSecondModuleTheRegulationModeTheHookChooses()
        {
            CBaseDatabase database = loadModule();
            CBaseParameter secondModule = database.getParameter(10);
            // The value as loaded from the module file, before any default hook has run.
            Assert.Equal("1", secondModule.Value);

            database.loadDefaults();

            Assert.Equal("2", secondModule.Value);
            Assert.Equal("Regulation mode 2", secondModule.getProcessed());
        }

        /// <summary>
        /// The first two rows match on both sides and give mode 3. Row three differs from row two
        /// only in the connection type, and row four only in signal B; both fall back to mode 2.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 1, 1, "3")]
        [InlineData(1, 1, 0, 0, "3")]
        [InlineData(0, 1, 0, 0, "2")]
        [InlineData(1, 1, 0, 1, "2")]
        public void TheSecondModuleTakesTheMatchingModeOnlyWhenConnectionAndSignalFunctionsBothMatch(int a_nConnectionType, int a_nActuatorType, int a_nSignalA, int a_nSignalB, string a_strExpected)
        {
            CBaseDatabase database = loadModule();
            database.getParameter(1).intValue = a_nConnectionType;
            database.getParameter(2).intValue = a_nActuatorType;
            database.getParameter(3).intValue = a_nSignalA;
            database.getParameter(4).intValue = a_nSignalB;
            // Kept the same in every row so that only the inline data decide the mode.
            database.getParameter(5).intValue = 2;
            database.getParameter(6).intValue = 3;

            // Loading the default of this one parameter runs the same hook as loading all
            // defaults.
            database.getParameter(10).loadDefault();

            Assert.Equal(a_strExpected, database.getParameter(10).Value);
        }
    }
}
