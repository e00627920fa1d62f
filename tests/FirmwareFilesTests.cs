using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The firmware files (Intel hex, Motorola, binary and SAM) are read through the firmware file
    /// storage, as the firmware update loads them.
    /// </summary>
    public class FirmwareFilesTests : IDisposable
    {
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "FirmwareFilesTests_" + Guid.NewGuid().ToString("N"));

        public FirmwareFilesTests()
        {
            Directory.CreateDirectory(m_strFolder);
        }

        public void Dispose()
        {
            Directory.Delete(m_strFolder, true);
        }

        private string writeText(string a_strName, params string[] a_strLines)
        {
            string strPath = Path.Combine(m_strFolder, a_strName);
            File.WriteAllLines(strPath, a_strLines);
            return strPath;
        }

        /// <summary>
        /// One Intel hex record: the checksum is the two's complement of the byte sum.
        /// </summary>
        private static string intelRow(int a_nType, int a_nAddress, params byte[] a_data)
        {
            List<byte> bytes = new List<byte> { (byte)a_data.Length, (byte)(a_nAddress >> 8), (byte)a_nAddress, (byte)a_nType };
            bytes.AddRange(a_data);
            bytes.Add((byte)(-bytes.Sum(b => b)));
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// One Motorola record: the count covers address, data and checksum; the checksum is the
        /// ones' complement of the byte sum.
        /// </summary>
        private static string motorolaRow(string a_strType, int a_nAddressBytes, int a_nAddress, params byte[] a_data)
        {
            List<byte> bytes = new List<byte> { (byte)(a_nAddressBytes + a_data.Length + 1) };
            for (int i = a_nAddressBytes - 1; i >= 0; i--)
            {
                bytes.Add((byte)(a_nAddress >> (8 * i)));
            }
            bytes.AddRange(a_data);
            bytes.Add((byte)~bytes.Sum(b => b));
            return a_strType + string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        private string writeSamFile(string a_strName)
        {
            CIxririoHexFileMetaDataBuilder builder = new CIxririoHexFileMetaDataBuilder();
            builder.addItem("BAUD_RATE", "115200");
            builder.addItem("APP_DESC", "Test bootloader");
            builder.addItem("FW_VER", "203");
            builder.addItem("HEX_BLOCKS_COUNT", "2");
            CIxririoHexFile samFile = new CIxririoHexFile();
            samFile.metaDataDic = builder.toDictionary();
            samFile.setHexDataBlocks(new[] { new CHexDataBlock(0x2000, new byte[] { 1, 2, 3, 4 }), new CHexDataBlock(0x2010, new byte[] { 5, 6 }) });

            string strPath = Path.Combine(m_strFolder, a_strName);
            using (FileStream stream = File.Create(strPath))
            {
                samFile.saveHexFile(stream);
            }
            return strPath;
        }

        private static Exception loadFails(string a_strPath)
        {
            return Assert.ThrowsAny<Exception>(() => CFirmwareFileStorage.loadFromFirmwareFiles(new[] { a_strPath }));
        }

        [Fact]
        public void IntelHexFileIsReadAtItsExtendedLinearAddress()
        {
            string strPath = writeText("firmware.hex",
                intelRow(4, 0, 0x00, 0x01),
                intelRow(0, 0x0100, 0xDE, 0xAD, 0xBE, 0xEF),
                intelRow(1, 0));

            CFirmwareFileStorage storage = CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strPath });

            CBaseHexFile file = Assert.Single(storage.firmwareFiles);
            Assert.IsType<CIntelHexFile>(file);
            Assert.Equal(0x10100u, file.range.startAddress);
            Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, file.getBytes(0xFF));
            Assert.Equal(CBootloaderProtocol.Variants.Segger, storage.bootloaderProtocol);
        }

        [Fact]
        public void MotorolaFileIsReadAtItsAddresses()
        {
            string strPath = writeText("firmware.mot",
                motorolaRow("S0", 2, 0, Encoding.ASCII.GetBytes("HDR")),
                motorolaRow("S2", 3, 0x012340, 0x11, 0x22, 0x33),
                motorolaRow("S2", 3, 0x012343, 0x44),
                motorolaRow("S8", 3, 0));

            CBaseHexFile file = Assert.Single(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strPath }).firmwareFiles);

            Assert.IsType<CMotorolaHexFile>(file);
            Assert.Equal(0x012340u, file.range.startAddress);
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44 }, file.getBytes(0xFF));
        }

        [Fact]
        public void BinaryFileIsReadFromItsRecords()
        {
            string strPath = Path.Combine(m_strFolder, "firmware.bi2");
            using (BinaryWriter writer = new BinaryWriter(File.Create(strPath)))
            {
                writer.Write(0x8000u); writer.Write(2); writer.Write(new byte[] { 0xA1, 0xA2 });
                writer.Write(0x8002u); writer.Write(1); writer.Write(new byte[] { 0xA3 });
            }

            CBaseHexFile file = Assert.Single(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strPath }).firmwareFiles);

            Assert.IsType<CBinaryHexFile>(file);
            Assert.Single(file.hexDataBlocks);
            Assert.Equal(0x8002u, file.range.endAddress);
            Assert.Equal(new byte[] { 0xA1, 0xA2, 0xA3 }, file.getBytes(0xFF));
        }

        [Fact]
        public void SamFileIsReadWithItsMetaDataAfterItsCrcIsChecked()
        {
            string strPath = writeSamFile("firmware.sam");

            CBaseHexFile file = Assert.Single(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strPath }).firmwareFiles);

            Assert.IsType<CIxririoHexFile>(file);
            Assert.Equal((ushort)203, ((CVersionMetaDataItem)file.metaDataDic["FW_VER"]).value);
            Assert.Contains("Test bootloader", ((CBootloaderStringsMetaDataItem)file.metaDataDic["APP_DESC"]).value.Keys);
            Assert.Equal(2, file.hexDataBlocks.Count);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 5, 6 }, file.getBytes(0xFF));
        }

        [Fact]
        public void SamFileWithAChangedDataByteFailsItsCrc()
        {
            string strPath = writeSamFile("firmware.sam");
            byte[] content = File.ReadAllBytes(strPath);
            // the last data byte, just before the two CRC bytes
            content[content.Length - 3] ^= 0x01;
            File.WriteAllBytes(strPath, content);

            Assert.IsType<InvalidDataException>(loadFails(strPath).InnerException);
        }

        [Fact]
        public void IntelHexRowWithAWrongChecksumIsRefused()
        {
            string strGoodRow = intelRow(0, 0x0000, 0x01, 0x02);
            string strBadRow = strGoodRow.Substring(0, strGoodRow.Length - 2) + "00";
            string strPath = writeText("firmware.hex", strBadRow, intelRow(1, 0));

            Assert.IsType<InvalidDataException>(loadFails(strPath).InnerException);
        }

        [Fact]
        public void MotorolaRowWithAWrongChecksumIsRefused()
        {
            string strGoodRow = motorolaRow("S1", 2, 0x1000, 0x01, 0x02);
            string strBadRow = strGoodRow.Substring(0, strGoodRow.Length - 2) + "00";
            string strPath = writeText("firmware.mot", strBadRow, motorolaRow("S9", 2, 0));

            Assert.IsType<InvalidDataException>(loadFails(strPath).InnerException);
        }

        [Fact]
        public void AddressGapStartsANewBlockAndIsFilled()
        {
            string strPath = writeText("firmware.hex",
                intelRow(0, 0x0000, 0x01, 0x02),
                intelRow(0, 0x0004, 0x05),
                intelRow(1, 0));

            CBaseHexFile file = Assert.Single(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strPath }).firmwareFiles);

            Assert.Equal(2, file.hexDataBlocks.Count);
            Assert.Equal(3, file.getDataBytesCount());
            Assert.Equal(5, file.getTotalBytesCount());
            Assert.Equal(new byte[] { 0x01, 0x02, 0xEE, 0xEE, 0x05 }, file.getBytes(0xEE));
        }

        [Fact]
        public void SplitBlocksAreFilledUpToTheNextMultipleOfTheGuaranteedSize()
        {
            CHexDataBlock[] blocks = new CHexDataBlock(0x1000, new byte[600]).split(256, 1024, 0xFF);

            Assert.Equal(new uint[] { 0x1000, 0x1100, 0x1200, 0x1300 }, blocks.Select(b => b.startAddress));
            Assert.All(blocks, b => Assert.Equal(256, b.data.Length));
            Assert.All(blocks[3].data, b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void RemovingAKeyLetsAChangeHandlerWaitForAnotherThreadThatReadsTheStorage()
        {
            CBootloaderDataStorage storage = new CBootloaderDataStorage();
            storage.init(new Dictionary<string, object> { { "Key", 1 } });
            bool bReadByOtherThread = false;
            storage.DataChanged += (sender, e) => bReadByOtherThread = System.Threading.Tasks.Task.Run(() => storage.getData(new[] { "Key" })).Wait(TimeSpan.FromSeconds(2));

            Assert.True(storage.removeData(storage.guid, "Key"));
            Assert.True(bReadByOtherThread);
        }
    }
}
