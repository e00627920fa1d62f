/*
 * Shows a pressure data logger trace as four curves (x, w, e and output pressure) over one time
 * axis in a WPF graph tab, with a value table of the same data in a second tab. onCreate builds
 * the controls, creates the axes and graphs, then reads the title, graph names and read IDs from
 * the parameter list. onRead reads the sampling time and up to four compressed blocks through
 * readItem and passes each block to decompressAndAddData, which decodes samples into points on the
 * UI thread. m_fT is the absolute time origin: every stored x value is seconds relative to it, and
 * the file methods add it back or subtract it. m_XCoordinateDictionary maps a time rounded to 0.1
 * s to a point index, so a sample with a known time replaces its point instead of being appended.
 * The four graphs are addressed by position (Children[0..3], m_graphInfos[0..3]), so
 * initAxesAndControls must run before names are assigned or any data is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisCommonSIF;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;

using IXRIRIO.StandardTrovisCommonSIF;

namespace IXRIRIO.Trovis3730_SIF {
  /// <summary>
  /// Everything here addresses the first X axis and the four graphs by index, and all graph changes
  /// go through invokeObject so they run on the thread that owns the WPF controls.
  /// </summary>
  public class CPressureDataLoggerSIF : CBaseSIF {
    /// <summary>
    /// Factor that turns the raw sampling-time tick count into seconds; onCreate overwrites the
    /// default of 0.1 only when the parameter list has a third value after the graph names.
    /// </summary>
    public double samplingTimeConversion {
      get {
        return m_fSamplingTimeConversion;
      }
      set {
        m_fSamplingTimeConversion = value;
      }
    }

    /// <summary>
    /// Read ID of the compressed logger blocks, taken from the parameter list in onCreate.
    /// </summary>
    public string kompDataLoggerSSPID {
      get {
        return m_strKompDataLoggerSSPID;
      }
    }
    /// <summary>
    /// Read ID of the sampling time, read first in onRead because each sample's time offset is
    /// scaled by it.
    /// </summary>
    public string samplingTimeSSPID {
      get {
        return m_strSamplingTimeSSPID;
      }
    }

    /// <summary>
    /// Exports the value table as a "PRESSURE_DATALOGGER" table with dot decimals and one shared X
    /// column, so the content follows whatever the table control currently shows.
    /// </summary>
    public override void exportToDataSet(CTurboDataSet a_dataSet) {
      CTurboDataTable dataTable = new CTurboDataTable("PRESSURE_DATALOGGER");
      m_ctrlValueTableControl.exportToDatasetTable(dataTable, new CExportOptions {
        decimalSeparator = TExportDecimalSeparator.DOT,
        hasInvisiblePoints = false,
        hasMoreThanOneGraph = true,
        hasTimeXAxe = false,
        invisiblePoints = TExportInvisiblePoints.SKIP,
        XColumns = TExportXColumns.ONE_X_COLUMN
      });
      a_dataSet.addTable(dataTable);
    }

    public override object getMinPrintSize() {
      return new Size(0, 0);
    }

    /// <summary>
    /// Matches the progress steps reported by onRead: 0, 1, 2, then 6, 11 and 16 for the three
    /// extra blocks, and 21 at the end.
    /// </summary>
    public override int getReadItemCount() {
      return 21;
    }
    /// <summary>
    /// No values are written to the device; onWrite returns NO_ERROR without action.
    /// </summary>
    public override int getWriteItemCount() {
      return 0;
    }

    /// <summary>
    /// Builds the two-tab view and reads the parameters. The list must hold, in order: the title,
    /// one name per graph (four), the block read ID, the sampling-time read ID and an optional
    /// conversion factor.
    /// </summary>
    protected override object onCreate(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo) {
      m_strLanguage = a_applicationInfo.language;

      // Init Controls
      m_ctrlIGfWPFControl = new CIGfWPF();
      // The language is passed to both controls here; onLanguageChanged updates them later.
      m_ctrlIGfWPFControl.language = m_strLanguage;
      // The X-mark panel is the graph panel; clearXMarkers in reinitialize relies on this type.
      m_ctrlIGfWPFControl.foregroundMainGraphPanel = new CXMarkMainGraphPanel();
      m_ctrlIGfWPFControl.MinWidth = 200;
      m_ctrlIGfWPFControl.MinHeight = 100;

      m_ctrlValueTableControl = new CValueTableControl();
      m_ctrlValueTableControl.setLanguage(m_strLanguage);

      // init control
      m_ctrlIGfWPFControl.toolbar.isXLockVisible = false;

      // The tab strip sits on the left, so each header panel is rotated by -90 degrees to run
      // vertically along it.
      TabControl tabControl = new TabControl();
      tabControl.TabStripPlacement = Dock.Left;
      m_ctrlFrameworkElement = tabControl;
      TabItem tabItem_1 = new TabItem {
        Content = m_ctrlIGfWPFControl,
        Padding = new Thickness(-3)
      };
      StackPanel sp = new StackPanel {
        Orientation = Orientation.Horizontal,
        Margin = new Thickness(0, 20, 0, 20)
      };
      sp.LayoutTransform = new RotateTransform(-90);
      // The icon is looked up in the graph control's resources, so this has to run after that
      // control is created.
      sp.Children.Add(new Image { Source = (ImageSource)m_ctrlIGfWPFControl.FindResource("LineGraphImage"), Width = 20, Margin = new Thickness(5, 0, 5, 0) });
      // The header text block is kept in a field so onLanguageChanged can retranslate it.
      m_ctrlGraphTabHeaderTextBlock = new TextBlock {
        Text = CStaticLanguage.rm.getString("strGraph")
      };
      sp.Children.Add(m_ctrlGraphTabHeaderTextBlock);
      tabItem_1.Header = sp;

      TabItem tabItem_2 = new TabItem {
        Content = m_ctrlValueTableControl,
        Padding = new Thickness(-3)
      };
      sp = new StackPanel {
        Orientation = Orientation.Horizontal,
        Margin = new Thickness(0, 20, 0, 20)
      };
      sp.LayoutTransform = new RotateTransform(-90);
      sp.Children.Add(new Image { Source = (ImageSource)m_ctrlIGfWPFControl.FindResource("ValueTableImage"), Width = 20, Margin = new Thickness(5, 0, 5, 0) });
      m_ctrlValueTableTabHeaderTextBlock = new TextBlock {
        Text = CStaticLanguage.rm.getString("strValueTable")
      };
      sp.Children.Add(m_ctrlValueTableTabHeaderTextBlock);
      tabItem_2.Header = sp;
      // The graph tab is added first and so is selected initially.
      tabControl.Items.Add(tabItem_1);
      tabControl.Items.Add(tabItem_2);

      // init stuff
      initAxesAndControls();

      // The offset runs through the parameter list; initLanguages moves it past the title and one
      // name per graph.
      int nParamOffset = 0;

      // Must come after initAxesAndControls, since the names are assigned by looping over the
      // graphs that call created.
      initLanguages(a_params, ref nParamOffset);

      // read data from parameters list
      m_strKompDataLoggerSSPID = a_params[nParamOffset].Value; ++nParamOffset;
      // The previous line stored the block read ID; this reads the sampling-time ID from the next
      // slot.
      m_strSamplingTimeSSPID = a_params[nParamOffset].Value; ++nParamOffset;

      // is added with trovis4000.3
      if (a_params.Count - 1 >= nParamOffset) {
        // Read only when the list is long enough; for example with 1 title, 4 names and 2 IDs the
        // factor is at index 7, and a list of 7 items keeps 0.1.
        m_fSamplingTimeConversion = a_params[nParamOffset].doubleValue; ++nParamOffset;
      }

      // Fills the value table from the still empty graphs so the second tab shows the current
      // state right away.
      updateValueTable();

      return m_ctrlFrameworkElement;
    }

    /// <summary>
    /// Reads one trace from the device. The sampling time comes first, then the first block; its
    /// last byte tells whether three more blocks follow. Any read error is reported through the
    /// progress callback and returned at once, leaving the points decoded up to that step.
    /// </summary>
    protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate) {
      // show read progress text
      a_ProgressDelegate(0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));

      // delete all data
      clearView();

      // read data
      string[] astrLoggedBlocksData = new string[4];
      // Stays 0 if the read fails, but then the method returns before the value is used.
      double fSamplingTime = 0;

      // first read sampling time
      CReadWriteParameter sspSamplingTime = readItem(m_strSamplingTimeSSPID);

      // The reply is parsed as a decimal tick count; with the default factor, 25 ticks gives 2.5 s
      // between samples.
      if (!sspSamplingTime.error.hasError) {
        int nSamplingTimeTicks = int.Parse(sspSamplingTime.data);
        fSamplingTime = nSamplingTimeTicks * m_fSamplingTimeConversion;
      }
      a_ProgressDelegate(1, sspSamplingTime.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
      if (sspSamplingTime.error.hasError) {
        return sspSamplingTime.error;
      }

      CReadWriteParameter rwParameter;

      // first block
      rwParameter = readItem(m_strKompDataLoggerSSPID);
      astrLoggedBlocksData[0] = rwParameter.data;

      a_ProgressDelegate(2, rwParameter.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
      if (rwParameter.error.hasError) {
        return rwParameter.error;
      }

      // The last two hex digits are the block number byte; for example "...03" gives 3 and makes
      // the loop below read three more blocks.
      int nBlockNr = System.Convert.ToInt32(astrLoggedBlocksData[0].Substring(astrLoggedBlocksData[0].Length - 2), 16);

      // Decodes the first block right away, so its points appear even if a later read fails.
      decompressAndAddData(astrLoggedBlocksData[0], fSamplingTime);

      // more than one block is available (send another ssp request)
      if (nBlockNr > 0) {
        // Reads exactly three more blocks, making four in total, whatever number the first block
        // carried.
        for (int i = 0; i < 3; ++i) {
          rwParameter = readItem(m_strKompDataLoggerSSPID);
          astrLoggedBlocksData[i + 1] = rwParameter.data;

          // A block with a read error is not decoded; the progress call still reports the error
          // before the method returns it.
          if (!rwParameter.error.hasError) {
            decompressAndAddData(astrLoggedBlocksData[i + 1], fSamplingTime);
          }

          a_ProgressDelegate(6 + i * 5, rwParameter.error, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));
          if (rwParameter.error.hasError) {
            return rwParameter.error;
          }
        }

        // decompress and add data
        for (int i = 0; i < 4; ++i) {
          // Every block, including the first, is passed again; samples whose rounded time is
          // already in the dictionary replace their stored point rather than adding a new one.
          decompressAndAddData(astrLoggedBlocksData[i], fSamplingTime);
        }
      }

      a_ProgressDelegate(21, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString("strReadingSIF").Replace("$SIF_NAME$", m_strTitle));

      isModified = true;

      // Fits the X axis to the whole trace: range and view become the last point's time, but never
      // smaller than the axis minimum range. A trace whose last x is 0 (a single sample) leaves
      // the axis as it was.
      MethodInvoker method = () => {
        IList<TGraphPoint> graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0]).dataCore.graphPoints;
        if (graphPoints.Count > 0) {
          double fRangeValue = graphPoints[graphPoints.Count - 1].x;
          if (fRangeValue > 0.00000000001) {
            double fRange = Math.Max(fRangeValue, m_ctrlIGfWPFControl.XAxes[0].minimumRange);
            m_ctrlIGfWPFControl.XAxes[0].absoluteRange = fRange;
            m_ctrlIGfWPFControl.XAxes[0].currentRange = fRange;
            m_ctrlIGfWPFControl.XAxes[0].defaultRange = fRange;
            m_ctrlIGfWPFControl.XAxes[0].currentMin = 0;
          }
        }
      };
      // Axis properties belong to the UI thread, so the lambda is marshalled when called from
      // elsewhere.
      if (invokeObject.isInvokeRequired) {
        invokeObject.invoke(method);
      }
      else {
        method();
      }

      // update only grows the axis when needed and redraws; the value table is refreshed
      // separately.
      update();
      updateValueTable();

      return TParameterErrorInfo.NO_ERROR;
    }

    protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate) {
      return TParameterErrorInfo.NO_ERROR;
    }

    /// <summary>
    /// Prints by building a separate graph control sized to the output rectangle, filling it with
    /// copies of the axes and graphs, laying it out off screen and painting it through a visual
    /// brush. The live control's zoom, toolbar and layout stay untouched.
    /// </summary>
    public override void print(object a_graphics, object a_Rect) {
      DrawingContext graphics = (DrawingContext)a_graphics;
      Rect outputRect = (Rect)a_Rect;

      // A new control is used so the print size and hidden toolbar do not disturb the view on
      // screen.
      CIGfWPF igfWPFAlternativeControl = new CIGfWPF();
      igfWPFAlternativeControl.Width = outputRect.Width;
      igfWPFAlternativeControl.Height = outputRect.Height;

      igfWPFAlternativeControl.toolbar.Visibility = Visibility.Collapsed;

      igfWPFAlternativeControl.titleElement = new TextBlock {
        Text = ((TextBlock)m_ctrlIGfWPFControl.titleElement).Text,
        FontSize = ((TextBlock)m_ctrlIGfWPFControl.titleElement).FontSize,
        Margin = ((TextBlock)m_ctrlIGfWPFControl.titleElement).Margin,
        TextAlignment = ((TextBlock)m_ctrlIGfWPFControl.titleElement).TextAlignment
      };

      // The empty 50-unit border adds height to the copy's legend area.
      igfWPFAlternativeControl.legendAreaStackPanel.Children.Add(new Border() { Height = 50 });

      igfWPFAlternativeControl.comment = getComment();

      // time-axe
      CXAxe alternateTimeAxe = new CXAxe();
      // Scrolling is disabled and scales are not kept small, so the printed axes show the full
      // scale without interaction.
      alternateTimeAxe.keepScalesSmall = false;
      alternateTimeAxe.axeCore = CTPlusAxeCore.createFromIAxeCore(m_ctrlIGfWPFControl.XAxes[0].axeCore);
      alternateTimeAxe.axeScrollMode = TAxeScrollMode.DISABLED;
      igfWPFAlternativeControl.XAxes.Add(alternateTimeAxe);

      // Y axes are copied in the same order, so an index into the live YAxes list is also valid in
      // the copy.
      foreach (CYAxe yAxe in m_ctrlIGfWPFControl.YAxes) {
        CYAxe alternateYAxe = new CYAxe();
        alternateYAxe.axeCore = CAxeCore.createFromIAxeCore(yAxe.axeCore);
        alternateYAxe.axeScrollMode = TAxeScrollMode.DISABLED;
        alternateYAxe.yAxePlacement = yAxe.yAxePlacement;
        alternateYAxe.keepScalesSmall = false;

        igfWPFAlternativeControl.YAxes.Add(alternateYAxe);
      }

      // Needs the three Y axes first, because the grid binds to YAxes[2].
      createGrid(igfWPFAlternativeControl);

      // Each copy shares the live graph's data core, so the print shows the same points without
      // copying them.
      foreach (CPointLineGraph pointLineGraph in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children) {
        CPointLineGraph alternatePointLineGraph = new CPointLineGraph();
        alternatePointLineGraph.legendItemType = typeof(CPointLineGraphSimpleLegendItem);
        alternatePointLineGraph.foreground = pointLineGraph.foreground;
        alternatePointLineGraph.drawPointColor = pointLineGraph.drawPointColor;
        alternatePointLineGraph.drawPointStyle = pointLineGraph.drawPointStyle;
        alternatePointLineGraph.dashStyle = pointLineGraph.dashStyle;
        alternatePointLineGraph.graphName = pointLineGraph.graphName;
        alternatePointLineGraph.graphShortName = pointLineGraph.graphShortName;
        alternatePointLineGraph.dataCore = pointLineGraph.dataCore;

        alternatePointLineGraph.xAxeCore = alternateTimeAxe.axeCore;
        // getYAxeIndex finds the live graph's Y axis by position; the copy uses the axis at the
        // same position. A graph whose axis is not found would get -1 here.
        alternatePointLineGraph.yAxeCore = igfWPFAlternativeControl.YAxes[getYAxeIndex(pointLineGraph)].axeCore;

        igfWPFAlternativeControl.foregroundMainGraphPanel.Children.Add(alternatePointLineGraph);
      }

      // Measure, arrange and update the layout by hand, since the control is never placed in a
      // window and would otherwise have no size to render.
      igfWPFAlternativeControl.Measure(outputRect.Size);
      igfWPFAlternativeControl.Arrange(new Rect(outputRect.Size));
      igfWPFAlternativeControl.InvalidateVisual();
      igfWPFAlternativeControl.UpdateLayout();

      // No stretching, aligned top left, and an absolute viewbox the size of the output, so the
      // control is drawn at 1:1 scale into the rectangle.
      VisualBrush physicalPageVisualBrush = new VisualBrush(igfWPFAlternativeControl) {
        Stretch = Stretch.None,
        AlignmentX = AlignmentX.Left,
        AlignmentY = AlignmentY.Top
      };

      physicalPageVisualBrush.ViewboxUnits = BrushMappingMode.Absolute;
      physicalPageVisualBrush.Viewbox = new Rect(outputRect.Size);

      graphics.DrawRectangle((Brush)physicalPageVisualBrush, (Pen)null, outputRect);
    }

    /// <summary>
    /// Loads a trace saved by writeToFile. Times in the file are absolute; the first row's time
    /// becomes the origin m_fT and every row is stored relative to it. A file without the table
    /// leaves an empty view.
    /// </summary>
    public override void readFromFile(CTroFile a_file) {
      clearView();
      m_fT = 0;

      // The table name must match the one writeToFile creates.
      CTurboDataTable tblPressureDatalogger = a_file.dataSet.getTable("PressureDatalogger");
      if (tblPressureDatalogger != null) {
        int nColIndexTime = tblPressureDatalogger.indexOfColumn("t");
        int nColIndexX = tblPressureDatalogger.indexOfColumn("x");
        int nColIndexW = tblPressureDatalogger.indexOfColumn("w");
        int nColIndexE = tblPressureDatalogger.indexOfColumn("e");
        int nColIndexPOut = tblPressureDatalogger.indexOfColumn("p");

        // Every row adds one point to each of the four graphs, so they keep the same length that
        // writeToFile expects.
        for (int nRowIndex = 0; nRowIndex < tblPressureDatalogger.getRowCount(); nRowIndex++) {
          // Commas are turned into dots before parsing with the invariant culture, so files using
          // either decimal mark are read.
          double fTime = double.Parse(tblPressureDatalogger.getItem(nColIndexTime, nRowIndex).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
          // With a first time of 1234.5 s, rows at 1234.5 and 1236.5 are stored at x = 0 and x =
          // 2.
          if (nRowIndex == 0) {
            m_fT = fTime;
          }
          fTime -= m_fT;
          double fXValue = double.Parse(tblPressureDatalogger.getItem(nColIndexX, nRowIndex).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
          double fWValue = double.Parse(tblPressureDatalogger.getItem(nColIndexW, nRowIndex).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
          double fEValue = double.Parse(tblPressureDatalogger.getItem(nColIndexE, nRowIndex).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
          double fPOutValue = double.Parse(tblPressureDatalogger.getItem(nColIndexPOut, nRowIndex).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);

          m_graphInfos[0].lineGraph.dataCore.graphPoints.Add(new TGraphPoint { x = fTime, y = fXValue, isVisible = true });
          m_graphInfos[1].lineGraph.dataCore.graphPoints.Add(new TGraphPoint { x = fTime, y = fWValue, isVisible = true });
          m_graphInfos[2].lineGraph.dataCore.graphPoints.Add(new TGraphPoint { x = fTime, y = fEValue, isVisible = true });
          m_graphInfos[3].lineGraph.dataCore.graphPoints.Add(new TGraphPoint { x = fTime, y = fPOutValue, isVisible = true });

          // Key is the relative time in tenths of a second, for example 2.04 s gives 20; a second
          // row whose time rounds to the same key would throw on Add.
          m_XCoordinateDictionary.Add((uint)Math.Round(fTime * 10), m_graphInfos[0].lineGraph.dataCore.graphPoints.Count);
        }
      }

      initComment();
      isModified = false;

      // Widens the absolute X range to the last point's time, with at least 20 s; update then
      // adjusts the view.
      if (m_graphInfos[0].lineGraph.dataCore.graphPoints.Count > 0) {
        CXAxe xAxe = m_ctrlIGfWPFControl.XAxes[0];
        double fRange = 20;
        TGraphPoint lastPoint = m_graphInfos[0].lineGraph.dataCore.graphPoints[m_graphInfos[0].lineGraph.dataCore.graphPoints.Count - 1];
        xAxe.absoluteRange = Math.Max(fRange, lastPoint.x);
      }

      update();
      updateValueTable();
    }

    /// <summary>
    /// Returns to the empty starting state: default axis ranges, no points, graph defaults
    /// reapplied, no time index and no markers. m_fT and the comment are left unchanged.
    /// </summary>
    public override void reinitialize() {
      setXAxeToDefault();

      foreach (CYAxe yAxe in m_ctrlIGfWPFControl.YAxes) {
        yAxe.currentMin = yAxe.defaultMin;
        yAxe.currentRange = yAxe.defaultRange;
      }

      foreach (CWPFGraphInfo graphInfo in m_graphInfos) {
        graphInfo.lineGraph.dataCore.graphPoints.Clear();
        graphInfo.applyDefaults();
      }
      m_XCoordinateDictionary.Clear();
      m_ctrlIGfWPFControl.foregroundMainGraphPanel.clearXMarkers();

      update();
      updateValueTable();
      isModified = false;
    }

    /// <summary>
    /// The shared language resource is switched first, so the texts read below are already in the
    /// new language.
    /// </summary>
    protected override void onLanguageChanged(string a_language) {
      CStaticLanguage.rm.setLanguage(a_language);
      if (m_ctrlIGfWPFControl != null) {
        m_ctrlIGfWPFControl.language = a_language;

        // something has changed update view
        WM_UpdateEvent(EventArgs.Empty, this);

        if (m_ctrlGraphTabHeaderTextBlock != null) {
          m_ctrlGraphTabHeaderTextBlock.Text = CStaticLanguage.rm.getString("strGraph");
        }
        if (m_ctrlValueTableTabHeaderTextBlock != null) {
          m_ctrlValueTableTabHeaderTextBlock.Text = CStaticLanguage.rm.getString("strValueTable");
        }
        if (m_ctrlValueTableControl != null) {
          m_ctrlValueTableControl.setLanguage(a_language);
        }
      }
    }

    /// <summary>
    /// Re-reads only the title and graph names; the remaining parameters keep the values read in
    /// onCreate.
    /// </summary>
    protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo) {
      int nParamOffset = 0;

      initLanguages(a_params, ref nParamOffset);
    }

    protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo) {
    }

    /// <summary>
    /// Runs one online thread while online mode is active and this view is visible. The view is
    /// cleared just before a thread starts; when the view is hidden or goes offline, the thread is
    /// stopped and awaited before the reference is dropped, so a later call can start a fresh one.
    /// </summary>
    public override void verifyOnlineMode() {
      bool visibleOnline =
        isOnlineModeActive &&
        isVisible;

      if (visibleOnline) {
        // check if view needs to be cleared
        if (m_OnlineThread == null) {
          clearView();
          m_OnlineThread = new CPressureOnlineThread(clientConnection, this);
          m_OnlineThread.startThread();
          isModified = true;
        }
      }
      else if (m_OnlineThread != null) {
        m_OnlineThread.stopThread();
        m_OnlineThread.waitForTerminate(true);
        m_OnlineThread = null;
      }
    }

    /// <summary>
    /// Writes one row per point of the first graph, using the same index into the other three
    /// graphs, so all four must have at least as many points. With no points no table is added,
    /// which readFromFile accepts.
    /// </summary>
    public override void writeToFile(CTroFile a_file) {
      CTurboDataTable tblPressureDatalogger = null;
      // The table is created lazily inside the loop, so an empty trace adds nothing to the file.
      for (int nRowIndex = 0; nRowIndex < m_graphInfos[0].lineGraph.dataCore.graphPoints.Count; nRowIndex++) {
        if (tblPressureDatalogger == null) {
          tblPressureDatalogger = new CTurboDataTable("PressureDatalogger");

          tblPressureDatalogger.addColumn("t");
          tblPressureDatalogger.addColumn("x");
          tblPressureDatalogger.addColumn("w");
          tblPressureDatalogger.addColumn("e");
          tblPressureDatalogger.addColumn("p");

          a_file.dataSet.addTable(tblPressureDatalogger);
        }

        // Time goes back to absolute by adding m_fT (two decimals); x, w and e use two decimals
        // and output pressure uses three, matching its 0.001 bar resolution.
        tblPressureDatalogger.addRow(new string[] {
          (m_graphInfos[0].lineGraph.dataCore.graphPoints[nRowIndex].x + m_fT).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
          m_graphInfos[0].lineGraph.dataCore.graphPoints[nRowIndex].y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
          m_graphInfos[1].lineGraph.dataCore.graphPoints[nRowIndex].y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
          m_graphInfos[2].lineGraph.dataCore.graphPoints[nRowIndex].y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
          m_graphInfos[3].lineGraph.dataCore.graphPoints[nRowIndex].y.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture)
        });
      }
      isModified = false;
    }

    /// <summary>
    /// Decodes one hex-encoded logger block into points on all four graphs. Layout: bytes 0..3 are
    /// a little-endian system time in 0.1 s, then records of a 4-byte packed value and a 2-byte
    /// output pressure, each record after the first preceded by a sample-offset byte, and the last
    /// byte is the block number. Handles new traces, time wrap, repeated samples, out-of-order
    /// samples, gaps and the point limit.
    /// </summary>
    public void decompressAndAddData(string a_strData, double a_fSamplingTime) {
      // All work runs inside this lambda so the graph data and axes are only touched on the UI
      // thread.
      MethodInvoker method = () => {
        IList<TGraphPoint> graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0]).dataCore.graphPoints;

        isModified = true;

        // Two hex characters per byte; for example "1A0F" gives the bytes 0x1A and 0x0F.
        byte[] pBuffer = new byte[a_strData.Length / 2];
        for (int i = 0; i < pBuffer.Length; ++i) {
          pBuffer[i] = System.Convert.ToByte(a_strData.Substring(i * 2, 2), 16);
        }

        // The block number is the last byte; the record loop stops before it.
        int nBlockNr = pBuffer[pBuffer.Length - 1];

        // check if this is a new trace
        if (nBlockNr == 0 && m_nLastBlockNr > 0) {
          // Block 0 after a higher block means the device started a new recording, so the old
          // curves are dropped.
          clearView();
        }

        m_nLastBlockNr = nBlockNr;

        // Assembled from bytes 3 down to 0, so byte 0 is the least significant: bytes 10 27 00 00
        // give 0x2710 = 10000, which is 1000.0 s.
        uint nSystemTime = pBuffer[3];
        nSystemTime = (nSystemTime << 8) + pBuffer[2];
        nSystemTime = (nSystemTime << 8) + pBuffer[1];
        nSystemTime = (nSystemTime << 8) + pBuffer[0];

        double fTime = nSystemTime * 0.1;

        // A zero m_fT means no origin is set yet, for example after clearView, so this block's
        // time becomes the origin.
        if (m_fT == 0) {
          m_fT = fTime;
          initComment();
        }
        else if (fTime < m_fT) {
          // system time has wrapped around
          // add the old system time to all points and init new system time
          double fDelta = m_fT - fTime;
          // Example: old origin 500 s, new block at 100 s gives fDelta 400, and a point stored at
          // x = 5 moves to x = 405 so it keeps its absolute time.
          m_fT = fTime;
          initComment();

          // All four graphs are shifted, then the time index is rebuilt from the first graph
          // because every key has changed.
          foreach (CPointLineGraph pointLineGraph in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children) {
            for (int i = 0; i < pointLineGraph.dataCore.graphPoints.Count; ++i) {
              pointLineGraph.dataCore.graphPoints[i] = new TGraphPoint{
                x = pointLineGraph.dataCore.graphPoints[i].x + fDelta,
                y = pointLineGraph.dataCore.graphPoints[i].y,
                isVisible = pointLineGraph.dataCore.graphPoints[i].isVisible
              };
            }
          }
          reinitXCoordinateDictionary();
        }

        // minus first block number and system time and last block number
        for (int i = 4; i < pBuffer.Length - 1; ) {
          // sum byte is added to the next block
          byte nOffsetSum = 0;
          // The first record starts straight after the 4 time bytes; from the second record on,
          // one offset byte comes before the value.
          if (i > 4) {
            nOffsetSum = pBuffer[i];
            ++i;
          }

          // reached end
          // ignore the last one which is a checksum
          if (nBlockNr == 0 && i == 172) {
            // In block 0 records follow the offset bytes at 11, 18, 25 and so on, and 172 = 11 + 7
            // * 23 is reached after 24 samples. Other block numbers run until only the last byte
            // is left.
            break;
          }

          // Time of the sample relative to the origin: with block time 1000 s, offset byte 3,
          // sampling time 2 s and m_fT 990 s this gives 1000 + 6 - 990 = 16 s.
          double fXValue = fTime + nOffsetSum * a_fSamplingTime - m_fT;

          // Little-endian like the system time: bytes i..i+3 give the value with byte i lowest.
          uint nValue = pBuffer[i + 3];
          nValue = (nValue << 8) + pBuffer[i + 2];
          nValue = (nValue << 8) + pBuffer[i + 1];
          nValue = (nValue << 8) + pBuffer[i];
          i += 4;

          // The low byte packs three extension digits in mixed radix: value / 50 for x, then the
          // remainder split into tens for w and units for e. For 123 that is 2, 2 and 3.
          uint rest5 = (nValue & 0x000000FF) / 50;
          uint rest50 = (nValue & 0x000000FF) % 50;
          uint rest10 = rest50 / 10;
          uint rest0 = rest50 % 10;

          // The three upper bytes are the low 8 bits of x, w and e in that order from the top.
          uint nXVal = (nValue & 0xFF000000) >> 24;
          uint nWVal = (nValue & 0x00FF0000) >> 16;
          uint nEVal = (nValue & 0x0000FF00) >> 8;

          // Each channel is extension * 256 + byte, in tenths, minus an offset. With extension 2
          // and byte 16, x is 528 / 10 - 7.5 = 45.3; e with extension 3 and byte 128 is 89.6 -
          // 127.5 = -37.9.
          double fXValue1 = (rest5 * 256 + nXVal) / 10.0 - 7.5;
          double fWValue1 = (rest10 * 256 + nWVal) / 10.0 - 7.5;
          double fEValue1 = (rest0 * 256 + nEVal) / 10.0 - 127.5;

          // Output pressure is a 16-bit little-endian value in 0.001 bar: bytes E8 03 give 1000,
          // shown as 1.000.
          int nPOut = pBuffer[i + 1];
          nPOut = (nPOut << 8) + pBuffer[i];
          i += 2;

          // The same 0.1 s key as elsewhere: 16.04 s gives 160.
          uint nMapKey = (uint)Math.Round(fXValue * 10);
          // A sample at an already stored time replaces that point on all four graphs and adds
          // nothing, so reading the same block again does not create duplicates.
          if (m_XCoordinateDictionary.ContainsKey(nMapKey)) {
            int nPos = m_XCoordinateDictionary[nMapKey];

            graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0]).dataCore.graphPoints;
            graphPoints[nPos] = new TGraphPoint{ x = fXValue, y = fXValue1, isVisible = true };
            graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[1]).dataCore.graphPoints;
            graphPoints[nPos] = new TGraphPoint{ x = fXValue, y = fWValue1, isVisible = true };
            graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[2]).dataCore.graphPoints;
            graphPoints[nPos] = new TGraphPoint{ x = fXValue, y = fEValue1, isVisible = true };
            graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[3]).dataCore.graphPoints;
            graphPoints[nPos] = new TGraphPoint{ x = fXValue, y = (nPOut / 1000.0), isVisible = true };

            continue;
          }

          // Beyond the point limit the oldest points are dropped and the time base moves; the
          // sample's time is shifted with it, so its key must be recomputed.
          if (graphPoints.Count > MAX_POINTS) {
            removePoints(ref fXValue);
            nMapKey = (uint)Math.Round(fXValue * 10);
          }

          // When graphs already hold points, a sample older than the last one is handled before it
          // is appended.
          if (graphPoints.Count > 0) {
            // A sample earlier than the last stored time means older data arrived again;
            // everything after the matching position is dropped so times stay ascending.
            if (nMapKey < (uint)Math.Round(graphPoints[graphPoints.Count - 1].x * 10)) {
              // sample with a lower time-stamp found search for point
              int nPos;
              // Walks back to the last point whose key is not larger than the new key; keys 10,
              // 20, 30 with a new 15 stop at index 0.
              for (nPos = graphPoints.Count - 1; nPos >= 0; nPos--) {
                if (nMapKey >= (uint)Math.Round(graphPoints[nPos].x * 10)) {
                  break;
                }
              }

              // Moves to the first point to remove, so in the example index 1 onward is cut and
              // the new sample is appended at index 1.
              nPos++;

              // All four graphs are cut at the same position to keep their indexes aligned.
              removePointsAtEnd((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0], nPos);
              removePointsAtEnd((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[1], nPos);
              removePointsAtEnd((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[2], nPos);
              removePointsAtEnd((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[3], nPos);

              // Removing points makes the stored indexes of removed keys invalid, so the index is
              // rebuilt from what remains.
              reinitXCoordinateDictionary();
            }
          }

          // A jump larger than four sampling periods plus 10 s starts a new trace: with 2 s
          // sampling, a sample 18.1 s after the last point clears the view.
          if (graphPoints.Count > 0 && fXValue - graphPoints[graphPoints.Count - 1].x > 4 * a_fSamplingTime + 10) {
            clearView();

            // The new origin is this sample's absolute time, so it is stored at x = 0 with key 0.
            m_fT = fTime + nOffsetSum * a_fSamplingTime;
            initComment();

            // reset x values if this is not the first block
            fXValue = 0;
            nMapKey = 0;
          }

          // The index stored is the position the point is about to take, which is the same in all
          // four graphs.
          m_XCoordinateDictionary.Add(nMapKey, graphPoints.Count);

          graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0]).dataCore.graphPoints;
          graphPoints.Add(new TGraphPoint { x = fXValue, y = fXValue1, isVisible = true });
          graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[1]).dataCore.graphPoints;
          graphPoints.Add(new TGraphPoint { x = fXValue, y = fWValue1, isVisible = true });
          graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[2]).dataCore.graphPoints;
          graphPoints.Add(new TGraphPoint { x = fXValue, y = fEValue1, isVisible = true });
          graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[3]).dataCore.graphPoints;
          graphPoints.Add(new TGraphPoint { x = fXValue, y = (nPOut / 1000.0), isVisible = true });
        }

        update();
      };

      // Called from onRead and possibly from other threads; marshalling runs the decode on the UI
      // thread.
      if (invokeObject.isInvokeRequired) {
        invokeObject.invoke(method);
      }
      else {
        method();
      }
    }

    /// <summary>
    /// Drops the oldest MAX_POINTS_REMOVE points from every graph and moves the origin forward by
    /// the time of the first kept point, so the remaining data starts at x = 0 again. The caller's
    /// pending sample time is shifted by the same amount through the ref parameter.
    /// </summary>
    private void removePoints(ref double a_fTime) {
      double fTimeDelta;
      // The point at index 10000 becomes the first one after removal; its x is the shift. If it
      // sits at 20000 s, m_fT grows by 20000 and every later x drops by 20000.
      TGraphPoint graphPoint = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0]).dataCore.graphPoints[MAX_POINTS_REMOVE];
      fTimeDelta = graphPoint.x;
      m_fT += fTimeDelta;

      a_fTime -= fTimeDelta;

      initComment();

      // The cast to List is required for RemoveRange, so each data core's point list must be a
      // List.
      foreach (CPointLineGraph pointLineGraph in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children) {
        ((List<TGraphPoint>)pointLineGraph.dataCore.graphPoints).RemoveRange(0, MAX_POINTS_REMOVE);
        // Every point is rebuilt with the shifted time and marked visible.
        for (int i = 0; i < pointLineGraph.dataCore.graphPoints.Count; ++i) {
          TGraphPoint graphPointP = pointLineGraph.dataCore.graphPoints[i];
          pointLineGraph.dataCore.graphPoints[i] = new TGraphPoint {
            x = graphPointP.x - fTimeDelta,
            y = graphPointP.y,
            isVisible = true
          };
        }
      }

      reinitXCoordinateDictionary();
    }

    /// <summary>
    /// Keeps the first a_nPos points and removes the rest; a_nPos equal to the count removes
    /// nothing.
    /// </summary>
    private void removePointsAtEnd(CPointLineGraph a_PointLineGraph, int a_nPos) {
      ((List<TGraphPoint>)a_PointLineGraph.dataCore.graphPoints).RemoveRange(a_nPos, a_PointLineGraph.dataCore.graphPoints.Count - a_nPos);
    }

    /// <summary>
    /// Rebuilds the time-to-index map from the first graph alone, which is valid as long as all
    /// four graphs hold points at the same times. Two points whose times round to the same tenth
    /// would make Add throw.
    /// </summary>
    protected void reinitXCoordinateDictionary() {
      m_XCoordinateDictionary.Clear();
      int i = 0;
      foreach (TGraphPoint graphPoint in ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0]).dataCore.graphPoints) {
        m_XCoordinateDictionary.Add((uint)Math.Round(graphPoint.x * 10), i);
        ++i;
      }
    }
    /// <summary>
    /// Puts the origin text on the graph control; it re-enters itself through the invoker when
    /// called off the UI thread.
    /// </summary>
    protected void initComment() {
      if (invokeObject.isInvokeRequired) {
        invokeObject.invoke(new MethodInvoker(initComment));
      }
      else {
        m_ctrlIGfWPFControl.comment = getComment();
      }
    }
    /// <summary>
    /// Formats the origin m_fT as a span of whole seconds.
    /// </summary>
    private string getComment() {
      // The fraction is cut off: 93784.7 s becomes 93784 s and is shown as "1.02:03:04".
      long nTicks = (long)m_fT;
      TimeSpan timeSpanTime = new TimeSpan(nTicks * TimeSpan.TicksPerSecond);
      return ("t= " + timeSpanTime.ToString() + " [d.h:min:sec]");
    }

    /// <summary>
    /// Empties all graphs and the time index, resets the X view to 0..20 s and clears the origin,
    /// so the next decoded block sets a new one.
    /// </summary>
    protected void clearView() {
      if (invokeObject.isInvokeRequired) {
        invokeObject.invoke(new MethodInvoker(clearView));
      }
      else {
        m_XCoordinateDictionary.Clear();
        foreach (CPointLineGraph graphPointLine in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children) {
          graphPointLine.dataCore.graphPoints.Clear();
          graphPointLine.dataCore.dataUpdated();
        }

        // Only the visible range and start are reset; the absolute range stays as it was.
        m_ctrlIGfWPFControl.XAxes[0].currentRange = 20;
        m_ctrlIGfWPFControl.XAxes[0].currentMin = 0;

        m_fT = 0;
        initComment();
      }
    }

    /// <summary>
    /// Creates the time axis, the three Y axes, the grid and the four graphs, and sets up
    /// m_graphInfos. Must run once before initLanguages and before any data is decoded, since all
    /// later code reaches the axes and graphs by position.
    /// </summary>
    protected void initAxesAndControls() {
      // create time axe
      CXAxe timeAxe = new CXAxe {
        axeCore = new CTPlusAxeCore(),
        axeName = "t",
        axeUnit = "s",
        axeScrollMode = TAxeScrollMode.EXTENDABLE
      };
      // Added before setXAxeToDefault, which addresses XAxes[0].
      m_ctrlIGfWPFControl.XAxes.Add(timeAxe);
      setXAxeToDefault();

      // create y-axes
      CYAxe[] yAxes = new CYAxe[] {
        new CYAxe{
          // First Y axis carries e, the second output pressure on the right, the third x and w;
          // createGrid and the graphs depend on this order.
          absoluteMin = -120,
          absoluteRange = 240,
          currentMin = -10,
          currentRange = 20,
          defaultMin = -10,
          defaultRange = 20,
          minimumRange = 0.1,
          axeName = "e",
          axeUnit = "%"
        },
        new CYAxe{
          absoluteMin = 0,
          absoluteRange = 8,
          currentMin = 0,
          currentRange = 8,
          defaultMin = 0,
          defaultRange = 8,
          minimumRange = 0.01,
          axeName = "p out",
          axeUnit = "bar",
          yAxePlacement = TYAxePlacement.Right
        },
        new CYAxe{
          absoluteMin = -120,
          absoluteRange = 240,
          currentMin = -10,
          currentRange = 120,
          defaultMin = -10,
          defaultRange = 120,
          minimumRange = 1,
          axeName = "x,w",
          axeUnit = "%"
        }
      };
      // Resets the origin and comment; the same reset is repeated at the end of this method.
      m_fT = 0;
      initComment();

      // Order in YAxes decides the indexes used by createGrid, getYAxeIndex and print.
      m_ctrlIGfWPFControl.YAxes.Add(yAxes[0]);
      m_ctrlIGfWPFControl.YAxes.Add(yAxes[1]);
      m_ctrlIGfWPFControl.YAxes.Add(yAxes[2]);

      // create background grid
      createGrid(m_ctrlIGfWPFControl);

      // Graph order x, w, e, P_out fixes the Children and m_graphInfos indexes used by decoding,
      // file I/O and the value table.
      CPointLineGraph[] pointLineGraphArray = new CPointLineGraph[4];

      // create graph X
      pointLineGraphArray[0] = new CPointLineGraph {
        fixedXFormatString = "0.0",
        fixedYFormatString = "0.0",
        graphShortName = "x",
        foreground = Brushes.Blue,

        xAxeCore = timeAxe.axeCore,
        yAxeCore = yAxes[2].axeCore,

        dataCore = new CLoggingDataCore()
      };
      // create graph W
      pointLineGraphArray[1] = new CPointLineGraph {
      fixedXFormatString = "0.0",
        fixedYFormatString = "0.0",
        graphShortName = "w",
        foreground = Brushes.Red,

        xAxeCore = timeAxe.axeCore,
        yAxeCore = yAxes[2].axeCore,

        dataCore = new CLoggingDataCore()
      };
      // graph E
      pointLineGraphArray[2] = new CPointLineGraph {
      fixedXFormatString = "0.0",
        fixedYFormatString = "0.0",
        graphShortName = "e",
        foreground = Brushes.Green,

        xAxeCore = timeAxe.axeCore,
        yAxeCore = yAxes[0].axeCore,

        dataCore = new CLoggingDataCore()
      };
      // graph P_out
      Brush pOutBrush = new SolidColorBrush(Color.FromRgb(223, 179, 0));
      // Freezing the brush makes it read-only, so it can be shared with the print copy and used on
      // other threads.
      pOutBrush.Freeze();
      pointLineGraphArray[3] = new CPointLineGraph {
      fixedXFormatString = "0.0",
        fixedYFormatString = "0.000",
        graphShortName = "P_out",
        foreground = pOutBrush,

        xAxeCore = timeAxe.axeCore,
        yAxeCore = yAxes[1].axeCore,

        dataCore = new CLoggingDataCore()
      };

      // Each info wraps one graph; readFromFile, writeToFile and reinitialize reach the points
      // through these.
      m_graphInfos[0] = new CWPFGraphInfo(pointLineGraphArray[0], null, null, 0, 0, null, null);
      m_graphInfos[1] = new CWPFGraphInfo(pointLineGraphArray[1], null, null, 0, 0, null, null);
      m_graphInfos[2] = new CWPFGraphInfo(pointLineGraphArray[2], null, null, 0, 0, null, null);
      m_graphInfos[3] = new CWPFGraphInfo(pointLineGraphArray[3], null, null, 0, 0, null, null);

      // Adding the graphs to the panel in array order gives Children the same indexes.
      foreach (CPointLineGraph graph in pointLineGraphArray) {
        m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(graph);
      }

      m_XCoordinateDictionary.Clear();

      m_fT = 0;
      initComment();
    }

    /// <summary>
    /// Adds a light grey background grid bound to the time axis and the third Y axis, so the target
    /// control needs at least three Y axes.
    /// </summary>
    private void createGrid(CIGfWPF a_ctrlIGfWPFControl) {
      CGrid Grid1 = new CGrid {
        xAxeCore = a_ctrlIGfWPFControl.XAxes[0].axeCore,
        yAxeCore = a_ctrlIGfWPFControl.YAxes[2].axeCore,
        foreground = Brushes.LightGray
      };
      a_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Add(Grid1);
    }

    /// <summary>
    /// Default time view: 0 to 20 s, with zoom limited to no less than 2.5 s.
    /// </summary>
    private void setXAxeToDefault() {
      m_ctrlIGfWPFControl.XAxes[0].absoluteMin = 0;
      m_ctrlIGfWPFControl.XAxes[0].absoluteRange = 20;
      m_ctrlIGfWPFControl.XAxes[0].currentMin = 0;
      m_ctrlIGfWPFControl.XAxes[0].currentRange = 20;
      m_ctrlIGfWPFControl.XAxes[0].defaultMin = 0;
      m_ctrlIGfWPFControl.XAxes[0].defaultRange = 20;
      m_ctrlIGfWPFControl.XAxes[0].minimumRange = 2.5;
    }

    /// <summary>
    /// Reads the title and then one name per graph, moving a_nOffset past what it read. The list
    /// needs 1 plus the graph count entries from the offset on; a "¶" in a name becomes a space.
    /// </summary>
    protected void initLanguages(IList<ITreeItem> a_dataList, ref int a_nOffset) {
      m_strTitle = a_dataList[a_nOffset].Value; ++a_nOffset;
      m_ctrlIGfWPFControl.titleElement = new TextBlock {
        Text = m_strTitle,
        FontSize = 14,
        Margin = new Thickness(5),
        TextAlignment = TextAlignment.Center
      };

      // Requires the graphs to exist already; before initAxesAndControls the loop would read no
      // names and leave the offset after the title.
      foreach (CGraph graph in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children) {
        graph.graphName = a_dataList[a_nOffset].Value.Replace("¶", " "); ++a_nOffset;
      }
    }

    /// <summary>
    /// Passes the four graphs to the value table in panel order so it rebuilds its rows from their
    /// points.
    /// </summary>
    protected void updateValueTable() {
      if (invokeObject.isInvokeRequired) {
        invokeObject.invoke(new MethodInvoker(updateValueTable));
      }
      else {
        CPointLineGraph[] pointLineGraphArray = new CPointLineGraph[] {
          (CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0],
          (CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[1],
          (CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[2],
          (CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[3]
        };

        m_ctrlValueTableControl.refreshRows(pointLineGraphArray);
      }
    }

    /// <summary>
    /// Redraws all graphs after data changes and grows the time axis when the newest point lies
    /// past the visible end.
    /// </summary>
    protected void update() {
      if (invokeObject.isInvokeRequired) {
        invokeObject.invoke(new MethodInvoker(update));
      }
      else {
        IList<TGraphPoint> graphPoints = ((CPointLineGraph)m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0]).dataCore.graphPoints;

        // make smooth transition for x axe
        if (graphPoints.Count > 0) {
          // Only the first graph is checked, since all four share the same times.
          double fXRangeValue = graphPoints[graphPoints.Count - 1].x;
          if (fXRangeValue > m_ctrlIGfWPFControl.XAxes[0].axeCore.currentMax) {
            CAxeCore axeCore = m_ctrlIGfWPFControl.XAxes[0].axeCore;

            // True when the view ends within 1% of the absolute end, meaning the view follows the
            // newest data.
            bool bAbsoluteMaxEqualsCurrentMax = (axeCore.absoluteMax - axeCore.currentMax < axeCore.absoluteRange / 100);
            if (fXRangeValue > axeCore.absoluteMax) {
              // New absolute range reaches the last point plus a tenth of the view: from 0 with
              // view 20 and last x 25 it becomes 27.
              axeCore.absoluteRange = fXRangeValue - axeCore.absoluteMin + (axeCore.currentRange / 10);
              if (bAbsoluteMaxEqualsCurrentMax) {
                // A following view is scrolled so its end sits at the absolute end; a view the
                // user moved elsewhere stays put.
                axeCore.currentMin = axeCore.absoluteMax - axeCore.currentRange;
              }
            }
          }
        }

        // Each data core is told its data changed before redrawing.
        foreach (CPointLineGraph graphPointLine in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children) {
          graphPointLine.dataCore.dataUpdated();

          graphPointLine.InvalidateVisual();
        }

        m_ctrlIGfWPFControl.foregroundMainGraphPanel.updatedGraphData();
      }
    }

    /// <summary>
    /// Returns the position of the Y axis whose core the graph uses, or -1 if none matches.
    /// </summary>
    private int getYAxeIndex(CAxeBoundGraphPanelContent a_axeBoundContent) {
      int i = 0;
      foreach (CYAxe yAxe in m_ctrlIGfWPFControl.YAxes) {
        if (yAxe.axeCore == a_axeBoundContent.yAxeCore) {
          return i;
        }
        ++i;
      }
      return -1;
    }

    // Instance variables
    protected string m_strKompDataLoggerSSPID = "";
    /// <summary>
    /// Read IDs from the parameter list; both are empty until onCreate runs.
    /// </summary>
    protected string m_strSamplingTimeSSPID = "";

    /// <summary>
    /// Seconds per sampling-time tick; kept when the parameter list has no factor.
    /// </summary>
    protected double m_fSamplingTimeConversion = 0.1;

    protected string m_strLanguage;

    /// <summary>
    /// Main graph control; most methods assume it exists, so they must not be called before
    /// onCreate.
    /// </summary>
    protected CIGfWPF m_ctrlIGfWPFControl;
    protected CValueTableControl m_ctrlValueTableControl;
    protected FrameworkElement m_ctrlFrameworkElement;

    protected TextBlock m_ctrlGraphTabHeaderTextBlock;
    protected TextBlock m_ctrlValueTableTabHeaderTextBlock;

    /// <summary>
    /// One entry per graph, filled by initAxesAndControls in graph order.
    /// </summary>
    protected CWPFGraphInfo[] m_graphInfos = new CWPFGraphInfo[4];

    /// <summary>
    /// Maps relative time in tenths of a second to the index of that sample in every graph; cleared
    /// and rebuilt whenever points are removed or shifted.
    /// </summary>
    private Dictionary<uint, int> m_XCoordinateDictionary = new Dictionary<uint, int>();
    /// <summary>
    /// Above this count decompressAndAddData drops the oldest points.
    /// </summary>
    private const int MAX_POINTS = 500000; // >8h
    private const int MAX_POINTS_REMOVE = 10000;

    /// <summary>
    /// Absolute time of x = 0 in seconds; 0 means no origin has been set yet.
    /// </summary>
    protected double m_fT;

    /// <summary>
    /// Online thread; null while none runs, and verifyOnlineMode uses this to decide whether to
    /// start one.
    /// </summary>
    private CPressureOnlineThread m_OnlineThread;
    /// <summary>
    /// Block number of the last decoded block; a later block 0 after a higher number starts a new
    /// trace.
    /// </summary>
    private int m_nLastBlockNr;
    private string m_strTitle;
  }
}
