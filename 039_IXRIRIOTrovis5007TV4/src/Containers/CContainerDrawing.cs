namespace IXRIRIO.Trovis5007_TV4.Containers
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;

  using System.Windows;
  using System.Windows.Documents;
  using System.Windows.Controls;
  using System.Windows.Media;

  using StandardTrovis5007_TV4;
  using StandardTrovis5007_TV4.Characteristics;
  using StandardTrovis5007_TV4.Containers;
  using StandardTrovis5007_TV4.Media;
  using IXRIRIO.CoreObjects;
  using StandardTrovis5007_TV4.Containers.ContainerEnds;

  /// <summary> drawing for a media container ~ 0..20 mA => 0..100%  </summary>
  public class CContainerDrawing
  {
    #region Attributes
    /// <summary> See http://en.wikipedia.org/wiki/Arrow_(symbol)#Computer_science </summary>
    internal const double ARROW_ACUTENESS = 5; // 0...10
    internal const double ARROW_SIZE = 10;
    internal const double DEFAULT_MARGIN = 5;

    /// <summary> Width of the element. </summary>
    public double width { get; set; }

    /// <summary> Height of the element. </summary>
    public double height { get; set; }

    #region Container

    /// <summary> Part type of the container. </summary>
    public EContainerType type { get; set; }

    /// <summary> Bottom shape of the container. </summary>
    public EContainerBottomShape bottom { get; set; }

    /// <summary> Diameter of the container. </summary>
    /// <remarks> unit [mm] </remarks>
    public double D { get; set; }

    /// <summary> Length of the container. </summary>
    /// <remarks> unit [mm] </remarks>
    public double L { get; set; }

    /// <summary> Height of the container. </summary>
    /// <remarks> unit [mm] </remarks>
    public double H
    {
      get
      {
        // The container height is the level of the last grid point. characteristic must therefore
        // be set and hold at least gridPoints entries before H, getMaxSize or any drawing is used.
        return characteristic[ gridPoints - 1 ].X;
      }
    }

    /// <summary>Height of the container fill limit mark.</summary>
    public double Hmark { get; set; }

    /// <summary> slope of the tank bottom </summary>
    public double angle { get; set; }

    /// <summary> Radius of the bottom end shape. "0" means flat steel ends. </summary>
    public double radius { get; set; }

    /// <summary> Height of the position measurement at the container. </summary>
    /// <remarks> unit [mm] </remarks>
    public double Hs { get; set; }

    /// <summary> Characteristic grid points - abscissa = level and ordinate = volume </summary>
    public IList< Point > characteristic { get; set; }
    #endregion

    /// <summary> A calculated value from <see cref="radius"/> and <see cref="D"/>. </summary>
    public double Hb
    {
      get
      {
        if ( bottom == EContainerBottomShape.FLAT )
          return 0; // immediate rise in the volume after the L
        else
          return radius - System.Math.Sqrt( radius * radius - ( D * D / 4 ) );
      }
    }

    #region Ph_CharacteristicContainer
    /// <summary> Measurement in the tank at 20 mA. </summary>
    public double fillingLimit { get; set; }

    /// <summary> Count of characteristic grid points. </summary>
    public int gridPoints { get; set; }
    #endregion Ph_CharacteristicContainer

    #region Quick Overview
    /// <summary> Use the drawing for overview or for datafile.</summary>
    public bool isOverview { get; set; }

    /// <summary> Flag if the limit 1 is active. </summary>
    public bool isLimit1Active { get; set; }

    /// <summary> Limit 1 [mm] </summary>
    public double limit1 { get; set; }

    /// <summary> Flag if the limit 2 is active. </summary>
    public bool isLimit2Active { get; set; }

    /// <summary> Limit 2 [mm] </summary>
    public double limit2 { get; set; }

    /// <summary> Container has a Container Nominal Capacity. </summary>
    public bool bMCN { get; set; }
    #endregion Quick Overview

    /// <summary> Only used for the quick overview. </summary>
    public string textLimit1 { get; set; }

    /// <summary> Only used for the quick overview. </summary>
    public string textLimit2 { get; set; }

    /// <summary> Short name for the diameter. </summary>
    public string textDI { get; set; }

    /// <summary> Short name for the height. </summary>
    public string textH { get; set; }

    /// <summary> Short name for the valid height. </summary>
    public string textHvalid { get; set; }

    /// <summary> Short name for the measuring line height. </summary>
    public string textHs { get; set; }
    #endregion Attributes

    #region Methods
    /// <summary> Constructor of the container drawing. </summary>
    /// <param name="a_frameworkElement"> Framework element for easier acces to the typeface. <see cref="TextOptions.GetTextFormattingMode"/></param>
    public CContainerDrawing( FrameworkElement a_frameworkElement )
    {
      m_typeFace = new Typeface( "Tahoma" );
      width = 400;
      height = 180;

      // default values
      D = 40; L = 100; angle = 0; radius = 0; bMCN = false;

      // All text measurement reads formatting mode and DPI from this element, so it must be
      // non-null.
      m_frameworkElement = a_frameworkElement;
    }

    /// <summary>Create a the new container drawing group without a legend for the user guide. </summary>
    /// <returns></returns>
    public DrawingGroup createTankDrawingWithoutLegend()
    {
      // Layer order matters. The full body is painted in gray first, the liquid in light steel
      // blue over it, and the 2 DIP outline last so nothing paints over it.
      var result = new DrawingGroup();

      // M5302_container_characteristic_grid4.svg V1.9 2012-01-18
      result.Children.Add( tankDrawing( new Point( 0, 0 ), Brushes.Gray, new Pen( new SolidColorBrush( Colors.Black ), 0 ), true ) );
      result.Children.Add( tankDrawing( new Point( 0, 0 ), Brushes.LightSteelBlue, new Pen( new SolidColorBrush( Colors.Black ), 0 ), false ) );
      result.Children.Add( tankDrawing( new Point( 0, 0 ), Brushes.Transparent, new Pen( new SolidColorBrush( Colors.Black ), 2 ), true ) );

      // Freezing makes the group immutable, so it can be shared and used across threads.
      result.Freeze();
      return result;
    }

    /// <summary> Create a the new container drawing group. </summary>
    /// <returns>drawing group with all drawings</returns>
    public DrawingGroup createTankDrawing()
    {
      var result = new DrawingGroup();

      // This transparent width × height frame centred on the origin counts toward the drawing
      // bounds even though nothing visible is painted.
      result.Children.Add( backgroundDrawing( Brushes.Transparent, new Pen( new SolidColorBrush( Colors.Black ), 0 ) ) );

      // tank back and front side
      result.Children.Add( tankDrawing( new Point( 0, 0 ), Brushes.Gray, new Pen( new SolidColorBrush( Colors.Black ), 0 ), true ) );
      result.Children.Add( tankDrawing( new Point( 0, 0 ), Brushes.LightSteelBlue, new Pen( new SolidColorBrush( Colors.Black ), 0 ), false ) );

      result.Children.Add( tankDrawing( new Point( 0, 0 ), Brushes.Transparent, new Pen( new SolidColorBrush( Colors.Black ), 2 ), true ) );

      // Scale factor between creation of the drawing to actual size
      double maxSize = getMaxSize();
      // mm to DIP + Offset to the Y-Axis
      double offsetYtop = this.H * this.height / maxSize / 2;
      // one dot valid height
      double offsetYone = offsetYtop - this.Hmark * this.height / maxSize;
      // measuring line height
      double measuringLineLength = this.Hs * this.height / maxSize;

      // Measuring line
      result.Children.Add( lineDrawing( new Point( width * 0, offsetYtop ), new Point( width * 0, offsetYtop + measuringLineLength ) ) );

      // mA Axis
      Size mAsize = getTextSize( "20 mA =" );
      Size MCNSize = getTextSize( CMediaResources.languageStrings.get_LanguageString( "strOverviewMCN" ) + "/R" );
      // Because textDrawing centres text on its Y, subtracting this puts the text bottom on the
      // line and adding it puts the text top on the line.
      double offsetText = MCNSize.Height / 2;
      // This is the left edge of the label column. It lies outside the frame's left edge by the
      // width of "20 mA =", the MCN label and two margins, so both labels fit before the scale
      // lines start at -width/2.
      double lineOffset = - width / 2 - mAsize.Width - DEFAULT_MARGIN - MCNSize.Width - DEFAULT_MARGIN;

      // The Y values follow the same scale as tankDrawing: -offsetYtop is the top at H, offsetYtop
      // is the bottom, and offsetYone is the permissible height. With MCN, 20 mA is the full
      // height and the permissible mark shows the filling limit in percent. Otherwise 20 mA sits
      // at the permissible mark and the top carries only the MCN label.
      if ( bMCN )
      {
        // mCN / 20 mA / 4 mA
        result.Children.Add( textDrawing( "20 mA =", new Point( lineOffset, - offsetYtop - offsetText ), TextAlignment.Left ) );
        result.Children.Add( textDrawing( CMediaResources.languageStrings.get_LanguageString( "strOverviewMCN" ) + "/R", new Point( ( lineOffset ) + DEFAULT_MARGIN + mAsize.Width, - offsetYtop - offsetText ), TextAlignment.Left ) );

        // Math.Round rounds half to even, so 12.5 shows as 12 and 13.5 as 14.
        result.Children.Add( textDrawing( $"{Math.Round( this.fillingLimit )} %  =", new Point( lineOffset, offsetYone + offsetText ), TextAlignment.Left ) );
        result.Children.Add( textDrawing( CMediaResources.languageStrings.get_LanguageString( "strOverviewSCN" ), new Point( ( lineOffset ) + DEFAULT_MARGIN + mAsize.Width, offsetYone + offsetText ), TextAlignment.Left ) );
      }
      else
      {
        // 20 mA / SCN / 4 mA
        result.Children.Add( textDrawing( "20 mA =", new Point( lineOffset, offsetYone + offsetText ), TextAlignment.Left ) );
        result.Children.Add( textDrawing( CMediaResources.languageStrings.get_LanguageString( "strOverviewMCN" ), new Point( ( lineOffset ) + DEFAULT_MARGIN + mAsize.Width, - offsetYtop - offsetText ), TextAlignment.Left ) );

        result.Children.Add( textDrawing( CMediaResources.languageStrings.get_LanguageString( "strOverviewSCN" ) + "/R", new Point( ( lineOffset ) + DEFAULT_MARGIN + mAsize.Width, offsetYone + offsetText ), TextAlignment.Left ) );
      }

      // Each scale line runs from the frame's left edge to the centre axis x = 0, at the top, at
      // the permissible mark and at the bottom.
      result.Children.Add( lineDrawing( new Point( - width / 2, - offsetYtop ) ) );
      result.Children.Add( lineDrawing( new Point( - width / 2, offsetYone ) ) );
      result.Children.Add( textDrawing( "4 mA", new Point( lineOffset, offsetYtop ), TextAlignment.Left ) );
      result.Children.Add( lineDrawing( new Point( - width / 2, offsetYtop ) ) );


      if ( isOverview )
      {
        // create limit 1 and limit 2:  => y = -offsetY + yValueInMillimeter * scaleVerticalTank;
        if ( this.textLimit1 != "" && this.isLimit1Active )
        {
          // Limits are in mm above the bottom and use the tank's scale, so a limit of 0 lies on
          // the bottom line.
          drawLegend( result, textLimit1, width / 2, offsetYtop -  limit1 * this.height / maxSize, TextAlignment.Right );
        }
        if ( isLimit2Active )
        {
          drawLegend( result, textLimit2, width / 2, offsetYtop -  limit2 * this.height / maxSize, TextAlignment.Right );
        }
      }
      else
      {
        // create limit H, H Permissible and H Measurement
        Size hTextSize = getTextSize( textH );
        hTextSize.Width += DEFAULT_MARGIN;
        Size hvTextSize = getTextSize( textHvalid );
        hvTextSize.Width += DEFAULT_MARGIN;
        // This is the X of the arrow column for the permissible height and the measuring line. It
        // sits left of the H arrow column, whose width is the H label plus a margin.
        double xValue = width / 2 - ( hTextSize.Width + DEFAULT_MARGIN + hvTextSize.Width / 2 );

        result.Children.Add( lineDrawing( new Point( width / 2, - offsetYtop ) ) );
        result.Children.Add( lineDrawing( new Point( xValue + DEFAULT_MARGIN , offsetYone ) ) );
        var pipe = CMediaResources.languageStrings.get_LanguageString( "strTankGaugePipe" );
        result.Children.Add( textDrawing( pipe, new Point( - width / 2, offsetYone + getTextSize( pipe ).Height / 2 ), TextAlignment.Left ) );
        result.Children.Add( lineDrawing( new Point( xValue + getTextSize( pipe ).Height / 2, offsetYtop ) ) );
        result.Children.Add( lineDrawing( new Point( - width / 2, offsetYtop + measuringLineLength ), new Point( width / 2, offsetYtop + measuringLineLength ) ) );
        
        drawLegendArrow( result, textHvalid, new Point( xValue, offsetYtop ), new Point( xValue, offsetYone ) );
        // The H arrow starts at the foot of the measuring line, so it spans Hs plus the tank
        // height.
        drawLegendArrow( result, textH, new Point( width / 2 - hTextSize.Width / 2, offsetYtop + measuringLineLength ), new Point( width / 2 - hTextSize.Width / 2, - offsetYtop ) );
        // With Hs of 0 the arrow would have zero length, so it is left out. The foot line above is
        // still drawn, at the bottom.
        if ( this.Hs > 0 )
          drawLegendArrow( result, textHs, new Point( xValue, offsetYtop + measuringLineLength ), new Point( xValue, offsetYtop ) );

        switch ( this.type )
        {
          case EContainerType.VERTICAL_CYLINDER:
          case EContainerType.HORIZONTAL_CYLINDER:
          case EContainerType.BALL:
            // The diameter arrow is drawn along X and rotated like the cylinder body, so it stays
            // perpendicular to the axis. Custom shapes get no diameter arrow.
            var tankDICanvas = new DrawingGroup() { Transform = new RotateTransform( 90 - angle ) };
            double radius = D * this.height / maxSize / 2;
            drawLegendArrow( tankDICanvas, textDI, new Point( - D * this.height / maxSize / 2, 0 ), new Point( D * this.height / maxSize / 2, 0 ) );
            result.Children.Add( tankDICanvas );
            break;
        }
      }

      result.Freeze();
      return result;
    }

    /// <summary> Create a background geometric drawing for a tank. </summary>
    /// <param name="a_brush">brush for filling the bsckground</param>
    /// <param name="a_pen">pen for the background contour</param>
    /// <returns>result geometric drawing</returns>
    private GeometryDrawing backgroundDrawing( Brush a_brush, Pen a_pen )
    {
      // rectangle container for a container
      var result = new GeometryDrawing();
      result.Brush = a_brush;
      result.Pen = a_pen;

      var rectangle = new GeometryGroup();

      // components of the rectangle
      var rectangleGeometry = new RectangleGeometry( new Rect( - width / 2, - height / 2, width, height ) );
      rectangle.Children.Add( rectangleGeometry );

      result.Geometry = rectangle;

      return result;
    }

    /// <summary> Gets the biggest side of the container from height and volume fillingLimit. </summary>
    /// <returns> biggest side in the container </returns>
    private double getMaxSize()
    {
      double result = H;
      if ( type == EContainerType.HORIZONTAL_CYLINDER )
      {
        // For a lying tank the level range H covers its diameter, so its length L competes with H;
        // for other types the width D does.
        if ( L > H )
        {
          result = L;
        }
      }
      else
      {
        if ( D > H )
        {
          result = D;
        }
      }
      return result;
    }

    /// <summary> Create a tank geometric drawing for the container. </summary>
    /// <param name="a_center"> Centre of the tank. </param>
    /// <param name="a_brush"> Brush for filling tank. </param>
    /// <param name="a_pen"> Color for drawing the tank. </param>
    /// <param name="a_bTank"> TRUE for drawing a closed tank else the liquid inside the tank.</param>
    /// <returns> result geometric drawing </returns>
    private GeometryDrawing tankDrawing( Point a_center, Brush a_brush, Pen a_pen, bool a_bTank )
    {
      // circle container for a container
      var result = new GeometryDrawing();
      result.Brush = a_brush;
      result.Pen = a_pen;

      var circle = new GeometryGroup();

      // Scale factor between creation of the drawing to actual size
      double maxSize = getMaxSize();
      // Multiplying by height/maxSize converts millimetres to DIP so the largest dimension spans
      // the drawing height. For example, height 180 and maxSize 1800 give 0.1 DIP per mm, so a
      // body 1800 mm tall runs from Y -90 to +90. Y grows downward, so the bottom is at +offsetY.
      // maxSize must be non-zero.
      double radiusX = D * this.height / maxSize / 2;
      // mm to DIP + Offset to the Y-Axis
      double offsetY = this.H * this.height / maxSize / 2;


      Geometry circleGeometry;
      switch ( this.type )
      {
        case EContainerType.BALL:
          circleGeometry = new EllipseGeometry( a_center, radiusX, radiusX );
          break;
        case EContainerType.CHARACTERISTIC:
          circleGeometry = new PathGeometry();
          var figCustom = new PathFigure();
          // The outline starts at the bottom centre, H/2 below the centre, and each grid level is
          // measured up from there. The first grid point is therefore expected at level 0.
          figCustom.StartPoint = new Point( a_center.X, a_center.Y + offsetY ); // at the incline

          // Index 0 has no lower neighbour to form an interval with. Each interval's radius is
          // placed at its upper level. The left side runs bottom to top and the right side is
          // mirrored top to bottom, so the figure stays one closed loop.
          for ( int nIndex = 1; nIndex < gridPoints; nIndex++ ) // without the first 0 value
          {
            double a = this.characteristic[ nIndex ].Y - this.characteristic[ nIndex - 1 ].Y;
            double b = this.characteristic[ nIndex ].X - this.characteristic[ nIndex - 1 ].X;
            // Each interval's cross-section is treated as a circle whose area is Δvolume/Δlevel,
            // so its radius is sqrt(area/π). For example, a Δvolume of 314.16 over a Δlevel of 1
            // gives an area of 314.16 and a radius of 10 before scaling. Levels must strictly
            // increase, because equal levels divide by zero. Volumes must not fall, because a
            // negative area gives NaN.
            double x = Math.Sqrt( a / b / Math.PI ) * this.height / maxSize;
            double y = this.characteristic[ nIndex ].X * this.height / maxSize;
            figCustom.Segments.Add( new LineSegment( new Point( a_center.X - x, a_center.Y + offsetY - y ), true ) );
          }

          // add top point of the tank
          figCustom.Segments.Add( new LineSegment( new Point( a_center.X, a_center.Y - offsetY ), true ) );

          for ( int nIndex = gridPoints - 1; nIndex >= 1; nIndex-- ) // from top to bottom without the first 0 value
          {
            double a = this.characteristic[ nIndex ].Y - this.characteristic[ nIndex - 1 ].Y;
            double b = this.characteristic[ nIndex ].X - this.characteristic[ nIndex - 1 ].X;
            double x = Math.Sqrt( a / b / Math.PI ) * this.height / maxSize;
            double y = this.characteristic[ nIndex ].X * this.height / maxSize;
            figCustom.Segments.Add( new LineSegment( new Point( a_center.X + x, a_center.Y + offsetY - y ), true ) );
          }

          // add start point of the tank
          figCustom.Segments.Add( new LineSegment( new Point( a_center.X, a_center.Y + offsetY ), true ) );

          ((PathGeometry) circleGeometry ).Figures.Add( figCustom );
          break;
        case EContainerType.VERTICAL_CYLINDER:
        case EContainerType.HORIZONTAL_CYLINDER:
          {
            var figCylindrical = new PathGeometry();
            // The body is drawn with its axis along Y and then rotated by 90 - angle about the
            // origin, so an angle of 0 lays the axis horizontal and 90 leaves it upright. The
            // rotation is about (0,0), which matches a_center because every caller passes (0,0).
            figCylindrical.Transform = new RotateTransform( 90 - angle );
            circleGeometry = figCylindrical;
            var figContour = new PathFigure();

            offsetY = this.H * this.height / maxSize / 2;

            if ( this.type == EContainerType.HORIZONTAL_CYLINDER )
            {
              // A lying tank's axis spans its length L, not the level range H.
              offsetY = this.L * this.height / maxSize / 2; // circumvent bug
            }

            if ( this.bottom == EContainerBottomShape.FLAT )
            {
              figContour.StartPoint = new Point( a_center.X - radiusX, a_center.Y - offsetY );

              figContour.Segments.Add( new LineSegment( new Point( a_center.X - radiusX, a_center.Y + offsetY ), true ) );
              figContour.Segments.Add( new LineSegment( new Point( a_center.X + radiusX, a_center.Y + offsetY ), true ) );
              figContour.Segments.Add( new LineSegment( new Point( a_center.X + radiusX, a_center.Y - offsetY ), true ) );
              figContour.Segments.Add( new LineSegment( new Point( a_center.X - radiusX, a_center.Y - offsetY ), true ) );
            }
            else // EContainerBottomShape.TankWithRadiusCone
            {
              double circleRadius = radius * this.height / maxSize;
              double hb = this.Hb * this.height / maxSize;

              // The straight sides stop hb short of each end, and the arc bulges outward by its
              // cap height, which is hb. The dished ends therefore reach exactly ±offsetY and the
              // overall length is unchanged. For example, D 80 mm and radius 50 mm put 20 mm of
              // each end in the arc.
              figContour.StartPoint = new Point( a_center.X - radiusX, a_center.Y - ( offsetY - hb ) );
              figContour.Segments.Add( new LineSegment( new Point( a_center.X - radiusX, a_center.Y + ( offsetY - hb ) ), true ) );
              figContour.Segments.Add( new ArcSegment( new Point( a_center.X + radiusX, a_center.Y + ( offsetY - hb ) ), new Size( circleRadius, circleRadius ), 0, false, SweepDirection.Counterclockwise, true ) );
              figContour.Segments.Add( new LineSegment( new Point( a_center.X + radiusX, a_center.Y - ( offsetY - hb ) ), true ) );
              figContour.Segments.Add( new ArcSegment( new Point( a_center.X - radiusX, a_center.Y - ( offsetY - hb ) ), new Size( circleRadius, circleRadius ), 0, false, SweepDirection.Counterclockwise, true ) );
            }
            ((PathGeometry) circleGeometry ).Figures.Add( figContour );
            break;
          }
        default:
          circleGeometry = new EllipseGeometry( a_center, radiusX, radiusX );
          break;
      }

      if ( a_bTank )
      {
        circle.Children.Add( circleGeometry );
      }
      else
      {
        RectangleGeometry rectangleGeometry;
        if ( this.type != EContainerType.HORIZONTAL_CYLINDER && this.type != EContainerType.BALL )
        {
          // This cuts away the part of the body above the permissible height. For example, H 1800
          // and Hmark 1200 remove the top third. The rectangle spans the full drawing width, so
          // any body width is covered. An Hmark above H gives a negative height, which Size
          // rejects with an exception.
          rectangleGeometry = new RectangleGeometry( new Rect( new Point( a_center.X - width / 2, a_center.Y - offsetY ), new Size( width, offsetY * 2 * ( 1 - Hmark / H ) ) ) );
        }
        else
        {
          // Lying and spherical bodies fill across their diameter, so the cut is measured against
          // D from the top of the circle instead of against H.
          Point pnt = new Point( a_center.X - width / 2, a_center.Y - radiusX );
          Size size = new Size( width, radiusX * 2 * ( 1 - Hmark / D ) );
          Rect rect = new Rect( pnt, size );
          rectangleGeometry = new RectangleGeometry( rect );
        }
        // What remains after excluding the rectangle is the liquid.
        Geometry combineRectangleGeometry =  Geometry.Combine( circleGeometry, rectangleGeometry, GeometryCombineMode.Exclude, Transform.Identity );
        circle.Children.Add( combineRectangleGeometry );
      }

      result.Geometry = circle;

      return result;
    }

    /// <summary>
    /// Draw the container overview image by a-parameters.
    /// </summary>
    /// <param name="a_parameters"> parameter list container, characteristic, container system </param>
    /// <returns> result image. </returns>
    public static System.Windows.Controls.Image drawContainerImage( IList< ITreeItem > a_parameters, IApplicationInfo a_applicationInfo )
    {
      // create shared items.
      int valueIndex = 0;
      // The short names are read at fixed positions before valueIndex advances, so index 12 here
      // is absolute.
      var diameterShortName = a_parameters[ 5 ].shortName;
      var heightShortName = a_parameters[ 8 ].shortName;
      var permissibleHeightShortName = a_parameters[ 9 ].shortName;
      var measuringLineShortName = a_parameters[ valueIndex + 12 ].shortName;

      // The factory calls read the list in sequence through valueIndex, so container,
      // characteristic and container system must be created in this order.
      CContainer container = CMediaFactory.createContainerFromData( a_parameters, ref valueIndex );
      CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData( a_parameters, ref valueIndex );
      CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData( a_parameters, ref valueIndex );

      // The container is initialised with the grid point count before the characteristic is
      // initialised against it.
      container.init( characteristic.gridPoints );
      _ = container.isValid;

      characteristic.init( container, 1000 );

      // standard Overview Image
      var result = drawContainerImage( container, diameterShortName, heightShortName, permissibleHeightShortName, container.measuringLineHeight, measuringLineShortName, containerSystem.nominalCapacity, characteristic );
      result.Margin = new Thickness( 5 );

      return result;
    }

    /// <summary>
    /// Draw the container overview image.
    /// </summary>
    /// <param name="a_container">container </param>
    /// <param name="a_strDiameterShortName">shortname </param>
    /// <param name="a_strHeightShortName">shortname</param>
    /// <param name="a_strPermissibleHeightShortName">shortname </param>
    /// <param name="a_fMeasuringLineHeight">height of the measuring line </param>
    /// <param name="a_strMeasuringLineShortName">shortname </param>
    /// <param name="a_nominalCapacity">nominal capacity </param>
    /// <param name="a_characteristic">characteristic </param>
    /// <returns>image </returns>
    public static System.Windows.Controls.Image drawContainerImage( CContainer a_container, string a_strDiameterShortName, string a_strHeightShortName, string a_strPermissibleHeightShortName, double a_fMeasuringLineHeight, string a_strMeasuringLineShortName, ENominalCapacity a_nominalCapacity, CCharacteristic a_characteristic )
    {
      // The main window supplies the text formatting mode and DPI for all text measurement, so it
      // must exist before an image is drawn.
      var drawing = new CContainerDrawing( Application.Current.MainWindow );

      drawing.isOverview = false; // double calls of SummaryData.SummaryContent() fix

      drawing.type = a_container.type;
      drawing.bottom = a_container.bottomShape;
      drawing.D = a_container.diameter;
      // L takes the container's height; getMaxSize uses L only for lying tanks.
      drawing.L = a_container.height;
      drawing.Hmark = a_container.permissibleHeight;
      drawing.angle = a_container.angle;
      drawing.fillingLimit = a_container.permissibleFillingLimit;

      // radius = average of all ends
      if ( a_container.parts.Any( item => item is CContainerEnd ) )
      {
        // The dished-end radius is the average over all end parts; without ends it is 0.
        drawing.radius = a_container.parts.Where( part => part is CContainerEnd ).Select( part => ( ( CContainerEnd )part ).radius ).Average();
      }
      else
      {
        drawing.radius = 0;
      }
      drawing.Hs 		= a_fMeasuringLineHeight;
      drawing.bMCN	= ( a_nominalCapacity == ENominalCapacity.MAX );
      // find out how many grid points are in use.....
      drawing.gridPoints = a_characteristic.gridPoints.Count;
      // Create points list from grid points
      drawing.characteristic = new List< Point >( a_characteristic.gridPoints.Count );
      foreach ( var gridpoint in a_characteristic.gridPoints )
      {
        drawing.characteristic.Add( new Point( gridpoint.level, gridpoint.volume ) );
      }

      drawing.textDI   = a_strDiameterShortName;
      drawing.textH    = a_strHeightShortName;
      drawing.textHvalid = a_strPermissibleHeightShortName;
      drawing.textHs 	 = a_strMeasuringLineShortName;

      System.Windows.Controls.Image result = new Image();
      result.Stretch   = Stretch.Uniform;
      result.StretchDirection = StretchDirection.Both;

      result.MinWidth  = 600;
      result.MinHeight = 300;

      result.Source = new DrawingImage( drawing.createTankDrawing() );

      return result;
    }

    /// <summary>
    /// Draw the right legend element.
    /// </summary>
    /// <param name="drawingGroup">drawing group to add the legend to </param>
    /// <param name="a_strText"> text of the legend </param>
    /// <param name="a_fPositionX"> X axis </param>
    /// <param name="a_fPositionY"> Y axis </param>
    /// <param name="a_alignment"> TextAlignment.Left - draw the vertical line on left side,  TextAlignment.Right - draw the vertical line on left side,. </param>
    private void drawLegend( DrawingGroup drawingGroup, string a_strText, double a_fPositionX, double a_fPositionY, TextAlignment  a_alignment)
    {
      Size a_cTextSize = getTextSize( a_strText );

      if ( a_alignment == TextAlignment.Left )
      {
        drawingGroup.Children.Add( textDrawing( a_strText, new Point( a_fPositionX, a_fPositionY ), a_alignment ) );
        drawingGroup.Children.Add( lineDrawing( new Point( a_fPositionX + a_cTextSize.Width + DEFAULT_MARGIN, a_fPositionY ) ) );
      }
      else if ( a_alignment == TextAlignment.Right )
      {
        drawingGroup.Children.Add( textDrawing( a_strText, new Point( a_fPositionX, a_fPositionY ), a_alignment ) );
        // Right-aligned text ends at a_fPositionX, so the line starts one margin left of the text
        // and runs to the axis.
        drawingGroup.Children.Add( lineDrawing( new Point( a_fPositionX - a_cTextSize.Width - DEFAULT_MARGIN, a_fPositionY  ) ) );
      }
    }

    /// <summary> Add a text to the drawing container. </summary>
    /// <param name="a_strText">text value of the left side</param>
    /// <param name="a_startPoint">create at this starting position</param>
    /// <param name="a_textAlignement">left or right</param>
    /// <returns>result geometric drawing</returns>
    private GeometryDrawing textDrawing( string a_strText, Point a_startPoint, TextAlignment a_textAlignement )
    {
      // triangles drawings container for a container
      var result = new GeometryDrawing();
      result.Brush = Brushes.Black;

      var triangles = new GeometryGroup();

      #region components of the triangle
      // create a formatted text
      var textGeometry = new FormattedText( a_strText, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, m_typeFace, ARROW_SIZE, Brushes.Black, null, TextOptions.GetTextFormattingMode( m_frameworkElement ), VisualTreeHelper.GetDpi( m_frameworkElement ).PixelsPerDip );
      // adjust text in vertical direction to align the lines
      textGeometry.TextAlignment = a_textAlignement;
      // Shifting by half the text height centres the text vertically on the given Y. Callers pass
      // a line's Y plus or minus half a text height to place text just below or above that line.
      a_startPoint.Y = a_startPoint.Y - ( textGeometry.Height / 2 );

      triangles.Children.Add( textGeometry.BuildGeometry( a_startPoint ) );
      #endregion

      result.Geometry = triangles;
      return result;
    }

    /// <summary> Add a line the container drawing. </summary>
    /// <param name="a_startPoint"> from this point line will be drawn to radiusX </param>
    /// <returns> result geometric drawing </returns>
    private GeometryDrawing lineDrawing( Point a_startPoint )
    {
      // The single-point form draws horizontally to the centre axis x = 0.
      return lineDrawing( a_startPoint, new Point( 0, a_startPoint.Y ) );
    }

    /// <summary> Add a line the container drawing. </summary>
    /// <param name="a_startPoint"> from this point line will be drawn </param>
    /// <param name="a_endPoint"> to this point line will be drawn </param>
    /// <returns>result geometric drawing</returns>
    private GeometryDrawing lineDrawing( Point a_startPoint, Point a_endPoint )
    {
      // triangles drawings container for a container
      var result = new GeometryDrawing();
      result.Brush = Brushes.Black;

      var lines = new GeometryGroup();

      // The Thickness initializer overrides the 0 passed to the constructor, so lines are 1 DIP
      // wide.
      result.Pen = new Pen( new SolidColorBrush( Colors.Black ), 0 ) { Thickness = 1 };

      // components of the line
      var lineGeometry = new LineGeometry( a_startPoint, a_endPoint );
      lines.Children.Add( lineGeometry );

      result.Geometry = lines;
      return result;
    }

    /// <summary> Get the size of the formatted text. </summary>
    /// <param name="a_strText">text</param>
    /// <returns>size of the formatted text</returns>
    private Size getTextSize( string a_strText )
    {
      // The em size is ARROW_SIZE, the same as in textDrawing. The layout arithmetic relies on
      // both measuring identically, and changing ARROW_SIZE also changes every text size.
      var textGeometry = new FormattedText( a_strText, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, m_typeFace, ARROW_SIZE, Brushes.Black, null, TextOptions.GetTextFormattingMode( m_frameworkElement ), VisualTreeHelper.GetDpi( m_frameworkElement ).PixelsPerDip );
      return new Size( textGeometry.Width, textGeometry.Height);
    }

    /// <summary> Add a rectangle with no-line parameter. </summary>
    /// <param name="a_point"> Draw the rectangle around a point. </param>
    /// <param name="a_strText"> Text in the rectangle. </param>
    /// <returns> result geometric drawing </returns>
    private GeometryDrawing rectangleTextDrawing( Point a_point, string a_strText )
    {
      // arrows drawings container for a container
      var result = new GeometryDrawing();
      result.Brush = Brushes.White;

      var rectangles = new GeometryGroup();

      result.Pen = new Pen( new SolidColorBrush( Colors.Black ), 0 ) { Thickness = 1 };

      Size stringSize = getTextSize( a_strText );

      // create the drawing
      a_point.Offset( - stringSize.Width / 2 - 2.5, - stringSize.Height / 2 - 2.5 );
      stringSize.Width += 5;
      stringSize.Height += 5;

      var rectangleGeometry = new RectangleGeometry() { Rect = new Rect( a_point, stringSize ) };
      rectangles.Children.Add( rectangleGeometry );

      result.Geometry = rectangles;
      return result;
    }

    /// <summary> Add an arrow with no-line parameter. </summary>
    /// <param name="a_point"> Draw the triangle around a point. </param>
    /// <param name="a_angle"> Angle for the arrow in degrees </param>
    /// <returns>result geometric drawing</returns>
    private GeometryDrawing arrowDrawing( Point a_point, double a_angle )
    {
      var result = new GeometryDrawing();
      result.Pen = new Pen( new SolidColorBrush( Colors.Black ), 1);

      var figArrow = new PathGeometry();
      figArrow.Transform = new RotateTransform( a_angle, a_point.X, a_point.Y );

      Geometry arrowGeometry = figArrow;

      var arrowHead = new PathFigure();
      // The head is an open chevron, pen only with no brush, pointing toward +X with its tip on
      // a_point. ARROW_SIZE is its length and ARROW_ACUTENESS its half-width. Rotating about the
      // tip then sets the direction; positive angles turn clockwise because Y grows downward.
      arrowHead.StartPoint = new Point( a_point.X - ARROW_SIZE, a_point.Y - ARROW_ACUTENESS );
      arrowHead.Segments.Add( new LineSegment( a_point, true ) );
      arrowHead.Segments.Add( new LineSegment( new Point( a_point.X - ARROW_SIZE, a_point.Y + ARROW_ACUTENESS ), true ) );
      ((PathGeometry)arrowGeometry).Figures.Add( arrowHead );

      result.Geometry = arrowGeometry;

      return result;
    }

    /// <summary>
    /// Draw full legend element with a horizontal/ vertical line and to arrows with points and guide text.
    /// </summary>
    /// <param name="a_strText"> text of the legend </param>
    /// <param name="a_point1"> point 1 on container </param>
    /// <param name="a_point2"> point 2 on container</param>
    private void drawLegendArrow( DrawingGroup drawingGroup, string a_strText, Point a_point1, Point a_point2 )
    {
      Point pText = new Point( ( a_point1.X + a_point2.X ) / 2, ( a_point1.Y + a_point2.Y ) / 2 );

      drawingGroup.Children.Add( lineDrawing( a_point1, a_point2 ) );

      // Arrowheads are added only for vertical or horizontal segments. a_point1 must be the lower
      // end of a vertical segment or the left end of a horizontal one, since its head is turned to
      // point down or left. Swapped points make both heads point inward.
      if ( a_point1.X == a_point2.X )
      {
        drawingGroup.Children.Add( arrowDrawing( a_point1, 90 ) );
        drawingGroup.Children.Add( arrowDrawing( a_point2, -90 ) );
      }

      if ( a_point1.Y == a_point2.Y )
      {
        drawingGroup.Children.Add( arrowDrawing( a_point1, 180 ) );
        drawingGroup.Children.Add( arrowDrawing( a_point2, 0 ) );
      }

      // The white box is added before the text so it hides the arrow line behind the label without
      // covering the label.
      drawingGroup.Children.Add( rectangleTextDrawing( pText, a_strText ) );
      drawingGroup.Children.Add( textDrawing( a_strText, pText, TextAlignment.Center ) );
    }

    #endregion Methods

    /// <summary> Typeface for all texts in the drawing. </summary>
    private Typeface m_typeFace;

    /// <summary> FrameworkElement from Container for TextHintingMode. </summary>
    private FrameworkElement m_frameworkElement;
  }
}
