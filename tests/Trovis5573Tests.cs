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

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5573 module (5573S): its tree in the controller's 4096-byte memory image
    /// over the SPP table of the KT protocol (KTSPP5573.xml), the plant change through the
    /// firmware library stand-in, and the shadow plant its plant code shows.
    /// </summary>
    public class Trovis5573Tests : C5573ModuleTests
    {
        public Trovis5573Tests() : base("Trovis5573")
        {
            CConfiguration_200.m_dbSPPTabelle = CommonFunctions.SPPDictionaryErzeugen(m_strModuleDirectory, "5573", "200");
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
            p(104).Value = "0F00000000F0";
            p(105).Value = "45";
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
            Assert.Equal(0x020E, BitConverter.ToInt16(image, 830));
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
            Assert.Equal("45", p(105).Value);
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
    }
}
