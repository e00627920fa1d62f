extern alias Trovis5573_1;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using _55xx;
using Xunit;
using CConfiguration_310 = Trovis5573_1::IXRIRIO.Trovis5573_1_TV4.CConfiguration_310;
using CGlobals = Trovis5573_1::IXRIRIO.Trovis5575_TV4.CGlobals;
using RENVOTIXAnbindung = Trovis5573_1::IXRIRIO.RENVOTIXAnbindung_310.RENVOTIXAnbindung;
using RENVOTIXAnbindung230 = Trovis5573_1::IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung;
using RENVOTIXAnbindung_300 = Trovis5573_1::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung;
using DB_ENTRY = IXRIRIO.SdcMemoryModuleKT.DB_ENTRY;
using ParameterEntry = TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5573-1G module (firmware 3.10): its tree in the 4096-byte memory image of
    /// parameter 9999 and back through its own image engine of version 310, over its SPP table
    /// (KTSPP5573_1.xml), the old plant code its pre-write hook keeps from newer controllers, and
    /// the hooks of CConfiguration_310 and CMain on the function blocks, parameters, editors and
    /// converters, offline (the program's remote control played by LevelMeterTests.CRemoteControl).
    /// </summary>
    public class Trovis5573_1Tests : C5573ModuleTests
    {
        private readonly LevelMeterTests.CRemoteControl m_remoteControl = (LevelMeterTests.CRemoteControl)(object)DispatchProxy.Create<IApplicationRemoteControl, LevelMeterTests.CRemoteControl>();

        public Trovis5573_1Tests() : base("Trovis5573_1")
        {
            m_database.setAdditionalValue("ApplicationRemoteControl", m_remoteControl);
            m_database.loadDefaults();
        }

        private void edit(int a_nId, string a_strValue)
        {
            p(a_nId).Value = a_strValue;
            Assert.True(p(a_nId).postEdit(new List<IDelayedOperation>()));
        }

        private string raw(int a_nId, string a_strProcessed)
        {
            p(a_nId).setProcessed(a_strProcessed);
            return p(a_nId).Value;
        }

        private void assertConverts(int a_nId, string a_strRaw, string a_strProcessed, string a_strOtherProcessed, string a_strOtherRaw)
        {
            p(a_nId).Value = a_strRaw;
            Assert.Equal(a_strProcessed, p(a_nId).getProcessed());
            Assert.Equal(a_strOtherRaw, raw(a_nId, a_strOtherProcessed));
        }

        [Fact]
        public void theCompleteImageOfThe5573_1GIsItsTreeInItsMemoryAndIsReadBack()
        {
            p(3).Value = "4660";
            p(6).Value = "21";
            p(100).Value = "-40";
            p(101).Value = "21.5";
            p(103).Value = "Haus 7";
            p(106).Value = "1";

            CConfiguration_310.ErzeugeKomplettesAbbildFuerID9999(tree());

            byte[] stored = ByteArrayUtils.FromHexString(p(9999).Value);
            Assert.Equal(5573, ByteArrayUtils.getUshort(stored, 0));
            Assert.Equal(310, ByteArrayUtils.getUshort(stored, 2));
            Assert.Equal(4660, ByteArrayUtils.getUshort(stored, 6));
            byte[] image = AppDatenaustausch.GetAbbildFromCompressedString(p(9999).Value);
            Assert.Equal(4096, image.Length);
            Assert.Equal(310, BitConverter.ToUInt16(image, 1578));
            Assert.Equal(2048, BitConverter.ToUInt16(image, 40));
            Assert.Equal(21, image[600]);
            Assert.Equal(245, image[800]); // below -30: -40 + 285
            Assert.Equal(43, image[801]);
            Assert.Equal("Haus 7", Encoding.ASCII.GetString(image, 810, 8).TrimEnd('\0'));
            Assert.Equal(1 << 4, BitConverter.ToInt16(image, 840) & (1 << 4));
            Assert.Equal(1 << 4, BitConverter.ToInt16(image, 842) & (1 << 4));

            // the controller's memory as it is read: other values, "automatic" in two bits
            RENVOTIXAnbindung.Reglerabbild controller = new RENVOTIXAnbindung.Reglerabbild(1);
            image.CopyTo(controller.aDatentraegerabbild, 0);
            controller.aDatentraegerabbild[600] = 13;
            controller.aDatentraegerabbild[800] = 0;
            controller.aDatentraegerabbild[842] &= unchecked((byte)~(1 << 4));
            Encoding.ASCII.GetBytes("Werk\0\0\0\0").CopyTo(controller.aDatentraegerabbild, 810);

            RENVOTIXAnbindung.ParameterWerteAuslesen(tree(), controller, CConfiguration_310.m_dbSPPTabelle);

            Assert.Equal("13", p(6).Value);
            Assert.Equal("-30", p(100).Value);
            Assert.Equal(21.5, p(101).doubleValue);
            Assert.Equal("Werk", p(103).Value);
            Assert.Equal("2", p(106).Value);
        }

        [Fact]
        public void aHalfStepRoomValueOfAnOldFileKeepsItsHalfInTheOldImage()
        {
            p(101).Value = "21.5";
            List<ParameterEntry> oldFile = new List<ParameterEntry> { new ParameterEntry { Id = "101", communicationItem = "101" } };
            Dictionary<string, DB_ENTRY> oldTable = new Dictionary<string, DB_ENTRY> { { "101", new DB_ENTRY { nPos = 801, strType = "4", bOfflineWrite = true } } };
            RENVOTIXAnbindung_300.Reglerabbild image = new RENVOTIXAnbindung_300.Reglerabbild(1);

            RENVOTIXAnbindung_300.AltesReglerAbbildGenerieren(tree(), oldFile, new List<string>(), image, oldTable);

            Assert.Equal(43, image.aDatentraegerabbild[801]);
        }

        [Fact]
        public void aLoadedPlantCodeOf4096OrMoreIsSplitIntoItsByteAndParameter8()
        {
            p(6).Value = "4660"; // 0x1234
            p(8).Value = "0";
            RENVOTIXAnbindung.Reglerabbild controller = new RENVOTIXAnbindung.Reglerabbild(1);

            m_operatingMode.run(TTV4Action.LoadFile, () => { RENVOTIXAnbindung.ReglerAbbildGenerieren(tree(), controller, CConfiguration_310.m_dbSPPTabelle); return true; });

            Assert.Equal(0x34, controller.aDatentraegerabbild[600]);
            Assert.Equal("1", p(8).Value);
        }

        /// <summary>
        /// The twentieth block of a level with two locks in the image (version 2.30) has five more
        /// parameters in the tree: the two follow their locks, the five after them are hidden.
        /// </summary>
        [Fact]
        public void theFiveParametersAfterTheTwoLocksOfTheTwentiethBlockOfALevelAreHidden()
        {
            RENVOTIXAnbindung230.Reglerabbild controller = new RENVOTIXAnbindung230.Reglerabbild(1);
            RENVOTIXAnbindung230.COStruct level = controller.stSichtbarkeit.astCOs[0];
            level.bSichtbar = 1;
            level.nFBAnzahl = 20;
            level.astFBs[19].bSichtbar = 1;
            level.astFBs[19].nFBParameterAnzahl = 2;
            level.astFBs[19].aFBParameterSichtbar[0] = 1;
            level.astFBs[19].aFBParameterSichtbar[1] = 1;
            controller.stSichtbarkeit.astCOs[0] = level;
            controller.stSichtbarkeit.nCOAnzahl = 1;
            List<ITreeItem> levels = new List<ITreeItem> { p(9001), new CConstantTreeItem("level 1"), new CConstantTreeItem("1") };
            for (int i = 0; i < 19; i++)
            {
                levels.AddRange(new ITreeItem[] { new CConstantTreeItem("function block"), new CConstantTreeItem(""), new CConstantTreeItem("FBPARAMETERENDE") });
            }
            levels.AddRange(new ITreeItem[] { new CConstantTreeItem("function block 20"), new CConstantTreeItem(""), p(100), p(101),
                p(103), p(106), p(3), p(6), p(8), new CConstantTreeItem("FBPARAMETERENDE"), p(9002) });

            RENVOTIXAnbindung230.ReglerdatenImportieren(levels, controller, CConfiguration_310.m_dbSPPTabelle);

            Assert.False(p(101).isHiddenByFlags);
            Assert.True(p(8).isHiddenByFlags);
        }

        [Fact]
        public void theOldPlantCodeIsLeftOutOfAWriteToAControllerFrom304On()
        {
            p(2).Value = "310";
            Assert.False(p(6).preWrite(new List<IDelayedOperation>()).success);

            p(2).Value = "303";
            Assert.True(p(6).preWrite(new List<IDelayedOperation>()).success);
        }

        /// <summary>
        /// The function blocks lie in the bit fields of the image (CO1 from byte 4, CO5 from 13,
        /// CO9 from 323) that the function block arrays hold; an edit of the controller's stored
        /// limitation sets fills the sets of the flow-rate limitation blocks that are on, and the
        /// operating mode walks all blocks and sets bit 1 of the special flags for mode 0.
        /// </summary>
        [Fact]
        public void theFunctionBlocksLieInTheImagesBitFieldsAndFillTheirLimitationSets()
        {
            p(302).Value = "1";
            p(710).Value = "1";
            p(2414).Value = "1";
            CConfiguration_310.ErzeugeKomplettesAbbildFuerID9999(tree());

            byte[] image = AppDatenaustausch.GetAbbildFromCompressedString(p(9999).Value);
            Assert.Equal(1 << 2, image[4]);
            Assert.Equal(1 << 2, image[14]);
            Assert.Equal(1 << 2, image[323]);
            Assert.Equal("04" + new string('0', 18) + "04" + new string('0', 26), p(350).Value);
            Assert.Equal("040000", p(351).Value);

            for (int i = 0; i < 8; i++)
            {
                p(1120 + i).intValue = 10 * (i + 1);
            }
            p(711).Value = "1";
            edit(1120, "10");
            Assert.Equal(new[] { 10, 20, 30, 40, 50, 60, 70, 80, 0 }, new[] { 1100, 1101, 1102, 1103, 1104, 1105, 1106, 1107, 1108 }.Select(i => p(i).intValue));

            edit(110, "0");
            Assert.Equal(2, p(140).intValue);
            edit(110, "4");
            Assert.Equal(0, p(140).intValue);
            Assert.Equal("1", p(302).Value);
        }

        /// <summary>
        /// A function block switch is taken through the controller image with its level (the
        /// level's directory and number lead its blocks in the hook's items): the firmware stand-in
        /// keeps the image, so the block array shows the block, the room temperature comes back
        /// in half degrees, and the block's limitation set, which no image item holds, is left.
        /// </summary>
        [Fact]
        public void aFunctionBlockSwitchGoesThroughTheImageWithItsLevel()
        {
            p(101).Value = "21.7";
            p(1100).Value = "7";
            edit(710, "1");

            Assert.Equal(new string('0', 20) + "04" + new string('0', 26), p(350).Value);
            Assert.Equal(21.5, p(101).doubleValue);
            Assert.Equal(7, p(1100).intValue);

            List<ITreeItem> items = p(710).postEditHook.buildArguments(m_database, p(710)).ToList();
            int nLevel = items.FindLastIndex(items.LastIndexOf(p(710)), i => i is CDirectoryTableItem);
            Assert.Equal(new[] { "CO5", "5" }, new[] { items[nLevel].name, items[nLevel + 1].name });
        }

        /// <summary>
        /// A block parameter is taken through the controller image with its block: the heat
        /// quantity limit of CO6 F10 keeps its value in the image, the room temperature comes back
        /// in half degrees.
        /// </summary>
        [Fact]
        public void aBlockParameterGoesThroughTheImageWithItsBlock()
        {
            p(101).Value = "21.7";
            edit(175, "1");
            Assert.Equal(1, p(175).intValue);
            Assert.Equal(21.5, p(101).doubleValue);
        }

        /// <summary>
        /// A changed parameter is taken through the controller image (the room temperature comes
        /// back in half degrees, the block array from the bits); the other parameter hooks keep
        /// their stores and flags.
        /// </summary>
        [Fact]
        public void aChangedParameterGoesThroughTheImageAndItsHooksKeepTheirStoresAndFlags()
        {
            p(101).Value = "21.7";
            p(601).Value = "1";
            edit(100, "55");
            Assert.Equal(21.5, p(101).doubleValue);
            Assert.StartsWith("00000000000002", p(350).Value);

            // the M2 parameters go to the set of the hot water circuit with mixer once CO4 is configured
            edit(1200, "7");
            Assert.Equal(7, p(1220).intValue);
            Assert.Equal(0, p(1210).intValue);

            edit(160, "2");
            Assert.True((p(162).parameterFlags & TParameterFlags.FlagReadOnly) != 0);
            edit(161, "2");
            Assert.True((p(162).parameterFlags & TParameterFlags.FlagReadOnly) == 0);

            edit(140, ((1 << 8) | (1 << 13)).ToString());
            Assert.Equal(new[] { 1, 0, 0, 0, 1 }, new[] { 144, 145, 146, 147, 148 }.Select(i => p(i).intValue));
            edit(142, "32");
            Assert.Equal((1 << 8) | (1 << 13) | 32, p(140).intValue);
            edit(142, "0");
            Assert.Equal((1 << 8) | (1 << 13), p(140).intValue);

            m_database.userLevel = 1;
            edit(180, "32");
            Assert.Equal(33, p(180).intValue);
            Assert.Equal(32, p(181).intValue);

            edit(120, "5");
            Assert.Equal(5, p(121).intValue);
            // online, the priority's second view is left at its default, the first one is read
            m_remoteControl.online = true;
            Assert.True(p(121).preRead(new List<IDelayedOperation>()).success);
            Assert.Equal(8, p(121).intValue);

            edit(141, "5");
            Assert.Equal(1, p(182).intValue);

            edit(164, "900");
            Assert.Equal(900, CGlobals.g_intLeistungGrenzWertHk_200);

            // a write keeps the heat meter's tariff switching flag (bit 7) without its tariff
            p(170).Value = "129";
            Assert.True(p(170).postWrite(new List<IDelayedOperation>()).success);
            Assert.Equal(128, p(170).intValue);
        }

        /// <summary>
        /// The creep flow limitation from version 2.00 on follows its bit (3) in the special
        /// flags: an edit to on shows the bit, an edit to off changes nothing.
        /// </summary>
        [Fact]
        public void theCreepFlowLimitationFollowsItsBitInTheSpecialFlags()
        {
            p(140).intValue = 1 << 3;
            edit(150, "1");
            Assert.Equal(1, p(151).intValue);

            p(140).intValue = 0;
            edit(150, "1");
            Assert.Equal(0, p(151).intValue);
            Assert.Equal(0, p(140).intValue);

            p(151).intValue = 1;
            edit(150, "0");
            Assert.Equal(1, p(151).intValue);
        }

        /// <summary>
        /// The log values are kept in ascending order and as the little-endian hex list of the
        /// controller, and the list is split back into them.
        /// </summary>
        [Fact]
        public void theLogValuesAreSortedIntoTheLogArrayAndBack()
        {
            for (int i = 0; i < 10; i++)
            {
                p(190 + i).intValue = 10 - i;
            }
            p(190).intValue = 0x1234;
            edit(190, p(190).Value);

            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 0x1234 }, Enumerable.Range(190, 10).Select(i => p(i).intValue));
            Assert.Equal("0100020003000400050006000700080009003412", p(189).Value);

            edit(189, "3412" + new string('0', 36));
            Assert.Equal(0x1234, p(190).intValue);
            Assert.Equal(0, p(191).intValue);
        }

        /// <summary>
        /// The converters of the operating mode (table BETRIEB), priority, creep flow limitation,
        /// log values, output function (the inputs the last plant change left), plant (the table
        /// the version names, with the control circuit selector in bits 12 to 15), software
        /// release and serial number.
        /// </summary>
        [Fact]
        public void theConvertersTurnRawValuesIntoTheirTextsAndBack()
        {
            assertConverts(110, "3", "Operating mode 3", "Operating mode 7", "7");
            assertConverts(150, "1", "On", "Off", "0");
            Assert.Equal("6", raw(120, "RK2 + RK3"));
            Assert.Equal("0", raw(190, "Off"));
            Assert.Equal("40100", raw(190, "40100"));

            // the software release shows the firmware version until it is read
            Assert.Equal("03.00.00", p(10).getProcessed());
            p(10).Value = "0003000500010000";
            Assert.Equal("03.05.01", p(10).getProcessed());

            Assert.True(m_operatingMode.run(TTV4Action.Edit, () => p(6).postEdit(new List<IDelayedOperation>())));
            p(211).Value = "0";
            Assert.Equal("Function 0", p(211).getProcessedFromRaw("0").Value);
            Assert.Equal(-1, p(211).getProcessedFromRaw("0").iconIndex);
            Assert.Equal(0, p(211).getProcessedFromRaw("5").iconIndex);
            Assert.Equal("7", raw(211, "Function 7"));

            p(8).Value = "1";
            assertConverts(5, "18", "Plant 12.1", "Plant 13.2", "19");
            Assert.Equal("2", p(8).Value);

            p(3).Value = "00100001";
            Assert.Equal("65552", p(3).getProcessed());
        }
    }

    /// <summary>
    /// The 5573-1G module as the program talks to its controller (KT protocol library, SCS2
    /// server and KT controller stand-ins): the checks after a read, the clock and the time
    /// programmes written online.
    /// </summary>
    public class Trovis5573_1DeviceTests : IDisposable
    {
        private readonly CKTController m_controller = new CKTController("Trovis5573_1");

        public Trovis5573_1DeviceTests()
        {
            m_controller.connect(310, 0);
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
        /// After a read: a controller from 3.04 on takes the plant code from 3.04, its software
        /// release is kept as read, the maximum flow temperature 216 (not set) becomes its upper
        /// limit, the hardware version's limit marks are cleared for 3.00 to 3.10, and the creep
        /// flow limitation shows its bit in the special flags.
        /// </summary>
        [Fact]
        public void theChecksAfterAReadSetWhatTheControllerReports()
        {
            CKTController.setRegisters(4789, 310);
            CKTController.setRegisters(4792, 0x0300, 0x0500, 0x0100, 0);
            CKTController.setRegisters(4441, 216 << 8);
            CKTController.setRegisters(4433, 0);
            p(7).parameterFlags |= TParameterFlags.FlagUpperLimit;
            p(140).intValue = 1 << 3;

            Assert.Equal(AsyncCommResult.OK, m_controller.read(2, 10, 7, 107, 150));

            Assert.Equal(1, p(4).intValue);
            Assert.Equal("03.05.01", p(10).getProcessed());
            Assert.Equal(120, p(107).intValue);
            Assert.True((p(7).parameterFlags & TParameterFlags.FlagUpperLimit) == 0);
            Assert.Equal(1, p(151).intValue);
        }

        /// <summary>
        /// The clock of the controller takes the PC's time (hhmm), day and month (ddmm) and year.
        /// </summary>
        [Fact]
        public void theClockTakesThePCsTimeAndDate()
        {
            Assert.True(p(250).postEdit(new List<IDelayedOperation>()));

            ushort[] clock = CKTController.registers(4797, 3);
            Assert.Equal(DateTime.Now.Day * 100 + DateTime.Now.Month, clock[1]);
            Assert.Equal(DateTime.Now.Year, clock[2]);
            Assert.InRange(clock[0], 0, 2359);
        }

        /// <summary>
        /// Online, the day edited for all days is written to the seven days of the controller and
        /// its editor is cleared; a single day is written alone.
        /// </summary>
        [Fact]
        public void theTimeProgrammesAreWrittenToTheControllerOnline()
        {
            m_controller.manager.goOnline();
            p(104).Value = "FF0000000000000000000001";
            Assert.True(p(104).postEdit(new List<IDelayedOperation>()));

            for (uint i = 0; i < 7; i++)
            {
                Assert.Equal(new ushort[] { 0x00FF, 0, 0, 0, 0, 0x0100 }, CKTController.registers(4460 + 6 * i, 6));
            }
            Assert.Equal(new string('0', 24), p(104).Value);
            Assert.Equal("FF0000000000000000000001", p(257).Value);

            p(252).Value = "0F0000000000000000000000";
            Assert.True(p(252).postEdit(new List<IDelayedOperation>()));
            Assert.Equal(new ushort[] { 0x00FF, 0x000F }, new[] { CKTController.registers(4460, 1)[0], CKTController.registers(4466, 1)[0] });
            Assert.True(p(258).postEdit(new List<IDelayedOperation>()));
        }
    }
}
