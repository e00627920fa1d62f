using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FENTELOR;
using IXRIRIO.SdcMemoryModuleKT;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The KT 55xx communication library: its XML database, the mapping of SPP positions onto
    /// controller registers and the memory image; a controller played by the KT stand-in.
    /// </summary>
    public class FentelorTests : IDisposable
    {
        private const string DATABASE =
            "<KTDatabase>" +
            "<Geraeteliste><Topic>5578_1_150</Topic><Tabelle>T5578_150</Tabelle></Geraeteliste>" +
            "<Geraeteliste><Topic>5578_2_250</Topic><Tabelle>T5578_250</Tabelle></Geraeteliste>" +
            "<T5578_150><SPP_ID>12</SPP_ID><Position>7</Position><Typ_SPP>1</Typ_SPP>" +
            "<Online-Read>True</Online-Read><Online-Write>False</Online-Write></T5578_150>" +
            "<T5578_150><SPP_ID>13</SPP_ID><Position>6</Position><Typ_SPP>1</Typ_SPP></T5578_150>" +
            "<T5578_150><SPP_ID>14</SPP_ID><Position>7</Position><Typ_SPP>2:2</Typ_SPP></T5578_150>" +
            "<T5578_150><SPP_ID>15</SPP_ID><Position>8</Position><Typ_SPP>15:4</Typ_SPP></T5578_150>" +
            "<T5578_150><SPP_ID>16</SPP_ID><Position>7</Position><Typ_SPP>5:3,8</Typ_SPP></T5578_150>" +
            "<T5578_250><SPP_ID>12</SPP_ID><Position>99</Position><Typ_SPP>2</Typ_SPP></T5578_250>" +
            "</KTDatabase>";

        private readonly string m_strFolder;

        public FentelorTests()
        {
            m_strFolder = Path.Combine(Path.GetTempPath(), "FentelorTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_strFolder);
            File.WriteAllText(Path.Combine(m_strFolder, "KT.xml"), DATABASE);
        }

        public void Dispose()
        {
            Directory.Delete(m_strFolder, true);
        }

        private CXMLDBase openDatabase(string a_strTopic)
        {
            CXMLDBase db = new CXMLDBase();
            db.m_strPath = m_strFolder;
            db.m_strDataBase = "KT.xml";
            Assert.True(db.XMLOpenDB());
            db.m_strTopic = a_strTopic;
            Assert.True(db.XMLGetTable(out db.m_strTable));
            return db;
        }

        private CKTCommItem createItem(string a_strTopic, int a_nPosition, ushort a_nVersion, ushort a_nHWVersion)
        {
            DB_ENTRY entry = new DB_ENTRY();
            entry.nPos = a_nPosition;
            entry.strType = "1";
            CKTCommItem item = new CKTCommItem(a_strTopic, new CLogger(""), false);
            item.m_version = a_nVersion;
            item.m_hwversion = a_nHWVersion;
            item.initialize(entry, "12");
            return item;
        }

        [Fact]
        public void databaseGivesTheRecordOfTheTopicsTable()
        {
            CXMLDBase db = openDatabase("5578_1_150");

            Assert.Equal("T5578_150", db.m_strTable);
            DB_ENTRY entry = new DB_ENTRY();
            Assert.True(db.XMLGetItemData(12, ref entry));
            Assert.Equal(7, entry.nPos);
            Assert.Equal("1", entry.strType);
            Assert.True(entry.bOnlineRead);
            Assert.False(entry.bOnlineWrite);
        }

        [Fact]
        public void itemMadeWithoutALoggerIsInitialized()
        {
            DB_ENTRY entry = new DB_ENTRY();
            entry.nPos = 7;
            entry.strType = "1";
            CKTCommItem item = new CKTCommItem("5578_1_150");
            item.m_version = 150;

            item.initialize(entry, "12");

            Assert.True(item.InEEPROM());
        }

        [Fact]
        public void itemOfANewControllerLiesInTheImageFrom50000()
        {
            CKTCommItem item = createItem("5578_2_250", 7, 250, 1);

            Assert.Equal(50000, item.GetEepromStart());
            Assert.True(item.InEEPROM());
        }

        [Fact]
        public void otherHardwareKeepsTheImageAt4000()
        {
            Assert.Equal(4000, createItem("5578_2_250", 7, 250, 2).GetEepromStart());
            Assert.Equal(4000, createItem("5578_1_250", 7, 250, 1).GetEepromStart());
        }

        [Fact]
        public void twoBytesShareARegisterUpToTheEndOfTheImage()
        {
            // Positions 4092 and 4093 are register 6046, the last one of the image; 4094 is 6047.
            Assert.True(createItem("5578_1_150", 4093, 150, 0).InEEPROM());
            Assert.False(createItem("5578_1_150", 4094, 150, 0).InEEPROM());
        }

        [Fact]
        public void idMissingFromTheTableIsNotFound()
        {
            CXMLDBase db = openDatabase("5578_1_150");
            DB_ENTRY entry = new DB_ENTRY();

            Assert.False(db.XMLGetItemData(99, ref entry));
            Assert.Null(entry.strType);
        }

        [Fact]
        public void unknownTopicHasNoTable()
        {
            CXMLDBase db = new CXMLDBase();
            db.m_strPath = m_strFolder;
            db.m_strDataBase = "KT.xml";
            Assert.True(db.XMLOpenDB());
            db.m_strTopic = "5573_1";
            string strTable;

            Assert.False(db.XMLGetTable(out strTable));
            Assert.Equal("", strTable);
        }

        [Fact]
        public void missingDatabaseFileIsReportedAndLeavesItClosed()
        {
            CXMLDBase db = new CXMLDBase();
            db.m_strPath = m_strFolder;
            db.m_strDataBase = "missing.xml";

            Assert.False(db.XMLOpenDB());
            Assert.False(db.IsOpened());
            Assert.NotNull(db.m_strError);
            DB_ENTRY entry = new DB_ENTRY();
            Assert.False(db.XMLGetItemData(12, ref entry));
        }

        private static void runJob(Action<ProgressDelegate> a_job)
        {
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                a_job((sender, args) => { if (args.progress == 100) done.Set(); });
                Assert.True(done.Wait(20000));
            }
        }

        [Fact]
        public void valueSpanningTwoRegistersIsWrittenAndReadBackThroughTheController()
        {
            CFENTELOR scm = new CFENTELOR();
            scm.setCommunicationParameter("DatabaseFilename", Path.Combine(m_strFolder, "KT.xml"));
            scm.setCommunicationParameter("Topic", "5578_1_150");
            scm.setCommunicationParameter("Port", "COM2");
            scm.connectToDevice();
            try
            {
                Assert.True(scm.isDeviceConnected());
                // the controller: version 250 in header register 3; the register halves beside the value
                CKTCommPInvoke.EvteRiaPIWriteHRBlock(3, 1, new ushort[] { 250 });
                CKTCommPInvoke.EvteRiaPIWriteHRBlock(4003, 2, new ushort[] { 0x00AA, 0xBB00 });

                // position 7 is the high byte of register 4003: the value's low byte goes there,
                // its high byte into the low byte of 4004
                CReadWriteParameter written = new CReadWriteParameter { id = "14", data = "4660" };
                runJob(progress => scm.writeParametersToDeviceAsync("write", new List<CReadWriteParameter> { written }, progress));
                Assert.Equal(RWParameterErrorEnum.OK, written.errorEnum);
                ushort[] registers = new ushort[2];
                CKTCommPInvoke.EvteRiaPIReadHRBlock(4003, 2, registers);
                Assert.Equal(new ushort[] { 0x34AA, 0xBB12 }, registers);

                CReadWriteParameter read = new CReadWriteParameter { id = "14" };
                runJob(progress => scm.readParametersFromDeviceAsync("read", new List<CReadWriteParameter> { read }, progress));
                Assert.Equal(RWParameterErrorEnum.OK, read.errorEnum);
                Assert.Equal("4660", read.data);
            }
            finally
            {
                scm.disconnectFromDevice();
            }
        }

        [Fact]
        public void textOfErasedRegistersIsReadAsEmpty()
        {
            CFENTELOR scm = new CFENTELOR();
            scm.setCommunicationParameter("DatabaseFilename", Path.Combine(m_strFolder, "KT.xml"));
            scm.setCommunicationParameter("Topic", "5578_1_150");
            scm.setCommunicationParameter("Port", "COM2");
            scm.connectToDevice();
            try
            {
                CKTCommPInvoke.EvteRiaPIWriteHRBlock(3, 1, new ushort[] { 250 });
                // positions 8 to 11: registers 4004 and 4005, all bytes 0xFF
                CKTCommPInvoke.EvteRiaPIWriteHRBlock(4004, 2, new ushort[] { 0xFFFF, 0xFFFF });

                CReadWriteParameter read = new CReadWriteParameter { id = "15" };
                runJob(progress => scm.readParametersFromDeviceAsync("read", new List<CReadWriteParameter> { read }, progress));
                Assert.Equal(RWParameterErrorEnum.OK, read.errorEnum);
                Assert.Equal("", read.data);
            }
            finally
            {
                scm.disconnectFromDevice();
            }
        }

        [Fact]
        public void flagOfTwoPositionsIsReadAndWrittenInTheRegisterOfEach()
        {
            CFENTELOR scm = new CFENTELOR();
            scm.setCommunicationParameter("DatabaseFilename", Path.Combine(m_strFolder, "KT.xml"));
            scm.setCommunicationParameter("Topic", "5578_1_150");
            scm.setCommunicationParameter("Port", "COM2");
            scm.connectToDevice();
            try
            {
                CKTCommPInvoke.EvteRiaPIWriteHRBlock(3, 1, new ushort[] { 250 });
                // bit 3 at position 7 (register 4003) clear, at position 8 (register 4004) set
                CKTCommPInvoke.EvteRiaPIWriteHRBlock(4003, 2, new ushort[] { 0x0000, 0x0008 });

                CReadWriteParameter read = new CReadWriteParameter { id = "16" };
                runJob(progress => scm.readParametersFromDeviceAsync("read", new List<CReadWriteParameter> { read }, progress));
                Assert.Equal(RWParameterErrorEnum.OK, read.errorEnum);
                Assert.Equal("0", read.data);

                CReadWriteParameter written = new CReadWriteParameter { id = "16", data = "1" };
                runJob(progress => scm.writeParametersToDeviceAsync("write", new List<CReadWriteParameter> { written }, progress));
                Assert.Equal(RWParameterErrorEnum.OK, written.errorEnum);
                ushort[] registers = new ushort[2];
                CKTCommPInvoke.EvteRiaPIReadHRBlock(4003, 2, registers);
                Assert.Equal(new ushort[] { 0x0008, 0x0008 }, registers);
            }
            finally
            {
                scm.disconnectFromDevice();
            }
        }

        [Fact]
        public void cyclicPassCutShortByALostControllerReportsNoOldValue()
        {
            CFENTELOR scm = new CFENTELOR();
            scm.m_xmlDBase = openDatabase("5578_1_150");
            scm.m_bConnected = true;
            // the memory image was saved by an earlier start of the cyclic read
            scm.m_bOnlineMode = true;
            CKTCommPInvoke.EvteRiaSetCommParameter("Port", "COM2");
            CKTCommPInvoke.EvteRiaPIConnectToDevice();
            CKTCommPInvoke.EvteRiaPIWriteHRBlock(3, 1, new ushort[] { 250 });
            CKTCommPInvoke.EvteRiaPIWriteHRBlock(4003, 1, new ushort[] { 0x1234 });
            CCyclicThread thread = new CCyclicThread(scm);
            CReadWriteParameter first = new CReadWriteParameter { id = "12" };
            CReadWriteParameter second = new CReadWriteParameter { id = "13" };
            thread.readParametersCyclic(new List<CReadWriteParameter> { first, second });
            // stopped ahead: each run makes one pass
            thread.m_StopEvent.Set();

            thread.threadMain();
            Assert.Equal(new[] { "18", "52" }, new[] { first.data, second.data });

            // the first read fails and ends the pass before the second item
            CKTCommPInvoke.EvteRiaPIDisconnectFromDevice();
            thread.threadMain();
            Assert.Equal(RWParameterErrorEnum.ERROR_COMMUNICATION, first.errorEnum);
            Assert.Equal(RWParameterErrorEnum.ERROR_COMMUNICATION, second.errorEnum);
        }

        [Fact]
        public void imageOfEvenBytesIsPacked()
        {
            CFENTELOR scm = new CFENTELOR();
            scm.m_aDatentraegerabbild = new byte[] { 1, 0, 2, 0, 3, 0, 4, 0 };
            byte[] packed = new byte[9];

            scm.TestAndPackAbbild(ref packed);

            Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 0, 0xFF, 0xFF, 0xFF }, packed);
        }

        [Fact]
        public void imageWithAnOddByteIsCopiedWhole()
        {
            CFENTELOR scm = new CFENTELOR();
            scm.m_aDatentraegerabbild = new byte[] { 1, 5, 2, 0, 3, 0, 4, 0 };
            byte[] packed = new byte[9];

            scm.TestAndPackAbbild(ref packed);

            Assert.Equal(new byte[] { 0, 1, 5, 2, 0, 3, 0, 4, 0 }, packed);
        }

        [Fact]
        public void readJobWhileNotConnectedReportsEveryParameter()
        {
            CFENTELOR scm = new CFENTELOR();
            CReadThread thread = new CReadThread(scm);
            CReadWriteParameter parameter = new CReadWriteParameter { id = "12" };
            int nProgress = -1;

            thread.readParametersFromDevice("read", new List<CReadWriteParameter> { parameter },
                (sender, args) => nProgress = args.progress);
            thread.threadMain();

            Assert.True(thread.finished());
            Assert.Equal(RWParameterErrorEnum.ERROR_NOT_CONNECTED, parameter.errorEnum);
            Assert.Equal("Not connected: please check the connection parameters.", parameter.errorText);
            Assert.Equal(100, nProgress);
        }

        [Fact]
        public void readJobReportsAnIdTheDatabaseLacks()
        {
            CFENTELOR scm = new CFENTELOR();
            scm.m_xmlDBase = openDatabase("5578_1_150");
            scm.m_bConnected = true;
            CReadThread thread = new CReadThread(scm);
            CReadWriteParameter unknown = new CReadWriteParameter { id = "99" };

            thread.readParametersFromDevice("read", new List<CReadWriteParameter> { unknown }, null);
            thread.threadMain();

            Assert.Equal(RWParameterErrorEnum.ERROR_UNKNOWN, unknown.errorEnum);
            Assert.Null(unknown.data);
        }

        [Fact]
        public void stopWaitsForTheWorkerToEnd()
        {
            CFENTELOR scm = new CFENTELOR();
            CReadThread thread = new CReadThread(scm);
            bool bJobEnded = false;
            using (ManualResetEventSlim inJob = new ManualResetEventSlim())
            {
                thread.readParametersFromDevice("read", new List<CReadWriteParameter> { new CReadWriteParameter { id = "12" } },
                    (sender, args) => { inJob.Set(); Thread.Sleep(500); bJobEnded = true; });
                thread.start();
                Assert.True(inJob.Wait(20000));

                thread.stop();

                Assert.True(bJobEnded);
            }
        }

        [Fact]
        public void cancelledReadJobLeavesTheRestUntouched()
        {
            CFENTELOR scm = new CFENTELOR();
            CReadThread thread = new CReadThread(scm);
            CReadWriteParameter first = new CReadWriteParameter { id = "12" };
            CReadWriteParameter second = new CReadWriteParameter { id = "13" };

            thread.readParametersFromDevice("read", new List<CReadWriteParameter> { first, second },
                (sender, args) => args.cancel = true);
            thread.threadMain();

            Assert.Equal(RWParameterErrorEnum.ERROR_NOT_CONNECTED, first.errorEnum);
            Assert.Equal(0, second.timeStamp);
        }
    }
}
