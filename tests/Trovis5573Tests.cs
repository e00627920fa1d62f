extern alias Trovis5573;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using TrovisDllGemeinsameKlassen;
using _55xx;
using Xunit;
using CConfiguration_200 = Trovis5573::IXRIRIO.Trovis5573_TV4.CConfiguration_200;
using RENVOTIXAnbindung = Trovis5573::IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung;
using RENVOTIXAnbindung260 = Trovis5573::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5573 module (5573S): its tree in the controller's 4096-byte memory image
    /// over the SPP table of the KT protocol (KTSPP5573.xml), the plant change through the
    /// firmware library stand-in, and the shadow plant its plant code shows; the hooks of its
    /// configuration, parameters, time programmes and holidays as the program runs them, those that
    /// read the device with the KT controller stand-in behind the SCS2 stand-in.
    /// </summary>
    public class Trovis5573Tests : C5573ModuleTests, IDisposable
    {
        private CKTController m_controller;

        public Trovis5573Tests() : base("Trovis5573")
        {
            CConfiguration_200.m_dbSPPTabelle = CommonFunctions.SPPDictionaryErzeugen(m_strModuleDirectory, "5573", "200");
        }

        public void Dispose()
        {
            m_controller?.Dispose();
        }

        /// <summary>
        /// The module as the start loads it, with the program's additional values that its hooks use.
        /// </summary>
        private void start()
        {
            m_controller = new CKTController("Trovis5573");
        }

        /// <summary>
        /// Started and connected to its controller (firmware 2.00).
        /// </summary>
        private void connect()
        {
            start();
            m_controller.connect(200);
        }

        private CBaseParameter q(int a_nId)
        {
            return m_controller.p(a_nId);
        }

        private bool edit(int a_nId)
        {
            return m_controller.manager.operatingMode.run(TTV4Action.Edit, () => q(a_nId).postEdit(new List<IDelayedOperation>()));
        }

        private bool read(int a_nId)
        {
            return m_controller.manager.operatingMode.run(TTV4Action.Read, () => q(a_nId).postRead(new List<IDelayedOperation>()).success);
        }

        private void setDeviceValues()
        {
            p(3).Value = "4660";
            p(6).Value = "18";
            p(8).Value = "1";
            p(100).Value = "-40";
            p(101).Value = "21.5";
            p(102).Value = "1";
            p(103).Value = "Haus 7";
            p(1101).Value = "0F00000000F0000000000000";
            p(106).Value = "1";
        }

        [Fact]
        public void theCompleteImageOfParameter9999IsThe5573TreeInItsMemory()
        {
            setDeviceValues();

            CConfiguration_200.ErzeugeKomplettesAbbildFuerID9999(tree());

            byte[] stored = ByteArrayUtils.FromHexString(p(9999).Value);
            Assert.Equal(5573, ByteArrayUtils.getUshort(stored, 0));
            Assert.Equal(200, ByteArrayUtils.getUshort(stored, 2));
            Assert.Equal(4660, ByteArrayUtils.getUshort(stored, 6));
            byte[] image = AppDatenaustausch.GetAbbildFromCompressedString(p(9999).Value);
            Assert.Equal(4096, image.Length);
            Assert.Equal(200, BitConverter.ToUInt16(image, 1578));
            Assert.Equal(2048, BitConverter.ToUInt16(image, 40)); // parameter 130 where the device's table puts it
            Assert.Equal(new byte[] { 18, 1 }, image.Skip(600).Take(2));
            Assert.Equal(245, image[800]); // below -30: -40 + 285
            Assert.Equal(43, image[801]);
            Assert.Equal(1 << 3, BitConverter.ToInt16(image, 802) & (1 << 3));
            // three states in two words: "on" sets bit 4 at 840 and at 842
            Assert.Equal(1 << 4, BitConverter.ToInt16(image, 840) & (1 << 4));
            Assert.Equal(1 << 4, BitConverter.ToInt16(image, 842) & (1 << 4));
            Assert.Equal("Haus 7", Encoding.ASCII.GetString(image, 810, 8).TrimEnd('\0'));
            Assert.Equal(new byte[] { 0x0F, 0, 0, 0, 0, 0xF0 }, image.Skip(850).Take(6));
            Assert.All(Enumerable.Range(4, 21).Concat(Enumerable.Range(323, 6)), i => Assert.Equal(0, image[i]));
            Assert.Equal(0xFF, image[3000]);
        }

        [Fact]
        public void aControllerImageIsReadIntoThe5573TreeWithItsThreeStates()
        {
            setDeviceValues();
            RENVOTIXAnbindung.Reglerabbild controller = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(tree(), controller, CConfiguration_200.m_dbSPPTabelle);
            controller.aDatentraegerabbild[800] = 0; // -30
            controller.aDatentraegerabbild[842] &= unchecked((byte)~(1 << 4)); // second bit clear: "automatic"
            Encoding.ASCII.GetBytes("Werk\0\0\0\0").CopyTo(controller.aDatentraegerabbild, 810);
            p(106).Value = "0";
            p(103).Value = "";

            RENVOTIXAnbindung.ParameterWerteAuslesen(tree(), controller, CConfiguration_200.m_dbSPPTabelle);

            Assert.Equal("-30", p(100).Value);
            Assert.Equal(21.5, p(101).doubleValue);
            Assert.Equal("2", p(106).Value);
            Assert.Equal("Werk", p(103).Value);
            Assert.Equal("18", p(6).Value);
        }

        /// <summary>
        /// A plant code of 4096 or more loaded from a file keeps its low byte in the image and
        /// gives its upper bits to parameter 8.
        /// </summary>
        [Fact]
        public void aLoadedPlantCodeOf4096OrMoreIsSplitIntoItsByteAndParameter8()
        {
            setDeviceValues();
            p(6).Value = "4660"; // 0x1234
            p(8).Value = "0";
            RENVOTIXAnbindung.Reglerabbild controller = new RENVOTIXAnbindung.Reglerabbild(1);

            m_operatingMode.run(TTV4Action.LoadFile, () => { RENVOTIXAnbindung.ReglerAbbildGenerieren(tree(), controller, CConfiguration_200.m_dbSPPTabelle); return true; });

            Assert.Equal(0x34, controller.aDatentraegerabbild[600]);
            Assert.Equal("1", p(8).Value);
        }

        /// <summary>
        /// A station name with a dot goes whole into the old image of an old file.
        /// </summary>
        [Fact]
        public void aStationNameWithADotGoesWholeIntoTheOldImage()
        {
            p(103).Value = "Haus 7.1";
            List<CommonFunctions.ParameterEntry> oldFile = new List<CommonFunctions.ParameterEntry> { new CommonFunctions.ParameterEntry { Id = "103", communicationItem = "103" } };
            Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> oldTable = new Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> { { "103", new SdcMemoryModuleKT.DB_ENTRY { nPos = 810, strType = "15", strSubType = "8", bOfflineWrite = true } } };
            RENVOTIXAnbindung.Reglerabbild image = new RENVOTIXAnbindung.Reglerabbild(1);

            RENVOTIXAnbindung.AltesReglerAbbildGenerieren(tree(), oldFile, new List<string>(), image, oldTable);

            Assert.Equal("Haus 7.1", Encoding.ASCII.GetString(image.aDatentraegerabbild, 810, 8));
        }

        [Fact]
        public void aPlantChangeGoesThroughTheFirmwareAndItsInterlocksLockABlocksParameter()
        {
            setDeviceValues();

            Assert.True(m_operatingMode.run(TTV4Action.Edit, () => p(6).postEdit(new List<IDelayedOperation>())));
            Assert.Equal("18", p(6).Value);
            Assert.Equal("-40", p(100).Value);
            Assert.Equal("Haus 7", p(103).Value);

            // the firmware's interlocks: level 1 shown, its function block shown, the block's parameter locked
            RENVOTIXAnbindung.Reglerabbild controller = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(tree(), controller, CConfiguration_200.m_dbSPPTabelle);
            RENVOTIXAnbindung.COStruct level = controller.stSichtbarkeit.astCOs[0];
            level.bSichtbar = 1;
            level.nFBAnzahl = 1;
            level.astFBs[0].bSichtbar = 1;
            level.astFBs[0].nFBParameterAnzahl = 1;
            controller.stSichtbarkeit.astCOs[0] = level;
            controller.stSichtbarkeit.nCOAnzahl = 1;
            List<ITreeItem> levels = new List<ITreeItem> { p(9001), new CConstantTreeItem("level 1"), new CConstantTreeItem("1"),
                new CConstantTreeItem("function block 1"), new CConstantTreeItem(""), p(101), new CConstantTreeItem("FBPARAMETERENDE"), p(9002) };

            RENVOTIXAnbindung.ReglerdatenImportieren(levels, controller, CConfiguration_200.m_dbSPPTabelle);
            Assert.True(p(101).isHiddenByFlags);

            controller.stSichtbarkeit.astCOs[0].astFBs[0].aFBParameterSichtbar[0] = 1;
            RENVOTIXAnbindung.ReglerdatenImportieren(levels, controller, CConfiguration_200.m_dbSPPTabelle);
            Assert.False(p(101).isHiddenByFlags);
        }

        /// <summary>
        /// The twentieth block of level 9 has three locks in the image (version 2.60) and five
        /// more parameters in the tree: the three are locked, the five after them are shown.
        /// </summary>
        [Fact]
        public void theFiveParametersAfterTheThreeLocksOfTheTwentiethBlockOfLevel9AreShown()
        {
            RENVOTIXAnbindung260.Reglerabbild controller = new RENVOTIXAnbindung260.Reglerabbild(1);
            RENVOTIXAnbindung260.COStruct level = controller.stSichtbarkeit.astCOs[0];
            level.bSichtbar = 1;
            level.nFBAnzahl = 20;
            level.astFBs[19].bSichtbar = 1;
            level.astFBs[19].nFBParameterAnzahl = 3;
            controller.stSichtbarkeit.astCOs[0] = level;
            controller.stSichtbarkeit.nCOAnzahl = 1;
            List<ITreeItem> levels = new List<ITreeItem> { p(9001), new CConstantTreeItem("level 9"), new CConstantTreeItem("9") };
            for (int i = 0; i < 19; i++)
            {
                levels.AddRange(new ITreeItem[] { new CConstantTreeItem("function block"), new CConstantTreeItem(""), new CConstantTreeItem("FBPARAMETERENDE") });
            }
            levels.AddRange(new ITreeItem[] { new CConstantTreeItem("function block 20"), new CConstantTreeItem(""), p(100), p(101), p(102),
                p(103), p(106), p(3), p(6), p(8), new CConstantTreeItem("FBPARAMETERENDE"), p(9002) });
            p(8).parameterFlags |= TParameterFlags.FlagHide;

            RENVOTIXAnbindung260.ReglerdatenImportieren(levels, controller, CConfiguration_200.m_dbSPPTabelle);

            Assert.True(p(102).isHiddenByFlags);
            Assert.False(p(8).isHiddenByFlags);
        }

        [Fact]
        public void theShadowPlantShowsThePlantOfItsFirmwareWithItsControlCircuit()
        {
            p(6).Value = "18";
            p(5).Value = "19";
            p(8).Value = "1";

            p(2).Value = "303";
            Assert.True(m_operatingMode.run(TTV4Action.Read, () => p(9).postRead(new List<IDelayedOperation>()).success));
            Assert.Equal(0x1012, p(9).intValue);
            Assert.Equal("Plant 12.1", p(9).getProcessed());

            p(2).Value = "304";
            Assert.True(m_operatingMode.run(TTV4Action.Read, () => p(9).postRead(new List<IDelayedOperation>()).success));
            Assert.Equal(0x1013, p(9).intValue);

            // outside a read, a write or the defaults the shadow plant stays
            p(5).Value = "32";
            Assert.True(m_operatingMode.run(TTV4Action.Edit, () => p(9).postRead(new List<IDelayedOperation>()).success));
            Assert.Equal(0x1013, p(9).intValue);
        }

        /// <summary>
        /// A change of a level parameter goes through the controller image, so an entry that shares
        /// its item follows it; online a read of that entry gives it its default. The constant value
        /// limitations, which the cold start leaves without a value, take their fixed defaults.
        /// </summary>
        [Fact]
        public void aParameterChangeGoesThroughTheControllerImage()
        {
            start();
            q(100).Value = "55";
            Assert.True(edit(100));
            Assert.Equal("55", q(185).Value);

            q(10018).loadDefault();
            q(10026).loadDefault();
            Assert.Equal(new[] { "10", "50" }, new[] { q(10018).Value, q(10026).Value });

            Assert.True(read(185));
            Assert.Equal("55", q(185).Value);
            m_controller.manager.goOnline();
            Assert.True(read(185));
            Assert.Equal("70", q(185).Value);
        }

        /// <summary>
        /// The special functions keep their state in the flag words: the adaptation start and stop
        /// (bit 5), the special mode 2 (bit 0 of the second word), the binary inputs' bits, the
        /// creep flow limitation read back from bit 4; the legionella function locks its
        /// temperature while it has a time span; the heat meter's tariff byte keeps only bit 7 once
        /// written.
        /// </summary>
        [Fact]
        public void theSpecialFunctionsKeepTheirStateInTheFlagWords()
        {
            start();
            q(142).Value = "32";
            Assert.True(edit(142));
            Assert.Equal(32, q(140).intValue);
            q(142).Value = "0";
            Assert.True(edit(142));
            Assert.Equal(0, q(140).intValue);
            q(143).Value = "33";
            Assert.True(edit(143));
            Assert.Equal(new[] { 32, 33 }, new[] { q(140).intValue, q(143).intValue });

            q(141).Value = "254";
            Assert.True(edit(141));
            Assert.Equal("0", q(144).Value);
            q(145).Value = ((1 << 8) | (1 << 13)).ToString();
            Assert.True(edit(145));
            Assert.Equal(new[] { "1", "0", "0", "0", "1" }, new[] { 146, 147, 148, 149, 150 }.Select(i => q(i).Value));

            q(140).Value = "16";
            q(155).Value = "0";
            Assert.True(read(155));
            Assert.Equal("1", q(155).Value);

            q(165).Value = "24";
            q(166).Value = "32";
            Assert.True(edit(165));
            Assert.Equal(TParameterFlags.FlagReadOnly, q(167).parameterFlags & TParameterFlags.FlagReadOnly);
            q(166).Value = "24";
            Assert.True(edit(166));
            Assert.Equal(TParameterFlags.None, q(167).parameterFlags & TParameterFlags.FlagReadOnly);

            q(160).Value = "130";
            Assert.True(m_controller.manager.operatingMode.run(TTV4Action.Write, () => q(160).postWrite(new List<IDelayedOperation>()).success));
            Assert.Equal("128", q(160).Value);
        }

        /// <summary>
        /// The logger channels and the time programme's temperatures are sorted when one of them is
        /// edited, and their arrays (the image bytes, low byte first) follow; an edited array gives
        /// the values back.
        /// </summary>
        [Fact]
        public void valuesAndTheirArraysFollowEachOther()
        {
            start();
            int[] channels = { 5, 4, 3, 2, 1, 10, 9, 8, 7, 0x1234 };
            for (int i = 0; i < 10; i++)
            {
                q(2351 + i).Value = channels[i].ToString();
            }
            Assert.True(edit(2355));
            Assert.Equal(channels.OrderBy(c => c), Enumerable.Range(2351, 10).Select(i => q(i).intValue));
            Assert.Equal("01000200030004000500070008000900" + "0A003412", q(2350).Value);

            q(2350).Value = "3412" + new string('0', 36);
            Assert.True(edit(2350));
            Assert.Equal(new[] { 0x1234, 0 }, new[] { q(2351).intValue, q(2352).intValue });

            int[] temperatures = { 30, 10, 20, 50, 40 };
            for (int i = 0; i < 5; i++)
            {
                q(1281 + i).Value = temperatures[i].ToString();
                q(1291 + i).Value = temperatures[i].ToString();
            }
            Assert.True(edit(1283));
            Assert.True(edit(1291));
            Assert.Equal(new[] { 10, 20, 30, 40, 50 }, Enumerable.Range(1281, 5).Select(i => q(i).intValue));
            Assert.Equal("0A0014001E0028003200", q(1280).Value);
            Assert.Equal("0a0014001e0028003200", q(1290).Value);

            q(1280).Value = "01000200030004000500";
            Assert.True(edit(1280));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Enumerable.Range(1281, 5).Select(i => q(i).intValue));
        }

        /// <summary>
        /// The editors' converters show the controller's codes by name and take the names back:
        /// the creep flow limitation, the operating mode, the plant, the firmware version text and
        /// the long serial number; the names of the circuits' priority and the plant (whose control
        /// circuit goes into the selector) are taken back. A day of a time programme shows its
        /// switching periods (a bit a quarter of an hour, the first in the lowest bit); a legionella
        /// time is taken back in quarters of an hour.
        /// </summary>
        [Fact]
        public void theConvertersShowTheControllersCodesByName()
        {
            start();
            Assert.Equal("12", q(120).getRawFromProcessed("RK3 + TWW"));
            q(155).Value = "1";
            Assert.Equal("Creep flow", q(155).getProcessed());
            Assert.Equal("0", q(155).getRawFromProcessed("Limitation"));
            Assert.Equal("4", q(180).getRawFromProcessed("Standby"));
            q(180).Value = "4";
            Assert.Equal("Standby", q(180).getProcessed());
            q(6).setProcessed("Plant 12.1");
            Assert.Equal(new[] { 18, 1 }, new[] { q(6).intValue, q(8).intValue });
            q(6).Value = "17";
            Assert.Equal("Plant 11.0", q(6).getProcessed());
            q(1101).Value = "00C0FF0000000000000000F0";
            Assert.Equal("03:30 - 06:00; 23:00 - 24:00", q(1101).getProcessed());
            Assert.Equal("26", q(165).getRawFromProcessed("6:30"));

            Assert.Equal("02.00.00", q(7).getProcessed());
            q(7).Value = "0003000500010001";
            Assert.Equal("03.05.01 Beta", q(7).getProcessed());
            q(14).Value = "3412ABCD";
            Assert.Equal((0xABCD3412 % 0x100000).ToString(), q(14).getProcessed());
        }

        /// <summary>
        /// A function block switch changes its block through the firmware library: the hook finds
        /// the switch's level (its directory and number) behind STARTREGLERABBILD and takes the whole
        /// image list back from the image the library returns, which the stand-in leaves as it was
        /// built from the tree.
        /// </summary>
        [Fact]
        public void aFunctionBlockSwitchChangesItsBlockThroughTheFirmware()
        {
            start();
            q(2420).Value = "1";
            q(101).Value = "21.7";

            Assert.True(edit(2420));

            Assert.Equal("1", q(2420).Value);
            Assert.Equal(21.5, q(101).doubleValue);
        }

        /// <summary>
        /// A read of the controller checks what it reads: its firmware version
        /// (which sets the version text and the plant selection of firmware 3.04), its hardware
        /// version (which takes the firmware version where it equals the plant) and the flow limit
        /// temperature, whose marker 216 gives the upper end of its range.
        /// </summary>
        [Fact]
        public void aReadOfTheControllerChecksWhatItReads()
        {
            connect();
            CKTController.setRegisters(4, 18);
            CKTController.setRegisters(4000 + 1578 / 2, 200);
            CKTController.setRegisters(4000 + 1412 / 2, 216 << 8);
            q(4).Value = "1";
            q(6).Value = "18";

            Assert.Equal(AsyncCommResult.OK, m_controller.read(2, 12, 172));

            Assert.Equal(new[] { "200", "0", "200", "130" }, new[] { 7, 4, 12, 172 }.Select(i => q(i).Value));
        }

        /// <summary>
        /// Setting the clock writes the computer's time, date and year into the controller.
        /// </summary>
        [Fact]
        public void theClockIsSetInTheController()
        {
            connect();
            DateTime before = DateTime.Now;
            q(15).Value = "1";

            Assert.True(edit(15));

            ushort[] clock = CKTController.registers(10, 5);
            Assert.Equal(DateTime.Now.Year, clock[4]);
            Assert.Equal(DateTime.Now.Day * 100 + DateTime.Now.Month, clock[2]);
            Assert.Contains((int)clock[0], new[] { before.Hour * 100 + before.Minute, DateTime.Now.Hour * 100 + DateTime.Now.Minute });
        }

        /// <summary>
        /// Online, the time programme of Monday to Sunday is written into each day of the
        /// controller and then taken by the days, a single day is written when it is edited, and a
        /// week is joined from its days before it is written.
        /// </summary>
        [Fact]
        public void theTimeProgrammeIsWrittenDayByDay()
        {
            connect();
            m_controller.manager.goOnline();
            q(1108).Value = "FF0000000000000000000000";

            Assert.True(edit(1108));

            Assert.All(Enumerable.Range(0, 7), d => Assert.Equal(0x00FF, CKTController.registers((uint)(4425 + 6 * d), 1)[0]));
            Assert.Equal("FF0000000000000000000000", q(1107).Value);
            Assert.Equal(new string('0', 24), q(1108).Value);

            q(1102).Value = "00F000000000000000000000";
            Assert.True(edit(1102));
            Assert.Equal(0xF000, CKTController.registers(4431, 1)[0]);

            for (int d = 0; d < 7; d++)
            {
                q(1141 + d).Value = (d + 1).ToString("X2") + new string('0', 22);
            }
            Assert.Equal(AsyncCommResult.OK, m_controller.write(1140));
            Assert.Equal(84 * 2, q(1140).Value.Length);
            Assert.Equal(new ushort[] { 1, 0, 0, 0, 0, 0, 7 }, CKTController.registers(4593, 1).Concat(CKTController.registers(4594, 5)).Concat(CKTController.registers(4629, 1)).ToArray());
        }

        /// <summary>
        /// The holiday periods are sorted, their circuits with them, and written into the
        /// controller's table of days and months; the table gives the periods back; a new begin
        /// day changes its period. The public holidays are sorted into their table and back.
        /// </summary>
        [Fact]
        public void theHolidaysAreSortedIntoTheControllersTables()
        {
            p(1231).Value = "40:45";
            p(1232).Value = "20:25";
            p(1201).Value = "0102";

            Assert.True(m_operatingMode.run(TTV4Action.Edit, () => p(1231).postEdit(new List<IDelayedOperation>())));

            Assert.Equal(new[] { "20", "25", "20:25", "40:45", "0:0" }, new[] { 1211, 1221, 1231, 1232, 1233 }.Select(i => p(i).Value));
            Assert.Equal("0201" + new string('0', 16), p(1201).Value);
            Assert.Equal("1401190109020e02" + new string('0', 64), p(1200).Value);

            p(1200).Value = "0101" + "0501" + new string('0', 72);
            Assert.True(m_operatingMode.run(TTV4Action.Edit, () => p(1200).postEdit(new List<IDelayedOperation>())));
            Assert.Equal(new[] { "1:5", "0:0" }, new[] { p(1231).Value, p(1232).Value });
            p(1211).Value = "3";
            Assert.True(m_operatingMode.run(TTV4Action.Edit, () => p(1211).postEdit(new List<IDelayedOperation>())));
            Assert.Equal("3:5", p(1231).Value);

            p(1251).Value = "50";
            p(1252).Value = "10";
            Assert.True(m_operatingMode.run(TTV4Action.Edit, () => p(1251).postEdit(new List<IDelayedOperation>())));
            Assert.Equal(new[] { "10", "50", "0" }, new[] { 1251, 1252, 1253 }.Select(i => p(i).Value));
            Assert.Equal("0a011302" + new string('0', 72), p(1250).Value);
            p(1250).Value = "0102" + new string('0', 76);
            Assert.True(m_operatingMode.run(TTV4Action.Edit, () => p(1250).postEdit(new List<IDelayedOperation>())));
            Assert.Equal(new[] { "32", "0" }, new[] { p(1251).Value, p(1252).Value });
        }
    }
}
