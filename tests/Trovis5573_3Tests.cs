extern alias Trovis5573_3;

using System;
using System.Collections.Generic;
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
}
