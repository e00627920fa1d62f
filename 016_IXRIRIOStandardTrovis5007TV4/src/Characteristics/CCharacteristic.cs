using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds;

namespace IXRIRIO.StandardTrovis5007_TV4.Characteristics
{
  /// <summary>
  ///   Represents a class for characteristic container curve points.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     This class serves as a utility class for providing counter curve points.
  ///     These counter curve points can be used for tank/container sensors which have a settable
  ///     characteristic curve.
  ///   </para>
  /// </remarks>
  public class CCharacteristic
  {
    private List<CGridPoint> m_gridPoints = new List<CGridPoint>();

    /// <summary>
    ///   Gets the container modification state.
    /// </summary>
    /// <value>
    ///   <para>
    ///     A value indicating if the container is in an valid state.
    ///   </para>
    /// </value>
    public bool isValid { get; private set; } = true;

    /// <summary>
    ///   Gets a message for why a container is not in a valid state.
    /// </summary>
    /// <value>
    /// A message string describing the problem when the container wents to invalid state.
    /// </value>
    public string validityMessage { get; private set; } = string.Empty;

    /// <summary>
    /// Gets or sets the grid point count.
    /// </summary>
    /// <value>
    /// The grid point count.
    /// </value>
    public int gridPointCount { get; set; }

    /// <summary>
    /// Gets the grid points.
    /// </summary>
    /// <value>
    /// The grid points.
    /// </value>
    public List<CGridPoint> gridPoints
    {
      get
      {
        return m_gridPoints;
      }
    }

    /// <summary>
    /// Gets the closest point.
    /// </summary>
    /// <param name="a_gridPoints">The grid points.</param>
    /// <returns>The point whose neighbours differ least in volume.</returns>
    /// <remarks>
    /// The volume distance between the neighbours of each inner grid point is determined. 
    /// </remarks>
    private CGridPoint getClosestPoint(IList<CGridPoint> a_gridPoints)
    {
      // Seeded with the last volume, which is an upper bound on any neighbour spread, so that any
      // inner point wins. The list needs at least three points, or index 1 is out of range.
      double dClosest = a_gridPoints[a_gridPoints.Count - 1].volume;
      CGridPoint gridPointClosest = a_gridPoints[1];

      for (int i = 1; i < a_gridPoints.Count - 1; i++)
      {
        double distanceVolume = a_gridPoints[i + 1].volume - a_gridPoints[i - 1].volume;

        if (distanceVolume < dClosest)
        {
          dClosest = distanceVolume;
          gridPointClosest = a_gridPoints[i];
        }
      }

      return gridPointClosest;
    }

    /// <summary>
    ///   Inits the specified characteristic grid points.
    /// </summary>
    /// <param name="a_container">The container.</param>
    /// <param name="a_nLoopPointCount">The count of evaluation points for a horizontal tank.</param>
    /// <exception cref="System.NotImplementedException">Characteristic grid points can not be determined for this container angle!</exception>
    /// <remarks>
    ///   <para>
    ///     This method evaluates the grid points required for calculating 
    ///     container characteristics.
    ///   </para>
    /// </remarks>
    public void init(CContainer a_container, int a_nLoopPointCount = 1000)
    {
      // Get container mode
      if (!System.Enum.IsDefined(typeof(EContainerAngle), a_container.angle))
      {
        // Only the defined angles 0 and 90 have grid logic; any other value throws here.
        throw new System.NotImplementedException("Characteristic grid points can not be determined for this container angle!");
      }

      gridPoints.Clear();

      List<CGridPoint> tempGridPoints = new List<CGridPoint>(a_nLoopPointCount);
      double dLevelOfPoints = 0;
      double dVolume = 0;

      if (a_container.angle == (int)EContainerAngle.VERTICAL)
      {
        if (a_container.bottomShape == EContainerBottomShape.FLAT)
        {
          // Generate grid points starting from levels
          dLevelOfPoints = a_container.height / (gridPointCount - 1);

          for (double i = 0; i < gridPointCount; i++)
          {
            gridPoints.Add(new CGridPoint()
            {
              level = i * dLevelOfPoints,
              volume = a_container.getVolumeForLevel(i * dLevelOfPoints)
            });
          }

          if (gridPoints.Count != gridPointCount)
            attachContainerDataToExceptionMessage(a_container);

          return;
        }

        double dLevel = 0;
        double dLastLevelSummary = 0;
        int containerEndCount = a_container.parts.OfType<CContainerEnd>().Count();

        foreach (var part in a_container.parts)
        {
          if (part is CContainerEnd)
          {
            // The loop point budget is split evenly between the ends. Integer division can drop
            // points, for example 1000 over 3 ends gives 333 each.
            for (int i = 0; i < a_nLoopPointCount / containerEndCount; i++)
            {
              dLevel = part.height / (a_nLoopPointCount / containerEndCount - 1) * i;
              dLevelOfPoints = dLastLevelSummary + dLevel;
              dVolume = a_container.getVolumeForLevel(dLevelOfPoints);

              tempGridPoints.Add(new CGridPoint()
              {
                level = dLevelOfPoints,
                volume = dVolume
              });
            }
          }
          // Every part adds its height, including non-end parts, so each end's levels start at its
          // absolute position in the tank.
          dLastLevelSummary += part.height;
        }
      }
      else
      {
        // Determine high resolution points
        for (int i = 0; i < a_nLoopPointCount; i++)
        {
          dLevelOfPoints = a_container.staticColumn / (a_nLoopPointCount - 1) * i;
          dVolume = a_container.getVolumeForLevel(dLevelOfPoints);

          tempGridPoints.Add(new CGridPoint()
          {
            level = dLevelOfPoints,
            volume = dVolume
          });
        }
      }

      if (a_container.isValid)
      {
        // Boundary value problem to get intrinsic slope rice
        for (int i = 1; i < tempGridPoints.Count - 1; i++)
        {
          if (i >= 0 && i < tempGridPoints.Count)
          {
            // Central difference for inner points; the two ends below use one-sided differences.
            tempGridPoints[i].gradient = (tempGridPoints[i + 1].volume - tempGridPoints[i - 1].volume)
              / (tempGridPoints[i + 1].level - tempGridPoints[i - 1].level);

            tempGridPoints[i].gradient = tempGridPoints[i].gradient;
          }
        }

        tempGridPoints[0].gradient = (tempGridPoints[1].volume - tempGridPoints[0].volume)
          / (tempGridPoints[1].level - tempGridPoints[0].level);

        tempGridPoints[0].gradient = tempGridPoints[0].gradient;

        tempGridPoints[tempGridPoints.Count - 1].gradient = (tempGridPoints[tempGridPoints.Count - 1].volume - tempGridPoints[tempGridPoints.Count - 2].volume)
          / (tempGridPoints[tempGridPoints.Count - 1].level - tempGridPoints[tempGridPoints.Count - 2].level);

        tempGridPoints[tempGridPoints.Count - 1].gradient = tempGridPoints[tempGridPoints.Count - 1].gradient;

        // Total rize
        double dTotalSlopeSum = 0;

        for (int i = 0; i < tempGridPoints.Count - 1; i++)
        {
          // The total absolute change in gradient measures curvature. Points are placed where the
          // curvature accumulates evenly.
          dTotalSlopeSum = dTotalSlopeSum + Math.Abs(Math.Abs(tempGridPoints[i].gradient) - Math.Abs(tempGridPoints[i + 1].gradient));
        }

        // Distance between the points
        double dSlopeDistance = dTotalSlopeSum / (gridPointCount - 1);

        // Determine best grid points
        gridPoints.Add(tempGridPoints[0]);
        double dSummary = 0;

        for (int i = 0; i < tempGridPoints.Count - 1; i++)
        {
          dSummary += Math.Abs(Math.Abs(tempGridPoints[i].gradient) - Math.Abs(tempGridPoints[i + 1].gradient));

          // A point is added each time the running curvature passes the next multiple of the
          // spacing, so the count stays close to gridPointCount.
          if (dSummary > dSlopeDistance * gridPoints.Count)
          {
            gridPoints.Add(tempGridPoints[i]);
          }
        }

        gridPoints.Add(tempGridPoints[tempGridPoints.Count - 1]);
      }
      else
      {
        // Grid points via percentage table
        double[] values = { 0d, .023d, .057d, .099d, .149d, .207d, .275d, .360d, .640d, .725d, .793d, .851d, .901d, .943d, .970d, 1d };
        double dTableHeight = a_container.angle == (int)EContainerAngle.VERTICAL ? a_container.height : a_container.staticColumn;


        foreach (double value in values)
        {
          gridPoints.Add(new CGridPoint()
          {
            level = dTableHeight * value,
            volume = a_container.getVolumeForLevel(dTableHeight * value)
          });
        }
      }

      int gridPointCountCorrection = gridPoints.Count - gridPointCount;

      // Limit grid points or evaluate via percentage
      if (gridPointCountCorrection > 0)
      {
        // Divide into two sublists for dishing effect removal
        List<CGridPoint> tempGridPointsRest = gridPoints.Where(point => point.level <= a_container.height / 2).ToList();
        List<CGridPoint> tempGridPoints2 = gridPoints.Where(point => point.level > a_container.height / 2).ToList();

        // Each step removes the point whose neighbours differ least in volume, since it adds the
        // least information.
        for (int i = gridPointCountCorrection; i > 0; i--)
        {
          // Remove grid point that does not differ
          if (tempGridPointsRest.Count() >= tempGridPoints2.Count())
          {
            CGridPoint gridPointClosest = getClosestPoint(tempGridPointsRest);
            tempGridPointsRest.Remove(gridPointClosest);
          }
          else
          {
            CGridPoint gridPointClosest = getClosestPoint(tempGridPoints2);
            tempGridPoints2.Remove(gridPointClosest);
          }
        }

        gridPoints.Clear();
        gridPoints.AddRange(tempGridPointsRest);
        gridPoints.AddRange(tempGridPoints2);
      }
      else if (gridPointCountCorrection < 0)
      {
        gridPoints.Clear();

        // Grid points via percentage table
        double[] values = { 0d, .023d, .057d, .099d, .149d, .207d, .275d, .360d, .640d, .725d, .793d, .851d, .901d, .943d, .970d, 1d };

        foreach (double value in values)
        {
          gridPoints.Add(new CGridPoint()
          {
            level = a_container.staticColumn * value,
            volume = a_container.getVolumeForLevel(a_container.staticColumn * value)
          });
        }
      }

      // Any remaining mismatch throws, with the tank data in the message.
      if (gridPoints.Count != gridPointCount)
        attachContainerDataToExceptionMessage(a_container);
    }

    /// <summary>
    /// Attaches the container data to exception message.
    /// </summary>
    /// <param name="a_container">The container.</param>
    /// <exception cref="System.Exception">Throws generated container properties string.</exception>
    /// <remarks>
    /// A string with data of the evaluated container is generated an added to exception message.
    /// </remarks>
    private void attachContainerDataToExceptionMessage(CContainer a_container)
    {
      StringBuilder exceptionMessage = new StringBuilder();

      exceptionMessage.AppendLine("Tank properties:");
      exceptionMessage.AppendLine($"Angle: {a_container.angle}");
      exceptionMessage.AppendLine($"Head/Bottomtype: {a_container.bottomShape}");
      exceptionMessage.AppendLine($"Diameter: {a_container.diameter}");
      exceptionMessage.AppendLine($"Height/Length: {a_container.height}");
      exceptionMessage.AppendLine($"Type: {a_container.type}");
      exceptionMessage.AppendLine($"Volume: {a_container.volume}");

      // parts[0] must be a container end, otherwise the cast throws before the message is built.
      exceptionMessage.AppendLine($"Radius: {((CContainerEnd)a_container.parts[0])?.radius} | Flanging radius: {((CContainerEnd)a_container.parts[0])?.flangingRadius}");

      throw new System.Exception(exceptionMessage.ToString());
    }

    /// <summary>
    /// Writes the points to file.
    /// </summary>
    /// <param name="a_tempGridPoints">The temporary grid points.</param>
    /// <param name="a_container">The container.</param>
    /// <remarks>
    /// A set of text files is generated in appdata folder with all container evaluating values.
    /// </remarks>
    [Conditional("DEBUG")]
    private void writePointsToFile(List<CGridPoint> a_tempGridPoints, CContainer a_container)
    {
      isValid = false;
      validityMessage = $"Inadequate grid point count determined! Required: {gridPointCount} Found: {gridPoints.Count}";

      string dirPath;
      dirPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
      dirPath = Path.Combine(dirPath, @"IXRIRIO AG\TROVIS-VIEW 4\500x\5007");

      if (!Directory.Exists(dirPath))
        Directory.CreateDirectory(dirPath);

      File.WriteAllLines(Path.Combine(dirPath, "hoehe.txt"), a_tempGridPoints.Select(item => item.level.ToString()));
      File.WriteAllLines(Path.Combine(dirPath, "volumen.txt"), a_tempGridPoints.Select(item => item.volume.ToString()));
      File.WriteAllLines(Path.Combine(dirPath, "steigung.txt"), a_tempGridPoints.Select(item => item.gradient.ToString()));

      File.WriteAllLines(Path.Combine(dirPath, "punkte_hoehe.txt"), gridPoints.Select(item => item.level.ToString()));
      File.WriteAllLines(Path.Combine(dirPath, "punkte_volumen.txt"), gridPoints.Select(item => item.volume.ToString()));

      double dRadius = (a_container.parts[0] as CContainerEnd)?.radius ?? 0;
      double dFlangingRadius = (a_container.parts[0] as CContainerEnd)?.flangingRadius ?? 0;

      File.WriteAllLines(Path.Combine(dirPath, "Eingabedaten.txt"), new[]
      {
        $"Winkel: {a_container.angle}",
        $"Bodenform: {a_container.bottomShape}",
        $"Durchmesser: {a_container.diameter}",
        $"Höhe/Länge: {a_container.height}",
        $"Type: {a_container.type}",
        $"Volumen: {a_container.volume}",
        $"R: {dRadius} | r: {dFlangingRadius}"
      });
    }
  }
}
