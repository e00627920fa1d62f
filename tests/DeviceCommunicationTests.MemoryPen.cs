using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.MemopenAddOn;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The memory pen of the shipped 5610 as the memory pen add-on uses it: the add-on switches the
    /// module to the protocol of the library SdcMemoryPenGUI, which the communication manager loads
    /// by that name with the module's pen database, and reaches the pen (the serial stand-in's
    /// EEPROM image) through the memory module communication.
    /// </summary>
    public partial class DeviceCommunicationTests
    {
        private IEasyCommunicationAdapter m_penAdapter;

        /// <summary>
        /// The module switched to the protocol of the library, as the add-on does, and connected.
        /// </summary>
        private void loadPenModule(string a_strModule = "Trovis5610", string a_strLibrary = "SdcMemoryPenGUI")
        {
            loadModule("Controller", a_strModule);
            IBaseSdcTable[] protocols = m_database.currentMainTable.sdcProtcolTables;
            m_database.currentMainTable.sdcCurrentProtocolIndex = Array.FindIndex(protocols, p => p.library == a_strLibrary);
            m_penAdapter = (IEasyCommunicationAdapter)m_database.getAdditionalValue("EasyCommunicationAdapter");
            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginConnectToDevice(Guid.NewGuid(), c, false, false, null)));
        }

        private void setPenParameter(string a_strName, string a_strValue)
        {
            m_applicationControlManager.setCommunicationParams(new SortedList<string, string>() { { a_strName, a_strValue } });
        }

        /// <summary>
        /// 027's pen write: an empty header, the parameters written with FillWithZero, then the
        /// header of the device; the pen then names the device, and a complete read gives back the
        /// value written (the block's CRC holds).
        /// </summary>
        [Fact]
        public void aWrittenMemoryPenNamesTheDeviceAndGivesBackItsParameters()
        {
            loadPenModule();
            string strDeviceType = m_applicationControlManager.getCommunicationParamameter("DeviceType");
            IClientDeviceCommunication pen = m_penAdapter.getClientDeviceCommunication();
            List<CReadWriteParameter> header = new List<CReadWriteParameter>()
            {
                new CReadWriteParameter() { id = "s0;2", data = strDeviceType },
                new CReadWriteParameter() { id = "s2;2", data = "1" },
                new CReadWriteParameter() { id = "s5;1", data = "3" },
                new CReadWriteParameter() { id = "s8;11", data = "15" }
            };
            m_database.getParameter(10).intValue = 1;

            setPenParameter("FillWithZero", "true");
            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginWriteCompleteDevice(c, null, true)));
            setPenParameter("FillWithZero", "false");
            pen.writeGroupAsync("HeaderWriteGroup", header);
            RWParameterErrorEnum error = RWParameterErrorEnum.ERROR_UNKNOWN;
            byte nPercent = 0;
            for (int i = 0; i < 100 && nPercent < 100; i++)
            {
                pen.getAsyncGroupState("HeaderWriteGroup", out error, out nPercent);
                Thread.Sleep(50);
            }
            pen.clearGroup("HeaderWriteGroup");

            Assert.Equal(RWParameterErrorEnum.OK, error);
            Assert.Equal(strDeviceType, m_penAdapter.readSyncWithMessageQueue("s0;10"));
            Assert.Equal("3", m_penAdapter.readSyncWithMessageQueue("s5;1"));
            Assert.Equal("15", m_penAdapter.readSyncWithMessageQueue("s8;11"));
            Assert.Equal("True", m_penAdapter.readSyncWithMessageQueue("isLargeMempen"));
            m_database.getParameter(10).intValue = 0;
            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));
            Assert.Equal(1, m_database.getParameter(10).intValue);
        }

        /// <summary>
        /// 027's logging read: a logging block in the CRC region the logging dialog names is read as
        /// hex and split by the module's logging database; a block whose CRC does not hold is not
        /// read, and the adapter reports the checksum error.
        /// </summary>
        [Fact]
        public void aLoggingBlockIsReadOnlyWhileItsCrcHolds()
        {
            loadPenModule();
            CMempenLoggingDatabase logging = new CMempenLoggingDatabase();
            logging.loadXML(Path.Combine(m_database.moduleDirectory, m_applicationControlManager.getCommunicationParamameter("LoggingDatabase")));
            var block = logging.structDict["STRUCT_DATABLOCK"];
            int nSize = block.size.totalBytes;
            setPenParameter("CRC_LOGGING_BLOCK_0", "l" + (16 + nSize) + "=16:" + (15 + nSize));
            string strItem = "l16;16:" + nSize;
            List<string> errors = new List<string>();
            m_penAdapter.errorResultEvent += (s, e) => errors.Add(e.error);

            // a new block: the region is not read before it is written
            setPenParameter("FillWithZero", "true");
            Assert.True(m_penAdapter.writeSyncWithMessageQueue(strItem, "0F0038FF2A00"));
            setPenParameter("FillWithZero", "false");
            string strRead = m_penAdapter.readSyncWithMessageQueue(strItem);

            Assert.Equal("0F0038FF2A00", strRead);
            Assert.True(block.setParameterValuesFromByteArray(Convert.FromHexString(strRead), 0, nSize, false));
            Assert.Equal(new[] { "15", "-200", "42" }, block.parameters.ConvertAll(p => p.parameterValue));
            Assert.Empty(errors);

            Assert.True(m_penAdapter.writeSyncWithMessageQueue("l" + (16 + nSize) + ";10", "0"));
            Assert.Null(m_penAdapter.readSyncWithMessageQueue(strItem));
            Assert.Equal(new[] { "The checksum of the memory block does not match." }, errors);
        }

        /// <summary>
        /// 028 on the KT memory module of the shipped 5575, switched to the protocol of the library
        /// that 028's commands name (its write hooks show dialogs, so the items go through the
        /// adapter): a value written into a new module's image block, and one
        /// written into the block as read (its checksum holds), are both read back; an item the
        /// module's table lacks is not.
        /// </summary>
        [Fact]
        public void theKTMemoryModuleGivesBackTheValuesWritten()
        {
            loadPenModule("Trovis5575", IXRIRIO.MemoryModuleKTAddOn.CMemoPenBaseCommand.LIBRARY);

            setPenParameter("FillWithZero", "true");
            Assert.True(m_penAdapter.writeSyncWithMessageQueue("100", "55"));
            setPenParameter("FillWithZero", "false");
            Assert.True(m_penAdapter.writeSyncWithMessageQueue("103", "STATION"));

            Assert.Equal("55", m_penAdapter.readSyncWithMessageQueue("100"));
            Assert.Equal("STATION", m_penAdapter.readSyncWithMessageQueue("103"));
            Assert.Null(m_penAdapter.readSyncWithMessageQueue("9999"));
        }
    }
}
