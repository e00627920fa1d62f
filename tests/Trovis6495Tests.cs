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
