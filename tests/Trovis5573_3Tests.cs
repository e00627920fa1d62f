extern alias Trovis5573_3;

using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using _55xx;
using Xunit;
using CConfiguration_250 = Trovis5573_3::IXRIRIO.Trovis5573_3_TV4.CConfiguration_250;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5573-3G module: the defaults its parameters take from the firmware's
    /// plant image, its tree in the 4096-byte memory image of parameter 9999 (under the device
    /// number of the 5578 family) and the plant change through the firmware library stand-in,
    /// over its SPP table (KTSPP5573_3.xml).
    /// </summary>
    public class Trovis5573_3Tests : C5573ModuleTests
    {
        public Trovis5573_3Tests() : base("Trovis5573_3")
        {
            m_database.loadDefaults();
        }

        [Fact]
        public void theDefaultsOfFlowAndRoomTemperatureComeFromTheFirmwaresPlantImage()
        {
            // the stand-in's plant image is blank: its temperature byte 0 reads as -30 degrees
            Assert.Equal("-30", p(100).Value);
            Assert.Equal(0, p(101).doubleValue);
            // parameters without a default hook take their database default
            Assert.Equal("250", p(2).Value);
            Assert.Equal("Off", p(102).getProcessed());
        }

        [Fact]
        public void theCompleteImageOfThe5573_3GCarriesTheDeviceNumberOfThe5578Family()
        {
            p(3).Value = "77";
            p(100).Value = "55";
            p(103).Value = "Haus 7";

            CConfiguration_250.ErzeugeKomplettesAbbildFuerID9999(tree());

            byte[] stored = ByteArrayUtils.FromHexString(p(9999).Value);
            Assert.Equal(5578, ByteArrayUtils.getUshort(stored, 0));
            Assert.Equal(250, ByteArrayUtils.getUshort(stored, 2));
            Assert.Equal(77, ByteArrayUtils.getUshort(stored, 6));
            byte[] image = AppDatenaustausch.GetAbbildFromCompressedString(p(9999).Value);
            Assert.Equal(4096, image.Length);
            Assert.Equal(250, BitConverter.ToUInt16(image, 1578));
            Assert.Equal(55 + 30, image[800]);
            Assert.Equal("Haus 7", System.Text.Encoding.ASCII.GetString(image, 810, 8).TrimEnd('\0'));
        }

        [Fact]
        public void aPlantChangeGoesThroughTheFirmwareAndKeepsTheTree()
        {
            p(6).Value = "21";
            p(105).Value = "45";

            Assert.True(m_operatingMode.run(TTV4Action.Edit, () => p(6).postEdit(new List<IDelayedOperation>())));

            Assert.Equal("21", p(6).Value);
            Assert.Equal("45", p(105).Value);
            Assert.Equal("-30", p(100).Value);
        }
    }

    /// <summary>
    /// The hooks of the 5573-3G's shipped version (CConfiguration_250, CMain, CTime and
    /// CTimeFunctions) as the program calls them through the module: the function blocks, the
    /// parameters, the editors' converters, the hooks after a read and before a write, the clock and
    /// the time programmes; where the hooks reach the device, the controller is played by the KT
    /// stand-in behind the SCS2 stand-in (firmware 2.50, hardware 0: its memory from register 4000
    /// on). Hooks whose bodies need WPF are not run here.
    /// </summary>
    public class Trovis5573_3HookTests : IDisposable
    {
        private readonly CKTController m_controller = new CKTController("Trovis5573_3");

        public Trovis5573_3HookTests()
        {
            m_controller.manager.database.loadDefaults();
        }

        public void Dispose()
        {
            m_controller.Dispose();
        }

        private CBaseParameter p(int a_nId)
        {
            return m_controller.p(a_nId);
        }

        private void edit(int a_nId, string a_strValue)
        {
            p(a_nId).Value = a_strValue;
            Assert.True(p(a_nId).postEdit(new List<IDelayedOperation>()));
        }

        /// <summary>
        /// CO1 F03, CO5 F10 (the configuration bytes of CO1 to CO8 in the order CO1, CO2, CO4, CO5,
        /// CO6, CO7, CO8, CO3) and CO9 F02 (its own three bytes).
        /// </summary>
        [Fact]
        public void theConfigurationBytesSwitchTheFunctionBlocks()
        {
            edit(14, "080000" + "000000" + "000000" + "000400" + new string('0', 24));
            Assert.Equal(new[] { "1", "0", "1" }, new[] { p(10103).Value, p(10104).Value, p(10510).Value });

            edit(15, "040000");
            Assert.Equal(new[] { "1", "1" }, new[] { p(10902).Value, p(10103).Value });
        }

        /// <summary>
        /// A function block switch is changed through the firmware library with the whole controller
        /// image behind STARTREGLERABBILD: its level is the directory before it (CO1), its block
        /// counted by the markers. The stand-in keeps the image, so the block's parameter keeps its
        /// value, and the configuration bytes, which share the image with the switches, show the
        /// switch read back from the image.
        /// </summary>
        [Fact]
        public void aFunctionBlockSwitchIsChangedThroughTheFirmwareWithItsLevel()
        {
            p(20001).Value = "7";

            edit(10103, "1");

            Assert.Equal(new[] { "1", "7", "08" + new string('0', 46) }, new[] { p(10103).Value, p(20001).Value, p(14).Value });
        }

        /// <summary>
        /// A block parameter (the second of CO2 F09) and a parameter of level PA1 are changed through
        /// the firmware library: the block is found by its markers and the level directory before
        /// it. The values typed are kept, and the whole tree is read back from the image, where the
        /// switches set the configuration bytes.
        /// </summary>
        [Fact]
        public void aBlockParameterAndALevelParameterAreChangedThroughTheFirmwareImage()
        {
            p(14).Value = "08" + new string('0', 46);
            edit(20026, "9");
            Assert.Equal(new[] { "9", new string('0', 48) }, new[] { p(20026).Value, p(14).Value });

            p(14).Value = "08" + new string('0', 46);
            edit(30101, "12");
            Assert.Equal(new[] { "12", new string('0', 48) }, new[] { p(30101).Value, p(14).Value });
        }

        /// <summary>
        /// The input selection and the heat meter selection set bits 5 and 1 of the special
        /// functions; their post-edit gives bit 5 back and, for user levels 1 and 3, adds bit 0. The
        /// M2 parameters are kept in the set of a hot water circuit without mixer, or with one once
        /// CO4 is configured.
        /// </summary>
        [Fact]
        public void specialFunctionsAreBitsOfOneWordAndTheM2ParametersKeepTheSetOfTheHotWaterCircuit()
        {
            edit(41, "32");
            edit(42, "0");
            Assert.Equal("34", p(40).Value);
            p(41).Value = "0";
            m_controller.manager.database.userLevel = 1;
            edit(40, "34");
            Assert.Equal(new[] { "35", "32" }, new[] { p(40).Value, p(41).Value });

            edit(70, "7");
            Assert.Equal(new[] { "7", "0" }, new[] { p(80).Value, p(90).Value });
            p(10401).Value = "1";
            edit(71, "9");
            Assert.Equal(new[] { "0", "9" }, new[] { p(81).Value, p(91).Value });
        }

        /// <summary>
        /// The operating mode by the module's table, the priority by its circuits, the creep flow
        /// limitation by its choices, a time as hours and quarters of an hour.
        /// </summary>
        [Fact]
        public void theConvertersShowTheCodesOfTheDeviceByTheirNames()
        {
            p(68).Value = "3";
            p(44).Value = "0";
            Assert.Equal(new[] { "Automatic", "Eingabe" }, new[] { p(68).getProcessed(), p(44).getProcessed() });

            Assert.Equal(new[] { "2", "10", "1", "22" }, new[] { raw(68, "Night"), raw(67, "RK2 + TWW"), raw(44, "Begrenzung"), raw(64, "05:30") });
        }

        private string raw(int a_nId, string a_strProcessed)
        {
            p(a_nId).setProcessed(a_strProcessed);
            return p(a_nId).Value;
        }

        /// <summary>
        /// The data logger's values are sorted and packed into its table as words of the
        /// controller's byte order, and read back from it.
        /// </summary>
        [Fact]
        public void theDataLoggerValuesAreSortedIntoItsTableAndReadBack()
        {
            p(2302).Value = "300";
            p(2303).Value = "5";
            edit(2301, "40");

            Assert.Equal(new[] { "0", "0", "5", "40", "300" }, Enumerable.Range(2306, 5).Select(i => p(i).Value));
            Assert.Equal(string.Concat(Enumerable.Repeat("0000", 7)) + "0500" + "2800" + "2C01", p(2300).Value);

            p(2310).Value = "1";
            edit(2300, p(2300).Value);
            Assert.Equal("300", p(2310).Value);
        }

        /// <summary>
        /// After a read the firmware version read is kept in parameter 7, and one outside 2.50 to
        /// 2.59 gives the module's; the plant read becomes the plant the configuration was last
        /// set for.
        /// </summary>
        [Fact]
        public void theVersionReadIsCheckedAndThePlantReadSetsTheConfiguration()
        {
            m_controller.connect(250, 0);
            CKTController.setRegisters(4000 + 1578 / 2, 260);
            CKTController.setRegisters(4000 + 600 / 2, 23);

            Assert.Equal(AsyncCommResult.OK, m_controller.read(2, 6));

            Assert.Equal(new[] { "250", "260", "23", "23" }, new[] { p(2).Value, p(7).Value, p(6).Value, p(9).Value });
        }

        /// <summary>
        /// Before the plant is written, the configuration takes it as the plant it was set for;
        /// after a heat meter's tariff switching is written, its value with bit 7 and a tariff is
        /// sorted out to bit 7 alone.
        /// </summary>
        [Fact]
        public void aWriteSetsTheConfigurationsPlantAndSortsOutTheTariffSwitching()
        {
            m_controller.connect(250, 0);
            p(6).Value = "21";
            p(63).Value = "129";

            Assert.Equal(AsyncCommResult.OK, m_controller.write(6, 63));

            Assert.Equal(new[] { "21", "128" }, new[] { p(9).Value, p(63).Value });
            Assert.Equal(21, CKTController.registers(4000 + 600 / 2, 1)[0] & 0xFF);
        }

        /// <summary>
        /// The clock of the controller takes the time (hhmm), the date (ddmm) and the year of this
        /// machine.
        /// </summary>
        [Fact]
        public void theClockOfTheControllerIsSet()
        {
            m_controller.connect(250, 0);
            DateTime before = DateTime.Now;

            edit(13, "1");

            DateTime after = DateTime.Now;
            Assert.Contains((int)CKTController.registers(7195, 1)[0], new[] { before.Hour * 100 + before.Minute, after.Hour * 100 + after.Minute });
            Assert.Contains((int)CKTController.registers(7196, 1)[0], new[] { before.Day * 100 + before.Month, after.Day * 100 + after.Month });
            Assert.Equal(after.Year, CKTController.registers(7197, 1)[0]);
        }

        /// <summary>
        /// A programme for all days goes into each day and the weekly programme is joined from the
        /// days before it is written; the holidays are sorted with the circuits they belong to and
        /// packed as the controller's day and month table.
        /// </summary>
        [Fact]
        public void theDaysTakeTheProgrammeOfAllDaysAndTheHolidaysAreSortedWithTheirCircuits()
        {
            string strProgramme = "FF" + new string('0', 22);
            edit(240, strProgramme);
            Assert.All(Enumerable.Range(241, 7), i => Assert.Equal(strProgramme, p(i).Value));
            Assert.Equal(new string('0', 24), p(240).Value);
            p(247).Value = "0F" + new string('0', 22);
            Assert.True(p(248).callCommunicationHook(p(248).preWriteHook, null));
            Assert.Equal(string.Concat(Enumerable.Repeat(strProgramme, 6)) + p(247).Value, p(248).Value);

            p(2221).Value = "200:210";
            p(2222).Value = "10:20";
            p(2231).Value = "0102" + new string('0', 16);
            edit(2221, p(2221).Value);

            DateTime day200 = new DateTime(DateTime.Now.Year, 1, 1).AddDays(199), day210 = day200.AddDays(10);
            Assert.Equal(new[] { "10", "20", "10:20", "200", "210", "200:210", "0", "0:0" },
                new[] { 2201, 2211, 2221, 2202, 2212, 2222, 2203, 2223 }.Select(i => p(i).Value));
            Assert.Equal("0201" + new string('0', 16), p(2231).Value);
            Assert.Equal("0a011401" + $"{day200.Day:x2}{day200.Month:x2}{day210.Day:x2}{day210.Month:x2}" + new string('0', 64), p(2232).Value);
        }
    }
}
