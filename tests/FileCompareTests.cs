using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.FileCompareAddOn;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The file compare add-on loads parameter files and compares the current values of the
    /// module with them: equal, different, rising or falling over the files and the current value.
    /// </summary>
    public class FileCompareTests : IDisposable
    {
        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "FileCompareTests_" + Guid.NewGuid().ToString("N"));
        private readonly CTV4BaseDatabase m_database;
        private readonly CTroFileComparer m_comparer;
        private readonly CFileCompareListViewColumn m_column;

        public FileCompareTests()
        {
            Directory.CreateDirectory(m_strDirectory);
            // The module has precision 0.5. Travel is a value with one decimal, mode a combo from
            // the Modes table, and pressure a value that no test changes.
            m_database = loadModule("Module");
            m_comparer = new CTroFileComparer(m_database);
            m_column = new CFileCompareListViewColumn();
            m_column.setDatabase(m_database);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        private CTV4BaseDatabase loadModule(string a_strModuleKey)
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_Main", new[] { "ID", "Value" }, new[] { "ModuleKey", a_strModuleKey }, new[] { "ModuleName", a_strModuleKey }, new[] { "Precision", "0.5" }));
            ds.addTable(table("_Versions", new[] { "Nr", "Name", "Released" }, new[] { "1", "V1", "1" }));
            ds.addTable(table("_Levels", new[] { "ID", "Name", "Visible" }, new[] { "0", "User", "1" }));
            ds.addTable(table("_Parameters", new[] { "ID", "Type", "Name", "Unit", "Default", "Decimals", "Table" },
                new[] { "1", "VALUE", "Travel", "mm", "15", "1" },
                new[] { "2", "COMBO", "Mode", "", "0", "", "Modes" },
                new[] { "3", "VALUE", "Pressure", "bar", "2", "1" }));
            ds.addTable(table("_Tree", new[] { "ID", "Parent", "Type", "Parameter", "Name" },
                new[] { "1", "", "DIR", "", "Module" },
                new[] { "2", "1", "PAR", "1" },
                new[] { "3", "1", "PAR", "2" },
                new[] { "4", "1", "PAR", "3" }));
            ds.addTable(table("Modes", new[] { "Value", "Name" }, new[] { "0", "Automatic" }, new[] { "1", "Manual" }));
            string strFile = Path.Combine(m_strDirectory, a_strModuleKey + ".xml");
            ds.saveXml(strFile);

            CTV4BaseDatabase database = new CTV4BaseDatabase("Family\\" + a_strModuleKey);
            database.loadDatabase(strFile);
            database.setAdditionalValue("ApplicationRemoteControl", new CTV4ApplicationControlManager(database, null));
            return database;
        }

        /// <summary>
        /// Saves the current values of the module as parameter file, with the travel set to the
        /// raw value given.
        /// </summary>
        private string saveFile(CTV4BaseDatabase a_database, string a_strName, string a_strTravel)
        {
            // This changes the database's own travel value, so later saves and compares start from
            // it.
            a_database.getParameter(1).Value = a_strTravel;
            CTroFile file = new CTroFile();
            file.readFromDatabase(a_database, a_database.currentTreeTable.rootNode);
            string strFile = Path.Combine(m_strDirectory, a_strName + ".tro");
            file.writeToFile(strFile);
            return strFile;
        }

        private ITV4TreeNode node(int a_nId)
        {
            // Tree node n shows parameter n - 1; node 1 is the folder.
            return (ITV4TreeNode)m_database.currentTreeTable.nodeDictionary[a_nId];
        }

        /// <summary>
        /// The compare column after loading the files, with the travel at the current raw value.
        /// </summary>
        private string compareTravel(string a_strCurrentTravel, params string[] a_astrFiles)
        {
            m_comparer.loadFiles(a_astrFiles);
            m_column.setComparer(m_comparer);
            m_database.getParameter(1).Value = a_strCurrentTravel;
            // Loading the files first and then setting the current value tests the comparison
            // against the value at export time.
            return m_column.getColumnExportValue(node(2));
        }

        [Fact]
        public void ALoadedFileIsComparedWithTheCurrentValues()
        {
            string strFile = saveFile(m_database, "old", "10");
            m_database.getParameter(2).Value = "1";

            // Rising is shown with the oldest file's value at one decimal. The mode shows the
            // file's text Automatic against the current Manual, and the folder shows nothing.
            Assert.Equal("▲ 10.0", compareTravel("20", strFile));
            Assert.Equal("!= Automatic", m_column.getColumnExportValue(node(3)));
            Assert.Equal("=", m_column.getColumnExportValue(node(4)));
            Assert.Equal("", m_column.getColumnExportValue(node(1)));
            Assert.True(m_column.includeInExport);
        }

        [Fact]
        public void ValuesRisingOverAllFilesAndTheCurrentValueAreRising()
        {
            string strFirst = saveFile(m_database, "first", "10");
            string strSecond = saveFile(m_database, "second", "20");

            Assert.Equal("▲ 10.0", compareTravel("30", strFirst, strSecond));
        }

        [Fact]
        public void ValuesFallingOverAllFilesAndTheCurrentValueAreFalling()
        {
            string strFirst = saveFile(m_database, "first", "30");
            string strSecond = saveFile(m_database, "second", "20");

            Assert.Equal("▼ 30.0", compareTravel("10", strFirst, strSecond));
        }

        [Fact]
        public void ValuesThatRiseAndFallAreOnlyDifferentAndShowTheOldestFile()
        {
            string strFirst = saveFile(m_database, "first", "10");
            string strSecond = saveFile(m_database, "second", "30");

            // 10, 30, 20 rise and then fall, so only the difference is shown, with the oldest
            // value.
            Assert.Equal("!= 10.0", compareTravel("20", strFirst, strSecond));
        }

        [Fact]
        public void StepsWithinThePrecisionOfTheModuleCountAsEqual()
        {
            string strFirst = saveFile(m_database, "first", "10");
            string strSecond = saveFile(m_database, "second", "10.4");

            // Steps of 0.4 and -0.2 stay within the precision 0.5, so all count as equal. A
            // current value of 11 is 0.6 above 10.4 and makes the travel rise.
            Assert.Equal("=", compareTravel("10.2", strFirst, strSecond));
            m_database.getParameter(1).Value = "11";
            Assert.Equal("▲ 10.0", m_column.getColumnExportValue(node(2)));
        }

        [Fact]
        public void FilesAreOrderedByTheirTimeNotByTheOrderTheyAreGiven()
        {
            string strFirst = saveFile(m_database, "first", "10");
            string strSecond = saveFile(m_database, "second", "20");

            // The files are given newest first, yet the stored values come oldest first.
            Assert.Equal("▲ 10.0", compareTravel("30", strSecond, strFirst));
            List<KeyValuePair<DateTime, TConvertInResult>> values = m_comparer.dict[m_comparer.getFullName(node(2))];
            Assert.Equal(new[] { "10.0", "20.0" }, new[] { values[0].Value.Value, values[1].Value.Value });
        }

        [Fact]
        public void TextsAreEqualOnlyWhenAllFilesHoldTheCurrentText()
        {
            string strFirst = saveFile(m_database, "first", "10");
            m_database.getParameter(2).Value = "1";
            string strSecond = saveFile(m_database, "second", "10");

            compareTravel("10", strFirst, strSecond);
            // The first file holds Automatic and the second Manual, so the mode differs even
            // though the current text matches the newer file.
            Assert.Equal("!= Automatic", m_column.getColumnExportValue(node(3)));
            Assert.Equal("=", m_column.getColumnExportValue(node(2)));
        }

        [Fact]
        public void ParametersTheFilesLackAreNotCompared()
        {
            CTroFile file = new CTroFile();
            file.headerData.database = "Module";
            // Only parameter 1 is written, so pressure gets no entry in the comparison.
            file.parameterData.add(new CTroParameter("1", "10", "10.0", 0));
            string strFile = Path.Combine(m_strDirectory, "travel.tro");
            file.writeToFile(strFile);

            Assert.Equal("▲ 10.0", compareTravel("20", strFile));
            Assert.False(m_comparer.dict.ContainsKey(m_comparer.getFullName(node(4))));
            Assert.Equal("", m_column.getColumnExportValue(node(4)));
        }

        /// <summary>
        /// The shipped 3730: every parameter of a folder has a name of its own, so a node is
        /// compared with the values of its own parameter (here the serial number, parameter 1, and
        /// a screen setting of the histogram).
        /// </summary>
        [Fact]
        public void TwoFilesOfTheShippedPositionerDifferInTheValuesChangedBetweenThem()
        {
            CTV4BaseDatabase database = new CTV4BaseDatabase("Positioner\\Trovis3730");
            // This is read from the Modules folder beside the test binaries, so that folder must
            // be copied to the output.
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            database.setAdditionalValue("ApplicationRemoteControl", new CTV4ApplicationControlManager(database, null));
            string strFirst = saveFile(database, "first", "15");
            database.getParameter(123).Value = "5";
            string strSecond = saveFile(database, "second", "30");
            CFileCompareListViewColumn column = new CFileCompareListViewColumn();
            column.setDatabase(database);
            CTroFileComparer comparer = new CTroFileComparer(database);
            comparer.loadFiles(new[] { strFirst, strSecond });
            column.setComparer(comparer);

            // Values of length 1 or 0 are "=" or empty, so only the nodes with a mark and a file
            // value remain.
            Assert.Equal(new[] { 3, 304 }, database.currentTreeTable.nodeList.OfType<ITV4TreeNode>().Where(n => column.getColumnExportValue(n).Length > 1).Select(n => n.id));
        }

        [Fact]
        public void AFileOfAnotherModuleIsRefusedAndKeepsTheEarlierComparison()
        {
            string strOwn = saveFile(m_database, "own", "10");
            string strOther = saveFile(loadModule("Other"), "other", "10");
            m_comparer.loadFiles(new[] { strOwn });

            // The refused load throws and leaves the comparison of the earlier file in place.
            Assert.Throws<InvalidDataException>(() => m_comparer.loadFiles(new[] { strOther }));
            Assert.True(m_comparer.dict.ContainsKey(m_comparer.getFullName(node(2))));
        }
    }
}
