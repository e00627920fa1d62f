/*
 * Builds a frozen WPF DrawingImage of a tank outline from the dimensions in a
 * CUserDatabaseTankInfo. CreateTankImage scales the dimensions by 20 and derives the end geometry:
 * the two end radii, the angle at which they meet and the meeting point.
 * createContainerGeometryPath then traces the outline as one path centred on the origin, rotated
 * for vertical cylinders. That one geometry is drawn three times in a DrawingGroup: a gray body,
 * an optional light blue filling from createFilling clipped to the outline, and a black rim on
 * top.
 */
using System;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;

namespace IXRIRIO.Trovis5007_TV4.Containers
{
  public class CContainerImageDrawing
  {
    public DrawingImage CreateTankImage (CUserDatabaseTankInfo a_tankInfo, bool a_showFilling)
    {
      // make a image from drawing to avoid freezing while typing in DM control
      int scaleFactor = 20; // scale drawing up

      double width = a_tankInfo.diameter * scaleFactor;
      double length = a_tankInfo.length * scaleFactor;

      // bottomRadius is raised to at least half the diameter, and bottomCornerRadius below is
      // capped at half the diameter, both before scaling.
      double bottomRadius = (a_tankInfo.bottomRadius < a_tankInfo.diameter / 2 ? a_tankInfo.diameter / 2 : a_tankInfo.bottomRadius) * scaleFactor;
      double bottomCornerRadius = (a_tankInfo.bottomCornerRadius > a_tankInfo.diameter / 2 ? a_tankInfo.diameter / 2 : a_tankInfo.bottomCornerRadius) * scaleFactor;

      double halfContainerlength = length / 2;
      double cylindricRadius = width / 2;
      double bottomFlangingRadius = bottomCornerRadius;

      double radii = cylindricRadius - bottomFlangingRadius;
      // Example: diameter 2, length 4, bottomRadius 2 and bottomCornerRadius 0.2 scale to width
      // 40, length 80, bottomRadius 40 and bottomFlangingRadius 4, so radii = 16 and
      // intersectionPointX = 40 - sqrt((-20)*(-52)) ≈ 7.75, which makes heightRadiuses ≈ 32.25.
      double intersectionPointX = bottomRadius - Math.Sqrt((bottomFlangingRadius + radii - bottomRadius) * (bottomFlangingRadius - radii - bottomRadius));

      double heightRadiuses = halfContainerlength - intersectionPointX;

      // When both radii are equal the Asin denominator would be zero, so the angle is set to 0. In
      // the example, asin(16/36) ≈ 0.46 rad gives radiiIntersectionPointX ≈ 35.83 and
      // radiiIntersectionPointY ≈ 17.78.
      double angle = bottomRadius == bottomFlangingRadius ? 0 : Math.Asin((width / 2 - bottomFlangingRadius) / (bottomRadius - bottomFlangingRadius));
      double invariableHeight = halfContainerlength - bottomRadius;
      double invariableHeightToIntersectionPoint = invariableHeight + (bottomRadius - bottomFlangingRadius) * Math.Cos(angle);
      double radiiIntersectionPointX = invariableHeightToIntersectionPoint + bottomFlangingRadius * Math.Cos(angle);
      double radiiIntersectionPointY = bottomRadius * Math.Sin(angle);
      // A flat bottom on anything except an angular container zeroes both radii and stretches the
      // straight section to the full half length, so the path takes its single-arc branch.
      if (a_tankInfo.bottomShape == EContainerBottomShape.FLAT && a_tankInfo.containerType != EContainerType.ANGULAR)
      {
        bottomRadius = 0;
        bottomFlangingRadius = 0;
        heightRadiuses = halfContainerlength;
      }

      // the shape of the tank in gray color
      PathGeometry tankShape = createContainerGeometryPath(a_tankInfo, heightRadiuses, cylindricRadius, bottomFlangingRadius, radiiIntersectionPointX, radiiIntersectionPointY, bottomRadius);
      GeometryDrawing image = new ()
      {
        Geometry = tankShape,
        Brush = System.Windows.Media.Brushes.Gray
      };

      DrawingGroup group = new ();
      group.Children.Add(image);

      // draw filling, if showFilling flag was set to true
      if (a_showFilling)
      {
        group.Children.Add(createFilling(a_tankInfo, width, length, cylindricRadius, tankShape));
      }

      // draw the black rim
      GeometryDrawing border = new ()
      {
        Geometry = tankShape,
        Pen = new ()
        {
          Brush = System.Windows.Media.Brushes.Black,
          Thickness = (width + length) / 70
        }
      };
      // The rim is added last so it is drawn over the filling, and its pen thickness of
      // (width+length)/70 scales with the tank size.
      group.Children.Add(border);

      // combine the drawings
      DrawingImage drawingImage = new (group);
      // Freezing makes the DrawingImage read-only, so it cannot be changed after it is returned.
      drawingImage.Freeze();
      return drawingImage;
    }

    private ArcSegment createArcSegment (double a_pointX, double a_pointY, double a_radius)
    {
      // Every arc is the small arc (isLargeArc false), drawn counterclockwise and stroked, with
      // equal x and y radii.
      return new (new Point(a_pointX, a_pointY), new Size(a_radius, a_radius), 0, false, System.Windows.Media.SweepDirection.Counterclockwise, true);
    }

    private PathGeometry createContainerGeometryPath (CUserDatabaseTankInfo a_tankInfo, double a_halfContainerlength, double a_cylindricRadius, double a_bottomFlangingRadius, double a_radiiIntersectionPointX, double a_radiiIntersectionPointY, double a_bottomRadius)
    {
      PathSegmentCollection pathSegmentCollection = new ();
      // This first segment is not stroked, so it only moves the pen from the origin start point to
      // the lower-right corner of the straight section.
      pathSegmentCollection.Add(new LineSegment(new Point(a_halfContainerlength, a_cylindricRadius), false));
      // A nonzero flanging radius draws the end as three arcs: flanging radius, bottom radius,
      // then flanging radius again. Otherwise a single bottom-radius arc is drawn.
      if (a_bottomFlangingRadius != 0)
      {
        pathSegmentCollection.Add(createArcSegment(a_radiiIntersectionPointX, a_radiiIntersectionPointY, a_bottomFlangingRadius));
        pathSegmentCollection.Add(createArcSegment(a_radiiIntersectionPointX, -a_radiiIntersectionPointY, a_bottomRadius));
        pathSegmentCollection.Add(createArcSegment(a_halfContainerlength, -a_cylindricRadius, a_bottomFlangingRadius));
      }
      else
      {
        pathSegmentCollection.Add(createArcSegment(a_halfContainerlength, -a_cylindricRadius, a_bottomRadius));
      }
      // The straight top edge runs across to the left end, and the left end mirrors the right one
      // with negated coordinates.
      pathSegmentCollection.Add(new LineSegment(new Point(-a_halfContainerlength, -a_cylindricRadius), true));
      if (a_bottomFlangingRadius != 0)
      {
        pathSegmentCollection.Add(createArcSegment(-a_radiiIntersectionPointX, -a_radiiIntersectionPointY, a_bottomFlangingRadius));
        pathSegmentCollection.Add(createArcSegment(-a_radiiIntersectionPointX, a_radiiIntersectionPointY, a_bottomRadius));
        pathSegmentCollection.Add(createArcSegment(-a_halfContainerlength, a_cylindricRadius, a_bottomFlangingRadius));
      }
      else
      {
        pathSegmentCollection.Add(createArcSegment(-a_halfContainerlength, a_cylindricRadius, a_bottomRadius));
      }
      pathSegmentCollection.Add(new LineSegment(new Point(a_halfContainerlength, a_cylindricRadius), true));

      // The figure is not marked closed, but the last line returns to the first stroked point, so
      // the outline still forms a loop.
      PathFigure pathFigure = new (new Point(0, 0), pathSegmentCollection, false);
      PathGeometry path = new ();
      path.Figures.Add(pathFigure);
      if (a_tankInfo.containerType == EContainerType.VERTICAL_CYLINDER)
      {
        path.Transform = new RotateTransform(90);
      }

      return path;
    }

    private GeometryDrawing createFilling (CUserDatabaseTankInfo a_tankInfo, double a_containerDiameter, double a_containerLength, double a_cylindricRadius, Geometry a_pathGeometry)
    {
      // create a rectangle mask for the combined geometry, which will be intersected with the container geometry
      RectangleGeometry rectGeometry;
      if (a_tankInfo.containerType == EContainerType.HORIZONTAL_CYLINDER || a_tankInfo.containerType == EContainerType.ANGULAR)
      {
        // Example: diameter 40 and fillingLimit 80 give a band 32 high whose bottom edge is at y =
        // 20 (the tank bottom) and top edge at y = -12, spanning the full length.
        double fillingLimitUnlimitedHeight = a_containerDiameter * a_tankInfo.fillingLimit / 100;
        rectGeometry = new RectangleGeometry(new Rect(new Point(-a_containerLength / 2, a_cylindricRadius - fillingLimitUnlimitedHeight), new Size(a_containerLength, fillingLimitUnlimitedHeight)));
      }
      else
      {
        // limiting height for vertical cylinders
        double fillingLimitUnlimitedHeight = a_containerLength * a_tankInfo.fillingLimit / 100;
        // This branch covers every type other than horizontal cylinders and angular containers,
        // and measures the band along the length from the bottom at length/2.
        rectGeometry = new RectangleGeometry(new Rect(new Point(-a_containerDiameter / 2, a_containerLength / 2 - fillingLimitUnlimitedHeight), new Size(a_containerDiameter, fillingLimitUnlimitedHeight)));
      }
      // combine the tank geometry with the above created rectangle geometry
      CombinedGeometry combinedGeometry = new (GeometryCombineMode.Intersect, a_pathGeometry, rectGeometry);

      GeometryDrawing filling = new ()
      {
        Geometry = combinedGeometry,
        Brush = System.Windows.Media.Brushes.LightSteelBlue
      };
      return filling;
    }
  }
}
