using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The common hook library of the device modules (assembly StandardTrovisCommonTools3): a module
    /// database names its converters, range and edit hooks, and the framework's database calls them.
    /// </summary>
    public class CommonToolsTests : IDisposable
    {
        private const string HOOKS = "StandardTrovisCommonTools3:IXRIRIO.StandardTrovisCommonTools3.";

        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "CommonToolsTests_" + Guid.NewGuid().ToString("N"));
        private readonly CBaseDatabase m_database = new CBaseDatabase();

        public CommonToolsTests()
        {
            Directory.CreateDirectory(m_strDirectory);
            m_database.language = "eng";
            m_database.loadDatabase(writeModule());
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        private static string[] parameter(string a_strId, string a_strDefault, string a_strToProcessed = "", string a_strToRaw = "", string a_strRange = "", string a_strPostEdit = "", string a_strPostRead = "")
        {
            return new[] { a_strId, "VALUE", "strValue" + a_strId, a_strDefault, "Item" + a_strId, a_strToProcessed, a_strToRaw, a_strRange, a_strPostEdit, a_strPostRead };
        }

        private string writeModule()
        {
            const string VALUE_EX = "(%.1f;0.1;1;0;Off)";
            const string BA2 = "($;%.1f;0.5;0;2;0;;3;7)";
            const string BA5 = "($;%.2f;1;0;1;2;4)";
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_Main", new[] { "ID", "Value" }, new[] { "ModuleKey", "Tools" }, new[] { "ModuleName", "strModule" }));
            ds.addTable(table("_Versions", new[] { "Nr", "Name", "Released" }, new[] { "1", "V1", "1" }));
            ds.addTable(table("_Levels", new[] { "ID", "Name", "Visible" }, new[] { "0", "strUser", "1" }));
            ds.addTable(table("_Parameters",
                new[] { "ID", "Type", "Name", "Default", "CommunicationItem", "ConvertToProcessed", "ConvertToRaw", "Range", "PostEdit", "PostRead" },
                parameter("1", "250", HOOKS + "CConvert.ConvertValueExToProcessed" + VALUE_EX, HOOKS + "CConvert.ConvertValueExToRaw" + VALUE_EX),
                parameter("2", "15", a_strRange: HOOKS + "CRange.RangeMultiple($;2;0;10;10;20)"),
                parameter("3", "5", a_strPostEdit: HOOKS + "CEdit.PostEditAlarmSet($;#4)"),
                parameter("4", "5"),
                parameter("5", "0", a_strPostRead: HOOKS + "CCommunicationFunctions.PostReadSSPTypeA($;2)"),
                parameter("6", "0A03", HOOKS + "CConvert.ConvertBA2ToValueIconToProcessed" + BA2, HOOKS + "CConvert.ConvertBA2ToValueIconToRaw" + BA2),
                parameter("7", "3F80000002", HOOKS + "CConvert.ConvertBA5ToValueIconToProcessed" + BA5, HOOKS + "CConvert.ConvertBA5ToValueIconToRaw" + BA5),
                parameter("8", "0", a_strPostEdit: HOOKS + "CMath.MathTruncateSetEx(0;10;2;#9;#10)"),
                parameter("9", "-3"),
                parameter("10", "12"),
                parameter("11", "5", a_strPostEdit: HOOKS + "CEdit.PostEditBeforeWrite($;#4;Take the alarm value?)")));
            ds.addTable(table("_Tree", new[] { "ID", "Parent", "Type", "Parameter", "Name" },
                new[] { "1", "", "DIR", "", "strModule" },
                new[] { "2", "1", "PAR", "1" }, new[] { "3", "1", "PAR", "2" }, new[] { "4", "1", "PAR", "3" }, new[] { "5", "1", "PAR", "4" },
                new[] { "6", "1", "PAR", "5" }, new[] { "7", "1", "PAR", "6" }, new[] { "8", "1", "PAR", "7" }));
            string strFile = Path.Combine(m_strDirectory, "Tools.xml");
            ds.saveXml(strFile);

            CTurboDataSet languages = new CTurboDataSet();
            languages.addTable(table("Strings", new[] { "ID", "deu", "eng" }, new[] { "strModule", "Werkzeuge", "Tools" }));
            languages.saveXml(Path.Combine(m_strDirectory, "Tools_Languages.xml"));
            return strFile;
        }

        /// <summary>
        /// Answers the message boxes of the hooks with a given result and records their texts.
        /// </summary>
        public class CMessageBoxAnswer : DispatchProxy
        {
            public ProviderMessageBoxResultEx answer;
            public List<string> texts = new List<string>();

            protected override object Invoke(MethodInfo a_method, object[] a_args)
            {
                texts.Add(a_args[0] as string);
                return answer;
            }
        }

        private CMessageBoxAnswer answerBoxesWith(ProviderMessageBoxResultEx a_answer)
        {
            IMessageBoxProvider provider = DispatchProxy.Create<IMessageBoxProvider, CMessageBoxAnswer>();
            ((CMessageBoxAnswer)(object)provider).answer = a_answer;
            m_database.setAdditionalValue("MessageBoxProvider", provider);
            return (CMessageBoxAnswer)(object)provider;
        }

        private CBaseParameter p(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        [Fact]
        public void aConverterPairTurnsRawIntoProcessedAndBack()
        {
            Assert.Equal("25.0", p(1).getProcessed());
            p(1).setProcessed("12.5");
            Assert.Equal("125", p(1).Value);

            p(1).setProcessed("Off");
            Assert.Equal("0", p(1).Value);
            Assert.Equal("Off", p(1).getProcessed());
        }

        [Fact]
        public void theRangeHookGivesTheRangeThatHoldsTheValue()
        {
            Assert.Equal("10..20", p(2).rangeString);
            p(2).Value = "5";
            Assert.Equal("0..10", p(2).rangeString);
            p(2).Value = "30";
            Assert.Equal("0..10", p(2).rangeString);
        }

        [Fact]
        public void thePostEditHookLocksTheValueWhileItEqualsTheAlarmValue()
        {
            Assert.True(p(3).postEdit(new List<IDelayedOperation>()));
            Assert.Equal(TParameterFlags.FlagReadOnly, p(3).parameterFlags & TParameterFlags.FlagReadOnly);

            p(3).Value = "6";
            Assert.True(p(3).postEdit(new List<IDelayedOperation>()));
            Assert.Equal(TParameterFlags.None, p(3).parameterFlags & TParameterFlags.FlagReadOnly);
        }

        [Fact]
        public void theMathHookClampsTheListedParameters()
        {
            Assert.True(p(8).postEdit(new List<IDelayedOperation>()));
            Assert.Equal("0", p(9).Value);
            Assert.Equal("10", p(10).Value);
        }

        [Fact]
        public void theWriteConfirmationAsksOnlyForTheAlarmValueAndNoRefusesIt()
        {
            CMessageBoxAnswer boxes = answerBoxesWith(ProviderMessageBoxResultEx.No);
            Assert.False(p(11).postEdit(new List<IDelayedOperation>()));
            Assert.Equal(new[] { "Take the alarm value?" }, boxes.texts);

            answerBoxesWith(ProviderMessageBoxResultEx.Yes);
            Assert.True(p(11).postEdit(new List<IDelayedOperation>()));

            boxes = answerBoxesWith(ProviderMessageBoxResultEx.No);
            p(11).Value = "6";
            Assert.True(p(11).postEdit(new List<IDelayedOperation>()));
            Assert.Empty(boxes.texts);
        }

        [Fact]
        public void theSSPPostReadDecodesTheTypedReplyOrRejectsIt()
        {
            p(5).Value = "032A000000";
            Assert.True(p(5).callCommunicationHook(p(5).postReadHook, new List<IDelayedOperation>()));
            Assert.Equal(42, p(5).intValue);

            p(5).Value = "0600FF";
            Assert.True(p(5).callCommunicationHook(p(5).postReadHook, new List<IDelayedOperation>()));
            Assert.Equal(255, p(5).intValue);

            p(5).Value = "0300";
            Assert.False(p(5).callCommunicationHook(p(5).postReadHook, new List<IDelayedOperation>()));
            Assert.Equal("Illegal Answer from device.", p(5).errorMessage);
        }

        [Fact]
        public void aByteValueWithIconKeepsItsTwoDigitBytesAndPassesTheDefaultIconEntryOnTheWayBack()
        {
            Assert.Equal("5.0", p(6).getProcessed());
            Assert.Equal(7, p(6).iconIndex);

            p(6).setProcessed("5.0");
            Assert.Equal("0A03", p(6).Value);
        }

        [Fact]
        public void aFloatValueWithIconKeepsItsEightDigitsOnTheWayBack()
        {
            Assert.Equal("1.00", p(7).getProcessed());
            Assert.Equal(4, p(7).iconIndex);

            p(7).setProcessed("1.00");
            Assert.Equal("3F80000002", p(7).Value);
        }
    }
}
