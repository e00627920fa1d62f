using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisCommonTools3;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The send command lists of the common tools 3 (054) as the shipped module CommonTools3 names
    /// them: the edit hook of a parameter runs the list against the device played over the
    /// emulator pipe.
    /// </summary>
    public partial class DeviceCommunicationTests
    {
        /// <summary>
        /// Big-endian double word: 0x04D2 = 1234 hours.
        /// </summary>
        private static readonly byte[] OPERATING_HOURS_1234 = { 0x00, 0x00, 0x04, 0xD2 };

        /// <summary>
        /// The played device zeroes its operating hours when its counters are reset.
        /// </summary>
        private void loadCommonTools3WithCounters()
        {
            loadModule("Controller", "CommonTools3");
            m_device.clear();
            m_device["OperatingHours"] = OPERATING_HOURS_1234;
            // Register numbers come from the played module, so the test does not depend on fixed
            // addresses.
            byte nReset = m_device.registerOf("ResetCounters");
            byte nHours = m_device.registerOf("OperatingHours");
            m_device.pipe.defaultAnswer = a_nRequest =>
            {
                // A request with 0x02 in byte 7 addressed to the reset register zeroes the hours,
                // as the device would.
                if (a_nRequest[7] == 0x02 && a_nRequest[8] == nReset)
                {
                    // The registers are locked while they change, so the swap cannot interleave
                    // with other access that takes the same lock.
                    lock (m_device.registers)
                    {
                        // Four zero bytes keep the double-word length of the hours.
                        m_device.registers[nHours] = new byte[4];
                    }
                }
                // The request itself still gets the device's usual answer.
                return m_device.answer(a_nRequest);
            };
        }

        [Fact]
        public void aSendCommandListWritesItsCommandsAndReadsItsResultsBack()
        {
            loadCommonTools3WithCounters();
            // The local value differs from the device's, so reading back "0" proves the list read
            // the hours after the reset.
            m_database.getParameter(10).Value = "1234";

            // The edit hook of parameter 11 runs the send command list.
            Assert.True(m_database.getParameter(11).edit(null, new List<IDelayedOperation>()).success);

            Assert.Equal(new byte[] { 0x00, 0x01 }, m_device["ResetCounters"]);
            // The reset zeroed the hours on the device, and the list read them back.
            Assert.Equal("0", m_database.getParameter(10).Value);
        }

        [Fact]
        public void theFirstFailingCommandEndsTheListWithItsErrorShown()
        {
            loadCommonTools3WithCounters();
            Trovis6495Tests.CMessageBoxRecorder messages = (Trovis6495Tests.CMessageBoxRecorder)(object)DispatchProxy.Create<IMessageBoxProvider, Trovis6495Tests.CMessageBoxRecorder>();
            m_database.setAdditionalValue("MessageBoxProvider", messages);
            byte nReset = m_device.registerOf("ResetCounters");
            // The reset register gets a different answer here, which the list takes as a failure.
            // No zeroing happens in this setup.
            m_device.pipe.defaultAnswer = a_nRequest => a_nRequest[8] == nReset ? SSPTests.answer(a_nRequest, 1, 0x00, 0x01) : m_device.answer(a_nRequest);
            m_database.getParameter(10).Value = "1234";

            Assert.False(m_database.getParameter(11).edit(null, new List<IDelayedOperation>()).success);

            // Exactly one error box is shown, and no later command runs.
            Assert.Single(messages.texts);
            // The failed list reads nothing back, so the local value stays.
            Assert.Equal("1234", m_database.getParameter(10).Value);
            Assert.Equal(OPERATING_HOURS_1234, m_device["OperatingHours"]);
        }

        [Fact]
        public void anOnlineCommandListSendsNothingWhenTheEditIsNotOnline()
        {
            loadCommonTools3WithCounters();

            // Run as a plain edit through the operating mode, which is not online.
            Assert.True(m_applicationControlManager.operatingMode.run(TTV4Action.Edit, () => m_database.getParameter(12).edit(null, new List<IDelayedOperation>())).success);

            Assert.Empty(m_device.written);
        }

        /// <summary>
        /// The read hooks of the common tools (012) as the module names them: the device name loses
        /// the spaces it is filled up with, and another device type is reported.
        /// </summary>
        [Fact]
        public void aCompleteReadStripsTheDeviceNameAndReportsAnotherDeviceType()
        {
            loadModule("Controller", "CommonTools3");
            m_device.clear();
            // the double words that the cleared device holds in two bytes
            foreach (string strItem in new[] { "WatchdogTime", "IPAddress", "SubnetMask", "OperatingHours" })
            {
                m_device[strItem] = new byte[4];
            }
            Trovis6495Tests.CMessageBoxRecorder messages = (Trovis6495Tests.CMessageBoxRecorder)(object)DispatchProxy.Create<IMessageBoxProvider, Trovis6495Tests.CMessageBoxRecorder>();
            m_database.setAdditionalValue("MessageBoxProvider", messages);
            // The device pads the name with spaces to 16 bytes.
            m_device["DeviceName"] = Encoding.ASCII.GetBytes("CT3".PadRight(16));
            m_device["DeviceType"] = new byte[] { 0x00, 0x03 };

            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));
            // The trailing padding is stripped.
            Assert.Equal("CT3", m_database.getParameter(103).Value);
            // Device type 3 is accepted without a message.
            Assert.Empty(messages.texts);

            m_device["DeviceType"] = new byte[] { 0x00, 0x05 };
            // Another type is reported in a box, but the read itself still ends OK.
            Assert.Equal(AsyncCommResult.OK, run(c => m_applicationControlManager.beginReadCompleteDevice(c, null)));
            Assert.Equal(new[] { "The device is no common tools 3 controller." }, messages.texts);
        }
    }

    /// <summary>
    /// The time span, range and scale rules of the common tools 3 (054), the time span and range
    /// hooks as the shipped module CommonTools3 binds them.
    /// </summary>
    public class CommonTools3Tests
    {
        private readonly CBaseDatabase m_database = new CBaseDatabase();

        public CommonTools3Tests()
        {
            m_database.language = "eng";
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", "CommonTools3", "CommonTools3.xml"));
        }

        [Fact]
        public void aTimeSpanInTenthsOfASecondIsEditedAsATimeAndTakenBack()
        {
            CBaseParameter watchdogTime = m_database.getParameter(2);
            // The raw value is in tenths of a second: 600 shows as 00:01:00.
            Assert.Equal("00:01:00", watchdogTime.getProcessed());

            watchdogTime.setProcessed("01:30:00");
            // 1 h 30 min = 5400 s = 54000 tenths.
            Assert.Equal("54000", watchdogTime.Value);

            // the edit shows the time in its parts and takes back its seconds in the unit
            CTimeSpan time = new CTimeSpan(watchdogTime.intValue / 10);
            Assert.Equal(new[] { 0, 1, 30, 0 }, new[] { time.days, time.hours, time.minutes, time.seconds });
            time.minutes = 45;
            // 1 h 45 min = 6300 s, or 63000 tenths in the raw unit.
            Assert.Equal(63000, time.totalSeconds * 10);
        }

        [Fact]
        public void aPartOfATimeSpanBeyondItsRangeCarriesOverAndOnlyItAndTheTotalAreAnnounced()
        {
            CTimeSpan time = new CTimeSpan(3600);
            List<string> changed = new List<string>();
            time.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // 25 hours carry over into 1 day 1 hour, which is 90000 s.
            time.hours = 25;
            // Setting the same hour again changes nothing and announces nothing.
            time.hours = 1;

            Assert.Equal(new[] { 1, 1 }, new[] { time.days, time.hours });
            Assert.Equal(90000, time.totalSeconds);
            // The days changed through the carry but are not announced. Only the part that was set
            // and the total are.
            Assert.Equal(new[] { "hours", "totalSeconds" }, changed);
        }

        [Fact]
        public void theKeyedValueOfAComputedPairShowsItsOwnValueAsItsRange()
        {
            CBaseParameter computed = m_database.getParameter(60);
            CBaseParameter keyed = m_database.getParameter(61);
            keyed.Value = "42.5";
            // Before the edit, the keyed value shows the full range.
            Assert.Equal("0..100", keyed.rangeString);

            // the pre-edit hook marks the pair; the edit itself is the program's dialog
            keyed.edit(null, new List<IDelayedOperation>());

            // After the pre-edit hook, the range shrinks to the value itself.
            Assert.Equal("42.5..42.5", keyed.rangeString);
            Assert.Equal("0..100", computed.rangeString);
            // The computed partner is hidden from editing, and the keyed one stays writable.
            Assert.True((computed.parameterFlags & TParameterFlags.HIDE_PARAMETER_EDIT) != 0);
            Assert.True((keyed.parameterFlags & TParameterFlags.IsWritable) != 0);
        }

        [Theory]
        [InlineData(0, 100, 6, new[] { 0.0, 25, 50, 75, 100 }, "0")]
        [InlineData(0, 1, 5, new[] { 0.0, 0.25, 0.5, 0.75, 1 }, "0.00")]
        [InlineData(-3, 97, 6, new[] { -25.0, 0, 25, 50, 75, 100 }, "0")]
        public void aScaleTakesTheFirstStepOfTheListThatFitsAndStartsOnAStep(double a_fMin, double a_fMax, int a_nMaxValues, double[] a_afExpected, string a_strFormat)
        {
            // Steps are 1, 2.5 and 5 times a power of ten. For 0..100 with at most 6 values, 10
            // would give 11 values, so 25 with 5 values is taken. For -3..97, the scale starts on
            // the step below, -25, and ends at 100. A step of 0.25 needs the format "0.00".
            double[] afValues = CScale.calculateScale(a_fMin, a_fMax, a_nMaxValues, 0.0, new[] { 1.0, 2.5, 5.0 }, out string strFormat);

            Assert.Equal(a_afExpected, afValues, (a, b) => Math.Abs(a - b) < 1e-9);
            Assert.Equal(a_strFormat, strFormat);
        }

        [Theory]
        [InlineData(0, 100, 1)]
        [InlineData(-10, 10, 2)]
        [InlineData(10, 10, 5)]
        public void aScaleOfTooFewValuesOrWithoutRangeIsRefused(double a_fMin, double a_fMax, int a_nMaxValues)
        {
            // One or two values are too few for these ranges. Equal minimum and maximum give no
            // range.
            Assert.Throws<ArgumentException>(() => CScale.calculateScale(a_fMin, a_fMax, a_nMaxValues, 0.0, new[] { 1.0, 2.0, 5.0 }, out string strFormat));
        }
    }
}
