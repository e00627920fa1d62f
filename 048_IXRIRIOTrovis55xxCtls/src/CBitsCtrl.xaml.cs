/*
 * Shows 96 bits as a row of clickable cells and keeps them in a byte table that callers exchange
 * as a hex string. SetBits parses the hex into the table and GetBits formats it back.
 * UserControl_Loaded builds the cell grid and paints each cell from the table, so SetBits must
 * come before the control loads for the cells to show its data. Clicking a cell, or dragging
 * across cells with a button held, sets or clears that cell's bit and sets Position to its index,
 * which raises the bubbling PositionChanged event. While the pointer is over the cells, two
 * triangle markers above and below them follow its x position.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IXRIRIO.Trovis55xxCtls {
  /// <summary>
  /// Interaction logic for CBitsCtrl.xaml
  /// </summary>
  public partial class CBitsCtrl : UserControl {
    /// <summary>
    /// Cells by index 0 to 95, filled in UserControl_Loaded.
    /// </summary>
    public Dictionary<int, Rectangle> rects;
    public Dictionary<int, bool> states;
    int m_size;
    Grid myGrid;
    int m_nBitBegin;
    int m_nActiveBit;
    int lastVisited = -1;
    bool bLeft = false;
    bool bRight = false;
    DateTime lastTime = DateTime.Now;
    public double m_max;
    public double m_min;
    Polygon m_Up;
    Polygon m_Down;
    public int position;

    /// <summary>
    /// Bit store, most significant bit first: cell i is bit 0x80 &gt;&gt; (i % 8) of byte i / 8. It
    /// starts at 12 bytes, exactly the 96 cells the grid reads.
    /// </summary>
    byte[] m_pTableData = new byte[12];

    /// <summary>
    /// Index of the last cell entered or clicked; each change goes through OnPositionChanged.
    /// </summary>
    public int Position {
      get { return (int)GetValue(PositionProperty); }
      set { SetValue(PositionProperty, value); }
    }

    /// <summary>
    /// Stored in each cell's Tag so that handlers can get the cell index and its on state from the
    /// sender.
    /// </summary>
    class RectData {
      public int id;
      public bool bOn;
      public RectData() {
        id = -1;
        bOn=false;
      }
      public RectData(int ix, bool state) {
        id = ix;
        bOn = state;
      }
    }
    public CBitsCtrl() {
      InitializeComponent();
      rects = new Dictionary<int, Rectangle>();
      states = new Dictionary<int, bool>();
    }

    public static readonly DependencyProperty PositionProperty =
        DependencyProperty.Register("Position", typeof(int),
        typeof(CBitsCtrl), new FrameworkPropertyMetadata(0, new PropertyChangedCallback(OnPositionChanged)));

    
    public event RoutedPropertyChangedEventHandler<int> PositionChanged {
      add {
        AddHandler(PositionChangedEvent, value);
      }
      remove {
        RemoveHandler(PositionChangedEvent, value);
      }
    }

    public static readonly RoutedEvent PositionChangedEvent =
        EventManager.RegisterRoutedEvent("Position",
        RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(CBitsCtrl));

    /// <summary>
    /// Packs the old and new Position values into routed args for PositionChangedEvent and hands
    /// them to the instance method, which raises the event so that handlers higher in the element
    /// tree receive it.
    /// </summary>
    private static void OnPositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
      CBitsCtrl ctrl = (CBitsCtrl)obj;
      RoutedPropertyChangedEventArgs<int> routed = new RoutedPropertyChangedEventArgs<int>((int)args.OldValue, (int)args.NewValue, CBitsCtrl.PositionChangedEvent);
      ctrl.OnPositionChanged(routed);
    }

    protected virtual void OnPositionChanged(RoutedPropertyChangedEventArgs<int> args) {
      RaiseEvent(args);
    }
    /// <summary>
    /// Writes m_size bytes as two uppercase hex digits each, so {0x80, 0x0F} gives "800F". m_size
    /// is 0 until SetBits runs, so before that the result is empty. Always returns true.
    /// </summary>
    public bool GetBits(ref string strData) {
      strData = string.Empty;
      for (int i = 0; i < m_size; i++) {
        var a = string.Format("{0:X2}", m_pTableData[i]);
        strData += a;
      }
      return true;
    }
    /// <summary>
    /// Reads two hex digits per byte; an odd length returns false and leaves the table as it was.
    /// "800F" gives m_size 2 and bytes {0x80, 0x0F}, and an empty string gives an empty table.
    /// Convert.ToByte throws FormatException on a non-hex pair.
    /// </summary>
    public bool SetBits(ref string strData) {
      int nLen = strData.Length;
      if (nLen % 2 != 0)
        return false;

      m_size = nLen / 2;
      m_pTableData = new byte[m_size];

      for(int i = 0; i < m_size; i++) {
        string s = strData.Substring(i * 2, 2);
        m_pTableData[i] =  Convert.ToByte(s, 16 );
      }
      return true;
    }
    /// <summary>
    /// Builds the cell row in grid row 2 and the markers in rows 1 and 3. Each cell's fill comes
    /// from bytes 0 to 11 of m_pTableData, so the table must hold at least 12 bytes by the time
    /// this runs.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e) {

      int nWidth = (int)Width;
      int nHeight = (int)mainGrid.RowDefinitions[2].Height.Value;
      myGrid = new Grid();
      // Rounds the width down to a multiple of 96: Width 1000 gives 960, and each cell is 1000 /
      // 96 = 10 pixels wide by integer division.
      myGrid.Width = nWidth - (nWidth % 96);
      myGrid.Height = nHeight;

      myGrid.HorizontalAlignment = HorizontalAlignment.Left;
      myGrid.VerticalAlignment = VerticalAlignment.Center;

      ColumnDefinition[] colDef = new ColumnDefinition[96];
      RowDefinition[] rowDef = new RowDefinition[1];

      for (int i = 0; i < 96; i++) {
        ColumnDefinition cd = new ColumnDefinition();
        cd.Width = new GridLength(1, GridUnitType.Star);
        colDef.SetValue(cd, i);
        myGrid.ColumnDefinitions.Add(cd);
      }

      RowDefinition rd = new RowDefinition();
      rd.Height = new GridLength(1, GridUnitType.Star);
      myGrid.RowDefinitions.Add(rd);
      rowDef.SetValue(rd, 0);

      for (int i = 0; i < 96; i++) {
        System.Windows.Shapes.Rectangle rect = new System.Windows.Shapes.Rectangle();
        rect.Height = nHeight;

        Binding b = new Binding("myGrid.RowDefinitions[0].Height");
        BindingOperations.SetBinding(rect, Rectangle.HeightProperty, b);
        rect.Width = nWidth / 96;

        rect.Stroke = System.Windows.Media.Brushes.Black;
        rect.StrokeThickness = 0.5;
        rect.MouseRightButtonDown += rectangle_MouseRightButtonDown;
        rect.MouseLeftButtonDown += rectangle_MouseLeftButtonDown;
        // One handler covers enter, move and leave, so dragging with a button held paints every
        // cell the pointer crosses.
        rect.MouseEnter += rect_MouseEnter;
        rect.MouseMove += rect_MouseEnter;
        rect.MouseLeave += rect_MouseEnter;
        rect.IsMouseDirectlyOverChanged += rect_IsMouseDirectlyOverChanged;
        Grid.SetRow(rect, 0);
        Grid.SetColumn(rect, i);
        Grid.SetColumnSpan(rect, 1);
        Grid.SetRowSpan(rect, 1);
        rect.IsHitTestVisible = true;
        int nByteIndex = i / 8;
        int nBitIndex = i % 8;

        // Cell 13, for example, reads byte 1 with mask 0x80 >> 5 = 0x04.
        bool bOn = (m_pTableData[nByteIndex] & (0x80 >> nBitIndex)) != 0;
        rect.Fill = bOn ? System.Windows.Media.Brushes.Blue : System.Windows.Media.Brushes.White;
        rect.SetValue(Rectangle.TagProperty, new RectData(i, bOn));
        rects.Add(i, rect);

        rect.VerticalAlignment = VerticalAlignment.Stretch;
        myGrid.Children.Add(rect);
      }

      myGrid.Margin = new Thickness(0, 0, 0, 0);
      myGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
      mainGrid.Children.Add(myGrid);

      mainGrid.VerticalAlignment = VerticalAlignment.Stretch;
      Grid.SetRow(myGrid, 2);
      Grid.SetColumn(myGrid, 0);

      // d is the height of row 1 and sizes both triangles as d by d, so they fit the marker rows.
      double d = mainGrid.RowDefinitions[1].Height.Value;
      m_Up = new Polygon();
      m_Up.Stroke = System.Windows.Media.Brushes.Black;
      m_Up.Fill = System.Windows.Media.Brushes.Blue;
      m_Up.StrokeThickness = 1;
      m_Up.HorizontalAlignment = HorizontalAlignment.Left;
      m_Up.VerticalAlignment = VerticalAlignment.Top;
      // Upward-pointing triangle, placed in row 3 below the cells.
      System.Windows.Point p1 = new System.Windows.Point(d / 2, 0);
      System.Windows.Point p2 = new System.Windows.Point(d, d);
      System.Windows.Point p3 = new System.Windows.Point(0, d);
      PointCollection myPointCollection = new PointCollection();
      myPointCollection.Add(p1);
      myPointCollection.Add(p2);
      myPointCollection.Add(p3);
      m_Up.Points = myPointCollection;

      m_Up.Visibility = Visibility.Hidden;
      Grid.SetRow(m_Up, 3);
      m_Up.Margin = new Thickness(0, 0, 0, 0);
      mainGrid.Children.Add(m_Up);
      

      m_Down = new Polygon();
      m_Down.Stroke = System.Windows.Media.Brushes.Black;
      m_Down.Fill = System.Windows.Media.Brushes.Blue;
      m_Down.StrokeThickness = 1;
      m_Down.HorizontalAlignment = HorizontalAlignment.Left;
      m_Down.VerticalAlignment = VerticalAlignment.Top;
      // Downward-pointing triangle, placed in row 1 above the cells.
      p1 = new System.Windows.Point(0, 0);
      p2 = new System.Windows.Point(d / 2, d);
      p3 = new System.Windows.Point(d, 0);
      myPointCollection = new PointCollection();
      myPointCollection.Add(p1);
      myPointCollection.Add(p2);
      myPointCollection.Add(p3);

      m_Down.Points = myPointCollection;
      Grid.SetRow(m_Down, 1);
      m_Down.Margin = new Thickness(0, 0, 0, 0);
      m_Down.Visibility = Visibility.Hidden;
      mainGrid.Children.Add(m_Down);
      mainGrid.Margin = new Thickness(0, 0, 0, 0);
    }

    private void rect_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e) {
      Rectangle rect = (Rectangle)sender;
      RectData id = (RectData)rect.GetValue(Rectangle.TagProperty);
      var strDebugText = string.Format("rect_IsMouseDirectlyOverChanged = {0} ", id.id);
    }

    private void rectangle_MouseLeave(object sender, MouseEventArgs e) {
      // -1 lies outside the cell indices 0 to 95.
      SetValue(PositionProperty, -1);
      return;
    }

    /// <summary>
    /// With the left button held the cell is set and painted blue, and with the right button held
    /// it is cleared and painted white. With neither button held the table stays as it is. In every
    /// case Position becomes the cell index.
    /// </summary>
    private void rect_MouseEnter(object sender, MouseEventArgs e) {

      Rectangle rect = (Rectangle)sender;
      RectData id = (RectData)rect.GetValue(Rectangle.TagProperty);

      var strDebugText = string.Format("rect_MouseEnter source rectangle is ={0} ", id.id);
      bool bMake = true;
      if (e.LeftButton == MouseButtonState.Pressed) {
        rect.Fill = System.Windows.Media.Brushes.Blue;
        id.bOn = true;
      } else if (e.RightButton == MouseButtonState.Pressed) {
        rect.Fill = System.Windows.Media.Brushes.White;
        id.bOn = false;
      } else {
        bMake = false;
      }

      if (bMake) {

        int nIx = id.id;
        int nByteIndex = nIx / 8;
        int nBitIndex = nIx % 8;
        // For cell 13 this is byte 1 with mask 0x04; clearing ANDs the byte with 0xFB.
        int nBitMask = (0x80 >> nBitIndex);

        if (id.bOn) {
          m_pTableData[nByteIndex] |= (byte)nBitMask;
        } else {
          m_pTableData[nByteIndex] &= (byte)~nBitMask;
        }
        rect.SetValue(Rectangle.TagProperty, id);

      }
      SetValue(PositionProperty, id.id);
    }

    /// <summary>
    /// Always clears the cell: bOn is set to false first, so the else branch ANDs the byte with the
    /// inverted mask.
    /// </summary>
    private void rectangle_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
      Rectangle sen = (Rectangle)sender;
      RectData id = (RectData)sen.GetValue(Rectangle.TagProperty);
      sen.Fill = System.Windows.Media.Brushes.White;
      id.bOn = false;

      int nIx = id.id;
      int nByteIndex = nIx / 8;
      int nBitIndex = nIx % 8;
      int nBitMask = (0x80 >> nBitIndex);

      if (id.bOn ) {
        m_pTableData[nByteIndex] |= (byte)nBitMask;
      } else {
        m_pTableData[nByteIndex] &= (byte)~nBitMask;
      }

      sen.SetValue(Rectangle.TagProperty, id);
      SetValue(PositionProperty, id.id);
    }
    /// <summary>
    /// Always sets the cell: bOn is true, so the byte is ORed with the mask; cell 0, for example,
    /// ORs byte 0 with 0x80.
    /// </summary>
    private void rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      Rectangle sen = (Rectangle)sender;
      RectData id = (RectData)sen.GetValue(Rectangle.TagProperty);
      sen.Fill = System.Windows.Media.Brushes.Blue;
      id.bOn = true;

      int nIx = id.id;
      int nByteIndex = nIx / 8;
      int nBitIndex = nIx % 8;
      int nBitMask = (0x80 >> nBitIndex);

      if(id.bOn) {
        m_pTableData[nByteIndex] |= (byte)nBitMask;
      } else {
        m_pTableData[nByteIndex] &= (byte)~nBitMask;
      }
      sen.SetValue(Rectangle.TagProperty, id);
      SetValue(PositionProperty, id.id);
    }

    /// <summary>
    /// p is relative to the cell grid and is used for hit testing; p1 is relative to the whole
    /// control and is used to place the markers.
    /// </summary>
    private void mainGrid_MouseMove(object sender, MouseEventArgs e) {
      System.Windows.Point p = e.MouseDevice.GetPosition(myGrid);
      System.Windows.Point p1 = e.MouseDevice.GetPosition(mainGrid);
      if(myGrid.IsMouseOver) {

        var d = mainGrid.RowDefinitions[1].Height.Value;
        var d2 = d / 2;


        // Finds the cell under p. When nothing is hit, capture is released below so that the
        // pointer can leave the grid.
        IInputElement iie = myGrid.InputHitTest(p);
        var rect = iie as Rectangle;

        if (rect != null) {
          Rectangle sen = rect;
          RectData id = (RectData)sen.GetValue(Rectangle.TagProperty);
          string ss = string.Format("mainGrid_MouseMove source is ={0} -- {1} ", e.OriginalSource, id.id);
          System.Diagnostics.Trace.WriteLine(ss);
        } else {
          string ss = string.Format("mainGrid_MouseMove source is ={0} -- {1} ", e.OriginalSource, iie == null ? "null" : iie.ToString());
          System.Diagnostics.Trace.WriteLine(ss);
        }
        if(iie == null)
          Mouse.Capture(null);
        // Shifts each marker left by half its width d so that its centre sits at the pointer's x
        // position.
        m_Up.Margin = new Thickness(p1.X - d2, 0, 0, 0);
        m_Down.SetValue(FrameworkElement.MarginProperty, new Thickness(p1.X - d2, 0, 0, 0));

        m_Down.Visibility = Visibility.Visible;
        m_Up.Visibility = Visibility.Visible;
      } else {
        m_Down.Visibility = Visibility.Hidden;
        m_Up.Visibility = Visibility.Hidden;
      }


    }

    private void mainGrid_MouseEnter(object sender, MouseEventArgs e) {
      string ss = string.Format("mainGrid_MouseEntere source  ={0} ", e.OriginalSource);
      System.Diagnostics.Trace.WriteLine(ss);
      // SubTree capture keeps mouse input on myGrid and its cells while the pointer is over the
      // control.
      Mouse.Capture(myGrid, CaptureMode.SubTree);
    }

    private void mainGrid_MouseLeave(object sender, MouseEventArgs e) {
      string ss = string.Format("mainGrid_MouseLeave source  ={0} ", e.OriginalSource);
      System.Diagnostics.Trace.WriteLine(ss);
      // Releases capture so that other elements receive the mouse again.
      Mouse.Capture(null);
    }
  }
}
