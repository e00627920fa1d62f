using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.SSGUIF;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.TrendViewerAddOn;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The trend viewer's logs (*.log files written and read as its tabs do) and its online
    /// recording of the parameters of a trend folder of the shipped TROVIS 3730 module.
    /// </summary>
    public class TrendViewerTests : IDisposable
    {
        private const int SET_POINT = 21;
        private const int OPERATING_MODE = 20;

        /// <summary>
        /// Each test gets a folder of its own, which Dispose removes with its contents.
        /// </summary>
        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "TrendViewerTests_" + Guid.NewGuid().ToString("N"));
        private readonly DateTime m_t0 = new DateTime(2024, 5, 17, 8, 30, 0);

        public TrendViewerTests()
        {
            Directory.CreateDirectory(m_strDirectory);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        private static CLoggingDataCore points(params TGraphPoint[] a_points)
        {
            CLoggingDataCore dataCore = new CLoggingDataCore();
            foreach (TGraphPoint point in a_points)
            {
                dataCore.graphPoints.Add(point);
            }
            return dataCore;
        }

        private static TGraphPoint point(double a_fX, double a_fY, bool a_bVisible = true)
        {
            return new TGraphPoint() { x = a_fX, y = a_fY, isVisible = a_bVisible };
        }

        /// <summary>
        /// The log goes through a real file so that the stored text format, not the objects in
        /// memory, is checked.
        /// </summary>
        private CTrendViewerLogFile saveAndLoad(CTurboDataSet a_ds)
        {
            string strFile = Path.Combine(m_strDirectory, "trend.log");
            a_ds.saveXml(strFile);
            CTurboDataSet read = new CTurboDataSet();
            read.readXml(strFile, false);
            return CTrendViewerLogFile.load(read);
        }

        [Fact]
        public void aTrendLogComesBackFromItsFile()
        {
            CAxeCore yAxeCore = new CAxeCore() { absoluteMin = -5, absoluteRange = 110, currentMin = 10, currentRange = 50 };
            CTrendViewerLogFile log = new CTrendViewerLogFile()
            {
                comment = "t0=08:30:00",
                xAxeCore = new CAxeCore() { absoluteMin = 0, absoluteRange = 12.5, currentMin = 2, currentRange = 8 }
            };
            log.graphs.Add(new CTrendViewerLogGraph()
            {
                name = "Set point",
                unit = "%",
                lineColor = 0xFF2040A0,
                pointColor = 0x80FF0000,
                drawPointStyle = TDrawPointStyles.DRAW_PULSES_WITH_DRAW_POINTS_BINARY,
                dashStyle = DashStyle.DASHDOT,
                fixedYFormatString = "0.0",
                yAxeCore = yAxeCore,
                dataCore = points(point(0, 40.5), point(1.2345, 0, false), point(2.5, 60.25))
            });
            log.graphs.Add(new CTrendViewerLogGraph()
            {
                name = "Operating mode",
                comboValues = new[] { "Manual", "Automatic" },
                yAxeCore = new CAxeCore(new CPureFixedAxeCore(new[] { "Manual", "Automatic" })),
                dataCore = points(point(0, 1), point(2.5, 0))
            });
            CTurboDataSet ds = new CTurboDataSet();
            log.save(ds);

            CTrendViewerLogFile loaded = saveAndLoad(ds);

            Assert.Equal("t0=08:30:00", loaded.comment);
            // The x axis is stored with both its absolute and its current range.
            Assert.Equal(new double[] { 0, 12.5, 2, 8 }, new[] { loaded.xAxeCore.absoluteMin, loaded.xAxeCore.absoluteRange, loaded.xAxeCore.currentMin, loaded.xAxeCore.currentRange });
            CTrendViewerLogGraph setPoint = loaded.graphs[0];
            Assert.Equal(new[] { "Set point", "%" }, new[] { setPoint.name, setPoint.unit });
            // Both colours keep their alpha byte.
            Assert.Equal(new[] { 0xFF2040A0, 0x80FF0000 }, new[] { setPoint.lineColor, setPoint.pointColor });
            Assert.Equal(TDrawPointStyles.DRAW_PULSES_WITH_DRAW_POINTS_BINARY, setPoint.drawPointStyle);
            Assert.Equal(DashStyle.DASHDOT, setPoint.dashStyle);
            Assert.Equal("0.0", setPoint.fixedYFormatString);
            Assert.Equal(new double[] { -5, 110, 10, 50 }, new[] { setPoint.yAxeCore.absoluteMin, setPoint.yAxeCore.absoluteRange, setPoint.yAxeCore.currentMin, setPoint.yAxeCore.currentRange });
            // x is kept in whole milliseconds; a hidden point keeps its place without a value
            Assert.Equal(new[] { point(0, 40.5), point(1.234, 0, false), point(2.5, 60.25) }, setPoint.dataCore.graphPoints);
            CTrendViewerLogGraph operatingMode = loaded.graphs[1];
            // A graph of texts keeps its texts, and its points are indexes into them.
            Assert.Equal(new[] { "Manual", "Automatic" }, operatingMode.comboValues);
            Assert.Equal(new[] { point(0, 1), point(2.5, 0) }, operatingMode.dataCore.graphPoints);
        }

        /// <summary>
        /// A log with the old columns only (as the memory pen's logging writes its files): the
        /// colour from the packed Color column, the style from DrawState, the format from the first
        /// value, no axes.
        /// </summary>
        [Fact]
        public void aLogWithTheOldColumnsOnlyTakesColorStyleAndFormatFromThem()
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_INFO", new[] { "Name", "Value" }, new[] { "COMMENT", "" }));
            ds.addTable(table("_MAIN", new[] { "ID", "Name", "Unit", "Color", "DrawState" },
                new[] { "1", "Travel [ x ]", "mm", "65535", "3" },
                new[] { "2", "Pressure", "bar", "16711680", "0" }));
            // X is given in milliseconds: 500 becomes 0.5. "---" stands for a missing value.
            ds.addTable(table("1", new[] { "X", "Y" }, new[] { "0", "12.50" }, new[] { "500", "---" }));

            CTrendViewerLogFile loaded = saveAndLoad(ds);

            // The old columns carry no axes, so both the x axis and each y axis are null.
            Assert.Null(loaded.xAxeCore);
            CTrendViewerLogGraph travel = loaded.graphs[0];
            // The packed colour has its byte order swapped and full alpha added: 65535 (0x00FFFF)
            // gives 0xFFFFFF00, and 16711680 (0xFF0000) gives 0xFF0000FF.
            Assert.Equal(0xFFFFFF00, travel.lineColor);
            // The old columns have one colour only, so the points take the line colour.
            Assert.Equal(travel.lineColor, travel.pointColor);
            Assert.Equal(TDrawPointStyles.DRAW_PULSES_NO_DRAW_POINTS_BINARY, travel.drawPointStyle);
            // The short name is the trimmed text between the brackets of the name; a name without
            // brackets gives "".
            Assert.Equal("x", travel.shortName);
            // The format copies the decimals of the first value: "12.50" gives "0.00".
            Assert.Equal("0.00", travel.fixedYFormatString);
            Assert.Equal(new[] { point(0, 12.5), point(0.5, 0, false) }, travel.dataCore.graphPoints);
            Assert.Null(travel.yAxeCore);
            CTrendViewerLogGraph pressure = loaded.graphs[1];
            Assert.Equal(0xFF0000FF, pressure.lineColor);
            Assert.Equal(TDrawPointStyles.DRAW_STANDARD, pressure.drawPointStyle);
            Assert.Equal("", pressure.shortName);
            // A graph without a table of its own has no points.
            Assert.Empty(pressure.dataCore.graphPoints);
        }

        [Fact]
        public void aLogThatLacksItsCommentOrPointColumnsIsRefusedNamingWhat()
        {
            CTurboDataSet noComment = new CTurboDataSet();
            noComment.addTable(table("_INFO", new[] { "Name", "Value" }, new[] { "AUTHOR", "me" }));
            CTurboDataSet noX = new CTurboDataSet();
            noX.addTable(table("_INFO", new[] { "Name", "Value" }, new[] { "COMMENT", "" }));
            noX.addTable(table("_MAIN", new[] { "ID", "Name", "Unit", "Color", "DrawState" }, new[] { "7", "Travel", "mm", "0", "1" }));
            noX.addTable(table("7", new[] { "T", "Y" }, new[] { "0", "1" }));

            // The messages name the missing item and its table.
            Assert.Equal("Missing COMMENT in _INFO Table", Assert.Throws<InvalidDataException>(() => CTrendViewerLogFile.load(noComment)).Message);
            Assert.Equal("Missing Column X in '7' Table", Assert.Throws<InvalidDataException>(() => CTrendViewerLogFile.load(noX)).Message);
        }

        private CTV4BaseDatabase openTrovis3730(out CTV4ApplicationControlManager a_manager)
        {
            CTV4BaseDatabase database = new CTV4BaseDatabase("Positioner\\Trovis3730");
            // The database is loaded from the module files copied next to the test assembly.
            database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            a_manager = new CTV4ApplicationControlManager(database, null);
            return database;
        }

        /// <summary>
        /// A trend folder with the parameters, as the trend viewer makes one when parameters are
        /// dropped on a tab.
        /// </summary>
        private static ITV4DirectoryTreeNode trendFolder(CTV4BaseDatabase a_database, CTV4ApplicationControlManager a_manager, params int[] a_anParameterIds)
        {
            // Adding the parameters under a virtual folder is how the sampler gets the nodes it
            // subscribes to.
            ITV4DirectoryTreeNode folder = a_manager.createVirtualDirectory(a_database.currentTreeTable.rootNode, CTrendViewerDirectoryType.singelton);
            foreach (int nId in a_anParameterIds)
            {
                IBaseTreeNode node = a_database.currentTreeTable.nodeList.First(n => n.treeItemType == TTreeItemTypes.cParameter && n.treeItemParameter.id == nId);
                a_manager.addVirtualTreeNode(folder, node, CTrendViewerDirectoryType.singelton, nId == a_anParameterIds.Last());
            }
            return folder;
        }

        private static void read(ITV4Parameter a_parameter, string a_strValue, DateTime a_time, string a_strError = "")
        {
            a_parameter.Value = a_strValue;
            a_parameter.errorMessage = a_strError;
            a_parameter.lastDeviceTime = a_time;
        }

        /// <summary>
        /// Reads of a parameter of the tab become points at their time after the first read, of
        /// the converted value, a failed read a hidden point; the y axis grows over a value beyond
        /// it and its view follows, being at its top.
        /// </summary>
        [Fact]
        public void readsOfATrendParameterArePointsSinceTheFirstReadAndGrowTheAxis()
        {
            CTV4BaseDatabase database = openTrovis3730(out CTV4ApplicationControlManager manager);
            ITV4DirectoryTreeNode folder = trendFolder(database, manager, SET_POINT);
            CLoggingDataCore dataCore = new CLoggingDataCore();
            CAxeCore yAxeCore = new CAxeCore() { absoluteMin = -5, absoluteRange = 110, currentMin = -5, currentRange = 110 };
            List<bool> errors = new List<bool>();
            // setOnlineError is called once per read with whether that read failed.
            CTrendViewerSampler sampler = new CTrendViewerSampler(new CAxeCore()) { setOnlineError = errors.Add };
            sampler.addTarget(SET_POINT, dataCore, yAxeCore);
            sampler.updateSubscriptions(folder.childNodes);
            ITV4Parameter setPoint = (ITV4Parameter)folder.childNodes[0].treeItemParameter;

            // A read before start is not recorded.
            read(setPoint, "30", m_t0.AddSeconds(-1));
            sampler.start();
            // The first read after start sets the start time, so its point lies at x 0.
            read(setPoint, "40.5", m_t0);
            read(setPoint, "120", m_t0.AddSeconds(2.5));
            // A read with an error message becomes a hidden point, whatever value it carries.
            read(setPoint, "50", m_t0.AddSeconds(4), "No answer");

            Assert.Equal(m_t0, sampler.onlineStartTime);
            Assert.Equal(new[] { point(0, 40.5), point(2.5, 120), point(4, 0, false) }, dataCore.graphPoints);
            Assert.Equal(new[] { false, false, true }, errors);
            // 120 lies 15 above the maximum 105: the axis grows by that and 5 % of its range
            Assert.Equal(125.5, yAxeCore.absoluteMax, 9);
            // The view was at the top of the axis (-5 + 110 = 105), so it grows along with it.
            Assert.Equal(125.5, yAxeCore.currentMax, 9);
        }

        /// <summary>
        /// A combo parameter is recorded as the index of its text on the tab's axis of texts, a
        /// text the axis lacks as a hidden point; a read closer to the last point than the sampling
        /// distance is left out.
        /// </summary>
        [Fact]
        public void comboReadsAreTheIndexOfTheirTextAndReadsWithinTheSamplingDistanceAreLeftOut()
        {
            CTV4BaseDatabase database = openTrovis3730(out CTV4ApplicationControlManager manager);
            ITV4DirectoryTreeNode folder = trendFolder(database, manager, OPERATING_MODE);
            ITV4Parameter operatingMode = (ITV4Parameter)folder.childNodes[0].treeItemParameter;
            // The axis texts are the processed texts of the values 1 and 0, in that order, so
            // value 0 has index 1.
            string[] texts = new[] { "1", "0" }.Select(v => { operatingMode.Value = v; return operatingMode.getProcessed(); }).ToArray();
            CLoggingDataCore dataCore = new CLoggingDataCore();
            // The minimum distance between points is 9 seconds.
            CTrendViewerSampler sampler = new CTrendViewerSampler(new CAxeCore()) { minimumSampleDistance = () => 9.0 };
            sampler.addTarget(OPERATING_MODE, dataCore, new CAxeCore(new CPureFixedAxeCore(texts)));
            sampler.updateSubscriptions(folder.childNodes);
            sampler.start();

            read(operatingMode, "0", m_t0);
            // Five seconds after the last point is within the 9 seconds, so this read is left out.
            read(operatingMode, "1", m_t0.AddSeconds(5));
            read(operatingMode, "1", m_t0.AddSeconds(10));
            // "9" has no text on the axis, so it becomes a hidden point.
            read(operatingMode, "9", m_t0.AddSeconds(20));

            Assert.Equal(new[] { point(0, 1), point(10, 0), point(20, 0, false) }, dataCore.graphPoints);
        }

        /// <summary>
        /// With optimization a run of equal values keeps its first and last point only.
        /// </summary>
        [Fact]
        public void theOptimizingLogKeepsTheEndsOfARunOfEqualValues()
        {
            // With precision 0.1, 1.02 counts as equal to 1.
            COptimizingLoggingDataCore dataCore = new COptimizingLoggingDataCore() { precision = 0.1, isOptimizationEnabled = true };
            foreach (TGraphPoint p in new[] { point(0, 1), point(1, 1.02), point(2, 1), point(3, 1), point(4, 2), point(5, 2, false), point(6, 2) })
            {
                dataCore.graphPoints.Add(p);
            }

            // Of the run at x 0 to 3 only its ends stay; the hidden point breaks the run of 2, so
            // all three of those points stay.
            Assert.Equal(new[] { point(0, 1), point(3, 1), point(4, 2), point(5, 2, false), point(6, 2) }, dataCore.graphPoints);
        }
    }
}
