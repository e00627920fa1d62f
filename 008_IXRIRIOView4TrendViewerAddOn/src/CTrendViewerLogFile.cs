using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXRIRIO.IGfAllBase;
using IXRIRIO.SSGUIF;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// A trend log (*.log, a TurboDataSet): table _INFO (Name, Value) with the COMMENT, _AXES with
  /// the ranges of the x axis (ID 0) and of each distinct y axis, _MAIN with one row per graph
  /// (ID, Name, Unit, Color, DrawState, DrawPointStyle, LineColor, PointColor, DashStyle,
  /// ComboboxTable, FixedYFormatString, YAxeID), and for each graph the table named by its ID with
  /// its points (X in milliseconds, Y). Free of WPF types, so that it is tested on any platform.
  /// </summary>
  internal class CTrendViewerLogFile
  {
    private const string HIDDEN_POINT_VALUE = "---";

    public string comment { get; set; } = "";

    /// <summary>
    /// The ranges of the x axis (seconds); null when the file holds no axes.
    /// </summary>
    public CAxeCore xAxeCore { get; set; }

    public List<CTrendViewerLogGraph> graphs { get; } = new List<CTrendViewerLogGraph>();

    /// <summary>
    /// Writes tables _INFO with the comment, _AXES with the x axis as id 0 and each distinct y
    /// axis after it, and _MAIN with one row per graph; each graph's points go into a table named
    /// by its row id.
    /// </summary>
    public void save(CTurboDataSet a_ds)
    {
      CTurboDataTable infoTable = new CTurboDataTable("_INFO");
      infoTable.addColumn("Name");
      infoTable.addColumn("Value");
      infoTable.addRow(new string[] { "COMMENT", comment });
      a_ds.addTable(infoTable);

      CTurboDataTable axesTable = new CTurboDataTable("_AXES");
      axesTable.addColumn("ID");
      axesTable.addColumn("currentMin");
      axesTable.addColumn("currentRange");
      axesTable.addColumn("absoluteMin");
      axesTable.addColumn("absoluteRange");
      a_ds.addTable(axesTable);
      List<CAxeCore> axesList = new List<CAxeCore>();
      axesList.Add(xAxeCore);
      foreach (CTrendViewerLogGraph graph in graphs)
      {
        if (!axesList.Contains(graph.yAxeCore))
        {
          axesList.Add(graph.yAxeCore);
        }
      }
      for (int i = 0; i < axesList.Count; i++)
      {
        CAxeCore axeCore = axesList[i];
        axesTable.addRow(new string[]
        {
          i.ToString(),
          axeCore.currentMin.ToString("r", CultureInfo.InvariantCulture),
          axeCore.currentRange.ToString("r", CultureInfo.InvariantCulture),
          axeCore.absoluteMin.ToString("r", CultureInfo.InvariantCulture),
          axeCore.absoluteRange.ToString("r", CultureInfo.InvariantCulture)
        });
      }

      CTurboDataTable dataTable = new CTurboDataTable("_MAIN");
      dataTable.addColumn("ID");
      dataTable.addColumn("Name");
      dataTable.addColumn("Unit");
      dataTable.addColumn("Color");
      dataTable.addColumn("DrawState");
      dataTable.addColumn("DrawPointStyle");
      dataTable.addColumn("LineColor");
      dataTable.addColumn("PointColor");
      dataTable.addColumn("DashStyle");
      dataTable.addColumn("ComboboxTable");
      dataTable.addColumn("FixedYFormatString");
      dataTable.addColumn("YAxeID");

      a_ds.addTable(dataTable);

      int nTableId = 1;
      foreach (CTrendViewerLogGraph graph in graphs)
      {
        // The legacy Color column packs the line color as blue, green, red in low-to-high
        // bytes; e.g. R=255, G=0, B=0 gives 255.
        uint c = ((graph.lineColor & 0xFF) << 16) + (graph.lineColor & 0xFF00) + ((graph.lineColor >> 16) & 0xFF);

        // DrawState maps styles to 0 standard, 1 with points, 2 pulses with points, 3
        // pulses without points; unknown styles save as 1.
        int nDrawState;
        switch (graph.drawPointStyle)
        {
          case TDrawPointStyles.DRAW_PULSES_NO_DRAW_POINTS_BINARY:
          case TDrawPointStyles.DRAW_PULSES_NO_DRAW_POINTS_COMBO:
            nDrawState = 3;
            break;
          case TDrawPointStyles.DRAW_STANDARD:
            nDrawState = 0;
            break;
          case TDrawPointStyles.DRAW_WITH_DRAW_POINTS:
            nDrawState = 1;
            break;
          case TDrawPointStyles.DRAW_PULSES_WITH_DRAW_POINTS_BINARY:
          case TDrawPointStyles.DRAW_PULSES_WITH_DRAW_POINTS_COMBO:
            nDrawState = 2;
            break;
          default:
            nDrawState = 1;
            break;
        }

        string fixedYformat = "";

        string strValueTableId = "";
        if (graph.comboValues != null)
        {
          // Combo graphs write their text-to-index table under a fresh GUID name,
          // referenced from the ComboboxTable column.
          strValueTableId = "VALUES_" + Guid.NewGuid().ToString();
          CTurboDataTable valueTable = new CTurboDataTable(strValueTableId);
          valueTable.addColumn("ID");
          valueTable.addColumn("Value");

          for (int i = 0; i < graph.comboValues.Length; i++)
          {
            valueTable.addRow(new string[] { i.ToString(), graph.comboValues[i] });
          }

          a_ds.addTable(valueTable);
        }
        else
        {
          fixedYformat = graph.fixedYFormatString;
        }

        // The y axis id is its position in axesList; the x axis takes position 0, so y
        // axes start at 1.
        int axesId = axesList.IndexOf(graph.yAxeCore);

        dataTable.addRow(new string[] {
          nTableId.ToString(),
          graph.name,
          graph.unit,
          c.ToString(),
          nDrawState.ToString(),
          graph.drawPointStyle.ToString(),
          colorToString(graph.lineColor),
          colorToString(graph.pointColor),
          graph.dashStyle.ToString(),
          strValueTableId,
          fixedYformat,
          axesId.ToString()
        });

        CTurboDataTable targetTable = new CTurboDataTable(nTableId.ToString());
        targetTable.addColumn("X");
        targetTable.addColumn("Y");

        foreach (TGraphPoint point in graph.dataCore.graphPoints)
        {
          string strDataValue;
          if (point.isVisible)
          {
            strDataValue = point.y.ToString("r", CultureInfo.InvariantCulture);
          }
          else
          {
            strDataValue = HIDDEN_POINT_VALUE;
          }
          // X is stored as whole milliseconds, truncated; e.g. 12.3456 s becomes 12345.
          // Hidden points store "---" instead of a y value.
          targetTable.addRow(new string[]
          {
            ((long)(point.x*1000.0)).ToString(),
            strDataValue
          });
        }
        a_ds.addTable(targetTable);

        nTableId++;
      }
    }

    /// <summary>
    /// Reads a trend log. The file must contain an _INFO table with a COMMENT row and a _MAIN
    /// table with the listed columns; otherwise an InvalidDataException tells what is missing.
    /// </summary>
    public static CTrendViewerLogFile load(CTurboDataSet a_ds)
    {
      CTrendViewerLogFile logFile = new CTrendViewerLogFile();
      CTurboDataTable infoTable = a_ds.getTable("_INFO");
      if (infoTable == null)
      {
        throw new InvalidDataException("Missing _INFO Table");
      }
      else
      {
        if (!infoTable.containsColumn("Name"))
          throw new InvalidDataException("Missing Name column in _INFO Table");
        if (!infoTable.containsColumn("Value"))
          throw new InvalidDataException("Missing Value column in _INFO Table");
      }

      int row = infoTable.findRowIndex("Name", "COMMENT");
      if (row < 0)
      {
        throw new InvalidDataException("Missing COMMENT in _INFO Table");
      }

      logFile.comment = infoTable.getItem("Value", row);

      CTurboDataTable mainTable = a_ds.getTable("_MAIN");
      if (mainTable == null)
      {
        throw new InvalidDataException("Missing _MAIN Table");
      }
      else
      {
        if (!mainTable.containsColumn("ID"))
          throw new InvalidDataException("Missing ID column in _MAIN Table");
        if (!mainTable.containsColumn("Name"))
          throw new InvalidDataException("Missing Name column in _MAIN Table");
        if (!mainTable.containsColumn("Unit"))
          throw new InvalidDataException("Missing Unit column in _MAIN Table");
        if (!mainTable.containsColumn("Color"))
          throw new InvalidDataException("Missing Color column in _MAIN Table");
        if (!mainTable.containsColumn("DrawState"))
          throw new InvalidDataException("Missing DrawState column in _MAIN Table");
      }

      CTurboDataTable axesTable = a_ds.getTable("_AXES");
      // The X-axis limits come from the first row of the axes table and are applied to
      // every graph.
      if (axesTable != null)
      {
        logFile.xAxeCore = readAxe(axesTable, 0);
      }

      for (int mainRow = 0; mainRow < mainTable.rowCount; mainRow++)
      {
        CTrendViewerLogGraph graph = new CTrendViewerLogGraph();
        graph.name = mainTable.getItem("Name", mainRow);
        graph.unit = mainTable.getItem("Unit", mainRow);
        uint colorInt = uint.Parse(mainTable.getItem("Color", mainRow));
        // The lowest byte is red, the next green and the third blue. For example, 255
        // gives pure red and 65280 gives pure green.
        graph.lineColor = 0xFF000000 | ((colorInt & 255) << 16) | (colorInt & 0xFF00) | ((colorInt >> 16) & 255);

        // DrawState is read back as save writes it. Unknown DrawState codes
        // leave the standard style. A DrawPointStyle column, when present, overrides the code.
        switch (mainTable.getItem("DrawState", mainRow))
        {
          case "1":
            graph.drawPointStyle = TDrawPointStyles.DRAW_WITH_DRAW_POINTS;
            break;

          case "2":
            graph.drawPointStyle = TDrawPointStyles.DRAW_PULSES_WITH_DRAW_POINTS_BINARY;
            break;

          case "3":
            graph.drawPointStyle = TDrawPointStyles.DRAW_PULSES_NO_DRAW_POINTS_BINARY;
            break;
        }
        if (mainTable.containsColumn("DrawPointStyle"))
        {
          graph.drawPointStyle = (TDrawPointStyles)Enum.Parse(typeof(TDrawPointStyles), mainTable.getItem("DrawPointStyle", mainRow));
        }

        if (mainTable.containsColumn("DashStyle"))
        {
          graph.dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), mainTable.getItem("DashStyle", mainRow));
        }

        // A LineColor column overrides the integer colour. The point colour defaults
        // to the line colour.
        if (mainTable.containsColumn("LineColor"))
        {
          graph.lineColor = colorFromString(mainTable.getItem("LineColor", mainRow));
        }
        graph.pointColor = graph.lineColor;
        if (mainTable.containsColumn("PointColor"))
        {
          graph.pointColor = colorFromString(mainTable.getItem("PointColor", mainRow));
        }

        if (mainTable.containsColumn("ComboboxTable"))
        {
          string comboBoxTableName = mainTable.getItem("ComboboxTable", mainRow);
          if (!String.IsNullOrEmpty(comboBoxTableName))
          {
            CTurboDataTable comboBoxTable = a_ds.getTable(comboBoxTableName);
            graph.comboValues = new string[comboBoxTable.rowCount];
            for (int i = 0; i < comboBoxTable.rowCount; i++)
            {
              graph.comboValues[i] = comboBoxTable.getItem("Value", i);
            }
          }
        }

        if (axesTable != null)
        {
          // Each graph's Y limits come from the axes row whose ID matches its
          // YAxeID.
          graph.yAxeCore = readAxe(axesTable, axesTable.findRowIndex("ID", mainTable.getItem("YAxeID", mainRow)));
        }
        if (mainTable.containsColumn("FixedYFormatString"))
        {
          graph.fixedYFormatString = mainTable.getItem("FixedYFormatString", mainRow);
        }

        CLoggingDataCore loggingData = new CLoggingDataCore();
        List<TGraphPoint> graphPoints = (List<TGraphPoint>)loggingData.graphPoints;
        CTurboDataTable dataTable = a_ds.getTable(mainTable.getItem("ID", mainRow));

        if ((dataTable != null) && (dataTable.rowCount > 0))
        {
          if (!dataTable.containsColumn("X"))
            throw new InvalidDataException("Missing Column X in '" + mainTable.getItem("ID", mainRow) + "' Table");
          if (!dataTable.containsColumn("Y"))
            throw new InvalidDataException("Missing Column Y in '" + mainTable.getItem("ID", mainRow) + "' Table");

          graphPoints.Capacity = dataTable.rowCount;

          for (int pointRow = 0; pointRow < dataTable.rowCount; pointRow++)
          {
            string yString = dataTable.getItem("Y", pointRow);
            // "---" marks a gap: the point is kept but invisible, with y set to 0.
            bool isVisible = (yString != HIDDEN_POINT_VALUE);
            double y = 0;
            // Without a stored format, the number of decimals in the first Y value
            // sets the display format. For example, "12.345" gives "0.000".
            if (pointRow == 0 && graph.fixedYFormatString == "" && yString.IndexOf('.') >= 0)
            {
              int myResolution = yString.Length - yString.IndexOf('.') - 1;
              graph.fixedYFormatString = "0." + new string('0', myResolution);
            }
            if (isVisible)
            {
              y = Double.Parse(yString, CultureInfo.InvariantCulture);
            }
            graphPoints.Add(new TGraphPoint()
            {
              x = Double.Parse(dataTable.getItem("X", pointRow), CultureInfo.InvariantCulture) / 1000d,
              y = y,
              isVisible = isVisible
            });
          }

          loggingData.dataUpdated();
        }
        graph.dataCore = loggingData;
        logFile.graphs.Add(graph);
      }

      return logFile;
    }

    /// <summary>
    /// "0x" and the colour as eight hex digits AARRGGBB, as CColorHelper writes colours.
    /// </summary>
    public static string colorToString(uint a_nColor)
    {
      return "0x" + a_nColor.ToString("X8", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The first two characters of the stored colour string are skipped. The next eight
    /// characters are read as hex byte pairs in A, R, G, B order. For example, "FF00FF80" after
    /// the prefix gives A=255, R=0, G=255, B=128. Strings shorter than ten characters throw.
    /// </summary>
    public static uint colorFromString(string a_strColor)
    {
      return ((uint)Convert.ToByte(a_strColor.Substring(2, 2), 16) << 24)
        | ((uint)Convert.ToByte(a_strColor.Substring(4, 2), 16) << 16)
        | ((uint)Convert.ToByte(a_strColor.Substring(6, 2), 16) << 8)
        | Convert.ToByte(a_strColor.Substring(8, 2), 16);
    }

    private static CAxeCore readAxe(CTurboDataTable a_axesTable, int a_nRow)
    {
      return new CAxeCore()
      {
        absoluteMin = Double.Parse(a_axesTable.getItem("absoluteMin", a_nRow), CultureInfo.InvariantCulture),
        absoluteRange = Double.Parse(a_axesTable.getItem("absoluteRange", a_nRow), CultureInfo.InvariantCulture),
        currentMin = Double.Parse(a_axesTable.getItem("currentMin", a_nRow), CultureInfo.InvariantCulture),
        currentRange = Double.Parse(a_axesTable.getItem("currentRange", a_nRow), CultureInfo.InvariantCulture)
      };
    }
  }
}
