using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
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
    /// The common hook library of the device modules (assembly StandardTrovisCommonTools3) as the
    /// shipped module CommonTools3 names it: the framework's database calls its converters, math,
    /// edit and range hooks.
    /// </summary>
    public class CommonToolsTests : IDisposable
    {
        private readonly string m_strFile = Path.Combine(Path.GetTempPath(), "CommonToolsTests_" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly CBaseDatabase m_database = new CBaseDatabase();

        public CommonToolsTests()
        {
            m_database.language = "eng";
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", "CommonTools3", "CommonTools3.xml"));
            // as the program hands it to the hooks that read the files of the module
            m_database.setAdditionalValue("ModuleDirectory", m_database.moduleDirectory);
        }

        public void Dispose()
        {
            File.Delete(m_strFile);
        }

        private Trovis6495Tests.CMessageBoxRecorder answerBoxesWith(ProviderMessageBoxResultEx a_answer)
        {
            Trovis6495Tests.CMessageBoxRecorder boxes = (Trovis6495Tests.CMessageBoxRecorder)(object)DispatchProxy.Create<IMessageBoxProvider, Trovis6495Tests.CMessageBoxRecorder>();
            boxes.answer = a_answer;
            m_database.setAdditionalValue("MessageBoxProvider", (IMessageBoxProvider)(object)boxes);
            return boxes;
        }

        private CBaseParameter p(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        private static List<IDelayedOperation> none()
        {
            return new List<IDelayedOperation>();
        }

        [Fact]
        public void theConvertersShowTheRawValueWithItsIconAndTakeTheirTextBack()
        {
            p(6).Value = "1";
            DateTime day = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc);
            // parameter, raw value, processed text, icon, raw value of the text (null: not checked,
            // "!": the way back is refused)
            object[][] cases =
            {
                new object[] { 100, "1400", "10.0", 0, "1400" },
                new object[] { 100, "FF01", "---", 1, null },
                new object[] { 101, "4248000000", "50.0", 0, "4248000000" },
                new object[] { 101, "BF80000001", "Sensor break", 1, null },
                new object[] { 102, "CT3     ", "CT3", -1, "CT3     " },
                new object[] { 104, "deu", CultureInfo.GetCultureInfo("de").NativeName, -1, "!" },
                new object[] { 105, "500", "10.0", -1, "500" },
                new object[] { 106, "500", "10.0", -1, "500" },
                new object[] { 107, "250", "25.0", -1, "250" },
                new object[] { 108, "250", "25.0", -1, "250" },
                new object[] { 109, "42", "000042", -1, "42" },
                new object[] { 109, "-1", "", -1, "-1" },
                new object[] { 110, "3", "E1;E2", -1, "E1;E2" },
                new object[] { 110, "0", "OK", -1, "OK" },
                new object[] { 111, "1", "Fault", -1, "" },
                new object[] { 112, "170", "120", 1, "!" },
                new object[] { 113, "210", "-260", -1, "210" },
                new object[] { 113, "170", "120", -1, "170" },
                // the way back misses the local offset from UTC
                new object[] { 114, "86400", day.ToLocalTime().ToString(CultureInfo.InvariantCulture), -1, null },
                new object[] { 115, "-32768", "Sensor break", 1, "-32768" },
                new object[] { 115, "250", "25.0", 0, "250" },
                new object[] { 116, "250", "25.0", 1, "!" },
                new object[] { 117, "-32768", "Sensor break", 1, "-32768" },
                new object[] { 117, "250", "25.0", -1, "250" },
                new object[] { 118, "0", "Off", 1, "!" },
                new object[] { 119, "5", "On", 0, "!" },
                new object[] { 120, "0", "Off", -1, "0" },
                new object[] { 120, "250", "25.0", -1, "250" },
                new object[] { 121, "10203", "01.02.03", -1, "!" },
            };
            foreach (object[] c in cases)
            {
                CBaseParameter parameter = p((int)c[0]);
                parameter.Value = (string)c[1];
                TConvertInResult result = parameter.getProcessedFromRaw(parameter.Value);
                Assert.Equal(c[2], result.Value);
                Assert.Equal(c[3], result.iconIndex);
                if ("!".Equals(c[4]))
                {
                    Assert.Throws<CHookException>(() => parameter.getRawFromProcessed(result.Value));
                }
                else if (c[4] != null)
                {
                    Assert.Equal(c[4], parameter.getRawFromProcessed(result.Value));
                }
            }

            // without a pump the pump command shows the value in tenths and takes it back
            p(44).Value = "0";
            Assert.Equal("2.5", p(119).getProcessedFromRaw("25").Value);
            Assert.Equal("25", p(119).getRawFromProcessed("2.5"));
        }

        [Fact]
        public void theMathHooksComputeTheirParameterAsDefaultAndOnEdit()
        {
            p(1).Value = "7";
            p(5).Value = "12";
            p(6).Value = "1";
            p(40).Value = "120";
            p(41).Value = "130";
            p(42).Value = "30";
            p(43).Value = "60";
            for (int id = 143; id <= 154; id++)
            {
                p(id).loadDefault();
            }
            Assert.Equal(new[] { "250", "-10", "10", "130", "120", "1800", "0.5", "100", "CT3-12", "Error", "11", "1" }, Enumerable.Range(143, 12).Select(id => p(id).Value));

            p(131).Value = "5";
            p(140).Value = "50";
            p(141).Value = "20";
            p(142).Value = "80";
            for (int id = 130; id <= 142; id++)
            {
                Assert.True(p(id).postEdit(none()));
            }
            Assert.Equal(new[] { "250", "-10", "10", "130", "120", "1800", "0.5", "3", "CT3-12", "0.4" }, Enumerable.Range(130, 10).Select(id => p(id).Value));
            // the limit cuts the points, the outputs are set, and the fitted pump takes the speed
            Assert.Equal(new[] { "0", "20", "25", "20", "50", "20", "50", "20", "50", "20" }, Enumerable.Range(22, 10).Select(id => p(id).Value));
            Assert.Equal("80", p(43).Value);
        }

        [Fact]
        public void theEditHooksLoadCopyClearAndLockValuesAndHideWhatIsNotFitted()
        {
            CTurboDataSet file = new CTurboDataSet();
            file.addTable(table("Characteristic", new[] { "X", "Y" }, new[] { "0", "5" }, new[] { "20", "15" }, new[] { "40", "35" }, new[] { "60", "55" }, new[] { "80", "75" }));
            file.addTable(table("Settings", new[] { "Value" }, new[] { "5" }, new[] { "900" }, new[] { "7" }));
            file.saveXml(m_strFile);
            p(20).Value = m_strFile;
            p(160).Value = m_strFile;
            Assert.True(p(20).postEdit(none()));
            Assert.True(p(160).postEdit(none()));
            Assert.Equal(new[] { "0", "5", "20", "15", "40", "35", "60", "55", "80", "75" }, Enumerable.Range(22, 10).Select(id => p(id).Value));
            Assert.Equal(new[] { "5", "900", "7" }, new[] { 1, 2, 5 }.Select(id => p(id).Value));

            p(166).Value = "9";
            Assert.True(p(166).postEdit(none()));
            Assert.True(p(170).postEdit(none()));
            Assert.Equal(new[] { "9", "", "" }, new[] { 5, 20, 160 }.Select(id => p(id).Value));

            p(162).Value = "100";
            Assert.True(p(162).postEdit(none()));
            Assert.Equal(TParameterFlags.FlagReadOnly, p(162).parameterFlags & TParameterFlags.FlagReadOnly);
            p(162).Value = "99";
            Assert.True(p(162).postEdit(none()));
            Assert.Equal(TParameterFlags.None, p(162).parameterFlags & TParameterFlags.FlagReadOnly);

            p(44).Value = "0";
            Assert.True(p(44).postEdit(none()));
            Assert.False(p(43).currentTreeNode.isItemVisible);
            p(44).Value = "1";
            Assert.True(p(44).postEdit(none()));
            Assert.True(p(43).currentTreeNode.isItemVisible);

            // the operating hours are counted by the device, never edited
            Assert.False(p(10).preEdit(none()).success);
        }

        [Fact]
        public void theConfirmationsAskOnlyForTheirValuesAndNoRefusesTheEdit()
        {
            Trovis6495Tests.CMessageBoxRecorder boxes = answerBoxesWith(ProviderMessageBoxResultEx.No);
            foreach (int id in new[] { 163, 164, 165, 167 })
            {
                Assert.True(p(id).postEdit(none()));
            }
            Assert.Empty(boxes.texts);

            p(163).Value = "0";
            p(164).Value = "1";
            p(165).Value = "0";
            p(167).Value = "2";
            p(169).Value = "3";
            foreach (int id in new[] { 163, 164, 165, 167 })
            {
                Assert.False(p(id).postEdit(none()));
            }
            Assert.False(p(169).preEdit(none()).success);
            // a differing address is only told
            p(161).Value = "2";
            Assert.True(p(161).postEdit(none()));
            Assert.Equal(new[] { "Switch the control off?", "Switch to manual mode?", "Leave the automatic mode?", "The outputs are not controlled in manual mode.", "Anzahl der Argumente:2" + Environment.NewLine + "CValueParameter:3" + Environment.NewLine + "CValueParameter:1" + Environment.NewLine, "The address differs from the device address." }, boxes.texts);

            answerBoxesWith(ProviderMessageBoxResultEx.Yes);
            Assert.True(p(163).postEdit(none()));
            Assert.True(p(169).preEdit(none()).success);
        }

        [Fact]
        public void theRangeHooksGiveTheRangeThatHoldsTheValue()
        {
            Assert.Equal(new[] { "4294967040..4294967040", "20..90", "-10..110", "0..100" }, new[] { 4, 180, 181, 182 }.Select(id => p(id).rangeString));

            p(4).Value = "4278255360"; // 255.0.255.0
            p(180).Value = "10";
            p(182).Value = "120";
            Assert.Equal(new[] { "-1..-1", "5..20", "0..120" }, new[] { 4, 180, 182 }.Select(id => p(id).rangeString));
            p(180).Value = "0";
            Assert.Equal("20..90", p(180).rangeString);
        }

        [Fact]
        public void theFillSequencePadsAShorterTextAndLeavesALongerOneWhole()
        {
            CHookCall hook = new CHookCall("StandardTrovisCommonTools3:IXRIRIO.StandardTrovisCommonTools3.CConvert.ConvertFilterSequence($;0;8;0x20)");
            CBaseParameter parameter = p(103);

            parameter.Value = "CT3";
            Assert.True(((CSimpleActionResult)m_database.callHook(hook, parameter, none())).success);
            Assert.Equal("CT3     ", parameter.Value);

            parameter.Value = "CT3-0123456";
            Assert.True(((CSimpleActionResult)m_database.callHook(hook, parameter, none())).success);
            Assert.Equal("CT3-0123456", parameter.Value);
        }

        [Fact]
        public void theSSPPostReadDecodesTheTypedReplyOrRejectsIt()
        {
            CHookCall hook = new CHookCall("StandardTrovisCommonTools3:IXRIRIO.StandardTrovisCommonTools3.CCommunicationFunctions.PostReadSSPTypeA($;2)");
            CBaseParameter parameter = p(10);
            Func<bool> postRead = () => ((CDelayedActionResult)m_database.callHook(hook, parameter, none())).success;

            parameter.Value = "032A000000";
            Assert.True(postRead());
            Assert.Equal(42, parameter.intValue);

            parameter.Value = "0600FF";
            Assert.True(postRead());
            Assert.Equal(255, parameter.intValue);

            // little endian as the other little-endian tags: int16 -2, uint16 65535
            parameter.Value = "01FEFF";
            Assert.True(postRead());
            Assert.Equal(-2, parameter.intValue);

            parameter.Value = "02FFFF";
            Assert.True(postRead());
            Assert.Equal(65535, parameter.intValue);

            parameter.Value = "0300";
            Assert.False(postRead());
            Assert.Equal("Illegal Answer from device.", parameter.errorMessage);
        }
    }
}
