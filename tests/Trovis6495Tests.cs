using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 6495 module: its database names the hooks of the 6495 assembly, and the
    /// framework's database calls them when it converts, ranges, edits, validates, reads and writes
    /// the device.
    /// </summary>
    public class Trovis6495Tests
    {
        private static readonly string s_strModuleFile = Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", "Trovis6495", "Trovis6495.xml");

        private readonly CBaseDatabase m_database = new CBaseDatabase();

        public Trovis6495Tests()
        {
            m_database.language = "eng";
            m_database.loadDatabase(s_strModuleFile);
        }

        /// <summary>
        /// Records the texts of the message boxes and gives the answer set.
        /// </summary>
        public class CMessageBoxRecorder : DispatchProxy
        {
            public List<string> texts = new List<string>();
            public ProviderMessageBoxResultEx answer = ProviderMessageBoxResultEx.OK;

            protected override object Invoke(MethodInfo a_method, object[] a_args)
            {
                texts.Add(a_args[0] as string);
                return a_method.ReturnType == typeof(ProviderMessageBoxResultEx) ? answer : null;
            }
        }

        private CBaseParameter p(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        private bool edit(int a_nId, int a_nValue)
        {
            p(a_nId).intValue = a_nValue;
            return p(a_nId).postEdit(new List<IDelayedOperation>());
        }

        [Fact]
        public void outputValueOfALiveZeroSignalIsShownFromZeroToHundred()
        {
            p(30).intValue = 1; // 4 - 20 mA
            p(31).Value = "0.6";

            // For a live zero signal, raw 0.2 to 1 shows 0 to 100: (0.6 − 0.2) / 0.8 × 100 = 50.0.
            Assert.Equal("50.0", p(31).getProcessed());
        }

        [Fact]
        public void ptInputsOfferOnlyTheTemperatureUnits()
        {
            p(10).intValue = 6; // Pt100

            // For a Pt input, °F is unit index 2, and units that are not temperatures such as
            // "bar" are refused.
            p(11).setProcessed("°F");
            Assert.Equal(2, p(11).intValue);
            Assert.Throws<ArgumentException>(() => p(11).setProcessed("bar"));
        }

        [Fact]
        public void choosingAPtInputSetsTheUnitAndHidesTheInterfaceValue()
        {
            p(10).intValue = 6; // Pt100
            p(11).intValue = 14; // %

            Assert.True(p(10).postEdit(new List<IDelayedOperation>()));

            Assert.Equal(1, p(11).intValue); // degrees Celsius
            // Only the writeable flag is left, without the visible flag, so the interface value is
            // hidden.
            Assert.Equal(TTreeItemFlags.item_writeable, p(12).treeItemFlags);
        }

        [Theory]
        [InlineData(1, 0.0, "0.2")]
        [InlineData(4, 100.0, "1")]
        [InlineData(2, 40.0, "0.4")]
        public void anEnteredOutputValueIsStoredAsTheRawValueThatShowsIt(int a_nSignal, double a_dProcessed, string a_strRaw)
        {
            p(30).intValue = a_nSignal;

            // The invariant culture makes the text use a decimal point whatever the current
            // culture is.
            p(31).setProcessed(a_dProcessed.ToString(System.Globalization.CultureInfo.InvariantCulture));

            Assert.Equal(a_strRaw, p(31).Value);
            Assert.Equal(a_dProcessed.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture), p(31).getProcessed());
        }

        /// <summary>
        /// A complete write as the program runs it: the module's validation marks an empty manual
        /// input as unset (-1) before the write, and after the written parameters the device is
        /// told to take them over.
        /// </summary>
        [Fact]
        public void aValidatedCompleteWriteEndsWithTheTakeOverOfTheParameters()
        {
            using (CEmulatedDevice device = new CEmulatedDevice("Controller", "Trovis6495"))
            {
                device["SwitchPositions"] = new byte[] { 0x00 };
                device["Watchdog"] = new byte[4];
                CBaseDatabase database = device.manager.database;
                // The validation marks this empty value as unset before the write.
                database.getParameter(67).Value = "";

                Assert.Equal(AsyncCommResult.OK, device.writeCompleteDevice());

                Assert.Equal(new byte[] { 0xFF, 0xFF }, device["C1InputManual"]);
                // The write starts with the register that takes over the input signals and ends
                // with the one that takes over the parameters.
                Assert.Equal(device.registerOf("ApplyInputSignals"), device.written.First());
                Assert.Equal(device.registerOf("ApplyParameters"), device.written.Last());
                Assert.Equal(new byte[] { 0x00, 0x01 }, device["ApplyParameters"]);
            }
        }

        [Fact]
        public void digitalOutputsFiveAndSixOfferWhatTheControlModeAndTheMonitoringProvide()
        {
            // The default configuration: one loop and no input monitored.
            Assert.Equal("0..4;8;9", p(124).rangeString); // one loop, nothing monitored

            p(50).intValue = 3; // cascade control
            p(25).intValue = 1; // input 3 monitored
            p(120).intValue = 1; // SO1 three-step

            Assert.Equal("0..4;5;6;7;8;9;12;13;16", p(124).rangeString);
            p(124).setProcessed("Cascade opened");
            Assert.Equal(7, p(124).intValue);
            // An external setpoint of C1 is not among the values this configuration offers.
            Assert.Throws<ArgumentException>(() => p(124).setProcessed("C1 external setpoint active"));
        }

        [Fact]
        public void theTestSignalsOfAnOutputAreOfferedAtTheServiceLevelOnly()
        {
            Assert.DoesNotContain("40..46", p(33).rangeString);

            // The test signals 40..46 are offered at user level 2 but not at the default level.
            m_database.userLevel = 2;

            Assert.EndsWith(";40..46", p(33).rangeString);
        }

        [Fact]
        public void anOutputTakenFromAControllerDropsTheSettingsOfThatControllerOnIt()
        {
            p(67).intValue = 1; // controller 1: manual input on output 1
            p(68).intValue = 6; // controller 1: restart condition on output 1
            p(77).intValue = 1; // controller 2: manual input on output 1

            // Controller 1's settings on output 1 (67, 68) are reset to 0, while controller 2's
            // manual input (77) stays.
            Assert.True(edit(32, 2)); // output 1: controller 2 output Y

            Assert.Equal(new[] { 0, 0, 1 }, new[] { p(67).intValue, p(68).intValue, p(77).intValue });
        }

        [Fact]
        public void aMonitoredInputShowsItsSubstituteValueAndTheValueOfItsControlPoint()
        {
            p(18).intValue = 3; // control point C3

            Assert.True(edit(16, 2)); // monitoring with substitute value

            // Only these parameters of the monitored input should carry the visible flag.
            int[] anVisible = new[] { 17, 12, 18, 19, 20, 21, 22, 23 }.Where(n => (p(n).treeItemFlags & TTreeItemFlags.item_visible) != 0).ToArray();
            Assert.Equal(new[] { 17, 18, 21 }, anVisible);
        }

        [Fact]
        public void aThreeStepAssignmentOfDigitalOutputFiveTakesDigitalOutputSixAlong()
        {
            // Digital output 6 follows digital output 5, both when a three-step value is set and
            // when it is cleared to 0.
            Assert.True(edit(124, 17)); // three-step SO2 with DO3
            Assert.Equal(17, p(125).intValue);

            Assert.True(edit(124, 0));
            Assert.Equal(0, p(125).intValue);
        }

        [Fact]
        public void aNewSetpointRangeClampsTheLimitsOfEachSetpoint()
        {
            p(105).intValue = 80; // setpoint 1 max

            Assert.True(edit(101, 10)); // setpoint min

            // The minimums 104 and 107 are raised to the new 10, while the maximums 80 and 100
            // already lie in the range and stay.
            Assert.Equal(new[] { 10, 80, 10, 100 }, new[] { p(104).intValue, p(105).intValue, p(107).intValue, p(108).intValue });
        }

        [Fact]
        public void theFirmwareIsShownWithItsBuildNumberAfterARead()
        {
            p(55).Value = "1.20";
            p(56).Value = "7";

            // The read of the build number composes the firmware text, with the build padded to
            // three digits: 7 becomes "007".
            Assert.True(p(56).postRead(new List<IDelayedOperation>()).success);

            Assert.Equal("1.20.007", p(54).Value);
        }
    }
}
