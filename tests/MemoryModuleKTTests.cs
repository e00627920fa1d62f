using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The EEPROM blocks of the KT memory module, read and written through the module's own
    /// communication (CMemModCommunication) over the serial stand-in, which plays an 8K module:
    /// block tokens, the byte checksum, and the parameter commands that the SPP table entries
    /// translate to.
    /// </summary>
    public class MemoryModuleKTTests : IDisposable
    {
        private readonly CBaseLanguageResourceManager m_rm = new CBaseLanguageResourceManager();
        private readonly CMemModCommunication m_pen;
        private CTV4ApplicationControlManager m_applicationControlManager;

        public MemoryModuleKTTests()
        {
            m_pen = new CMemModCommunication(m_rm);
            m_pen.connection = "COM3";
            m_pen.connectToDevice();
        }

        public void Dispose()
        {
            m_applicationControlManager?.communicationManager.shutDownCommunication();
            m_pen.disconnectFromDevice();
        }

        /// <summary>
        /// Puts the first a_nLength bytes of a_image into the module from address 0 on.
        /// </summary>
        private void store(byte[] a_image, int a_nLength, bool a_bLarge)
        {
            byte[] data = new byte[a_nLength];
            Array.Copy(a_image, data, a_nLength);
            m_pen.write(0, data, a_bLarge, null);
        }

        private byte[] load(int a_nLength, bool a_bLarge)
        {
            return m_pen.read(0, a_nLength, a_bLarge, null);
        }

        private static byte byteSum(byte[] a_image, int a_nStart, int a_nEnd)
        {
            byte sum = 0;
            for (int i = a_nStart; i < a_nEnd; i++)
                sum += a_image[i];
            return sum;
        }

        /// <summary>
        /// Image for the block "s10=11:20": data at 11..19, their byte sum at 10.
        /// </summary>
        private static byte[] smallImage()
        {
            byte[] image = new byte[64];
            for (int i = 11; i < 20; i++)
                image[i] = (byte)(0x30 + i);
            image[14] = 0x5A;
            image[10] = byteSum(image, 11, 20);
            return image;
        }

        private static CCommunicationCommand command(int a_nPos, string a_strType, string a_strData = null)
        {
            CReadWriteParameter parameter = new CReadWriteParameter();
            parameter.id = a_nPos.ToString();
            parameter.data = a_strData;
            DB_ENTRY entry = new DB_ENTRY();
            entry.nPos = a_nPos;
            entry.strType = a_strType;
            return new CCommunicationCommand(parameter, false, entry);
        }

        [Fact]
        public void readBlock_checksTheByteSumAndDecodesTheValues()
        {
            store(smallImage(), 64, false);
            CEEpromBlock block = new CEEpromBlock("s10=11:20", m_rm);
            Assert.Equal(10, block.startAddress);
            Assert.Equal(20, block.endAddress);

            block.readBlock(m_pen, null);

            Assert.True(block.m_bRead);
            // type 1 skips the first two bytes: entry 12 lies at address 14
            CCommunicationCommand cmd = command(12, "1");
            Assert.True(block.containsCommand(cmd));
            block.getData(cmd);
            Assert.Equal("90", cmd.rwParameter.data);
            Assert.Equal(RWParameterErrorEnum.OK, cmd.rwParameter.errorEnum);
        }

        [Fact]
        public void readBlock_wrongChecksum_throwsAndLeavesTheBlockUnread()
        {
            byte[] image = smallImage();
            image[10]++;
            store(image, 64, false);
            CEEpromBlock block = new CEEpromBlock("s10=11:20", m_rm);

            Exception exc = Assert.Throws<Exception>(() => block.readBlock(m_pen, null));

            Assert.Equal("strCRCError", exc.Message);
            Assert.False(block.m_bRead);
        }

        [Fact]
        public void writeBlock_writesTheValueWithTheNewChecksum()
        {
            store(smallImage(), 64, false);
            CEEpromBlock block = new CEEpromBlock("s10=11:20", m_rm);
            block.readBlock(m_pen, null);

            // bit 3 of the byte at address 14 (0x5A: set) is cleared, the others stay
            CCommunicationCommand cmd = command(12, "20:3", "0");
            block.setData(cmd);
            block.writeBlock(m_pen, null);

            byte[] image = load(64, false);
            Assert.Equal(0x52, image[14]);
            Assert.Equal(smallImage()[13], image[13]);
            Assert.Equal(byteSum(image, 11, 20), image[10]);
            CEEpromBlock reread = new CEEpromBlock("s10=11:20", m_rm);
            reread.readBlock(m_pen, null);
            Assert.True(reread.m_bRead);
        }

        [Fact]
        public void writeBlock_withoutChecksum_keepsTheFirstByte()
        {
            store(smallImage(), 64, false);
            CEEpromBlock block = new CEEpromBlock("s0:20", m_rm);
            block.readBlock(m_pen, null);

            block.setData(command(12, "1", "7"));
            block.writeBlock(m_pen, null);

            byte[] image = load(64, false);
            Assert.Equal(7, image[14]);
            Assert.Equal(smallImage()[0], image[0]);
        }

        [Fact]
        public void readBlock_againWithinASecond_keepsTheDataRead()
        {
            store(smallImage(), 64, false);
            CEEpromBlock block = new CEEpromBlock("s10=11:20", m_rm);
            block.readBlock(m_pen, null);
            m_pen.write(14, new byte[] { 0x01 }, false, null);

            block.readBlock(m_pen, null);

            Assert.Equal(0x5A, block.m_data[4]);
        }

        [Fact]
        public void largeBlock_valuesLieAtTheirTablePosition()
        {
            byte[] image = new byte[4096];
            image[2105] = 0x21;
            image[2100] = byteSum(image, 2101, 2120);
            store(image, 4096, true);
            CEEpromBlock block = new CEEpromBlock("l2100=2101:2120", m_rm);
            block.readBlock(m_pen, null);

            // the two skipped bytes of the address are taken back in the large memory
            CCommunicationCommand cmd = command(2105, "1");
            Assert.True(cmd.largeEeprom);
            Assert.True(block.containsCommand(cmd));
            block.getData(cmd);

            Assert.Equal("33", cmd.rwParameter.data);
            Assert.True(block.inLargEEProm);
        }

        [Fact]
        public void containsCommand_textRunningPastTheBlock_throws()
        {
            CEEpromBlock block = new CEEpromBlock("s10=11:20", m_rm);

            // address 18, 5 bytes: runs past the block end 20
            Exception exc = Assert.Throws<Exception>(() => block.containsCommand(command(16, "15:5")));

            Assert.Equal("Data overflows CRC area", exc.Message);
            Assert.False(block.containsCommand(command(19, "1")));
            Assert.False(block.containsCommand(command(5, "0")));
        }

        [Fact]
        public void xlateId_choosesTheMemoryAndAddressByType()
        {
            Assert.Equal("s100;0", command(100, "0").XlateId("100"));
            // from address 2043 on the large memory is used
            Assert.Equal("s2042;0", command(2042, "0").XlateId("2042"));
            Assert.Equal("l2043;1", command(2041, "1").XlateId("2041"));

            // the offset is added to the address of type 2
            CCommunicationCommand type2 = command(10, "2:4");
            Assert.Equal(16, type2.address);
            Assert.Equal(DataType.Int16Intel, type2.dataType);
            // the length of type 21 decides the memory, not the address
            CCommunicationCommand type21 = command(2030, "21:20");
            Assert.Equal(2032, type21.address);
            Assert.True(type21.largeEeprom);
            // type 5: bit 3, the second register's distance doubled as length
            CCommunicationCommand type5 = command(10, "5:3,13");
            Assert.Equal(12, type5.address);
            Assert.Equal(DataType.ErrMsgCodeFrom2Reg, type5.dataType);
            Assert.Equal(6, type5.byteLength);
            Assert.Equal(1 << 3, type5.mask);
        }

        /// <summary>
        /// 028's write of the shipped 5575's memory module, where it runs without WPF (the command
        /// creates a WPF invoke wrapper, the module's GlobalPreWrite and the pre-write check of its
        /// function block rows name WPF types): switched to the library the command names and
        /// connected, two of the module's nodes written with FillWithZero set. The module's block holds the values written, zeros where it held
        /// others, under a checksum that holds; no pen header is needed.
        /// </summary>
        [Fact]
        public void theWriteOfTheMemoryModuleFillsItsBlockWithTheModulesValues()
        {
            byte[] image = new byte[2048];
            Array.Fill(image, (byte)0xA5, 1, 2041);
            image[0] = byteSum(image, 1, 2042);
            store(image, 2048, false);
            m_applicationControlManager = DeviceCommunicationTests.startModule("Controller", "Trovis5575");
            var database = m_applicationControlManager.database;
            database.currentMainTable.sdcCurrentProtocolIndex = Array.FindIndex(database.currentMainTable.sdcProtcolTables, t => t.library == IXRIRIO.MemoryModuleKTAddOn.CMemoPenBaseCommand.LIBRARY);
            database.getParameter(100).intValue = 55;
            database.getParameter(103).Value = "STATION";
            SortedList<string, string> fillWithZero = new SortedList<string, string>() { { "FillWithZero", "true" } };

            Assert.Equal(AsyncCommResult.OK, DeviceCommunicationTests.run(c => m_applicationControlManager.beginConnectToDevice(Guid.NewGuid(), c, false, false, null)));
            m_applicationControlManager.setCommunicationParams(fillWithZero);
            Assert.Equal(AsyncCommResult.OK, DeviceCommunicationTests.run(c => m_applicationControlManager.beginWriteTreeNodes(database.currentTreeTable.nodeList.Where(n => n.treeItemParameter != null && (n.treeItemParameter.id == 100 || n.treeItemParameter.id == 103)).ToList(), false, false, false, false, GUIModeHandling.Normal, c)));
            fillWithZero["FillWithZero"] = "false";
            m_applicationControlManager.setCommunicationParams(fillWithZero);

            CEEpromBlock block = new CEEpromBlock("s0=1:2042", m_rm);
            block.readBlock(m_pen, null);
            Assert.True(block.m_bRead);
            Assert.Equal(0, load(2048, false)[1000]);
            IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)database.getAdditionalValue("EasyCommunicationAdapter");
            Assert.Equal("55", adapter.readSyncWithMessageQueue("100"));
            Assert.Equal("STATION", adapter.readSyncWithMessageQueue("103"));
        }
    }
}
