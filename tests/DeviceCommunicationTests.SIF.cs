using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRIRIO.CalsaLor.DynamicTestReport;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.StandardTrovisCommonSIF.EventLogging;
using IXRIRIO.TermResolver;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The screen modules (SIFs) of the shipped 3730 module: made by 058 from the class keys of
    /// its tree when opened, then read with the complete device read from a device played over the
    /// emulator pipe.
    /// </summary>
    public partial class DeviceCommunicationTests
    {
        private const int DATA_LOGGER_DIRECTORY = 200;
        private const int HISTOGRAM_DIRECTORY = 300;
        private const int EVENT_LOG_DIRECTORY = 400;
        private const int STEP_TEST_REPORT_DIRECTORY = 500;

        /// <summary>
        /// Runs the delegates where they are asked for: the tests have no GUI thread.
        /// </summary>
        private class CDirectInvoke : IInvokeObject
        {
            public bool isInvokeRequired
            {
                get { return false; }
            }

            public object invoke(Delegate a_method, params object[] a_args)
            {
                return a_method.DynamicInvoke(a_args);
            }

            public void beginInvoke(Delegate a_method, params object[] a_args)
            {
                a_method.DynamicInvoke(a_args);
            }
        }

        private IfSIF4DataCore screenModule(int a_nDirectory)
        {
            return ((CTV4Directory)m_database.currentTreeTable.nodeDictionary[a_nDirectory].treeItemDirectory).sif;
        }

        /// <summary>
        /// A block of the 373x data logger: start time 1000.0 s (tenths, least significant byte
        /// first), then records of packed x, w, e and a 16-bit y, each after the first led by its
        /// offset in sampling steps (25 records, 179 bytes); the last byte is the block number.
        /// </summary>
        private static byte[] dataLoggerBlock(byte a_nBlockNr)
        {
            List<byte> block = new List<byte>() { 0x10, 0x27, 0x00, 0x00 };
            for (int i = 0; i < 25; i++)
            {
                if (i > 0)
                {
                    block.Add((byte)i);
                }
                // x = (3 * 256 + 20) / 10 - 7.5 = 71.3, w = (2 * 256 + 63) / 10 - 7.5 = 50, e = (4 * 256 + 251) / 10 - 127.5 = 0
                block.AddRange(new byte[] { 3 * 50 + 2 * 10 + 4, 251, 63, 20 });
                block.AddRange(BitConverter.GetBytes((ushort)(1000 + i)));
            }
            block.Add(a_nBlockNr);
            return block.ToArray();
        }

        /// <summary>
        /// The device answers a read of the data item with the values of the index that was written
        /// to the index item before (a word, most significant byte first).
        /// </summary>
        private void answerByIndex(string a_strIndexItem, string a_strDataItem, Func<int, byte[]> a_values)
        {
            byte nIndexRegister = m_device.registerOf(a_strIndexItem);
            byte nData = m_device.registerOf(a_strDataItem);
            m_device.pipe.defaultAnswer = a_nRequest => {
                if (a_nRequest[7] != 0x01 || a_nRequest[8] != nData)
                {
                    return m_device.answer(a_nRequest);
                }
                int nIndex;
                lock (m_device.registers)
                {
                    nIndex = (m_device.registers[nIndexRegister][0] << 8) | m_device.registers[nIndexRegister][1];
                }
                return SSPTests.answer(a_nRequest, 1, 0x01, nData, a_values(nIndex));
            };
        }

        [Fact]
        public void aScreenModuleDataCoreIsCreatedFromTheClassKeyOfItsDirectory()
        {
            loadModule("Positioner", "Trovis3730");

            CEventLoggingSif eventLog = Assert.IsType<CEventLoggingSif>(screenModule(EVENT_LOG_DIRECTORY));

            Assert.Equal(new[] { "strEventTime", "strEventCode" }, eventLog.eventLoggingConfiguration.eventLoggingFields.Select(f => f.name));
            Assert.Equal(3, eventLog.eventLoggingConfiguration.parameterCount);
            Assert.Equal("StandardCalsaLor", screenModule(DATA_LOGGER_DIRECTORY).GetType().Assembly.GetName().Name);
        }

        [Fact]
        public void aDataLoggerBlockReadFromTheDeviceIsDecodedIntoPoints()
        {
            loadModule("Positioner", "Trovis3730");
            screenModule(DATA_LOGGER_DIRECTORY);
            m_device.clear();
            m_device["DataLoggerSamplingTime"] = new byte[] { 0x00, 0x05 }; // 0.5 s
            m_device["DataLoggerBlock"] = dataLoggerBlock(0);

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));

            IDataLoggerSIF_DataCore dataLogger = (IDataLoggerSIF_DataCore)screenModule(DATA_LOGGER_DIRECTORY);
            IList<TGraphPoint> x = dataLogger.dataCoreDict[113].graphPoints;
            // block 0 ends after its 24th record
            Assert.Equal(24, x.Count);
            Assert.Equal(0.5, x[1].x, 6);
            Assert.Equal(71.3, x[1].y, 6);
            Assert.Equal(50.0, dataLogger.dataCoreDict[114].graphPoints[1].y, 6);
            Assert.Equal(0.0, dataLogger.dataCoreDict[115].graphPoints[1].y, 6);
            Assert.Equal(1001.0, dataLogger.dataCoreDict[116].graphPoints[1].y);
            Assert.Equal(11500, dataLogger.maxTime);
            Assert.Equal("t= 00:16:40 [d.h:min:sec]", dataLogger.comment);
        }

        [Fact]
        public void aFailedReadOfAScreenModuleMakesTheCompleteReadOneWithErrors()
        {
            loadModule("Positioner", "Trovis3730");
            screenModule(DATA_LOGGER_DIRECTORY);
            m_device.clear();
            m_device.registers.Remove(m_device.registerOf("DataLoggerSamplingTime"));

            Assert.Equal(AsyncCommResult.SuccessWithErrors, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));
            // a screen module that was not opened is not read
            Assert.False(((CTV4Directory)m_database.currentTreeTable.nodeDictionary[HISTOGRAM_DIRECTORY].treeItemDirectory).isSifCreated);
            Assert.Empty(((IDataLoggerSIF_DataCore)screenModule(DATA_LOGGER_DIRECTORY)).dataCoreDict[113].graphPoints);
        }

        [Fact]
        public void theHistogramArchivesAreReadSetBySet()
        {
            loadModule("Positioner", "Trovis3730");
            screenModule(HISTOGRAM_DIRECTORY);
            m_device.clear();
            // the values of a set: first index + interval, 32 bit, least significant byte first
            answerByIndex("HistogramFirst", "HistogramData", n => Enumerable.Range(0, 4).SelectMany(k => BitConverter.GetBytes(n + k)).ToArray());

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));

            // object 1, lifetime archive (0x1000) and the third day (0x2000 | 2 << 8)
            Assert.Equal(0x1000, m_database.getParameter(0x11000).intValue);
            Assert.Equal(0x1003, m_database.getParameter(0x11003).intValue);
            Assert.Equal(0x2202, m_database.getParameter(0x12202).intValue);
            Assert.Equal(TParameterDataSource.device, m_database.getParameter(0x12202).parameterSource);
        }

        /// <summary>
        /// The screen is opened as the program opens it: created, then updated with the items the
        /// tree names for its update.
        /// </summary>
        [Fact]
        public void aStepTestReportOpenedFromTheTreeReadsItsReportsAndTheCourseOfItsDiagram()
        {
            loadModule("Positioner", "Trovis3730");
            CTV4Directory directory = (CTV4Directory)m_database.currentTreeTable.nodeDictionary[STEP_TEST_REPORT_DIRECTORY].treeItemDirectory;
            CReportSif report = Assert.IsAssignableFrom<CReportSif>(directory.sif);
            report.updateToSIF(directory.getSIFItems("UpdateToSIF"), m_database);
            m_device.clear();
            // Intel byte order: configuration (stroke time 12 s, ...), the flags of the two reports
            // (the first valid, protected and a reference), a report (time stamp 3600 s, status 1,
            // delta p 0, dead time falling 250 ms, ...)
            m_device["StepTestConfig"] = new byte[] { 12, 0, 30, 0, 25, 0, 5, 0 };
            m_device["StepTestFlags"] = new byte[] { 0x01 };
            m_device["StepTestReport"] = new byte[] { 0x10, 0x0E, 0, 0, 1, 0, 0, 0, 250, 0, 0x2C, 0x01 }.Concat(new byte[12]).ToArray();
            // the diagram's values from the first to the last index written before: its report
            // (0x100), the parameter its course shows (0x23F0), its sampling rate (0xF000), the
            // course values (index 0x2000 + n: 10 * n)
            byte nLast = m_device.registerOf("StepTestLast");
            answerByIndex("StepTestFirst", "StepTestDiagram", n => n == 0x100 ? new byte[] { 0, 0 } : n == 0x23F0 ? BitConverter.GetBytes(113) : n == 0xF000 ? BitConverter.GetBytes(25)
                : Enumerable.Range(n, ((m_device.registers[nLast][0] << 8) | m_device.registers[nLast][1]) - n + 1).SelectMany(k => BitConverter.GetBytes((short)(10 * (k - 0x2000)))).ToArray());

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));

            Assert.Equal(new[] { true, false }, report.reports.Select(r => r.getIsValid()));
            Assert.Equal(3600, report.getReportData(0).getRawIntValue(0));
            Assert.Equal(250, report.getReportData(0).getRawIntValue(3));
            Assert.Equal(300, report.getReportData(0).getRawIntValue(4));
            CDiagramData diagram = report.getReportData(0).diagram;
            Assert.Equal(25, diagram.getSamplingRate());
            Assert.Equal(113, diagram.courses[0].getReferenceParameterID());
            Assert.Equal(new[] { 0, 10, 20, 30, 40, 50, 60, 70 }, Enumerable.Range(0, 8).Select(i => diagram.courses[0].getRawData(i)));
            Assert.Null(report.getReportData(1).diagram);
            Assert.True(m_applicationControlManager.isModified());
            // the report view file of the module shows the values of the first shown report
            Assert.StartsWith("Dead time falling / rising: 250", new CBaseValueResolver(report.ReportViewDataModel.rm, report.ReportViewLinkResolver).parseText("$$$strDeadTime"));
        }

        [Fact]
        public void aDescriptorSwapsTheBytesOfIntelOrderOnly()
        {
            CDataDescriptor descriptor = new CDataDescriptor(1, CDataDescriptor.ReportDataType.INT32);

            Assert.Equal(0x12345678, descriptor.extractInteger("78563412", true));
            Assert.Equal(0x78563412, descriptor.extractInteger("78563412", false));
            Assert.Equal(new List<int>() { 0x1234, 0x5678 }, new CDataDescriptor(1, CDataDescriptor.ReportDataType.WORD).extractByteArrayToListOfInteger("34127856", true));
        }

        [Fact]
        public void aDataLoggerThatReportsNoParametersIsReadAsAnError()
        {
            CTV4BaseDatabase database = startModule("Positioner", "Trovis3730").database;
            ((IXRIRIO.CoreDatabaseLogic.CBaseSdcTable)database.currentMainTable.currentSdcProtocolTable).communicationParameters["MaxCELReadStructSize"] = "160";
            CCELDataLoggerSIF dataLogger = new CCELDataLoggerSIF();
            // title and table, then what the device reports: sampling every 100 ms, no sample, 4
            // words, no parameter, no pre-trigger, off; 10 parameter and 10 group slots; the items
            // of the telegram and the first of the 4 words (id 69632)
            List<ITreeItem> items = new[] { "Logger", "DataLogger", "100", "0", "4", "0", "0", "0" }
                .Concat(Enumerable.Repeat("0", 20)).Concat(new[] { "First", "Last", "Data", "69632" })
                .Select(v => (ITreeItem)new IXRIRIO.CoreDatabaseLogic.CConstantTreeItem(v)).ToList();
            dataLogger.create(items, database);

            Assert.True(dataLogger.read(items.Skip(2).ToList(), database, (n, e, s) => { }).hasError);
        }

        [Fact]
        public void theEventLogShowsTheEventsReadFromTheDevice()
        {
            loadModule("Positioner", "Trovis3730");
            screenModule(EVENT_LOG_DIRECTORY);
            m_device.clear();
            m_device["Event2Time"] = new byte[] { 0x00, 0x00, 0x01, 0x00 };
            m_device["Event2Code"] = new byte[] { 0x00, 0x07 };

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));

            CEventLoggingSif eventLog = (CEventLoggingSif)screenModule(EVENT_LOG_DIRECTORY);
            IBaseParameter[] secondEvent = eventLog.createEventLoggingItemsList()[1];
            Assert.Equal(new[] { "256", "7" }, secondEvent.Select((p, i) => eventLog.translateEventLoggingItem(p, eventLog.eventLoggingConfiguration.eventLoggingFields[i].name)));
        }

        [Fact]
        public void anSvdFileFindsTheRegisterOfAnAddressAndMask()
        {
            string strFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "svd_" + Guid.NewGuid().ToString("N") + ".svd");
            System.IO.File.WriteAllText(strFile,
                "<device><name>TEST</name><peripherals>" +
                "<peripheral><name>GPIOA</name><baseAddress>0x40020000</baseAddress><registers>" +
                "<register><name>MODER</name><addressOffset>0x00</addressOffset><size>32</size></register>" +
                "<register><name>ODR</name><addressOffset>0x14</addressOffset><size>32</size></register>" +
                "</registers></peripheral>" +
                "<peripheral derivedFrom=\"GPIOA\"><name>GPIOB</name><baseAddress>0x40020400</baseAddress></peripheral>" +
                "</peripherals></device>");
            try
            {
                Type svdFileType = Assembly.Load("TrovisCommonSIF").GetType("IXRIRIO.TrovisCommonSIF.SvdSIF.CSvdFile");
                object svdFile = Activator.CreateInstance(svdFileType, strFile);
                object entry = svdFileType.GetMethod("findEntryByAddressAndMask", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(svdFile, new object[] { 0x40020414u, 0xFFFFFFFFu });

                Assert.Equal("GPIOB.ODR", entry.GetType().GetProperty("fullName").GetValue(entry));
            }
            finally
            {
                System.IO.File.Delete(strFile);
            }
        }

        [Fact]
        public void anSvdFieldWithANamedBlockOfEnumeratedValuesIsLoaded()
        {
            string strFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "svd_" + Guid.NewGuid().ToString("N") + ".svd");
            System.IO.File.WriteAllText(strFile,
                "<device><name>TEST</name><peripherals><peripheral><name>GPIOA</name><baseAddress>0x40020000</baseAddress><registers>" +
                "<register><name>MODER</name><addressOffset>0x00</addressOffset><fields><field><name>MODE0</name><bitOffset>0</bitOffset><bitWidth>2</bitWidth>" +
                "<enumeratedValues><name>MODE</name><usage>read-write</usage><enumeratedValue><name>OUTPUT</name><value>1</value></enumeratedValue></enumeratedValues>" +
                "</field></fields></register></registers></peripheral></peripherals></device>");
            try
            {
                Type svdFileType = Assembly.Load("TrovisCommonSIF").GetType("IXRIRIO.TrovisCommonSIF.SvdSIF.CSvdFile");
                object svdFile = Activator.CreateInstance(svdFileType, strFile);
                object entry = svdFileType.GetMethod("findEntryByAddressAndMask", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(svdFile, new object[] { 0x40020000u, 0x3u });

                Assert.Equal("GPIOA.MODER.MODE0", entry.GetType().GetProperty("fullName").GetValue(entry));
                Assert.EndsWith(" * 1 OUTPUT", (string)entry.GetType().GetProperty("description").GetValue(entry));
            }
            finally
            {
                System.IO.File.Delete(strFile);
            }
        }

        [Fact]
        public void theTankScreenOfTheLevelMeterTakesTheTankOfItsTree()
        {
            CTV4BaseDatabase database = new CTV4BaseDatabase("Level\\Trovis5007");
            database.loadDatabase(System.IO.Path.Combine(AppContext.BaseDirectory, "Modules", "Level", "Trovis5007", "Trovis5007.xml"));
            CTV4ApplicationControlManager manager = new CTV4ApplicationControlManager(database, (ITrovisView4LogicProvider)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(CWindowsTrovisView4LogicProvider)));
            manager.invokeObject = new CDirectInvoke();
            database.setAdditionalValue("ApplicationRemoteControl", manager);
            database.setAdditionalValue("ClientServerContext", IXRIRIO.Common.EClientServerContexts.Local);
            CTV4Directory directory = (CTV4Directory)database.currentTreeTable.nodeDictionary[200].treeItemDirectory;

            CMultiSIF media = Assert.IsAssignableFrom<CMultiSIF>(directory.sif);
            Assert.Equal(new[] { "CContainerDrawingSIF", "CUserDatabaseTanksSIF" }, media.sifComponentsInformation.Select(c => c.sifDataCore.GetType().Name));

            database.getParameter(14).doubleValue = 2400; // diameter in mm
            media.updateToSIF(directory.getSIFItems("UpdateToSIF"), database);
            IXRIRIO.StandardTrovis5007_TV4.UserDatabase.CUserDatabaseTanksSIF tanks = (IXRIRIO.StandardTrovis5007_TV4.UserDatabase.CUserDatabaseTanksSIF)media.sifComponentsInformation.Last().sifDataCore;
            Assert.Equal(database.getParameter(11).intValue, (int)tanks.GetCurrentTankInfo().containerType);
        }
    }
}
