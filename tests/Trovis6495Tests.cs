using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 6495 module: its database names the hooks of the 6495 assembly, and the
    /// framework's database calls them when it converts, ranges, edits and writes the device.
    /// </summary>
    public class Trovis6495Tests : IDisposable
    {
        private static readonly string s_strModuleFile = Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", "Trovis6495", "Trovis6495.xml");

        private readonly CBaseDatabase m_database = new CBaseDatabase();
        private string m_strTempDirectory;

        public Trovis6495Tests()
        {
            m_database.language = "eng";
            m_database.loadDatabase(s_strModuleFile);
        }

        public void Dispose()
        {
            if (m_strTempDirectory != null)
            {
                Directory.Delete(m_strTempDirectory, true);
            }
        }

        /// <summary>
        /// The device behind the communication adapter: it answers reads from its items and takes
        /// writes; an item it lacks gives an error.
        /// </summary>
        public class CDevice : DispatchProxy
        {
            public Dictionary<string, string> items = new Dictionary<string, string>();
            public List<string> writes = new List<string>();
            private ReadResultEventHandler m_read;
            private WriteResultEventHandler m_write;
            private IXRIRIO.TV4Interfaces.ErrorEventHandler m_error;

            protected override object Invoke(MethodInfo a_method, object[] a_args)
            {
                switch (a_method.Name)
                {
                    case "add_readAsyncResultEvent": m_read += (ReadResultEventHandler)a_args[0]; break;
                    case "remove_readAsyncResultEvent": m_read -= (ReadResultEventHandler)a_args[0]; break;
                    case "add_writeAsyncResultEvent": m_write += (WriteResultEventHandler)a_args[0]; break;
                    case "remove_writeAsyncResultEvent": m_write -= (WriteResultEventHandler)a_args[0]; break;
                    case "add_errorResultEvent": m_error += (IXRIRIO.TV4Interfaces.ErrorEventHandler)a_args[0]; break;
                    case "remove_errorResultEvent": m_error -= (IXRIRIO.TV4Interfaces.ErrorEventHandler)a_args[0]; break;
                    case "readAsync":
                        string strItem = (string)a_args[0];
                        if (items.TryGetValue(strItem, out string strValue))
                        {
                            m_read?.Invoke(this, new CReadItemEventArg(strItem, strValue));
                        }
                        else
                        {
                            m_error?.Invoke(this, new CErrorEventArg(strItem, "no answer"));
                        }
                        break;
                    case "writeAsync":
                        writes.Add(a_args[0] + "=" + a_args[1]);
                        m_write?.Invoke(this, new CWriteItemEventArg((string)a_args[0], a_args[1].ToString()));
                        break;
                }
                return null;
            }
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

        /// <summary>
        /// Loads the shipped module as it is offered over the SSP5 protocol, with a device that
        /// has the switch positions and the watchdog time.
        /// </summary>
        private (CBaseDatabase database, CDevice device, CMessageBoxRecorder messages) loadForSSP5(int a_nSwitchPositions, int a_nWatchdog)
        {
            m_strTempDirectory = Path.Combine(Path.GetTempPath(), "Trovis6495Tests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_strTempDirectory);
            string strFile = Path.Combine(m_strTempDirectory, "Trovis6495.xml");
            File.WriteAllText(strFile, File.ReadAllText(s_strModuleFile).Replace("</TurboDataSet>",
                "<Table Name=\"_Protocols\"><Column Name=\"Name\"/><Column Name=\"Library\"/><Row><Item>SSP</Item><Item>SdcSSP5GUI</Item></Row></Table></TurboDataSet>"));
            CBaseDatabase database = new CBaseDatabase();
            database.language = "eng";
            database.loadDatabase(strFile);

            CDevice device = (CDevice)(object)DispatchProxy.Create<IEasyCommunicationAdapter, CDevice>();
            device.items["SwitchPositions"] = a_nSwitchPositions.ToString();
            device.items["Watchdog"] = a_nWatchdog.ToString();
            CMessageBoxRecorder messages = (CMessageBoxRecorder)(object)DispatchProxy.Create<IMessageBoxProvider, CMessageBoxRecorder>();
            database.setAdditionalValue("EasyCommunicationAdapter", device);
            database.setAdditionalValue("MessageBoxProvider", messages);
            return (database, device, messages);
        }

        [Fact]
        public void outputValueOfALiveZeroSignalIsShownFromZeroToHundred()
        {
            p(30).intValue = 1; // 4 - 20 mA
            p(31).Value = "0.6";

            Assert.Equal("50.0", p(31).getProcessed());
        }

        [Fact]
        public void ptInputsOfferOnlyTheTemperatureUnits()
        {
            p(10).intValue = 6; // Pt100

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
            Assert.Equal(TTreeItemFlags.item_writeable, p(12).treeItemFlags);
        }

        [Fact]
        public void writingInputSignalsThatTheSwitchPositionsDoNotAllowIsRefused()
        {
            // input 4 at position 3, inputs 1 to 3 at position 0
            var (database, device, messages) = loadForSSP5(0xC0, 0);
            database.getParameter(14).intValue = 6; // input 3: Pt100 needs position 3

            Assert.False(database.callGlobalHook("GlobalPreWrite", new List<IDelayedOperation>()));
            Assert.Equal(new[] { "The input signals do not match the switch positions of the device." }, messages.texts);
            Assert.Empty(device.writes);

            database.getParameter(14).intValue = 1; // 4 - 20 mA
            database.getParameter(15).intValue = 7; // input 4: Pt1000 at position 3

            Assert.True(database.callGlobalHook("GlobalPreWrite", new List<IDelayedOperation>()));
            Assert.Equal(new[] { "ApplyInputSignals=1" }, device.writes);
        }

        [Theory]
        [InlineData(1, 0.0, "0.2")]
        [InlineData(4, 100.0, "1")]
        [InlineData(2, 40.0, "0.4")]
        public void anEnteredOutputValueIsStoredAsTheRawValueThatShowsIt(int a_nSignal, double a_dProcessed, string a_strRaw)
        {
            p(30).intValue = a_nSignal;

            p(31).setProcessed(a_dProcessed.ToString(System.Globalization.CultureInfo.InvariantCulture));

            Assert.Equal(a_strRaw, p(31).Value);
            Assert.Equal(a_dProcessed.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture), p(31).getProcessed());
        }
    }
}
