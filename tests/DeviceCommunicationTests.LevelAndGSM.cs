using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The level meters and the GSM box through the SSP protocol library that their modules name:
    /// the complete device read and write with the modules' hooks, a device menu entry and the
    /// messages of the GSM box's symbol table upload, against a device played over the emulator pipe.
    /// </summary>
    public partial class DeviceCommunicationTests
    {
        private static byte[] motorolaFloat(float a_fValue)
        {
            return BitConverter.GetBytes(a_fValue).Reverse().ToArray();
        }

        private static float motorolaFloat(byte[] a_nValue)
        {
            return BitConverter.ToSingle(a_nValue.Reverse().ToArray(), 0);
        }

        /// <summary>
        /// The texts the device got written to the item, in the order they came.
        /// </summary>
        private List<string> textsWrittenTo(string a_strItem)
        {
            byte nRegister = m_device.registerOf(a_strItem);
            lock (m_device.pipe.requests)
            {
                return m_device.pipe.requests.Where(r => r[7] == 0x02 && r[8] == nRegister).Select(r => Encoding.ASCII.GetString(r, 9, r.Length - 11).TrimEnd('\0')).ToList();
            }
        }

        /// <summary>
        /// A complete read in version 3.10 runs that version's post-read hook: the 3.10 tank and
        /// media are worked out from the values read, while the 2.00 parameters, read from the
        /// same items, stay as the device sent them.
        /// </summary>
        [Fact]
        public void the5006sPostReadHookOfTheVersionWorksOutItsTankAndMedia()
        {
            loadModule("Level", "Trovis5006");
            m_device.clear();
            m_device["Bottom"] = new byte[] { 0x00, 0x02 }; // basket arch ends
            m_device["GivenValue"] = new byte[] { 0x00, 0x02 }; // the volume follows the size
            m_device["GivenValueBefore"] = new byte[] { 0x00, 0x02 };
            m_device["Diameter"] = motorolaFloat(2.4f);
            m_device["Length"] = motorolaFloat(7);
            m_device["Angle"] = motorolaFloat(90); // upright
            m_device["RadiusR"] = motorolaFloat(1.92f);
            m_device["KnuckleRadius"] = motorolaFloat(0.3696f);
            m_device["FillingLimit"] = motorolaFloat(95);
            m_device["Medium1LiquidDensity"] = motorolaFloat(1393.957f);
            m_device["Medium1StandardGasDensity"] = motorolaFloat(1.669f);
            m_device["Medium1Unit"] = motorolaFloat(2); // m³
            m_device["Medium1ShrinkFactor"] = motorolaFloat(1);
            for (int i = 1; i <= 4; i++)
            {
                m_device["Medium" + i + "Number"] = motorolaFloat(i);
            }

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));

            double dVolume = m_database.getParameter(2015).doubleValue; // the device's volume was 0
            Assert.True(dVolume > 20.925);
            Assert.Equal(7, m_database.getParameter(2014).doubleValue, 3); // so was the height
            Assert.Equal(dVolume, m_database.getParameter(2061).doubleValue, 6); // the top of the characteristic
            // argon's maximum nominal capacity: the tank's liquid as standard gas
            Assert.Equal(dVolume * m_database.getParameter(2203).doubleValue / m_database.getParameter(2204).doubleValue, m_database.getParameter(2217).doubleValue, 3);
            Assert.Equal(0, m_database.getParameter(15).doubleValue);
        }

        /// <summary>
        /// The check before a complete write opens 038's overview window (WPF), so the tank's
        /// node is written here as the tree writes it.
        /// </summary>
        [Fact]
        public void the5006WritesTheItemsOfItsVersion()
        {
            loadModule("Level", "Trovis5006");
            m_database.getParameter(2012).doubleValue = 2.5; // the diameter of version 3.10
            List<IBaseTreeNode> nodes = m_database.currentTreeTable.nodeList.Where(n => n.treeItemType == TTreeItemTypes.cParameter && n.treeItemParameter.id == 2012).ToList();

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginWriteTreeNodes(nodes, false, false, false, false, GUIModeHandling.Normal, c)));

            Assert.Equal(2.5f, motorolaFloat(m_device["Diameter_310"]));
        }

        [Fact]
        public void the5006sMediaResetEntryOfTheDeviceMenuWritesItsCommand()
        {
            loadModule("Level", "Trovis5006");

            Assert.True(m_database.callGlobalHook("MediaReset", new List<IDelayedOperation>()));

            Assert.Equal(new[] { m_device.registerOf("MediaReset") }, m_device.written);
        }

        /// <summary>
        /// After a complete read the post-read hook works out the tank, its characteristic and the
        /// medium from the values read.
        /// </summary>
        [Fact]
        public void the5007IsReadAndItsTankWorkedOut()
        {
            loadModule("Level", "Trovis5007");
            m_device.clear();
            m_device["KnownValues"] = new byte[] { 0x00, 0x02 }; // diameter and height
            m_device["Diameter"] = motorolaFloat(2000);
            m_device["Height"] = motorolaFloat(5000);
            m_device["MeasuringLineHeight"] = motorolaFloat(500);
            m_device["GridPointCount"] = motorolaFloat(10);
            m_device["StaticColumn"] = motorolaFloat(6.5f);
            m_device["Medium"] = Encoding.ASCII.GetBytes("O2\0\0\0\0\0\0");

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));

            Assert.Equal("O2", m_database.getParameter(70).Value);
            Assert.Equal(Math.PI * 5, m_database.getParameter(17).doubleValue, 3); // the device's volume was 0
            Assert.Equal(5.5, m_database.getParameter(18).doubleValue, 3); // the tank's height and the measuring line
            Assert.Equal(Math.PI * 5 * 100000, m_database.getParameter(50).doubleValue, 0); // the top of the characteristic
        }

        [Fact]
        public void the5007IsWrittenBetweenTheInitializationAndTheActivationOfItsCalibration()
        {
            loadModule("Level", "Trovis5007");
            m_database.getParameter(18).doubleValue = 6.5; // static column

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginWriteCompleteDevice(c, null, false)));

            Assert.Equal(new[] { "Initialize", "Activate" }, textsWrittenTo("MediaDevice"));
            Assert.Equal(m_device.registerOf("MediaDevice"), m_device.written.First());
            Assert.Equal(m_device.registerOf("MediaDevice"), m_device.written.Last());
            Assert.Equal(6.5f, motorolaFloat(m_device["StaticColumn"]));
        }

        /// <summary>
        /// The messages of the upload window (057) as it sends them through the program's adapter:
        /// the load command, the table in 128 blocks of 64 bytes as hex text, then the result read.
        /// </summary>
        [Fact]
        public void theGSMBoxGetsTheSymbolTableAsMessagesAndAnswersItsResult()
        {
            loadModule("GSM", "TrovisGSM");
            byte[] nTable = Enumerable.Range(0, 8192).Select(i => (byte)(i * 7)).ToArray();
            byte nMessage = m_device.registerOf("SSPMSG");
            m_device.pipe.defaultAnswer = a_nRequest =>
            {
                // the box answers the query of the result with the size it loaded
                if (a_nRequest[7] == 0x02 && Encoding.ASCII.GetString(a_nRequest, 9, a_nRequest.Length - 11).TrimEnd('\0') == "RESULT")
                {
                    lock (m_device.registers)
                    {
                        m_device.registers[nMessage] = Encoding.ASCII.GetBytes("OK,8192".PadRight(131, '\0'));
                    }
                    return SSPTests.answer(a_nRequest, 1, 0x02, nMessage);
                }
                return m_device.answer(a_nRequest);
            };
            IEasyCommunicationAdapter communication = (IEasyCommunicationAdapter)m_database.getAdditionalValue("EasyCommunicationAdapter");

            Assert.True(communication.writeSyncWithMessageQueue("SSPMSG=LOAD_SYMTAB,8192,0", ""));
            for (int nCommand = 0; nCommand < 128; nCommand++)
            {
                string strBlock = Convert.ToHexString(nTable, nCommand * 64, 64);
                Assert.True(communication.writeSyncWithMessageQueue("SSPMSG=" + (nCommand % 100).ToString("00", CultureInfo.InvariantCulture) + "," + strBlock, ""));
            }
            string strResult = communication.readSyncWithMessageQueue("SSPMSG=RESULT");
            communication.Dispose();

            List<string> messages = textsWrittenTo("SSPMSG");
            Assert.Equal("LOAD_SYMTAB,8192,0", messages[0]);
            Assert.Equal("27," + Convert.ToHexString(nTable, 127 * 64, 64), messages[128]);
            Assert.Equal(nTable, Convert.FromHexString(string.Concat(messages.Skip(1).Take(128).Select(m => m.Substring(3)))));
            Assert.Equal("RESULT", messages.Last());
            Assert.Equal("OK,8192", strResult);
        }
    }
}
