extern alias Trovis5573_1;

using System;
using System.Collections.Generic;
using System.Text;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using _55xx;
using Xunit;
using CConfiguration_310 = Trovis5573_1::IXRIRIO.Trovis5573_1_TV4.CConfiguration_310;
using RENVOTIXAnbindung = Trovis5573_1::IXRIRIO.RENVOTIXAnbindung_310.RENVOTIXAnbindung;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 5573-1G module (firmware 3.10): its tree in the 4096-byte memory image of
    /// parameter 9999 and back through its own image engine of version 310, over its SPP table
    /// (KTSPP5573_1.xml), and the old plant code its pre-write hook keeps from newer controllers.
    /// </summary>
    public class Trovis5573_1Tests : C5573ModuleTests
    {
        public Trovis5573_1Tests() : base("Trovis5573_1")
        {
            m_database.loadDefaults();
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
        public void theOldPlantCodeIsLeftOutOfAWriteToAControllerFrom304On()
        {
            p(2).Value = "310";
            Assert.False(p(6).preWrite(new List<IDelayedOperation>()).success);

            p(2).Value = "303";
            Assert.True(p(6).preWrite(new List<IDelayedOperation>()).success);
        }
    }
}
