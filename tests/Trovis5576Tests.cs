extern alias Trovis5576;

using System;
using System.IO;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using TrovisDllGemeinsameKlassen;
using _55xx;
using Xunit;
using CConfiguration_260 = Trovis5576::IXRIRIO.Trovis5576_TV4.CConfiguration_260;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5576 module: its complete controller image (parameter 9999) is made from
    /// its tree through its own SPP table (KTSPP5576.xml) and firmware library; the hooks of its
    /// version 2.60 run as the program calls them, the controller played by the KT stand-in
    /// behind the SCS2 stand-in.
    /// </summary>
    public class Trovis5576Tests : IDisposable
    {
        private static readonly string s_strModuleDirectory = Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", "Trovis5576");
        private readonly CKTController m_controller = new CKTController("Trovis5576");

        public Trovis5576Tests()
        {
            CConfiguration_260.m_dbSPPTabelle = CommonFunctions.SPPDictionaryErzeugen(s_strModuleDirectory, "5576", "260");
        }

        public void Dispose()
        {
            m_controller.Dispose();
        }

        private CBaseParameter p(int a_nId)
        {
            return m_controller.p(a_nId);
        }

        /// <summary>
        /// The register of the controller's memory that holds the image position (two positions a
        /// register, the even one in the low byte).
        /// </summary>
        private static ushort imageWord(int a_nPosition, ushort? a_nNewValue = null)
        {
            uint nRegister = (uint)(4000 + a_nPosition / 2);
            if (a_nNewValue.HasValue)
            {
                CKTController.setRegisters(nRegister, a_nNewValue.Value);
            }
            return CKTController.registers(nRegister, 1)[0];
        }

        [Fact]
        public void theCompleteImageOfParameter9999CarriesThe5576AndItsTree()
        {
            CBaseDatabase database = new CBaseDatabase();
            database.loadDatabase(Path.Combine(s_strModuleDirectory, "Trovis5576.xml"));
            database.setAdditionalValue("ModuleDirectory", database.moduleDirectory);
            database.getParameter(2).Value = "250";
            database.getParameter(100).Value = "40";

            CConfiguration_260.ErzeugeKomplettesAbbildFuerID9999(database.currentParameterTable.parameters.Values.Cast<ITreeItem>().ToList());

            byte[] stored = ByteArrayUtils.FromHexString(database.getParameter(9999).Value);
            Assert.Equal(5576, ByteArrayUtils.getUshort(stored, 0));
            Assert.Equal(250, ByteArrayUtils.getUshort(stored, 2));
            byte[] image = AppDatenaustausch.GetAbbildFromCompressedString(database.getParameter(9999).Value);
            Assert.Equal(40 + 30, image[800]);
            Assert.Equal(250, BitConverter.ToUInt16(image, 1578));
        }

        /// <summary>
        /// The function block string holds three bytes a level (CO1, CO2, CO4 ... CO8, CO3), one
        /// bit a block; CO9 has its own three bytes.
        /// </summary>
        [Fact]
        public void theFunctionBlockStringsSwitchTheBlocksOfTheirLevels()
        {
            p(10102).Value = "1";
            p(225).Value = "0A0000040000" + new string('0', 36);
            Assert.True(p(225).postEdit(null));
            Assert.Equal(new[] { "1", "0", "1" }, new[] { 10101, 10102, 10103 }.Select(n => p(n).Value));
            Assert.Equal("1", p(10202).Value);

            p(226).Value = "040000";
            Assert.True(p(226).postEdit(null));
            Assert.Equal(new[] { "0", "1" }, new[] { 10901, 10902 }.Select(n => p(n).Value));
        }

        /// <summary>
        /// A changed controller parameter goes through the image of the firmware library (the room
        /// temperature in half degrees); the defaults are those of the library's cold start, here
        /// the erased memory of the firmware stand-in (a temperature byte 0xFF is -30 °C).
        /// </summary>
        [Fact]
        public void aControllerParameterGoesThroughTheImageAndItsDefaultIsTheColdStarts()
        {
            p(101).Value = "21.3";
            Assert.True(p(101).postEdit(null));
            Assert.Equal(21.0, p(101).doubleValue);

            m_controller.manager.database.loadDefaults();
            Assert.Equal("-30", p(100).Value);
        }

        [Fact]
        public void theConvertersShowTheNamesOfTheirTablesAndOptions()
        {
            p(500).Value = "2";
            Assert.Equal("Night mode", p(500).getProcessed());
            p(500).setProcessed("Day mode");
            Assert.Equal("1", p(500).Value);

            p(393).Value = "1";
            Assert.Equal("Ein", p(393).getProcessed());
            p(410).setProcessed("RK1 + TWW");
            Assert.Equal("9", p(410).Value);
            p(420).setProcessed("Aus");
            Assert.Equal("0", p(420).Value);

            // a function that the analogue inputs of the plant don't offer is marked
            p(440).Value = "3";
            Assert.Equal("Function 3", p(440).getProcessed());
            Assert.Equal(0, p(440).iconIndex);
            p(440).setProcessed("Function 2");
            Assert.Equal("2", p(440).Value);
        }

        /// <summary>
        /// A firmware version outside the module's range is shown as the device's and the module
        /// keeps its own; an error code read as 0xFFFF (erased memory) is no error on 2.60.
        /// </summary>
        [Fact]
        public void theChecksAfterAReadTakeTheControllersVersionAndErrorCode()
        {
            m_controller.connect(260, 0);
            imageWord(1578, 150);
            imageWord(1156, 0xFFFF);

            Assert.Equal(AsyncCommResult.OK, m_controller.read(2, 470));
            Assert.Equal("260", p(2).Value);
            Assert.Equal("150", p(5).Value);
            Assert.Equal("0", p(470).Value);
        }

        /// <summary>
        /// Before a week array is written it is joined from its seven days (six bytes each).
        /// </summary>
        [Fact]
        public void aWeekArrayIsJoinedFromItsDaysBeforeItIsWritten()
        {
            m_controller.connect(260, 0);
            p(140).Value = "0F0000000000";
            p(146).Value = "0000000000F0";

            Assert.Equal(AsyncCommResult.OK, m_controller.write(171));
            Assert.Equal("0F0000000000" + new string('0', 60) + "0000000000F0", p(171).Value);
            Assert.Equal(0x000F, imageWord(946));
            Assert.Equal(0xF000, imageWord(986));
        }

        [Fact]
        public void theClockOfTheControllerIsSetToThePcsTime()
        {
            m_controller.connect(260, 0);
            m_controller.manager.currentSelectedTreeNodes.Add(m_controller.nodesOf(480)[0]);

            m_controller.manager.editCurrentSelectedTreeNodes();

            Assert.Equal(DateTime.Now.Year, imageWord(1162));
            Assert.Equal(DateTime.Now.Day * 100 + DateTime.Now.Month, imageWord(1160));
        }

        [Fact]
        public void aHolidayDayTypedAsItsNumberIsKept()
        {
            p(700).setProcessed("45");
            Assert.Equal("45", p(700).Value);
        }

        [Fact]
        public void anEditedOldFileEntryThatDoesNotFitItsOldByteLeavesTheRestOfTheOldImage()
        {
            p(100).Value = "300";
            p(101).Value = "21.5";
            var oldFile = new System.Collections.Generic.List<CommonFunctions.ParameterEntry> { new CommonFunctions.ParameterEntry { Id = "100", communicationItem = "100" }, new CommonFunctions.ParameterEntry { Id = "101", communicationItem = "101" } };
            var oldTable = new System.Collections.Generic.Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> { { "100", new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY { nPos = 800, strType = "1", bOfflineWrite = true } }, { "101", new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY { nPos = 801, strType = "4", bOfflineWrite = true } } };
            var image = new Trovis5576::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);

            Trovis5576::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.AltesReglerAbbildGenerieren(new ITreeItem[] { p(100) }, oldFile, new System.Collections.Generic.List<string> { "100" }, image, oldTable);

            Assert.Equal(43, image.aDatentraegerabbild[801]);
        }

        /// <summary>
        /// The week of a time programme goes to its seven days; public holidays and holiday periods
        /// are sorted and packed as day and month bytes.
        /// </summary>
        [Fact]
        public void theWeekGoesToItsDaysAndTheHolidaysAreSortedAndPacked()
        {
            p(150).Value = "0F0000000000";
            Assert.True(p(150).postEdit(null));
            Assert.All(Enumerable.Range(104, 7), n => Assert.Equal("0F0000000000", p(n).Value));
            Assert.Equal(new string('0', 24), p(150).Value);

            p(600).Value = "45";
            p(601).Value = "1";
            Assert.True(p(600).postEdit(null));
            Assert.Equal(new[] { "1", "45", "0" }, new[] { 600, 601, 602 }.Select(n => p(n).Value));
            Assert.Equal("01010e02" + new string('0', 72), p(620).Value);

            p(702).Value = "100:110";
            p(705).Value = "10:20";
            Assert.True(p(702).postEdit(null));
            Assert.Equal(new[] { "10", "20", "10:20", "100", "110", "100:110" }, Enumerable.Range(700, 6).Select(n => p(n).Value));
            Assert.StartsWith("0a011401", p(731).Value);
        }

        /// <summary>
        /// A switched function block goes through the firmware library with its level (the level's
        /// directory and number before its blocks): the image made from the tree comes back, so the
        /// function block string follows the switch (CO1 F03, bit 3 of byte 200) and the block's
        /// parameter, which the image does not hold, keeps its value.
        /// </summary>
        [Fact]
        public void aSwitchedFunctionBlockComesBackThroughTheFirmwareLibrary()
        {
            p(20001).Value = "7";
            p(10103).Value = "1";
            Assert.True(p(10103).postEdit(null));
            Assert.Equal("08" + new string('0', 46), p(225).Value);
            Assert.Equal("7", p(20001).Value);
        }

        /// <summary>
        /// A changed block parameter (CO9 F19, its second) goes through the firmware library with
        /// its block and level: the image made from the tree comes back, with the switch of CO9 F01
        /// in the CO9 string.
        /// </summary>
        [Fact]
        public void aChangedBlockParameterComesBackThroughTheFirmwareLibrary()
        {
            p(10901).Value = "1";
            p(20140).Value = "3";
            Assert.True(p(20140).postEdit(null));
            Assert.Equal("020000", p(226).Value);
            Assert.Equal("3", p(20140).Value);
        }
    }
}
