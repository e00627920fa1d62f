extern alias Trovis5575;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using TrovisDllGemeinsameKlassen;
using Trovis5575::IXRIRIO.Trovis5575_TV4;
using _55xx;
using Xunit;
using RENVOTIXAnbindung = Trovis5575::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5575 module: its database names the hooks of the 5575 assembly, which
    /// turn the module tree into the controller's 4096-byte memory image and back over the SPP
    /// table of the KT protocol (KTSPP5575.xml) and the firmware library stand-in.
    /// </summary>
    public class Trovis5575Tests
    {
        private static readonly string s_strModuleDirectory = Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", "Trovis5575");

        private readonly CTV4BaseDatabase m_database = new CTV4BaseDatabase("Controller\\Trovis5575");

        public Trovis5575Tests()
        {
            m_database.language = "eng";
            m_database.loadDatabase(Path.Combine(s_strModuleDirectory, "Trovis5575.xml"));
            CTV4ApplicationControlManager manager = new CTV4ApplicationControlManager(m_database, null);
            m_database.setAdditionalValue("ApplicationRemoteControl", manager);
            m_database.setAdditionalValue("ModuleDirectory", m_database.moduleDirectory);
            m_database.setAdditionalValue("OperatingMode", manager.operatingMode);
        }

        private CBaseParameter p(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        private void setDeviceValues()
        {
            p(6).Value = "20";
            p(100).Value = "55";
            p(101).Value = "21.5";
            p(102).Value = "1";
            p(103).Value = "Haus 7";
            p(111).Value = "0F00000000000000000000F0";
            p(105).Value = "45";
        }

        /// <summary>
        /// The module's parameters as the hooks get them, with the SPP table of the KT database
        /// loaded as the module's hooks load it.
        /// </summary>
        private List<ITreeItem> tree()
        {
            CConfiguration_260.m_dbSPPTabelle = CommonFunctions.SPPDictionaryErzeugen(s_strModuleDirectory, "5575", "260");
            return m_database.currentParameterTable.parameters.Values.Cast<ITreeItem>().ToList();
        }

        [Fact]
        public void theCompleteImageOfParameter9999IsTheTreeInTheControllersMemory()
        {
            setDeviceValues();

            CConfiguration_260.ErzeugeKomplettesAbbildFuerID9999(tree(), CMain.Ist5575_8(m_database));

            byte[] stored = ByteArrayUtils.FromHexString(p(9999).Value);
            Assert.Equal(5575, ByteArrayUtils.getUshort(stored, 0));
            Assert.Equal(260, ByteArrayUtils.getUshort(stored, 2));
            byte[] image = AppDatenaustausch.GetAbbildFromCompressedString(p(9999).Value);
            Assert.Equal(4096, image.Length);
            Assert.Equal(20, image[600]);
            Assert.Equal(2048, BitConverter.ToUInt16(image, 40));
            Assert.Equal(55 + 30, image[800]); // temperature byte: -30 .. 204 as 0 .. 234
            Assert.Equal(43, image[801]); // half degrees
            Assert.Equal(1 << 3, BitConverter.ToInt16(image, 802) & (1 << 3));
            Assert.Equal("Haus 7", Encoding.ASCII.GetString(image, 810, 8).TrimEnd('\0'));
            Assert.Equal(new byte[] { 0x0F, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0xF0 }, image.Skip(910).Take(12));
            Assert.Equal(0x020E, BitConverter.ToInt16(image, 830)); // day 45: 14 February
            Assert.Equal(0xFF, image[3000]); // erased where no parameter lies
            // the tree holds what it held: the image was read back through the same table
            Assert.Equal("21.5", p(101).Value);
            Assert.Equal("Haus 7", p(103).Value);
        }

        [Fact]
        public void aControllerImageIsReadIntoTheTreeWithTheConversionsOfItsDataTypes()
        {
            setDeviceValues();
            List<ITreeItem> items = tree();
            CConfiguration_260.ErzeugeKomplettesAbbildFuerID9999(items, 0);
            RENVOTIXAnbindung.Reglerabbild controller = new RENVOTIXAnbindung.Reglerabbild(1);
            controller.aDatentraegerabbild = AppDatenaustausch.GetAbbildFromCompressedString(p(9999).Value);
            controller.aDatentraegerabbild[800] = 250; // -35 degrees
            controller.aDatentraegerabbild[801] = 37;
            controller.aDatentraegerabbild[802] = 0;
            Encoding.ASCII.GetBytes("Werk\0\0\0\0").CopyTo(controller.aDatentraegerabbild, 810);
            BitConverter.GetBytes((short)0x0C1F).CopyTo(controller.aDatentraegerabbild, 830); // 31 December

            RENVOTIXAnbindung.ParameterWerteAuslesen(items, controller, CConfiguration_260.m_dbSPPTabelle);

            Assert.Equal("-35", p(100).Value);
            Assert.Equal(18.5, p(101).doubleValue);
            Assert.Equal("0", p(102).Value);
            Assert.Equal("Werk", p(103).Value);
            Assert.Equal(DateTime.IsLeapYear(DateTime.Now.Year) ? "366" : "365", p(105).Value);
            Assert.Equal("0F00000000000000000000F0", p(111).Value);
        }

        [Fact]
        public void comparingTwoImagesRecordsTheConvertedBytesOutsideTheColdStartBlock()
        {
            byte[] device = new byte[4096];
            byte[] converted = (byte[])device.Clone();

            Assert.True(CConfiguration_260.AbbilderVergleichen(device, converted));

            converted[100] = 7;
            converted[600] = 9; // block 512 .. 749 comes from the cold start image
            converted[1578] = 1; // the version word
            Assert.False(CConfiguration_260.AbbilderVergleichen(device, converted));
            Assert.Equal(new Dictionary<int, byte> { { 100, 7 } }, CConfiguration_260.m_dKonvertierungen);
        }

        [Fact]
        public void timeProgramBitsAreShownAsSwitchesAndTakenBackAsBytes()
        {
            p(111).Value = "050000000000000000000001";

            string strSwitches = p(111).getProcessed();
            Assert.Equal("|O|OOOOO" + new string('O', 80) + "|OOOOOOO", strSwitches);

            p(111).setProcessed("OO|OOOOO" + new string('O', 88));
            Assert.Equal("040000000000000000000000", p(111).Value);

            string strSwapped = "";
            string strSource = "01C3";
            CMain.SwapBits(true, ref strSwapped, ref strSource);
            Assert.Equal("80C3", strSwapped);
        }

        [Fact]
        public void thePlantsOfThe5575_8AreRefusedUnlessTheHardwareIsA5575_8()
        {
            p(8).Value = "0";

            Assert.Throws<ArgumentException>(() => p(6).setProcessed("Plant 3.1"));
            p(6).setProcessed("Plant 3.0");
            Assert.Equal("30", p(6).Value);

            p(8).Value = "1";
            p(6).setProcessed("Plant 3.1");
            Assert.Equal("31", p(6).Value);
        }

        /// <summary>
        /// The configuration levels (CO1 to CO9 as their function block switches give them) decide
        /// where an edited flow rate limit goes: into the block of CO5's flow blocks F10 and F11
        /// that are on, and the mixer parameters into the block of the hot water level CO4.
        /// </summary>
        [Fact]
        public void theFunctionBlocksOfTheLevelsDecideWhereAnEditedLimitGoes()
        {
            for (int i = 0; i < 8; i++)
            {
                p(250 + i).Value = (11 + i).ToString();
            }
            p(5510).Value = "1"; // CO5 F10

            p(250).postEdit(null);
            Assert.Equal(new[] { "11", "12", "13", "14", "0", "0", "0", "0" }, Enumerable.Range(230, 8).Select(i => p(i).Value));

            p(5511).Value = "1"; // CO5 F11
            p(254).postEdit(null);
            Assert.Equal(new[] { "15", "16", "17", "18" }, Enumerable.Range(234, 4).Select(i => p(i).Value));

            p(260).Value = "7";
            p(260).postEdit(null);
            Assert.Equal(new[] { "7", "0" }, new[] { p(269).Value, p(278).Value });
            p(5401).Value = "1"; // CO4: hot water with mixer
            p(261).postEdit(null);
            Assert.Equal(new[] { "7", "7" }, new[] { p(269).Value, p(278).Value });
        }

        /// <summary>
        /// A parameter change runs through the controller image (the room temperature in half
        /// degrees), and the defaults come from the cold start image of the firmware library,
        /// whose stand-in leaves the memory erased (0xFF: -30 degrees).
        /// </summary>
        [Fact]
        public void aParameterChangeRunsThroughTheControllerImageAndDefaultsComeFromTheColdStart()
        {
            tree();
            p(101).Value = "21.7";

            p(101).postEdit(null);
            Assert.Equal("21.5", p(101).Value);

            p(100).loadDefault();
            Assert.Equal("-30", p(100).Value);
        }

        /// <summary>
        /// A function block switched on (CO1's F03) goes to the firmware library with its level,
        /// which the hook finds from the level's directory among its items and the level number
        /// after it; the tree is then read back from the image the library leaves: the stand-in keeps
        /// the block's parameter, the room setpoint comes back in the image's half degrees.
        /// </summary>
        [Fact]
        public void aFunctionBlockSwitchedGoesThroughTheFirmwareLibraryWithItsLevel()
        {
            tree();
            p(20001).Value = "7";
            p(101).Value = "21.7";
            p(5103).Value = "1";

            Assert.True(p(5103).postEdit(null));

            Assert.Equal(new[] { "1", "7", "21.5" }, new[] { p(5103).Value, p(20001).Value, p(101).Value });
            List<ITreeItem> items = p(5103).postEditHook.buildArguments(m_database, p(5103)).ToList();
            int nLevel = items.FindIndex(i => i is CDirectoryTableItem);
            Assert.Equal(new[] { "CO1", "1" }, new[] { items[nLevel].name, items[nLevel + 1].name });
        }

        /// <summary>
        /// A parameter of a function block (CO5's F10) changed: the hook finds its block between the
        /// block's markers and the block's level, hands the image with the edited value to the
        /// firmware library and reads the tree back from it (for a parameter it finds in no block it
        /// leaves the tree as it is).
        /// </summary>
        [Fact]
        public void aFunctionBlockParameterChangedGoesThroughTheFirmwareLibrary()
        {
            tree();
            p(101).Value = "21.7";
            p(20076).Value = "12";

            Assert.True(p(20076).postEdit(null));

            Assert.Equal(new[] { "12", "21.5" }, new[] { p(20076).Value, p(101).Value });
        }

        /// <summary>
        /// The older configuration over the same block parameters: the function block rows edited
        /// (CO1's F03 in the first byte) set the levels' switches and lock the parameters of the
        /// blocks switched off; the plant read is taken as the previous plant.
        /// </summary>
        [Fact]
        public void theFunctionBlockRowsSetTheSwitchesAndLockTheParametersOfBlocksSwitchedOff()
        {
            p(5000).Value = "08" + new string('0', 46);

            Assert.True(p(5000).postEdit(null));

            Assert.Equal(new[] { "0", "1", "0" }, new[] { 5102, 5103, 5109 }.Select(i => p(i).Value));
            Assert.Equal(new[] { false, true }, new[] { 20001, 20002 }.Select(i => (p(i).parameterFlags & TParameterFlags.FlagReadOnly) != 0));
            p(6).Value = "21";
            Assert.True(p(6).callCommunicationHook(p(6).postReadHook, null));
            Assert.Equal("21", p(7).Value);
        }

        /// <summary>
        /// The special flag words and the values they show: bit 5 is the input's analog or binary
        /// use, the binary inputs word shows its inputs, the heat meter's tariff written keeps bit 7
        /// only, and the legionella temperature is locked while start and stop differ.
        /// </summary>
        [Fact]
        public void theSpecialFunctionPostEditsKeepTheFlagWordsAndTheirValuesInStep()
        {
            p(192).Value = "1";
            p(193).Value = "32";
            p(193).postEdit(null);
            Assert.Equal("33", p(192).Value);
            p(192).Value = "2";
            p(192).postEdit(null);
            Assert.Equal("0", p(193).Value);

            p(213).intValue = (1 << 8) | (1 << 13); // BE10, BE16
            p(213).postEdit(null);
            Assert.Equal(new[] { "1", "0", "0", "0", "1" }, new[] { 214, 215, 216, 217, 218 }.Select(i => p(i).Value));

            p(224).Value = "130";
            p(224).postWrite(null);
            Assert.Equal("128", p(224).Value);

            p(210).Value = "3";
            p(211).Value = "5";
            p(210).postEdit(null);
            Assert.True((p(212).parameterFlags & TParameterFlags.FlagReadOnly) != 0);
            p(211).Value = "3";
            p(211).postEdit(null);
            Assert.True((p(212).parameterFlags & TParameterFlags.FlagReadOnly) == 0);
        }

        /// <summary>
        /// The editors' values and their texts: operating modes from the module's table, the
        /// priority's circuits, the input functions, the creep flow limitation's choices.
        /// </summary>
        [Fact]
        public void theConvertersShowTheChoicesOfTheEditors()
        {
            p(178).Value = "3";
            Assert.Equal("Burner automatic", p(178).getProcessed());
            p(178).setProcessed("Automatic");
            Assert.Equal("2", p(178).Value);

            p(191).setProcessed("RK1 + RK3");
            Assert.Equal("5", p(191).Value);
            p(191).setProcessed("TWW");
            Assert.Equal("8", p(191).Value);

            p(190).Value = "2";
            Assert.Equal("Function 2", p(190).getProcessed());
            p(190).setProcessed("Not used");
            Assert.Equal("0", p(190).Value);

            p(196).Value = "0";
            Assert.Equal("Sonderfunktion", p(196).getProcessed());
            p(196).setProcessed("Ein");
            Assert.Equal("1", p(196).Value);
        }

        /// <summary>
        /// The ten logged registers are kept sorted and in the controller's array (Intel order);
        /// an array read back gives the registers again.
        /// </summary>
        [Fact]
        public void theLoggedRegistersAreKeptSortedInTheControllersArray()
        {
            p(2351).Value = "300";
            p(2352).Value = "100";

            p(2351).postEdit(null);
            Assert.Equal(new[] { "100", "300" }, new[] { p(2359).Value, p(2360).Value });
            Assert.Equal("0000000000000000000000000000000064002C01", p(2350).Value);

            p(2350).Value = "3412" + new string('0', 36);
            p(2350).postEdit(null);
            Assert.Equal("4660", p(2351).Value);
            Assert.Equal("0", p(2360).Value);
        }

        /// <summary>
        /// The shipped module with its controller: the KT protocol library connected to the
        /// communication server stand-in, the controller played by the KT stand-in (see
        /// KTModuleCommunicationTests).
        /// </summary>
        public class Controller : IDisposable
        {
            private readonly CKTController m_controller = new CKTController("Trovis5575");

            public Controller()
            {
                CConfiguration_260.m_dbSPPTabelle = CommonFunctions.SPPDictionaryErzeugen(s_strModuleDirectory, "5575", "260");
                m_controller.connect(260, 0);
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
            /// The checks after a read: a firmware version the module does not hold falls back to
            /// the module's (the version read is kept beside it), the hardware versions of the
            /// 5575-8 (register 4) mark the hardware, an operating mode of 0 becomes automatic (2),
            /// and the flow limit temperature's marker 216 becomes its upper limit.
            /// </summary>
            [Fact]
            public void theChecksAfterAReadCorrectWhatTheControllerHolds()
            {
                CKTController.setRegisters(4, 5);
                CKTController.setRegisters(4789, 255);
                CKTController.setRegisters(4420, 0); // operating mode, input function
                CKTController.setRegisters(4424, 216); // flow limit temperature

                Assert.Equal(AsyncCommResult.OK, m_controller.read(2, 8, 178, 220));

                Assert.Equal(new[] { "260", "255", "1", "2", "120" }, new[] { 2, 21, 8, 178, 220 }.Select(i => p(i).Value));
            }

            /// <summary>
            /// Setting the clock writes the computer's time (hhmm), date (ddmm) and year.
            /// </summary>
            [Fact]
            public void theClockIsSetToTheComputersTime()
            {
                p(23).postEdit(null);

                ushort[] clock = CKTController.registers(10, 3);
                Assert.Equal(DateTime.Now.Year, clock[2]);
                Assert.Equal(DateTime.Now.Day * 100 + DateTime.Now.Month, clock[1]);
                Assert.InRange(clock[0], 0, 2359);
            }

            /// <summary>
            /// Online, the time programme of all days is written to the seven days of the
            /// controller and taken into them, and a day edited alone is written alone.
            /// </summary>
            [Fact]
            public void onlineTheTimeProgrammeOfAllDaysIsWrittenToEachDay()
            {
                m_controller.manager.goOnline();
                p(104).Value = "F00F00000000000000000000";

                p(104).postEdit(null);

                Assert.Equal(new string('0', 24), p(104).Value);
                Assert.All(Enumerable.Range(111, 7), i => Assert.Equal("F00F00000000000000000000", p(i).Value));
                Assert.Equal(new ushort[] { 0x0FF0, 0 }, CKTController.registers(4455, 2));
                Assert.Equal(new ushort[] { 0x0FF0, 0 }, CKTController.registers(4491, 2));

                p(113).Value = "000000000000000000000001";
                p(113).postEdit(null);
                Assert.Equal(0x0100, CKTController.registers(4472, 1)[0]);
                Assert.Equal(0x0FF0, CKTController.registers(4461, 1)[0]);
            }
        }
    }
}
