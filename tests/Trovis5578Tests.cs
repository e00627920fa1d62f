extern alias Trovis5578_2;
extern alias Trovis5578_3;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using TrovisDllGemeinsameKlassen;
using _55xx;
using Xunit;
using RENVOTIX_300 = Trovis5578_2::IXRIRIO.Trovis5578_2_TV4.RENVOTIX_300;
using RENVOTIXAnbindung300 = Trovis5578_2::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung;
using RENVOTIXAnbindung310 = Trovis5578_3::IXRIRIO.RENVOTIXAnbindung_310.RENVOTIXAnbindung;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5578-2G and 5578-3G modules: the 8192-byte controller image that their
    /// image versions (300 of 045, 310 of 046) make from the tree and read back over the SPP table
    /// of the KT protocol (KTSPP5578_2.xml, KTSPP5578_3.xml), the firmware library of the 5578
    /// through the stand-in, and the time programme hooks the module databases name, also as the
    /// program runs them with the KT controller stand-in (through the SCS2 stand-in).
    /// </summary>
    public class Trovis5578Tests : IDisposable
    {
        private CTV4BaseDatabase m_database;

        private CKTController m_controller;

        private string m_strModuleDirectory;

        public void Dispose()
        {
            m_controller?.Dispose();
        }

        private void load(string a_strModule)
        {
            m_strModuleDirectory = Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", a_strModule);
            m_database = new CTV4BaseDatabase("Controller\\" + a_strModule);
            m_database.loadDatabase(Path.Combine(m_strModuleDirectory, a_strModule + ".xml"));
            // the values the control manager hands the hooks: the module's folder, the running action
            m_database.setAdditionalValue("ModuleDirectory", m_database.moduleDirectory);
            m_database.setAdditionalValue("OperatingMode", new COperatingMode(m_database));
        }

        /// <summary>
        /// The module as the program starts it, connected through the SCS2 stand-in to the KT
        /// controller stand-in, which plays the module's firmware on hardware 10: byte n of the
        /// controller image lies in register 50000 + n / 2, the even byte low.
        /// </summary>
        private void connect(string a_strModule)
        {
            m_controller = new CKTController(a_strModule);
            m_database = m_controller.manager.database;
            m_controller.connect((ushort)p(2).intValue, 10);
        }

        /// <summary>
        /// The bytes of the controller image from a_nPosition (even) on, as hex: played into the
        /// controller with a_strHex, read from it without.
        /// </summary>
        private static string controller(int a_nPosition, int a_nLength, string a_strHex = null)
        {
            uint nRegister = (uint)(50000 + a_nPosition / 2);
            ushort[] registers = new ushort[(a_nLength + 1) / 2];
            if (a_strHex != null)
            {
                byte[] bytes = Convert.FromHexString(a_strHex);
                Buffer.BlockCopy(bytes, 0, registers, 0, bytes.Length);
                CKTController.setRegisters(nRegister, registers);
            }
            byte[] image = new byte[registers.Length * 2];
            Buffer.BlockCopy(CKTController.registers(nRegister, (uint)registers.Length), 0, image, 0, image.Length);
            return Convert.ToHexString(image, 0, a_nLength);
        }

        private CBaseParameter p(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        private List<ITreeItem> tree()
        {
            return m_database.currentParameterTable.parameters.Values.Cast<ITreeItem>().ToList();
        }

        /// <summary>
        /// Flow and room temperature, summer mode "selected", station name, weekly programme,
        /// holiday start (14 February), pump run-on.
        /// </summary>
        private static readonly Dictionary<int, string> s_deviceValues = new Dictionary<int, string>
        {
            { 100, "55" }, { 101, "21.5" }, { 102, "0" }, { 103, "Haus 7" }, { 104, "0F00000000F0AA" }, { 105, "45" }, { 106, "9" }
        };

        private void setDeviceValues()
        {
            foreach (KeyValuePair<int, string> value in s_deviceValues)
            {
                p(value.Key).Value = value.Value;
            }
        }

        private string storeAsParameter9999(byte[] a_image, ushort a_nVersion)
        {
            p(9999).Value = AppDatenaustausch.GetCompressedStringForAbbild(a_image,
                new AppDatenaustausch.CompleteAbbildHeader { type = 5578, fwVersion = a_nVersion });
            return p(9999).Value;
        }

        [Fact]
        public void theCompleteImageOfThe5578_2IsItsTreeIn8192BytesWithItsOwnClearedBlocks()
        {
            load("Trovis5578_2");
            setDeviceValues();
            RENVOTIXAnbindung300.Reglerabbild controller = new RENVOTIXAnbindung300.Reglerabbild(1);

            RENVOTIXAnbindung300.ReglerAbbildGenerieren(tree(), controller, CommonFunctions.SPPDictionaryErzeugen(m_strModuleDirectory, "5578_2", "300"));

            byte[] stored = ByteArrayUtils.FromHexString(storeAsParameter9999(controller.aDatentraegerabbild, 300));
            Assert.Equal(5578, ByteArrayUtils.getUshort(stored, 0));
            Assert.Equal(300, ByteArrayUtils.getUshort(stored, 2));
            byte[] image = AppDatenaustausch.GetAbbildFromCompressedString(p(9999).Value);
            Assert.Equal(8192, image.Length);
            Assert.Equal(300, BitConverter.ToUInt16(image, 2000));
            Assert.Equal(4096, BitConverter.ToUInt16(image, 40)); // parameter 130 at the position of ID 130 in the device's table
            Assert.Equal(55 + 30, image[4200]);
            Assert.Equal(43, image[4201]);
            Assert.Equal(0, BitConverter.ToInt16(image, 4300) & (1 << 2)); // "selected": first bit clear,
            Assert.Equal(1 << 2, BitConverter.ToInt16(image, 6200) & (1 << 2)); // second bit set at its own address
            Assert.Equal("Haus 7", Encoding.ASCII.GetString(image, 4310, 8).TrimEnd('\0'));
            Assert.Equal(new byte[] { 0x0F, 0, 0, 0, 0, 0xF0, 0xAA }, image.Skip(5000).Take(7));
            Assert.Equal(0x020E, BitConverter.ToInt16(image, 4320)); // day 45: 14 February
            Assert.Equal(9, image[8190]);
            // the blocks of the 5578 that are cleared (the 4096-byte devices clear 4..24 and 323..328)
            Assert.All(Enumerable.Range(4, 24).Concat(Enumerable.Range(323, 15)).Concat(Enumerable.Range(370, 36)), i => Assert.Equal(0, image[i]));
            Assert.All(new[] { 28, 338, 406, 4096, 8191 }, i => Assert.Equal(0xFF, image[i]));
        }

        [Fact]
        public void aControllerImageIsReadIntoThe5578_2TreeWithItsSecondBitAtItsOwnAddress()
        {
            load("Trovis5578_2");
            setDeviceValues();
            Dictionary<int, DB_ENTRY> spp = CommonFunctions.SPPDictionaryErzeugen(m_strModuleDirectory, "5578_2", "300");
            RENVOTIXAnbindung300.Reglerabbild controller = new RENVOTIXAnbindung300.Reglerabbild(1);
            RENVOTIXAnbindung300.ReglerAbbildGenerieren(tree(), controller, spp);
            controller.aDatentraegerabbild = AppDatenaustausch.GetAbbildFromCompressedString(storeAsParameter9999(controller.aDatentraegerabbild, 300));
            controller.aDatentraegerabbild[4200] = 245; // -40 degrees
            controller.aDatentraegerabbild[6200] &= unchecked((byte)~(1 << 2)); // not selectable
            Encoding.ASCII.GetBytes("Werk\0\0\0\0").CopyTo(controller.aDatentraegerabbild, 4310);
            setDeviceValues();
            p(106).Value = "0";

            RENVOTIXAnbindung300.ParameterWerteAuslesen(tree(), controller, spp);

            Assert.Equal("-40", p(100).Value);
            Assert.Equal(21.5, p(101).doubleValue);
            Assert.Equal("2", p(102).Value);
            Assert.Equal("Werk", p(103).Value);
            Assert.Equal("0F00000000F0AA", p(104).Value);
            Assert.Equal("45", p(105).Value);
            Assert.Equal("9", p(106).Value);
            Assert.Equal("300", p(2).Value);
        }

        [Fact]
        public void aPlantChangeThroughThe5578FirmwareHidesWhatItsInterlocksLock()
        {
            load("Trovis5578_2");
            setDeviceValues();
            Dictionary<int, DB_ENTRY> spp = CommonFunctions.SPPDictionaryErzeugen(m_strModuleDirectory, "5578_2", "300");
            RENVOTIXAnbindung300.Reglerabbild controller = new RENVOTIXAnbindung300.Reglerabbild(1);
            Array.Fill(controller.aDatentraegerabbild, (byte)0x11);

            RENVOTIX_300.RENVOTIXReglerKaltstart(ref controller);
            Assert.All(controller.aDatentraegerabbild, b => Assert.Equal(0xFF, b)); // all 8192 bytes: the 5578's library

            RENVOTIXAnbindung300.ReglerAbbildGenerieren(tree(), controller, spp);
            byte[] generated = (byte[])controller.aDatentraegerabbild.Clone();
            RENVOTIX_300.RENVOTIXAnlageAendern(ref controller);
            Assert.Equal(generated, controller.aDatentraegerabbild);

            // the firmware's interlocks: level 1 shown, its function block shown, the block's parameter locked
            RENVOTIXAnbindung300.COStruct level = controller.stSichtbarkeit.astCOs[0];
            level.bSichtbar = 1;
            level.nFBAnzahl = 1;
            level.astFBs[0].bSichtbar = 1;
            level.astFBs[0].nFBParameterAnzahl = 1;
            level.astFBs[0].aFBParameterSichtbar[0] = 0;
            controller.stSichtbarkeit.astCOs[0] = level;
            controller.stSichtbarkeit.nCOAnzahl = 1;
            RENVOTIX_300.RENVOTIXGetVerriegelungen(ref controller);
            controller.aDatentraegerabbild[4200] = 100;
            List<ITreeItem> levels = new List<ITreeItem> { p(9001), new CConstantTreeItem("level 1"), new CConstantTreeItem("1"),
                new CConstantTreeItem("function block 1"), new CConstantTreeItem(""), p(100), new CConstantTreeItem("FBPARAMETERENDE"), p(9002) };

            RENVOTIXAnbindung300.ReglerdatenImportieren(levels, controller, spp);

            Assert.Equal("70", p(100).Value);
            Assert.True(p(100).isHiddenByFlags);
            Assert.False(p(101).isHiddenByFlags);

            controller.stSichtbarkeit.astCOs[0].astFBs[0].aFBParameterSichtbar[0] = 1;
            RENVOTIXAnbindung300.ReglerdatenImportieren(levels, controller, spp);
            Assert.False(p(100).isHiddenByFlags);
        }

        [Fact]
        public void publicHolidaysAreSortedAndWrittenAsTheDevicesDayAndMonthTable()
        {
            load("Trovis5578_2");
            p(200).Value = "359";
            p(201).Value = "1";
            p(202).Value = "1";
            p(203).Value = "400";

            Assert.True(p(200).postEdit(null));

            DateTime christmasEve = new DateTime(DateTime.Now.Year, 1, 1).AddDays(358);
            Assert.Equal(new[] { "1", "359" }.Concat(Enumerable.Repeat("0", 18)), Enumerable.Range(200, 20).Select(i => p(i).Value));
            Assert.Equal("0101" + $"{christmasEve.Day:x2}{christmasEve.Month:x2}" + new string('0', 72), p(220).Value);

            p(220).Value = "1f0c" + "0102" + new string('0', 72);
            Assert.True(p(220).postEdit(null));
            Assert.Equal(new[] { "32", DateTime.IsLeapYear(DateTime.Now.Year) ? "366" : "365" }.Concat(Enumerable.Repeat("0", 18)),
                Enumerable.Range(200, 20).Select(i => p(i).Value));
        }

        /// <summary>
        /// The weekly programme, the programmes 1 to 4 and the programme TU are joined from their
        /// days when the program writes them, and the controller holds them so.
        /// </summary>
        [Theory]
        [InlineData("Trovis5578_2")]
        [InlineData("Trovis5578_3")]
        public void theWeeklyProgrammesAreJoinedFromTheirDaysWhenTheProgramWritesThem(string a_strModule)
        {
            connect(a_strModule);
            foreach (int nDay in Enumerable.Range(241, 7).Concat(Enumerable.Range(400, 28)).Concat(Enumerable.Range(430, 7)))
            {
                p(nDay).Value = (nDay % 256).ToString("X2");
            }

            Assert.Equal(AsyncCommResult.OK, m_controller.write(104, 107, 108));

            Assert.Equal("F1F2F3F4F5F6F7", p(104).Value);
            Assert.Equal(string.Concat(Enumerable.Range(400, 28).Select(i => (i % 256).ToString("X2"))), p(107).Value);
            Assert.Equal("AEAFB0B1B2B3B4", p(108).Value);
            Assert.Equal(p(104).Value, controller(5000, 7));
            Assert.Equal(p(107).Value, controller(5010, 28));
            Assert.Equal(p(108).Value, controller(5040, 7));
        }

        [Fact]
        public void aHolidayPeriodTakesItsNewStartAndEnd()
        {
            load("Trovis5578_2");
            p(305).Value = "10:20";

            p(303).Value = "5";
            Assert.True(p(303).postEdit(null));
            Assert.Equal("5:20", p(305).Value);

            p(304).Value = "30";
            Assert.True(p(304).postEdit(null));
            Assert.Equal("5:30", p(305).Value);
        }

        /// <summary>
        /// The controller's holiday period table (begin day, begin month, end day, end month for
        /// each of ten periods) read into the periods; a period typed in is sorted in with its
        /// control circuits, and the table and circuits written back are the sorted ones.
        /// </summary>
        [Theory]
        [InlineData("Trovis5578_2")]
        [InlineData("Trovis5578_3")]
        public void holidayPeriodsAreReadFromTheControllersTableAndWrittenBackSorted(string a_strModule)
        {
            connect(a_strModule);
            controller(6040, 40, "0A021402" + "02010601" + new string('0', 64)); // 10.2.-20.2., 2.1.-6.1.

            Assert.Equal(AsyncCommResult.OK, m_controller.read(234));
            Assert.True(p(234).postEdit(null));

            Assert.Equal(new[] { "41", "51", "41:51", "2", "6", "2:6", "0", "0", "0:0" }, Enumerable.Range(300, 9).Select(i => p(i).Value));
            Assert.All(Enumerable.Range(309, 21).Where(i => i % 3 == 2), i => Assert.Equal("0:0", p(i).Value));

            p(233).Value = "0102030000000000000A";
            p(308).setProcessed("20:25");
            Assert.True(p(308).postEdit(null));

            Assert.Equal(new[] { "2", "6", "2:6", "20", "25", "20:25", "41", "51", "41:51", "0", "0", "0:0" }, Enumerable.Range(300, 12).Select(i => p(i).Value));
            Assert.Equal("0203010000000000000a", p(233).Value);
            Assert.Equal("02010601" + "14011901" + "0a021402" + new string('0', 56), p(234).Value);
            Assert.Equal(AsyncCommResult.OK, m_controller.write(233, 234));
            Assert.Equal(p(234).Value.ToUpperInvariant(), controller(6040, 40));
            Assert.Equal(p(233).Value.ToUpperInvariant(), controller(6100, 10));
        }

        /// <summary>
        /// The five values of a register table read from the controller (two bytes each, low byte
        /// first); edited offline they are sorted, online they keep their order, and the table the
        /// controller is given holds them (the temperature table in capitals, the decimal one not).
        /// </summary>
        [Theory]
        [InlineData("Trovis5578_2", 110, 6120, false)]
        [InlineData("Trovis5578_3", 120, 6140, true)]
        public void aRegisterTableIsReadIntoItsValuesAndSortedOfflineWhenOneIsEdited(string a_strModule, int a_nTable, int a_nPosition, bool a_bLowerCase)
        {
            connect(a_strModule);
            controller(a_nPosition, 10, "2C011400E8030500FFFF");
            IEnumerable<string> values() => Enumerable.Range(a_nTable + 1, 5).Select(i => p(i).Value);

            Assert.Equal(AsyncCommResult.OK, m_controller.read(a_nTable));
            Assert.True(p(a_nTable).postEdit(null));
            Assert.Equal(new[] { "300", "20", "1000", "5", "65535" }, values());

            Assert.True(p(a_nTable + 3).postEdit(null));
            Assert.Equal(new[] { "5", "20", "300", "1000", "65535" }, values());
            string strTable = "050014002C01E803FFFF";
            Assert.Equal(a_bLowerCase ? strTable.ToLowerInvariant() : strTable, p(a_nTable).Value);

            m_controller.manager.goOnline();
            p(a_nTable + 1).Value = "2000";
            Assert.True(p(a_nTable + 1).postEdit(null));
            m_controller.manager.goOffline();
            Assert.Equal(new[] { "2000", "20", "300", "1000", "65535" }, values());
            Assert.Equal(AsyncCommResult.OK, m_controller.write(a_nTable));
            Assert.Equal("D00714002C01E803FFFF", controller(a_nPosition, 10));
        }

        [Fact]
        public void theImageOfThe5578_3IsItsTreeIn8192BytesAndIsReadBack()
        {
            load("Trovis5578_3");
            setDeviceValues();
            Dictionary<int, DB_ENTRY> spp = CommonFunctions.SPPDictionaryErzeugen(m_strModuleDirectory, "5578_3", "310");
            RENVOTIXAnbindung310.Reglerabbild controller = new RENVOTIXAnbindung310.Reglerabbild(1);

            RENVOTIXAnbindung310.ReglerAbbildGenerieren(tree(), controller, spp);

            byte[] image = AppDatenaustausch.GetAbbildFromCompressedString(storeAsParameter9999(controller.aDatentraegerabbild, 310));
            Assert.Equal(8192, image.Length);
            Assert.Equal(310, BitConverter.ToUInt16(image, 2000));
            Assert.Equal(4096, BitConverter.ToUInt16(image, 40));
            Assert.Equal(9, image[8190]);
            Assert.Equal(1 << 2, BitConverter.ToInt16(image, 6200) & (1 << 2));
            image[4200] = 240; // -45 degrees
            image[4300] |= 1 << 2; // both bits set: not selected
            controller.aDatentraegerabbild = image;
            setDeviceValues();
            p(101).Value = "0";

            RENVOTIXAnbindung310.ParameterWerteAuslesen(tree(), controller, spp);

            Assert.Equal("-45", p(100).Value);
            Assert.Equal(21.5, p(101).doubleValue);
            Assert.Equal("1", p(102).Value);
            Assert.Equal("Haus 7", p(103).Value);
            Assert.Equal("45", p(105).Value);
        }
    }
}
