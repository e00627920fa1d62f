using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 6493 module: its database names the hooks of the 6493 assembly, and the
    /// framework's database calls them when it converts, ranges, edits and converts versions.
    /// </summary>
    public class Trovis6493Tests
    {
        /// <summary>
        /// A fresh instance, and so a freshly loaded database, for every test.
        /// </summary>
        private readonly CBaseDatabase m_database = new CBaseDatabase();

        public Trovis6493Tests()
        {
            m_database.language = "eng";
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", "Trovis6493", "Trovis6493.xml"));
        }

        /// <summary>
        /// Records the texts of the message boxes a hook shows.
        /// </summary>
        public class CMessageBoxRecorder : DispatchProxy
        {
            public List<string> texts = new List<string>();

            protected override object Invoke(MethodInfo a_method, object[] a_args)
            {
                // The first argument of the provider's calls is the message text.
                texts.Add(a_args[0] as string);
                // Calls returning a result are answered OK, so a hook that asks goes on; for void
                // calls the returned null is ignored.
                return a_method.ReturnType == typeof(ProviderMessageBoxResultEx) ? ProviderMessageBoxResultEx.OK : null;
            }
        }

        private CBaseParameter p(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        private void set(params (int id, string value)[] a_values)
        {
            foreach ((int nId, string strValue) in a_values)
            {
                p(nId).Value = strValue;
            }
        }

        private bool convertVersion(int a_nFrom, int a_nTo)
        {
            return m_database.callGlobalHook("ConvertVersion", null, new CConstantTreeItem(a_nFrom.ToString()), new CConstantTreeItem(a_nTo.ToString()));
        }

        [Fact]
        public void convertForDisplayShowsOnlyTheSignificantDigits()
        {
            p(230).Value = "123.456";

            // Four significant digits are shown: 123.456 becomes 123.5.
            Assert.Equal("123.5", p(230).getProcessed());
        }

        [Fact]
        public void nominalInputIsNamedFromTheLockFlags()
        {
            set((243, "0"), (244, "1"));
            // Each pair of lock flags selects a different name for the nominal input.
            Assert.Equal("External set point WE", p(240).getProcessed());

            set((243, "1"), (244, "0"));
            Assert.Equal("Internal set point W", p(240).getProcessed());

            set((243, "1"), (244, "1"));
            Assert.Equal("Internal set point W2", p(240).getProcessed());
        }

        [Fact]
        public void monitoredAnalogInputHasTheMonitoringRange()
        {
            p(220).intValue = 1; // IN1

            // A monitored input is given a range 5 wider than 0..100 on each side.
            Assert.Equal("-5..105", p(202).rangeString);
        }

        [Fact]
        public void changingAnInputFromCurrentToResistanceResetsItsLimitsAndTheSetPointLimits()
        {
            set((200, "1"), (201, "0"), (202, "20"), (203, "80"), (210, "5"), (211, "95"), (212, "30"), (213, "40"), (214, "10"), (215, "90"));

            // The pre-edit hook runs while the old input type is still set. The post-edit resets
            // the limits for a change from current to resistance but not between Pt types, so it
            // needs the old type.
            m_database.callHook(p(200).preEditHook, p(200), null);
            p(200).intValue = 4; // 4-20 mA -> Pt100
            Assert.True(p(200).postEdit(null));

            // Both the input limits (202, 203) and the set point limits (210 to 215) are reset to
            // 0 and 100.
            Assert.Equal(new[] { 0.0, 100, 0, 100, 0, 0, 0, 100 }, new[] { p(202).doubleValue, p(203).doubleValue, p(210).doubleValue, p(211).doubleValue, p(212).doubleValue, p(213).doubleValue, p(214).doubleValue, p(215).doubleValue });
        }

        [Fact]
        public void convertingFromVersion4To2CarriesTheSignalsOver()
        {
            // version 4: output 0-10 V (2) 10..90, sensor Ni100 (universal 6) -50..150, 0-20 mA mode (1)
            set((120, "2"), (121, "10"), (122, "90"), (123, "6"), (124, "-50"), (125, "150"), (126, "1"));

            // By the test names, 401 is a version 4 number and 203 a version 2 number.
            Assert.True(convertVersion(401, 203));

            // The version 4 values in 120 to 126 arrive unchanged in 100 to 106.
            Assert.Equal(new[] { 2.0, 10, 90, 2, -50, 150, 1 }, new[] { p(100).doubleValue, p(101).doubleValue, p(102).doubleValue, p(103).doubleValue, p(104).doubleValue, p(105).doubleValue, p(106).doubleValue });
        }

        [Fact]
        public void convertingFromVersion4To2ResetsWhatVersion2CannotCarry()
        {
            // no output (4), a current sensor (4-20 mA = 1) and the 2-10 V mode (4)
            set((100, "0"), (101, "7"), (103, "3"), (104, "7"), (106, "1"), (120, "4"), (121, "10"), (123, "1"), (124, "10"), (126, "4"));

            Assert.True(convertVersion(401, 203));

            // 4-20 mA output 0..100, Pt100 sensor 0..100, 4-20 mA mode
            Assert.Equal(new[] { 1.0, 0, 100, 0, 0, 100, 2 }, new[] { p(100).doubleValue, p(101).doubleValue, p(102).doubleValue, p(103).doubleValue, p(104).doubleValue, p(105).doubleValue, p(106).doubleValue });
        }

        [Fact]
        public void convertingFromVersion2To4MapsTheResistanceTypes()
        {
            set((100, "3"), (103, "3"), (104, "-20"), (105, "120"), (106, "3")); // 2-10 V, Ni1000

            Assert.True(convertVersion(203, 401));

            Assert.Equal(new[] { 3.0, 7, -20, 120, 3 }, new[] { p(120).doubleValue, p(123).doubleValue, p(124).doubleValue, p(125).doubleValue, p(126).doubleValue });
        }

        [Fact]
        public void convertingToAnUnknownVersionWarnsAndKeepsTheValues()
        {
            // The proxy object is the recorder itself, so its texts can be read after the hook has
            // run.
            CMessageBoxRecorder recorder = (CMessageBoxRecorder)(object)DispatchProxy.Create<IMessageBoxProvider, CMessageBoxRecorder>();
            // The hook looks the provider up under this key.
            m_database.setAdditionalValue("MessageBoxProvider", recorder);
            set((100, "2"), (120, "3"), (123, "5"), (130, "-5"), (131, "50"));

            // An unknown target version still returns true; it only shows the warning and changes
            // no value.
            Assert.True(convertVersion(401, 999));

            Assert.Equal(new[] { "Converting to version 999 is not supported." }, recorder.texts);
            Assert.Equal(new[] { 2.0, 3, 5, -5, 50 }, new[] { p(100).doubleValue, p(120).doubleValue, p(123).doubleValue, p(130).doubleValue, p(131).doubleValue });
        }

        [Fact]
        public void convertForDisplayKeepsTheSignOfNegativeValues()
        {
            p(230).Value = "-12.345"; // the sign takes one of the four digits

            Assert.Equal("-12.3", p(230).getProcessed());
        }

        [Fact]
        public void convertForDisplayShowsTheRawTextWhenTheIntegerPartIsTooLong()
        {
            // Six integer digits do not fit into four significant digits, so the raw text is shown
            // unchanged.
            p(230).Value = "123456";

            Assert.Equal("123456", p(230).getProcessed());
        }

        [Fact]
        public void unmonitoredAnalogInputHasTheFullFloatRange()
        {
            p(220).intValue = 2; // IN2 only

            CValueParameter in1Min = (CValueParameter)p(202);
            CValueParameter in2Min = (CValueParameter)p(206);
            // The input that is not monitored gets the full float range (±3.4028235E+38), while
            // the monitored IN2 gets -5..105.
            Assert.Equal(new[] { -3.4028235E+38, 3.4028235E+38, -5, 105 }, new[] { in1Min.minValue, in1Min.maxValue, in2Min.minValue, in2Min.maxValue });
        }

        [Fact]
        public void changingBetweenPtTypesKeepsTheLimits()
        {
            set((200, "4"), (202, "20"), (203, "80"), (210, "5"));

            m_database.callHook(p(200).preEditHook, p(200), null);
            p(200).intValue = 5; // Pt100 -> Pt1000
            Assert.True(p(200).postEdit(null));

            Assert.Equal(new[] { 20.0, 80, 5 }, new[] { p(202).doubleValue, p(203).doubleValue, p(210).doubleValue });
        }

        [Fact]
        public void inputNotAssignedToTheSetPointLeavesTheSetPointLimits()
        {
            // X = IN1, WE = IN2: the post-edit of IN2 resets its own limits only
            set((205, "0"), (201, "0"), (206, "20"), (207, "80"), (210, "5"), (215, "90"));

            m_database.callHook(p(205).preEditHook, p(205), null);
            p(205).intValue = 4; // 0-20 mA -> Pt100
            Assert.True(p(205).postEdit(null));

            Assert.Equal(new[] { 0.0, 100, 5, 90 }, new[] { p(206).doubleValue, p(207).doubleValue, p(210).doubleValue, p(215).doubleValue });
        }

        /// <summary>
        /// A complete write as the program runs it, with the module's update before the write.
        /// </summary>
        [Fact]
        public void aCompleteWriteRunsTheUpdateBeforeTheWrite()
        {
            using (CEmulatedDevice device = new CEmulatedDevice("Controller", "Trovis6493"))
            {
                device.manager.database.getParameter(211).Value = "80";

                Assert.Equal(AsyncCommResult.OK, device.writeCompleteDevice());

                // The register is read after the complete write, so it holds what was written
                // after the module's update ran.
                Assert.Equal(new byte[] { 0x42, 0xA0, 0x00, 0x00 }, device["WIntMax"]);
            }
        }

        [Fact]
        public void theOutputLimitsAreKeptWithinTheOutputRange()
        {
            set((250, "10"), (251, "90"), (252, "5"), (253, "95"));

            // Values outside 250..251 are pulled to those limits: 5 becomes 10.0 and 95 becomes
            // 90.0, stored with one decimal.
            Assert.True(p(252).postEdit(null));

            Assert.Equal(new[] { "10.0", "90.0" }, new[] { p(252).Value, p(253).Value });
        }
    }
}
