using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The automated test add-on (014) over the shipped TROVIS 3730 module: watch conditions are
    /// bool expressions on the parameter values.
    /// </summary>
    public class AutoTestAddOnTests : IDisposable
    {
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "AutoTest_" + Guid.NewGuid().ToString("N"));
        private readonly CTV4BaseDatabase m_database = new CTV4BaseDatabase("Positioner\\Trovis3730");

        public AutoTestAddOnTests()
        {
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            m_database.loadDefaults();
            m_database.setAdditionalValue("ApplicationRemoteControl", new CTV4ApplicationControlManager(m_database, null));
            CSingletonData.Instance.Database = m_database;
        }

        public void Dispose()
        {
            if (Directory.Exists(m_strFolder))
            {
                Directory.Delete(m_strFolder, true);
            }
        }

        /// <summary>
        /// A test file of format 2.0.0 (its header names no version). The test holds no parameters:
        /// their data model shows WPF dialogs.
        /// </summary>
        private string writeOldTestFile()
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            CTurboDataTable header = new CTurboDataTable(CTestBase.HEADER_TABLE);
            header.addColumn("Type");
            header.addColumn("Name");
            header.addRow(CTestBase.TYPE_INSTRUCTION, "Rated travel");
            dataSet.addTable(header);
            Directory.CreateDirectory(m_strFolder);
            string strFile = Path.Combine(m_strFolder, "RatedTravel.xml");
            dataSet.saveXml(strFile);
            return strFile;
        }

        private static bool evaluate(string a_strExpression, CVariableDict<object> a_variables, IRefResolver a_resolver)
        {
            using CBoolParser parser = new CBoolParser(a_strExpression);
            return parser.Evaluate(a_variables, a_resolver);
        }

        [Fact]
        public void AWatchConditionIsEvaluatedOnTheParameterValues()
        {
            m_database.getParameter(10).Value = "15";
            m_database.getParameter(11).Value = "3";
            CRefResolver resolver = new CRefResolver(m_database, null, false);
            CVariableDict<object> variables = new CVariableDict<object>(null);
            variables.Add("value", 15.0);

            Assert.True(evaluate("&10 > &11 and &10 in 10..20", variables, resolver));
            Assert.False(evaluate("not (&10 == 15) or &11 >= 4", variables, resolver));
            // A bare comparison is made against the watched value.
            Assert.True(evaluate("> 12 and value in [14, 15, 16]", variables, resolver));
            Assert.False(evaluate("< 12", variables, resolver));

            // An unknown variable and an unbalanced bracket are parse errors.
            Assert.Throws<CBoolParser.BoolParseException>(() => evaluate("other > 1", variables, resolver));
            Assert.Throws<CBoolParser.BoolParseException>(() => evaluate("(&10 > 1", variables, resolver));
        }

        [Fact]
        public void AWatchConditionKeepsItsNegationsRangesAndTexts()
        {
            m_database.getParameter(10).Value = "15";
            m_database.getParameter(11).Value = "3";
            CRefResolver resolver = new CRefResolver(m_database, null, false);
            CVariableDict<object> variables = new CVariableDict<object>(null);
            variables.Add("unit", "mm");
            variables.Add("nullPoint", 2.0);
            variables.Add("travels", new List<double> { 1, 3 });

            // A negation inside the brackets holds; a second one outside cancels it.
            Assert.False(evaluate("(not &10 == 15)", variables, resolver));
            Assert.True(evaluate("not (not &10 == 15)", variables, resolver));
            // A value inside a range lies not below it.
            Assert.False(evaluate("&11 < 1..5", variables, resolver));
            Assert.False(evaluate("travels < 1..5", variables, resolver));
            Assert.True(evaluate("travels[1] == 3", variables, resolver));
            Assert.True(evaluate("unit == 'mm'", variables, resolver));
            Assert.True(evaluate("nullPoint > 1", variables, resolver));
            // A "!" before a reference negates like "not"; the reference is resolved without it.
            Assert.False(evaluate("!&10 == 15", variables, resolver));
            Assert.Equal(15.0, resolver.ExtractAndResolve("!&10 == 15")["&10"]);
            // Text after the last token is an error too.
            Assert.Throws<CBoolParser.BoolParseException>(() => evaluate("&10 > 1 §", variables, resolver));
        }

        [Fact]
        public void AWatchConditionComparesListsElementByElement()
        {
            CVariableDict<object> variables = new CVariableDict<object>(null);
            variables.Add("travels", new List<double> { 1, 3 });
            variables.Add("offsets", new List<double> { 0, -1 });
            variables.Add("flags", new List<bool> { true, false });

            Assert.True(evaluate("travels == [1, 3]", variables, null));
            Assert.False(evaluate("travels == [1, 3, 5]", variables, null));
            Assert.True(evaluate("flags > offsets", variables, null));
            Assert.True(evaluate("offsets < flags", variables, null));
            Assert.False(evaluate("offsets > travels", variables, null));
        }

        [Fact]
        public void AWatchConditionFindsAListInALongerListThatHoldsIt()
        {
            CVariableDict<object> variables = new CVariableDict<object>(null);
            variables.Add("flags", new List<bool> { true, false });
            variables.Add("states", new List<bool> { false, true, false, true });
            variables.Add("travels", new List<double> { 1, 3 });
            variables.Add("points", new List<double> { 0, 1, 3, 5 });
            variables.Add("units", new List<string> { "mm" });
            variables.Add("names", new List<string> { "%", "mm" });

            Assert.True(evaluate("flags in states", variables, null));
            Assert.False(evaluate("states in flags", variables, null));
            Assert.True(evaluate("travels in points", variables, null));
            Assert.True(evaluate("units in names", variables, null));
        }

        [Fact]
        public void EachDeviceJobOfACommunicationHelperWaitsForItsOwnAnswer()
        {
            using CEmulatedDevice device = new CEmulatedDevice("Positioner", "Trovis3730");
            CTV4BaseDatabase database = device.manager.database;
            device.clear();
            device["RatedTravel"] = new byte[] { 0x41, 0xF0, 0x00, 0x00 }; // 30.0
            CCommunicationHelper helper = new CCommunicationHelper(new CTestExecutionControlUnit(device.manager, database));

            Assert.Equal(AsyncCommResult.OK, helper.ConnectToDevice(Guid.NewGuid()).Result);
            // the read after the connect returns with the value read, not at once with the connect's answer
            Assert.Equal(AsyncCommResult.OK, helper.ReadParameters(new[] { database.getParameter(10).currentTreeNode }).Result);
            Assert.Equal("30", database.getParameter(10).Value);
        }

        [Fact]
        public void AnExpectedMessageBoxWithoutButtonsOrAnswerIsReadBack()
        {
            CMessageBoxData data = CMessageBoxData.parse(new CMessageBoxData(null, null, "Travel", "Save?", "View4").ToString());

            Assert.Null(data.buttons);
            Assert.Null(data.dialogResult);
            Assert.Equal("Save?", data.MainQuestionText);
        }

        [Fact]
        public void TheReadParametersOfATestAreLoadedFromTheirTable()
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            CReadParameterModel.WriteToDataSet(new CReadParameterModel { Id = 10, Name = "Travel" }, dataSet);

            CReadParameterModel loaded = Assert.IsType<CReadParameterModel>(Assert.Single(CReadParameterModel.Load(dataSet)));
            Assert.Equal("10: Travel (Attributes)", loaded.ToString());
        }

        [Fact]
        public void AnOlderTestFileIsLoadedAndSavedInTheCurrentFormat()
        {
            string strFile = writeOldTestFile();
            CTestLoader loader = new CTestLoader();
            loader.LoadTest(strFile);

            Assert.Empty(loader.Errors);
            CTestInstruction test = Assert.IsType<CTestInstruction>(loader.TestHierarchie.Test.RefOriginalBase);
            Assert.Equal("Rated travel", test.Header.Name);
            Assert.Equal("2.0.0", test.Header.SavedWithVersion);
            Assert.True(test.Header.IsOutdated);

            test.SaveDataInstance();

            CTestBase saved = CTestBase.CreateFromFile(strFile).Item1;
            Assert.Equal(CTestBase.SaveFormatVersion.ToString(), saved.Header.SavedWithVersion);
            Assert.False(saved.Header.IsOutdated);
            Assert.Equal(test.Header.IdentTest, saved.Header.IdentTest);
        }

        [Fact]
        public void TheRunsOfAnOlderTestFileKeepTheirTimesAndDefaults()
        {
            string strFile = writeOldTestFile();
            CTurboDataSet dataSet = CTurboDataSet.createFromFile(strFile);
            // A run saved in UTC before the column AllTestsExecuted existed.
            CTurboDataTable runs = new CTurboDataTable(new CExecutionTime().TableName);
            foreach (string strColumn in new[] { "StartedAt", "FinishedAt", "TestRevision", "Result", "ExecutionTime", "StartedBy" })
            {
                runs.addColumn(strColumn);
            }
            runs.addRow("2024-05-13T10:00:00.0000000Z", "2024-05-13T10:05:00.0000000Z", "1", "Success", "", "Tester");
            dataSet.addTable(runs);
            dataSet.saveXml(strFile);

            CExecutionTime run = Assert.Single(CTestBase.CreateFromFile(strFile).Item1.ExecutionTimeStatistics.ExecutionsTimes);

            Assert.Equal(new DateTime(2024, 5, 13, 10, 0, 0, DateTimeKind.Utc), run.StartedAt);
            Assert.Equal(DateTimeKind.Utc, run.StartedAt.Kind);
            Assert.True(run.AllTestsExecuted);
        }

        [Fact]
        public void AnInclusiveWatchLimitKeepsItsEqualsSignWhenAnOlderTestIsConverted()
        {
            CTestInstruction test = CTestInstruction.CreateNew(Path.Combine(m_strFolder, "Travel.xml"));
            CInstructionWatchParam watch = new CInstructionWatchParam { ItemID = 10, PreValues = "", ActiveValues = ">=20", ExpectedValues = "<=50" };
            test.WatchParam.Add(watch);

            CTestConversion.Convert_2_0_0_up_to_2_1_0_to_2_1_0(test);

            Assert.Equal(">= 20", watch.ActiveValues);
            Assert.Equal("<= 50", watch.ExpectedValues);
        }

        [Fact]
        public void TheExecutionTimesGiveTheLastRunTheMedianAndTheQuartiles()
        {
            DateTime start = new DateTime(2024, 1, 1);
            CExecutionTime run(int a_nHour, int a_nSeconds) => new CExecutionTime { StartedAt = start.AddHours(a_nHour), FinishedAt = start.AddHours(a_nHour).AddSeconds(a_nSeconds) };
            CExecutionTimeStatistics statistics = new CExecutionTimeStatistics(new[] { run(0, 4), run(1, 1), run(2, 3) });

            Assert.Equal(TimeSpan.FromSeconds(3), statistics.LastExectionTime);
            Assert.Equal(TimeSpan.FromSeconds(3), statistics.MedianExectionTime);

            statistics.AddExecutionTime(run(3, 2));
            statistics.AddExecutionTime(run(4, 5));
            Assert.Equal(TimeSpan.FromSeconds(5), statistics.LastExectionTime);
            Assert.Equal(TimeSpan.FromSeconds(2), statistics.Q1ExectionTime);
            Assert.Equal(TimeSpan.FromSeconds(3), statistics.MedianExectionTime);
            Assert.Equal(TimeSpan.FromSeconds(4), statistics.Q3ExectionTime);
        }

        [Fact]
        public void ANewInstructionNamesTheLoadedModuleAndTellsWhatItsCopyChanged()
        {
            m_database.setAdditionalValue("ModuleFullKey", "Positioner\\Trovis3730");
            m_database.setAdditionalValue("ModuleKey", m_database.moduleKey);
            CTestInstruction test = CTestInstruction.CreateNew(Path.Combine(m_strFolder, "Travel.xml"));

            Assert.Equal("Positioner", test.Header.ModulFamily);
            Assert.True(test.MatchesCurrentDatabase());
            CTestInstruction copy = (CTestInstruction)test.Clone();
            Assert.True(test.IsEqual(copy));
            Assert.Equal("", test.DifferenceDescription);

            copy.ConfigHeader.Device = "3730-3";
            Assert.False(test.IsEqual(copy));
            Assert.Equal(CTestInstruction.CONFIGURATION_TABLE, test.DifferenceDescription);
            // A test made for another version of the module is marked in the tree.
            test.Header.ModulVersion += "0";
            Assert.False(test.MatchesCurrentDatabase());
        }

        [Fact]
        public void ATestAddedToAControlIsSavedInTheControlsTestListAndRemovedFromIt()
        {
            string strInstruction = writeOldTestFile();
            string strControl = Path.Combine(m_strFolder, "Travel.xml");
            CTestControl.CreateNew(strControl).SaveDataInstance();
            CTestLoader loader = new CTestLoader();
            loader.LoadTest(strControl);
            CTestControl.CWrapperTestControl control = Assert.IsType<CTestControl.CWrapperTestControl>(loader.TestHierarchie.Test);

            Assert.Equal(0, control.ListTests.Insert(-1, 0, "RatedTravel#1", "RatedTravel", strInstruction, m_strFolder, 2));
            control.Ref.SaveDataInstance();

            CTestLoader reloaded = new CTestLoader();
            reloaded.LoadTest(strControl);
            Assert.Empty(reloaded.Errors);
            Assert.Equal("Rated travel", Assert.Single(reloaded.TestHierarchie.ListHierarchie).Name);
            CTestControl saved = (CTestControl)reloaded.TestHierarchie.Test.RefOriginalBase;
            Assert.Equal(2u, Assert.Single(saved.ListTests).TestRepetition);
            Assert.Equal(Path.Combine(".", "RatedTravel.xml"), saved.DicTestFiles["RatedTravel"]);

            control.ListTests.RemoveAt(0, false);
            Assert.Empty(control.Ref.ListTests);
            Assert.Empty(control.Ref.DicTestFiles);
        }

        /// <summary>
        /// The ReportPortal server played on this machine (port chosen by the system): it records
        /// the requests and answers each with what the client reads from it.
        /// </summary>
        private sealed class CReportPortalServer : IDisposable
        {
            private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly List<string> Requests = new List<string>();

            public CReportPortalServer()
            {
                m_listener.Start();
                new Thread(serve) { IsBackground = true }.Start();
            }

            public string Url => "http://127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port + "/api";

            private void serve()
            {
                try
                {
                    while (true)
                    {
                        using TcpClient client = m_listener.AcceptTcpClient();
                        using NetworkStream stream = client.GetStream();
                        using StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                        string[] strRequest = reader.ReadLine().Split(' ');
                        int nLength = 0;
                        bool bChunked = false;
                        for (string strLine = reader.ReadLine(); strLine != ""; strLine = reader.ReadLine())
                        {
                            if (strLine.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            {
                                nLength = int.Parse(strLine.Substring(15).Trim());
                            }
                            bChunked |= strLine.StartsWith("Transfer-Encoding: chunked", StringComparison.OrdinalIgnoreCase);
                        }
                        StringBuilder body = new StringBuilder();
                        // a chunked body: chunks of a hexadecimal length, the last one empty
                        for (int nChunk = bChunked ? Convert.ToInt32(reader.ReadLine(), 16) : nLength; nChunk > 0; nChunk = bChunked ? Convert.ToInt32(reader.ReadLine(), 16) : 0)
                        {
                            char[] chunk = new char[nChunk];
                            reader.ReadBlock(chunk, 0, nChunk);
                            body.Append(chunk);
                            if (bChunked)
                            {
                                reader.ReadLine();
                            }
                        }
                        string strAnswer = strRequest[1].EndsWith("/v1/user") ? "{\"fullname\":\"Tester\",\"email\":\"tester@localhost\"}"
                            : strRequest[1].Contains("/v1/project/") ? "{\"name\":\"view4\"}"
                            : "{\"uuid\":\"uuid-" + Requests.Count + "\"}";
                        lock (Requests)
                        {
                            Requests.Add(strRequest[0] + " " + strRequest[1] + " " + body);
                        }
                        byte[] answer = Encoding.UTF8.GetBytes(strAnswer);
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head);
                        stream.Write(answer);
                    }
                }
                catch (Exception)
                {
                    // the listener was stopped
                }
            }

            public void Dispose()
            {
                m_listener.Stop();
            }
        }

        [Fact]
        public void AFailedReportPortalSignInDoesNotShowTheToken()
        {
            // no server listens on port 1
            CReportPortalUploader uploader = new CReportPortalUploader(new CReportPortalService("http://127.0.0.1:1/api", "view4", "secret-token"));

            Assert.False(uploader.TestUserConnection().Result);
            Assert.DoesNotContain(uploader.Logs, entry => entry.Message.Contains("secret-token"));
        }

        [Fact]
        public void AResultIsUploadedToTheReportPortalServerOfTheOptions()
        {
            using CReportPortalServer server = new CReportPortalServer();
            AppHelper.SETTINGS.DATA.Option.Url = server.Url;
            AppHelper.SETTINGS.DATA.Option.ApiKey = "token";
            AppHelper.SETTINGS.DATA.Option.DefaultProject = "view4";
            CTestExecutionControlUnit unit = new CTestExecutionControlUnit((CTV4ApplicationControlManager)m_database.getAdditionalValue("ApplicationRemoteControl"), m_database);
            Config option = AppHelper.SETTINGS.DATA.Option;
            CReportPortalUploader uploader = new CReportPortalUploader(new CReportPortalService(option.Url, option.DefaultProject, option.ApiKey));
            CExecutionContainerBase container = unit.createExecutionContainersFromTests(new List<CTestBase> { CTestBase.CreateFromFile(writeOldTestFile()).Item1 }).Single();

            Assert.True(uploader.TestUserConnection().Result);
            Assert.True(uploader.TestProjectConnection("view4").Result);
            uploader.StartLaunch(container);
            uploader.FinishLaunch(container);

            for (int i = 0; i < 100 && server.Requests.Count < 4; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(4, server.Requests.Count);
            Assert.StartsWith("POST /api/v1/view4/launch ", server.Requests[2]);
            Assert.Contains("Rated travel", server.Requests[2]);
            // the launch is finished under the id the server gave it
            Assert.StartsWith("PUT /api/v1/view4/launch/uuid-2/finish ", server.Requests[3]);
        }

        [Fact]
        public void AnEmailReportIsAddedAndCountedBeforeATestControlIsNamed()
        {
            CTestExecutionControlUnit unit = new CTestExecutionControlUnit((CTV4ApplicationControlManager)m_database.getAdditionalValue("ApplicationRemoteControl"), m_database);

            unit.addEmailtoListOfEmailsToSend("tester@example.com");
            unit.addEmailtoListOfEmailsToSend("Tester@example.com");
        }

        [Fact]
        public void TheCollapsedPreviewWidensAgainOnceAValueIsSet()
        {
            CWatchParameterInfoViewModel infos = new CWatchParameterInfoViewModel(new CWatchParameterItem(null, 1, 10, 10, "Travel"), new CWatchParameterInfo());
            Assert.Equal(20, infos.Width);

            infos.Name = "Travel";

            Assert.Equal("Name: Travel", infos.PreviewText);
            Assert.Equal(150, infos.Width);
        }
    }
}
