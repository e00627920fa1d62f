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
            p(104).Value = "0F00000000F0";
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
            Assert.Equal(new byte[] { 0x0F, 0, 0, 0, 0, 0xF0 }, image.Skip(820).Take(6));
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
            Assert.Equal("0F00000000F0", p(104).Value);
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
            p(104).Value = "050000000001";

            string strSwitches = p(104).getProcessed();
            Assert.Equal("|O|OOOOO" + new string('O', 32) + "|OOOOOOO", strSwitches);

            p(104).setProcessed("OO|OOOOO" + new string('O', 40));
            Assert.Equal("040000000000", p(104).Value);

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
    }
}
