/*
 * Shows a device data logger as four time curves (x, w, e, y) and a value table in a tab control.
 * The curves are filled from compressed hex blocks read in onRead, or from a saved file.
 * decompressAndAddData unpacks each block into points that sit at the same index in all four
 * graphs. m_XCoordinateDictionary keys those points by tenth-second time, so a repeated time
 * overwrites a point instead of adding one, and m_fT holds the absolute start time that every x
 * value is measured from. onCreate must run first: it builds the axes and graphs, then reads the
 * tree item parameters in a fixed order. Graph updates go through invokeObject when an invoke is
 * required, so onRead's worker thread does not touch the controls directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.IGfAllBase;
using IXRIRIO.TurboDataSet;
using IXRIRIO.IGfWPF;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TrovisCommonSIF;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis3730_SIF
{	public class CDataLoggerSIF:CBaseSIF
    {
        protected CIGfWPF     m_ctrlIGfWPFControl    = null;
        protected CValueTableControl m_ctrlValueTableControl = null;
        /// <summary>
        /// The tab control that onCreate returns as the view, with the graph tab first and the
        /// value table tab second.
        /// </summary>
        protected FrameworkElement m_ctrlFrameworkElement = null;
        /// <summary>
        /// Kept so onLanguageChanged can re-translate the two tab headers in place.
        /// </summary>
        protected TextBlock m_ctrlGraphTabHeaderTextBlock = null;
        protected TextBlock m_ctrlValueTableTabHeaderTextBlock = null;

        string  m_strKompDataLoggerSSPID    = "";

        string m_strSamplingTimeSSPID = "";
        /// <summary>
        /// Factor that turns the raw integer sampling time read from the device into seconds. It
        /// stays 0.1 unless onCreate finds an optional trailing tree item; for example, raw 5 with
        /// 0.1 gives 0.5 s per increment step.
        /// </summary>
        double m_fSamplingTimeConversion = 0.1;
        public double samplingTimeConversion { get { return m_fSamplingTimeConversion; } set { m_fSamplingTimeConversion = value; } }

        public string kompDataLoggerSSPID { get { return m_strKompDataLoggerSSPID; } }
        public string samplingTimeSSPID { get { return m_strSamplingTimeSSPID; } }

        /// <summary>
        /// Holds the same four graphs that initAxesAndControls adds to the foreground panel, in the
        /// same order. readFromFile, writeToFile and reinitialize work through this array, while
        /// the decoder indexes the panel's Children, so both orders must stay the same.
        /// </summary>
        private CWPFGraphInfo[] m_graphInfos = new CWPFGraphInfo[4];

        /// <summary>
        /// Base tree item IDs. Each curve stores its last 100 points under 100 consecutive IDs
        /// starting at its base, as writeToFile writes them and readFromFile reads them back.
        /// </summary>
        private int m_nXAxeParameterID;
        private int m_nXGraphParameterID;
        private int m_nWGraphParameterID;
        private int m_nEGraphParameterID;
        private int m_nYGraphParameterID;

        /// <summary>
        /// Absolute time in seconds that x = 0 stands for; every stored x is relative to it, and
        /// file output adds it back. In the decoder 0 means no block has set a start yet, and
        /// readFromFile uses NaN for the same purpose while loading.
        /// </summary>
        private double  m_fT = 0.0;

        /// <summary>
        /// Once graph 0 holds more than MAX_POINTS points, the decoder drops the oldest
        /// MAX_POINTS_REMOVE points from every graph in one step and shifts the time axis to match.
        /// </summary>
        private const int MAX_POINTS = 500000;
        private const int MAX_POINTS_REMOVE = 10000;

        /// <summary>
        /// Maps an x value rounded to tenths of a second, round(x*10), to that point's index in the
        /// four point lists. The map is rebuilt whenever points are shifted or removed, because the
        /// keys or the indices change.
        /// </summary>
        private System.Collections.Generic.Dictionary<uint, int> m_XCoordinateDictionary = new System.Collections.Generic.Dictionary<uint, int>();

        private COnlineThread           m_OnlineThread = null;
        /// <summary>
        /// Run number of the last decoded block. A block with run number 0 that follows a nonzero
        /// one clears the view.
        /// </summary>
        private int                     m_nLastBlockNr = 0;
        /// <summary>
        /// Title taken from the first tree item; used as the chart title and in the progress
        /// messages.
        /// </summary>
        private string                  m_strTitle;


        /// <summary>
        /// Diese Funktion erstellt die SIF Ansicht für die verschiedenen Ansichtsmodi
        /// </summary>
        ///
        /// <param name="a_params">Liste von SemsTreeItems, die von der SSP-Datei an das SIF übergeben wurden</param>
        /// <param name="a_applicationInfo">IApplicationInfo-Interface über das auf einige IXRIRIO-Global-Services zugegriffen werden kann</param>
        /// <returns>Gibt die erstellte SIF-Ansicht zurück</returns>

        protected override object onCreate(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo )
        {
            base.setLanguage(a_applicationInfo.language);

            m_ctrlIGfWPFControl = new CIGfWPF();
            m_ctrlIGfWPFControl.language = language;
            // The X-marker panel is needed later: reinitialize casts to it to clear markers, and
            // update casts to it to pass on data changes.
            m_ctrlIGfWPFControl.foregroundMainGraphPanel = new CXMarkMainGraphPanel();
            m_ctrlIGfWPFControl.MinWidth = 200;
            m_ctrlIGfWPFControl.MinHeight = 100;
            m_ctrlValueTableControl = new CValueTableControl();
            m_ctrlValueTableControl.setLanguage(language);
            m_ctrlIGfWPFControl.toolbar.isXLockVisible = false;

            TabControl tabControl = new TabControl();
            tabControl.TabStripPlacement = Dock.Left;
            m_ctrlFrameworkElement = tabControl;

            TabItem tabItemGraph = new TabItem();
            tabItemGraph.Content = m_ctrlIGfWPFControl;
            tabItemGraph.Padding = new Thickness( -3 );
            StackPanel stackPanel1 = new StackPanel();
            stackPanel1.Orientation = Orientation.Horizontal;
            stackPanel1.Margin = new Thickness( 0, 20, 0, 20 );
            // Turns the icon and text by -90 degrees so the headers read upward along the
            // left-docked tab strip.
            stackPanel1.LayoutTransform = new RotateTransform( -90 );
            stackPanel1.Children.Add( new Image() { Source = (ImageSource)m_ctrlIGfWPFControl.FindResource( "LineGraphImage" ), Width = 20, Margin = new Thickness( 5, 0, 5, 0 ) } );
            m_ctrlGraphTabHeaderTextBlock = new TextBlock() { Text = CStaticLanguage.rm.getString( "strGraph" ) };
            stackPanel1.Children.Add( m_ctrlGraphTabHeaderTextBlock );
            tabItemGraph.Header = stackPanel1;

            TabItem tabItemValueTable = new TabItem();
            tabItemValueTable.Content = m_ctrlValueTableControl;
            tabItemValueTable.Padding = new Thickness( -3 );
            StackPanel stackPanel2 = new StackPanel();
            stackPanel2.Orientation = Orientation.Horizontal;
            stackPanel2.Margin = new Thickness( 0, 20, 0, 20 );
            stackPanel2.LayoutTransform = new RotateTransform( -90 );
            stackPanel2.Children.Add( new Image() { Source = (ImageSource)m_ctrlIGfWPFControl.FindResource( "ValueTableImage" ), Width = 20, Margin = new Thickness( 5, 0, 5, 0 ) } );
            m_ctrlValueTableTabHeaderTextBlock = new TextBlock() { Text = CStaticLanguage.rm.getString( "strValueTable" ) };
            stackPanel2.Children.Add( m_ctrlValueTableTabHeaderTextBlock );
            tabItemValueTable.Header = stackPanel2;

            tabControl.Items.Add( tabItemGraph );
            tabControl.Items.Add( tabItemValueTable );
            // Initialisierungen der Achsen und Grafikanzeigeelemente
            initAxesAndControls();

            // SIF-Spezifisches Auslesen der Parameter

            int nOffset = 0;
            // Titel und Graphnamen
            initLanguages( a_params, ref nOffset );

            // After the title and one name per graph, which initLanguages consumes, the items
            // follow in this order: five parameter base IDs, the logger item ID, the sampling-time
            // item ID and an optional conversion factor. initLanguages names graphs by walking the
            // panel's Children, so it only works after initAxesAndControls has added them.
            m_nXAxeParameterID     = a_params[nOffset++].intValue;
            m_nXGraphParameterID   = a_params[nOffset++].intValue;
            m_nWGraphParameterID   = a_params[nOffset++].intValue;
            m_nEGraphParameterID   = a_params[nOffset++].intValue;
            m_nYGraphParameterID   = a_params[nOffset++].intValue;

            m_strKompDataLoggerSSPID    = a_params[nOffset++].Value;
            m_strSamplingTimeSSPID = a_params[nOffset++].Value;

            // The factor is read only if an item is left over. With 1 title, 4 names, 5 IDs and 2
            // item IDs, nOffset is 12 here, so 12 items keep the default 0.1 and 13 items read the
            // factor.
            if (a_params.Count - 1 >= nOffset)
            {
                m_fSamplingTimeConversion = a_params[nOffset++].doubleValue;
            }

            // Fills the value table from the still-empty graphs so it has its columns before any
            // data arrives.
            updateValueTable();

            // ApplicationRemoteControl extrahieren.
            IApplicationRemoteControl applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue( "ApplicationRemoteControl" );

            // virtuelle Befehle registrieren:
            applicationRemoteControl.registerCommand( "Datalogger.SetAxeCurrentRange", new Action<bool, int, double, double>( setAxeCurrentRangeCommandHandler ) );

            return m_ctrlFrameworkElement;
        }

        /// <summary>
        /// Kernfunktion zum Auslesen von Daten aus dem Trovis-System. Diese Funktion wird im Thread ausgeführt.
        /// </summary>
        /// <param name="a_params">Liste von SemsTreeItems, die von der SSP-Datei an das SIF übergeben wurden</param>
        /// <param name="a_applicationInfo">IApplicationInfo-Interface über das auf einige IXRIRIO-Global-Services zugegriffen werden kann</param>
        /// <param name="a_ProgressDelegate">ProgressEvent für die Fortschrittsbalkenanzeige</param>
        /// <returns>Fehlerinformation beim Auslesen der Daten</returns>

        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            // Progress steps run 0, 1, 2, then 6, 11 and 16 for the extra blocks, and finally 21,
            // the count that getReadItemCount reports.
            a_ProgressDelegate( 0, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString( "strReadingSIF" ).Replace( "$SIF_NAME$", m_strTitle ) );
            // Clearing also resets m_fT to 0, so the first block decoded afterwards sets a new
            // start time.
            clearView();
            string[] str = new string[4];
            double fSamplingTime = 0;
            CReadWriteParameter readWriteparameter = readItem( m_strSamplingTimeSSPID );
            if( !readWriteparameter.error.hasError )
            {
                // The raw sampling time is an integer. For example, 5 with the default factor 0.1
                // gives 0.5 s per increment step in the decoder.
                int nSamplingTime = int.Parse(readWriteparameter.data);
                fSamplingTime = nSamplingTime * m_fSamplingTimeConversion;
            }
            a_ProgressDelegate( 1, readWriteparameter.error, CStaticLanguage.rm.getString( "strReadingSIF" ).Replace( "$SIF_NAME$", m_strTitle ) );
            if( readWriteparameter.error.hasError )
            {
                // Fehler auswerten und ggf. abbrechen
                return readWriteparameter.error;
            }

            readWriteparameter = readItem( m_strKompDataLoggerSSPID );
            str[0] = readWriteparameter.data;
            a_ProgressDelegate( 2, readWriteparameter.error, CStaticLanguage.rm.getString( "strReadingSIF" ).Replace( "$SIF_NAME$", m_strTitle ) );
            if( readWriteparameter.error.hasError )
            {
                // Fehler auswerten und ggf. abbrechen
                return readWriteparameter.error;
            }

            // The last two hex characters are the block's run number; for example, a block ending
            // in "03" gives 3. With run number 0 only this one block is read.
            int nRunNr = Convert.ToInt32( str[0].Substring( str[0].Length - 2 ), 16 );

            decompressAndAddData( str[0], fSamplingTime );
            if( nRunNr > 0 )
            {
                // With a nonzero run number, reads the logger item three more times into str[1..3]
                // and decodes each block as it arrives. A failed read returns its error at once
                // and keeps whatever was decoded so far.
                for( int i = 0; i < 3; i++ )
                {
                    readWriteparameter = readItem( m_strKompDataLoggerSSPID );
                    str[1 + i] = readWriteparameter.data;
                    if( !readWriteparameter.error.hasError )
                    {
                        decompressAndAddData( str[1 + i], fSamplingTime );
                    }

                    // Progress steps 6, 11 and 16 for the three extra blocks.
                    a_ProgressDelegate( 6 + i * 5, readWriteparameter.error, CStaticLanguage.rm.getString( "strReadingSIF" ).Replace( "$SIF_NAME$", m_strTitle ) );
                    if( readWriteparameter.error.hasError )
                    {
                        // Fehler auswerten und ggf. abbrechen
                        return readWriteparameter.error;
                    }
                }
                // Replays all four blocks through the decoder in read order, which applies its
                // overwrite, reordering and clearing rules again to the combined data.
                for( int i = 0; i < 4; i++ )
                {
                    decompressAndAddData( str[i], fSamplingTime );
                }
            }

            // Letzter Fortschrittsschritt, um den Fortschrittsbalken zu vollenden
            a_ProgressDelegate( 21, TParameterErrorInfo.NO_ERROR, CStaticLanguage.rm.getString( "strReadingSIF" ).Replace( "$SIF_NAME$", m_strTitle ) );

            // Marks the view as holding data that has not been saved to a file.
            isModified = true;

            // Fits the x axis to the data just read. The absolute, current and default ranges all
            // become the last x of graph 0, at least the axis minimum range, starting at 0.
            // Example: last x 37.5 s with minimum range 2.5 gives 0 to 37.5.
            MethodInvoker adjustXAxe = new MethodInvoker( () =>
            {
                IList<TGraphPoint> graphPoints = ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0] as CPointLineGraph ).dataCore.graphPoints;
                if( graphPoints.Count > 0 )
                {
                    double X = graphPoints[graphPoints.Count - 1].x;
                    // Leaves the axis as it is when the last point sits at 0, so the ranges are
                    // not set from a zero-length log.
                    if( X > 0.00000000001 )

                    {
                        double fAbsoluteRange = Math.Max( X, m_ctrlIGfWPFControl.XAxes[0].minimumRange );

                        m_ctrlIGfWPFControl.XAxes[0].absoluteRange = fAbsoluteRange;
                        m_ctrlIGfWPFControl.XAxes[0].currentRange = fAbsoluteRange;
                        m_ctrlIGfWPFControl.XAxes[0].defaultRange = fAbsoluteRange;
                        m_ctrlIGfWPFControl.XAxes[0].currentMin = 0.0;
                    }
                }
            } );
            // onRead runs on a worker thread, so the axis change is run through invokeObject when
            // it reports that an invoke is required.
            if( invokeObject.isInvokeRequired )
            {
                invokeObject.invoke( adjustXAxe );
            }
            else
            {
                adjustXAxe();
            }

            update();

            updateValueTable();
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// Kernfunktion zum Schreiben von Daten ins Trovissystem. Diese Funktion wird im Thread ausgeführt.
        /// </summary>
        /// <param name="a_params">Liste von SemsTreeItems, die von der SSP-Datei an das SIF übergeben wurden</param>
        /// <param name="a_applicationInfo">IApplicationInfo-Interface über das auf einige IXRIRIO-Global-Services zugegriffen werden kann</param>
        /// <param name="a_ProgressDelegate">ProgressEvent für die Fortschrittsbalkenanzeige</param>
        /// <returns>Fehlerinformation beim Schreiben der Daten</returns>

        protected override TParameterErrorInfo onWrite( IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate )
        {
            // Nothing is written to the device; getWriteItemCount returns 0 to match.
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// Renders a detached copy of the chart into the drawing context, sized to a_Rect. It
        /// copies the axes, grid and graphs, lays the copy out at that size and paints it through a
        /// VisualBrush. a_graphics must be a DrawingContext and a_Rect a Rect, or the casts fail.
        /// </summary>
        public override void print( object a_graphics, object a_Rect )
        {
            DrawingContext dc = (DrawingContext)a_graphics;

            CIGfWPF new_IGfWPFControl = new CIGfWPF();
            new_IGfWPFControl.Width = ( (Rect)a_Rect ).Width;
            new_IGfWPFControl.Height = ( (Rect)a_Rect ).Height;
            new_IGfWPFControl.toolbar.Visibility = Visibility.Collapsed;
            // Copies the text and look of the live title; the copy's toolbar is collapsed, so the
            // print shows only the chart.
            new_IGfWPFControl.titleElement = new TextBlock() { Text = ( (TextBlock)m_ctrlIGfWPFControl.titleElement ).Text, FontSize = ( (TextBlock)m_ctrlIGfWPFControl.titleElement ).FontSize, Margin = ( (TextBlock)m_ctrlIGfWPFControl.titleElement ).Margin, TextAlignment = ( (TextBlock)m_ctrlIGfWPFControl.titleElement ).TextAlignment };
            // Adds a spacer 50 units high to the copy's legend area.
            new_IGfWPFControl.legendAreaStackPanel.Children.Add( new Border() { Height = 50 } );
            new_IGfWPFControl.comment = getComment();

            CXAxe xAxeClone;
            xAxeClone = new CXAxe();
            xAxeClone.keepScalesSmall = false;
            // The x axis copy starts from the live axis core, so the print shows the range that is
            // currently visible; scrolling is turned off for a static image.
            xAxeClone.axeCore = CTPlusAxeCore.createFromIAxeCore( m_ctrlIGfWPFControl.XAxes[0].axeCore );
            xAxeClone.axeScrollMode = TAxeScrollMode.DISABLED;
            new_IGfWPFControl.XAxes.Add( xAxeClone );
            // Y axes are copied in the same order as on the live control, so an index found by
            // getYAxeIndex on the live control points to the matching copy.
            foreach( CYAxe yAxe in m_ctrlIGfWPFControl.YAxes )
            {
                CYAxe yAxeClone = new CYAxe();
                yAxeClone.axeCore = CAxeCore.createFromIAxeCore( yAxe.axeCore );
                yAxeClone.axeScrollMode = TAxeScrollMode.DISABLED;
                yAxeClone.yAxePlacement = yAxe.yAxePlacement;
                yAxeClone.keepScalesSmall = false;
                new_IGfWPFControl.YAxes.Add( yAxeClone );
            }

            // createGrid reads YAxes[2], so it has to run after all three y axis copies have been
            // added.
            createGrid( new_IGfWPFControl );

            foreach( CPointLineGraph pointLineGraph in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children )
            {
                CPointLineGraph pointLineGraphClone = new CPointLineGraph();
                pointLineGraphClone.legendItemType = typeof( CPointLineGraphSimpleLegendItem );
                pointLineGraphClone.foreground = pointLineGraph.foreground;
                pointLineGraphClone.drawPointColor = pointLineGraph.drawPointColor;
                pointLineGraphClone.drawPointStyle = pointLineGraph.drawPointStyle;
                pointLineGraphClone.dashStyle = pointLineGraph.dashStyle;
                pointLineGraphClone.graphName = pointLineGraph.graphName;
                pointLineGraphClone.graphShortName = pointLineGraph.graphShortName;

                // The copy takes the live graph's data core, so it draws the same points.
                pointLineGraphClone.dataCore = pointLineGraph.dataCore;

                // bind the graph to the axes
                pointLineGraphClone.xAxeCore = xAxeClone.axeCore;
                // getYAxeIndex finds the position of the live graph's y axis, and the copy binds
                // to the axis copy at that position.
                pointLineGraphClone.yAxeCore = new_IGfWPFControl.YAxes[getYAxeIndex( pointLineGraph )].axeCore;

                new_IGfWPFControl.foregroundMainGraphPanel.Children.Add( pointLineGraphClone );
            }

            // The copy belongs to no window, so it is measured, arranged and updated by hand at
            // the target size before the brush samples it.
            new_IGfWPFControl.Measure( ( (Rect)a_Rect ).Size );
            new_IGfWPFControl.Arrange( new Rect( ( (Rect)a_Rect ).Size ) );
            new_IGfWPFControl.InvalidateVisual();
            new_IGfWPFControl.UpdateLayout();

            VisualBrush brush = new VisualBrush( new_IGfWPFControl ) {Stretch= Stretch.None, AlignmentX= AlignmentX.Left, AlignmentY= AlignmentY.Top };

            // An absolute viewbox of the target rectangle's size at the copy's origin maps the copy
            // one-to-one onto the page, with no scaling.
            brush.ViewboxUnits = BrushMappingMode.Absolute;
            brush.Viewbox = new Rect( ( (Rect)a_Rect ).Size );

            dc.DrawRectangle( brush, null, (Rect)a_Rect );

        }

        /// <summary>
        /// Reports no minimum print size.
        /// </summary>
        public override object getMinPrintSize()
        {
            return new Size( 0, 0 );
        }

        /// <summary>
        /// Exports the value table's rows into a DATALOGGER table, using a dot as decimal
        /// separator, one shared x column and no invisible points.
        /// </summary>
        public override void exportToDataSet( CTurboDataSet a_dataSet )
        {
            CTurboDataTable exportTable = new CTurboDataTable( "DATALOGGER" );
            m_ctrlValueTableControl.exportToDatasetTable( exportTable, new CExportOptions()
            {
                decimalSeparator = TExportDecimalSeparator.DOT,
                hasInvisiblePoints = false,
                hasMoreThanOneGraph = true,
                hasTimeXAxe = false,
                invisiblePoints = TExportInvisiblePoints.SKIP,
                XColumns = TExportXColumns.ONE_X_COLUMN
            } );
            a_dataSet.addTable( exportTable );
        }

        /// <summary>
        /// Matches the final progress step (21) that onRead reports.
        /// </summary>
        public override int getReadItemCount()
        {
            return 21;
        }

        public override int getWriteItemCount()
        {
            return 0;
        }

        public override void readFromFile(CTroFile a_file)
        {
            // Starts from empty graphs and an empty dictionary before loading.
            clearView();

            // NaN marks that no start time has been read yet; the first valid time found below
            // becomes m_fT.
            m_fT = double.NaN;
            // The table exists only if writeToFile had more than 100 points to store; otherwise
            // only the parameter slots below hold data.
            CTurboDataTable loggerDataTable = a_file.dataSet.getTable( "Datalogger" );
            if( null != loggerDataTable )
            {
                // V3 LoggerData aus der Datei holen..

                int index_t = loggerDataTable.indexOfColumn( "t" );
                int index_x = loggerDataTable.indexOfColumn( "x" );
                int index_w = loggerDataTable.indexOfColumn( "w" );
                int index_e = loggerDataTable.indexOfColumn( "e" );
                int index_y = loggerDataTable.indexOfColumn( "y" );
                // Columns go to graphs by position: column x to graph 0, w to graph 1, e to graph
                // 2 and y to graph 3, the same order writeToFile uses.
                for( int i = 0; i < loggerDataTable.getRowCount(); i++ )
                {
                    // Turns commas into dots before an invariant-culture parse, so either decimal
                    // separator is read.
                    double x = Double.Parse( loggerDataTable.getItem( index_t, i ).Replace( ',', '.' ), CultureInfo.InvariantCulture );
                    // The first row's time becomes the start time, so that row lands at x = 0. For
                    // example, times 3600.0 and 3600.5 become x values 0.0 and 0.5.
                    if( Double.IsNaN( m_fT ) )
                    {
                        m_fT = x;
                    }
                    x -= m_fT;
                    double x_w = Double.Parse( loggerDataTable.getItem( index_x, i ).Replace( ',', '.' ), CultureInfo.InvariantCulture );
                    double x_x = Double.Parse( loggerDataTable.getItem( index_w, i ).Replace( ',', '.' ), CultureInfo.InvariantCulture );
                    double x_y = Double.Parse( loggerDataTable.getItem( index_e, i ).Replace( ',', '.' ), CultureInfo.InvariantCulture );
                    double x_e = Double.Parse( loggerDataTable.getItem( index_y, i ).Replace( ',', '.' ), CultureInfo.InvariantCulture );
                    m_graphInfos[0].lineGraph.dataCore.graphPoints.Add( new TGraphPoint() { x = x, y = x_w, isVisible = true } );
                    m_graphInfos[1].lineGraph.dataCore.graphPoints.Add( new TGraphPoint() { x = x, y = x_x, isVisible = true } );
                    m_graphInfos[2].lineGraph.dataCore.graphPoints.Add( new TGraphPoint() { x = x, y = x_y, isVisible = true } );
                    m_graphInfos[3].lineGraph.dataCore.graphPoints.Add( new TGraphPoint() { x = x, y = x_e, isVisible = true } );
                    // Records the row's tenth-second key, so the parameter slots below skip times
                    // the table already covers.
                    m_XCoordinateDictionary.Add( (uint)Math.Round( x * 10 ), m_graphInfos[0].lineGraph.dataCore.graphPoints.Count );
                }
            }

            // Then merges the 100 parameter slots. A slot is used only if all five values parse,
            // so the empty slots that writeToFile writes for short logs are skipped.
            double x_ = 0.0;
            for( int i = 0; i < 100; i++ )
            {
                bool bOk = true;
                bOk &= double.TryParse( a_file.parameterData.getByTroItem( ( m_nXAxeParameterID + i ).ToString() ).Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double x );
                // If there was no table, the first slot with a valid time sets the start time.
                if( bOk && double.IsNaN( m_fT ) )
                {
                    m_fT = x;
                }
                x -= m_fT;
                bOk &= double.TryParse( a_file.parameterData.getByTroItem( ( m_nXGraphParameterID + i ).ToString() ).Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double w );
                // Graph 1's slot value is parsed with CMathHelper.tryParseDouble; the other values
                // use an invariant-culture double.TryParse.
                bOk &= CMathHelper.tryParseDouble( a_file.parameterData.getByTroItem( ( m_nWGraphParameterID + i ).ToString() ).Value, out x_ );
                bOk &= double.TryParse( a_file.parameterData.getByTroItem( ( m_nEGraphParameterID + i ).ToString() ).Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double e );
                bOk &= double.TryParse( a_file.parameterData.getByTroItem( ( m_nYGraphParameterID + i ).ToString() ).Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double e2 );

                uint xIndex = (uint)Math.Round( x * 10 );
                // A slot whose tenth-second key is already present is not added a second time.
                if( bOk && !m_XCoordinateDictionary.ContainsKey( xIndex ) )
                {
                    // Neue X Koordinate in das Dic aufnehmen
                    m_XCoordinateDictionary.Add( xIndex, m_graphInfos[0].lineGraph.dataCore.graphPoints.Count );

                    // Und die Werte in den Graph aufnehmen
                    m_graphInfos[0].lineGraph.dataCore.graphPoints.Add( new TGraphPoint() { x = x, y = w, isVisible = true } );
                    m_graphInfos[1].lineGraph.dataCore.graphPoints.Add( new TGraphPoint() { x = x, y = x_, isVisible = true } );
                    m_graphInfos[2].lineGraph.dataCore.graphPoints.Add( new TGraphPoint() { x = x, y = e, isVisible = true } );
                    m_graphInfos[3].lineGraph.dataCore.graphPoints.Add( new TGraphPoint() { x = x, y = e2, isVisible = true } );
                }
            }

            // With no table rows and no valid slot, the start time falls back to 0, the value the
            // decoder treats as not yet set.
            if( double.IsNaN( m_fT ) )
            {
                m_fT = 0.0;
            }

            initComment();

            // Freshly loaded data counts as unchanged.
            isModified = false;

            if (m_graphInfos[0].lineGraph.dataCore.graphPoints.Count > 0)
            {
                // Makes the x axis span at least the default 20 s, or up to the last loaded time
                // if that is larger.
                m_ctrlIGfWPFControl.XAxes[0].absoluteRange = Math.Max( 20, m_graphInfos[0].lineGraph.dataCore.graphPoints[ m_graphInfos[0].lineGraph.dataCore.graphPoints.Count - 1].x );
            }

            update();

            updateValueTable();

        }

        private const double m_fExpectedLoggingTime = 20.0;

        /// <summary>
        /// Stellt wieder den initialen Zustand des SIF her.
        /// </summary>
        public override void reinitialize()
        {
            setXAxeToDefault();

            // Puts each y axis back on its default view before the data is cleared.
            foreach( CYAxe yAxeItem in m_ctrlIGfWPFControl.YAxes )
            {
                yAxeItem.currentMin = yAxeItem.defaultMin;
                yAxeItem.currentRange = yAxeItem.defaultRange;
            }

            // Clears every graph's points and resets the graph through its CWPFGraphInfo. The
            // dictionary is cleared as well, so no keys point into the now-empty lists.
            foreach( CWPFGraphInfo graphInfo in m_graphInfos )
            {
                graphInfo.lineGraph.dataCore.graphPoints.Clear();
                graphInfo.applyDefaults();
            }
            m_XCoordinateDictionary.Clear();
            ( (CXMarkMainGraphPanel)m_ctrlIGfWPFControl.foregroundMainGraphPanel ).clearXMarkers();
            update();

            updateValueTable();

            isModified = false;

        }

        /// <summary>
        /// Can be called before onCreate has built the controls, so every control access checks for
        /// null and the chart update event is raised only once the chart exists.
        /// </summary>
        protected override void onLanguageChanged(string a_language)
        {
            CStaticLanguage.rm.setLanguage( a_language );
            if( null !=m_ctrlIGfWPFControl )
            {
                m_ctrlIGfWPFControl.language = a_language;
                WM_UpdateEvent( EventArgs.Empty, this );
                if( null != m_ctrlGraphTabHeaderTextBlock )
                {
                    m_ctrlGraphTabHeaderTextBlock.Text = CStaticLanguage.rm.getString( "strGraph" );
                }
                if( null != m_ctrlValueTableTabHeaderTextBlock )
                {
                    m_ctrlValueTableTabHeaderTextBlock.Text = CStaticLanguage.rm.getString( "strValueTable" );
                }
                if( null != m_ctrlValueTableControl )
                {
                    m_ctrlValueTableControl.setLanguage( a_language );
                }
            }
        }

        /// <summary>
        /// Only re-reads the title and the four graph names; the IDs and sampling settings read in
        /// onCreate are left as they are.
        /// </summary>
        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nOffset = 0;
            // Titel und Graphnamen
            initLanguages( a_params, ref nOffset );
        }

        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
        }

        /// <summary>
        /// Keeps one online thread running while online mode is active and the view is visible. On
        /// entry it clears the view and starts the thread. On exit it stops the thread, waits for
        /// it to end and drops the reference, so a later call can start a new one.
        /// </summary>
        public override void verifyOnlineMode()
        {
            bool onlineModeIsActive = isOnlineModeActive && isVisible;
            if( onlineModeIsActive )
            {
                if( null == m_OnlineThread )
                {
                    clearView();
                    m_OnlineThread = new COnlineThread( clientConnection, this );
                    m_OnlineThread.startThread();
                    isModified = true;
                }
            }
            else
            {
                if( null != m_OnlineThread )
                {
                    m_OnlineThread.stopThread();
                    m_OnlineThread.waitForTerminate( true );
                    m_OnlineThread = null;
                }
            }

        }

        public override void writeToFile(CTroFile a_file)
        {

            int i = 0;
            CTurboDataTable loggerDataTable = null;
            // Every point except the last 100 goes into a Datalogger table. The loop runs only
            // when there are more than 100 points and creates the table on its first pass, so
            // shorter logs write no table at all.
            for( ; i < m_graphInfos[0].lineGraph.dataCore.graphPoints.Count - 100; i++ )
            {
                if( loggerDataTable == null )
                {
                    loggerDataTable = new CTurboDataTable( "Datalogger" );
                    loggerDataTable.addColumn( "t" );
                    loggerDataTable.addColumn( "x" );
                    loggerDataTable.addColumn( "w" );
                    loggerDataTable.addColumn( "e" );
                    loggerDataTable.addColumn( "y" );
                    a_file.dataSet.addTable( loggerDataTable );
                }

                // Times are written as absolute values (x + m_fT) with two decimals, and graph 3
                // without decimals. Example: x 12.3 with m_fT 3600 gives "3612.30".
                string[] dataRow = new string[5] {
                    (m_graphInfos[0].lineGraph.dataCore.graphPoints[i].x + m_fT).ToString("0.00",CultureInfo.InvariantCulture),
                    m_graphInfos[0].lineGraph.dataCore.graphPoints[i].y.ToString("0.00", CultureInfo.InvariantCulture),
                    m_graphInfos[1].lineGraph.dataCore.graphPoints[i].y.ToString("0.00", CultureInfo.InvariantCulture),
                    m_graphInfos[2].lineGraph.dataCore.graphPoints[i].y.ToString("0.00", CultureInfo.InvariantCulture),
                    m_graphInfos[3].lineGraph.dataCore.graphPoints[i].y.ToString("0", CultureInfo.InvariantCulture)
                };
                loggerDataTable.addRow( dataRow );
            }

            // Die letzten 100 Punkte als Parameter ausgeben
            for( int i2 = 0; i2 < 100; i2++ )
            {
                // Slot i2 holds point Count-100+i2, so the newest point lands in slot 99. With 30
                // points, slots 0 to 69 get empty OUT parameters and slots 70 to 99 hold points 0
                // to 29.
                i = m_graphInfos[0].lineGraph.dataCore.graphPoints.Count - 100 + i2;
                if( i < 0 )
                {
                    a_file.parameterData.add( new CTroParameter( ( m_nXAxeParameterID + i2 ).ToString(), "", "", (int)TSifParameterType.OUT ) );
                    a_file.parameterData.add( new CTroParameter( ( m_nXGraphParameterID + i2 ).ToString(), "", "", (int)TSifParameterType.OUT ) );
                    a_file.parameterData.add( new CTroParameter( ( m_nWGraphParameterID + i2 ).ToString(), "", "", (int)TSifParameterType.OUT ) );
                    a_file.parameterData.add( new CTroParameter( ( m_nEGraphParameterID + i2 ).ToString(), "", "", (int)TSifParameterType.OUT ) );
                    a_file.parameterData.add( new CTroParameter( ( m_nYGraphParameterID + i2 ).ToString(), "", "", (int)TSifParameterType.OUT ) );
                }
                else
                {
                    // Full slots are written as INFO parameters at full invariant-culture
                    // precision. The time is again absolute, and graph 3's value is cut to an
                    // integer.
                    a_file.parameterData.add( new CTroParameter( ( m_nXAxeParameterID + i2 ).ToString(), ( m_graphInfos[0].lineGraph.dataCore.graphPoints[i].x + m_fT ).ToString( CultureInfo.InvariantCulture ), "", (int)TSifParameterType.INFO ) );
                    a_file.parameterData.add( new CTroParameter( ( m_nXGraphParameterID + i2 ).ToString(), m_graphInfos[0].lineGraph.dataCore.graphPoints[i].y.ToString( CultureInfo.InvariantCulture ), "", (int)TSifParameterType.INFO ) );
                    a_file.parameterData.add( new CTroParameter( ( m_nWGraphParameterID + i2 ).ToString(), m_graphInfos[1].lineGraph.dataCore.graphPoints[i].y.ToString( CultureInfo.InvariantCulture ), "", (int)TSifParameterType.INFO ) );
                    a_file.parameterData.add( new CTroParameter( ( m_nEGraphParameterID + i2 ).ToString(), m_graphInfos[2].lineGraph.dataCore.graphPoints[i].y.ToString( CultureInfo.InvariantCulture ), "", (int)TSifParameterType.INFO ) );
                    a_file.parameterData.add( new CTroParameter( ( m_nYGraphParameterID + i2 ).ToString(), ((int)m_graphInfos[3].lineGraph.dataCore.graphPoints[i].y).ToString(), "", (int)TSifParameterType.INFO ) );
                }
            }

            // After writing, the view counts as saved.
            isModified = false;
        }

        /// <summary>
        /// Decompresses fragment into the graph
        /// </summary>
        /// <param name="strData">Compressed data logger block as hex string</param>
        /// <param name="fSamplingTime">Sampling time in seconds</param>
        /*
         Byte 0..3 Blockzeitpunkt in x100 ms
         danach je Eintrag: 1 Byte Zeitinkrement (nicht beim ersten Eintrag),
         4 Byte Werte x, w, e und Anteile, 2 Byte y
         letztes Byte Durchlaufnummer
         */
        internal void decompressAndAddData(string strData, double fSamplingTime)
        {
            // The whole block is decoded inside one delegate, so, when an invoke is required, all
            // of its changes to the graphs, the dictionary and m_fT happen on the UI thread.
            MethodInvoker decompress = new MethodInvoker( () =>
            {
                IList<TGraphPoint> graphPoints = ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0] as CPointLineGraph ).dataCore.graphPoints;
                isModified = true;

                // Each pair of hex characters becomes one byte; a trailing odd character is
                // dropped by the integer division.
                byte[] byteStr = new byte[strData.Length / 2];
                for( int i = 0; i < byteStr.Length; i++ )
                {
                    byteStr[i] = Convert.ToByte( strData.Substring( i * 2, 2 ), 16 );
                }

                // The last byte is the block's run number and is not part of the entry data.
                int nRunNr = byteStr[byteStr.Length - 1];
                if( ( nRunNr == 0 ) && ( m_nLastBlockNr > 0 ) )
                {
                    // Nun sind die Daten unbrauchbar --> zur Sicherheit löschen wir sie!
                    clearView();
                }
                m_nLastBlockNr = nRunNr;


                // Bytes 0 to 3 form a little-endian count of tenths of a second. For example,
                // bytes 10 27 00 00 give 10000, so fX is 1000.0 s.
                uint nTime = byteStr[3];
                nTime = ( nTime << 8 ) + byteStr[2];
                nTime = ( nTime << 8 ) + byteStr[1];
                nTime = ( nTime << 8 ) + byteStr[0];

                double fX = nTime * 0.1;
                // The first block after a clear sets the start time, so its first entry lands at x
                // = 0.
                if( m_fT == 0 )
                {
                    m_fT = fX;
                    initComment();
                }
                else if( fX < m_fT )
                {
                    double fOffset = m_fT - fX;
                    m_fT = fX;

                    initComment();

                    // Neue T ist kleiner, d.h. es ist ein Reset vorhanden, deshalb müssen wir transformieren...
                    foreach( CPointLineGraph val in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children )
                    {
                        for( int i = 0; i < val.dataCore.graphPoints.Count; i++ )
                        {
                            val.dataCore.graphPoints[i] = new TGraphPoint() { x = val.dataCore.graphPoints[i].x + fOffset, y = val.dataCore.graphPoints[i].y, isVisible = val.dataCore.graphPoints[i].isVisible };
                        }
                    }
                    // Shifting changes every key, so the dictionary is rebuilt from graph 0.
                    reinitXCoordinateDictionary();
                }

                // Entries begin at byte 4 and run up to, but not including, the final run-number
                // byte.
                int nIndex = 4;
                while( nIndex < byteStr.Length - 1 )
                {
                    byte cIncrement = 0;
                    // Only entries after the first carry an increment byte; the first entry has
                    // increment 0 and sits exactly at the block time.
                    if( nIndex > 4 )
                    {
                        cIncrement = byteStr[nIndex++];
                    }
                    // The check comes after the increment byte has been read, so for run number 0
                    // decoding stops when the next value data would start at byte 172.
                    if( nRunNr == 0 &&
                        nIndex == 172 )
                    {
                        // Es kann die 172. Paare geben! Jedoch die letzten zwei Byte sind die CRC's.
                        break;
                    }

                    // An entry's time is the block time plus its increment times the sampling
                    // time, minus the start time. Example: fX 100, increment 5, sampling 0.1 and
                    // m_fT 90 give 10.5.
                    double fInc = fX + cIncrement * fSamplingTime - m_fT;
                    // The next four bytes form a little-endian word that packs three values.
                    uint nIncData = byteStr[nIndex + 3];
                    nIncData = ( nIncData << 8 ) + byteStr[nIndex + 2];
                    nIncData = ( nIncData << 8 ) + byteStr[nIndex + 1];
                    nIncData = ( nIncData << 8 ) + byteStr[nIndex];
                    nIndex += 4;

                    // extract kpIncrement[5]:
                    uint nX_ = ( nIncData & 0x000000ff ) / 50;
                    // The lowest byte packs the high parts of three values as nX_*50 + nY*10 + nE;
                    // for example, 123 gives nX_ = 2, nY = 2 and nE = 3.
                    uint nA = ( nIncData & 0x000000ff ) % 50;
                    uint nY = nA / 10;
                    uint nE = nA % 10;

                    uint inc_xw = ( nIncData & 0xff000000 ) >> 24;
                    uint inc_we = ( nIncData & 0x00ff0000 ) >> 16;
                    uint inc_ey = ( nIncData & 0x0000ff00 ) >> 8;

                    // Each value is a high part times 256 plus one of the other bytes, divided by
                    // 10 and offset. fX_ goes to graph 0 and fE to graph 1, both with offset 7.5;
                    // fY goes to graph 2 with offset 127.5. Example: nX_ 2 and top byte 100 give
                    // (512 + 100) / 10 - 7.5 = 53.7.
                    double fX_ = (double)( nX_ * 256 + inc_xw ) / 10 - 7.5;
                    double fE = (double)( nY * 256 + inc_we ) / 10 - 7.5;
                    double fY = (double)( nE * 256 + inc_ey ) / 10 - 127.5;

                    // Two more little-endian bytes give graph 3's integer value.
                    int nX_2 = byteStr[nIndex + 1];
                    nX_2 = ( nX_2 << 8 ) + byteStr[nIndex];
                    nIndex += 2;

                    // Tenth-second key that decides whether this entry overwrites a point or is
                    // appended; for example, 10.5 s gives key 105.
                    uint nXIndex = (uint)Math.Round( fInc * 10 );
                    if( m_XCoordinateDictionary.ContainsKey( nXIndex ) )
                    {
                        // Vorhandenen Punkt überschreiben.
                        // Üblicher Weise der letzte..... wird aber über das Dictionary gelöst.
                        int nGPointsIndex = m_XCoordinateDictionary[nXIndex];

                        // An existing key overwrites the point at the stored index in all four
                        // graphs, so the lists keep the same length.
                        graphPoints[nGPointsIndex] = new TGraphPoint() { x = fInc, y = fX_, isVisible = true };
                        ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[1] as CPointLineGraph ).dataCore.graphPoints[nGPointsIndex] = new TGraphPoint() { x = fInc, y = fE, isVisible = true };
                        ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[2] as CPointLineGraph ).dataCore.graphPoints[nGPointsIndex] = new TGraphPoint() { x = fInc, y = fY, isVisible = true };
                        ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[3] as CPointLineGraph ).dataCore.graphPoints[nGPointsIndex] = new TGraphPoint() { x = fInc, y = nX_2, isVisible = true };
                    }
                    else
                    {
                        // Prüfen ob wir maximal erlaubte Punkte aufgenommen haben.

                        if( graphPoints.Count > MAX_POINTS )
                        {
                            // Hier nun die ersten MAX_POINTS_REMOVE in einer Aktion löschen und die Zeitachse entsprechend verschieben
                            removePoints( ref fInc );
                            // removePoints has shifted fInc down, so the key is computed again
                            // from the new value.
                            nXIndex = (uint)Math.Round( fInc * 10 );
                        }
                        if( graphPoints.Count != 0 )
                        {
                            // Hier prüfen ob der einzufügende Wert größer ist als der vorherige. Wenn nicht müssen wir ein ganzes Stück wegputzen.
                            if( nXIndex <
                                (uint)Math.Round( graphPoints[graphPoints.Count - 1].x * 10 ) )
                            {
                                // A key earlier than the last point's key means older times are
                                // being sent again. The scan walks back to the first point whose
                                // key is not above the new one, then truncates all four graphs
                                // just after it. Example: keys 10, 12, 14 and new key 11 stop the
                                // scan at index 0, so everything from index 1 on is removed.
                                int nIndex2 = graphPoints.Count - 1;

                                while( nIndex2 >= 0 &&
                                        nXIndex <
                                        (uint)Math.Round( graphPoints[nIndex2].x * 10 ) ) nIndex2--;
                                nIndex2++;
                                removePointsAtEnd( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0] as CPointLineGraph, nIndex2 );
                                removePointsAtEnd( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[1] as CPointLineGraph, nIndex2 );
                                removePointsAtEnd( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[2] as CPointLineGraph, nIndex2 );
                                removePointsAtEnd( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[3] as CPointLineGraph, nIndex2 );
                                reinitXCoordinateDictionary();
                            }
                        }
                        if( graphPoints.Count > 0 )
                        {
                            // A jump of more than four sampling steps plus 10 s after the last
                            // point starts a new log. With sampling 0.1 the limit is 10.4 s; the
                            // view is cleared and this entry becomes x = 0.
                            if( fInc - graphPoints[graphPoints.Count - 1].x > 4 * fSamplingTime + 10 )
                            {
                                // starten mit einem neuen fT
                                clearView();
                                // The new start time is this entry's absolute time, so fInc and
                                // its key both become 0.
                                m_fT = fX + cIncrement * fSamplingTime;
                                initComment();
                                fInc = 0;
                                nXIndex = 0;
                            }
                        }
                        // Den Index ins Dictionary einfügen
                        m_XCoordinateDictionary.Add( nXIndex, graphPoints.Count );

                        // Dann neuen Punkt anfügen
                        graphPoints.Add( new TGraphPoint() { x = fInc, y = fX_, isVisible = true } );

                        ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[1] as CPointLineGraph ).dataCore.graphPoints.Add( new TGraphPoint() { x = fInc, y = fE, isVisible = true } );
                        ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[2] as CPointLineGraph ).dataCore.graphPoints.Add( new TGraphPoint() { x = fInc, y = fY, isVisible = true } );
                        ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[3] as CPointLineGraph ).dataCore.graphPoints.Add( new TGraphPoint() { x = fInc, y = nX_2, isVisible = true } );
                    }
                }
                // Redraws once per block, not once per entry.
                update();
            } );
            if( invokeObject.isInvokeRequired )
            {
                invokeObject.invoke( decompress );
            }
            else
            {
                decompress();
            }
        }

        private void removePoints(ref double fTime)
        {
            double fOffset;
            // The time of point MAX_POINTS_REMOVE becomes the new zero: it is added to m_fT and
            // subtracted from fTime and from every point that remains. Example: that point at x
            // 1000.0 ends up at x 0.0 and m_fT grows by 1000.
            fOffset = ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0] as CPointLineGraph ).dataCore.graphPoints[MAX_POINTS_REMOVE].x;

            m_fT += fOffset;
            fTime = fTime - fOffset;
            initComment();

            // The casts to List<TGraphPoint> require each data core's point list to be a List.
            // Every point that remains is rebuilt as visible.
            foreach( CPointLineGraph value in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children )
            {
                ( (List<TGraphPoint>)value.dataCore.graphPoints ).RemoveRange( 0, MAX_POINTS_REMOVE );
                for( int i = 0; i < value.dataCore.graphPoints.Count; i++ )
                {
                    TGraphPoint val = value.dataCore.graphPoints[i];
                    value.dataCore.graphPoints[i] = new TGraphPoint() { x = val.x - fOffset, y = val.y, isVisible = true };
                }
            }

            reinitXCoordinateDictionary();
        }

        /// <summary>
        /// Removes every point from a_nPos to the end of the list; the caller passes the same
        /// position for all four graphs so their lengths stay equal.
        /// </summary>
        private void removePointsAtEnd(CPointLineGraph a_PointLineGraph, int a_nPos)
        {
            ( (List<TGraphPoint>)a_PointLineGraph.dataCore.graphPoints ).RemoveRange( a_nPos, a_PointLineGraph.dataCore.graphPoints.Count - a_nPos );
        }

        /// <summary>
        /// Rebuilds the key-to-index map from graph 0's points; the other graphs share the same
        /// indices.
        /// </summary>
        private void reinitXCoordinateDictionary()
        {
            m_XCoordinateDictionary.Clear();
            int i = 0;
            foreach( TGraphPoint value in ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0] as CPointLineGraph ).dataCore.graphPoints )
            {
                m_XCoordinateDictionary.Add( (uint)Math.Round( value.x * 10 ), i );
                i++;
            }
        }

        /// <summary>
        /// Shows the start time as the chart comment, marshalled to the UI thread when invokeObject
        /// requires it.
        /// </summary>
        private void initComment()
        {
            if( invokeObject.isInvokeRequired )
            {
                invokeObject.invoke( new MethodInvoker( initComment ) );
            }
            else
            {
                m_ctrlIGfWPFControl.comment = getComment();
            }
        }

        private string getComment()
        {
            // Only whole seconds of m_fT are kept. For example, 90061.7 s becomes the TimeSpan
            // 1.01:01:01, which is 1 day, 1 h, 1 min and 1 s.
            long milliseconds = (long)m_fT;
            TimeSpan ts = new TimeSpan( milliseconds * TimeSpan.TicksPerSecond );
            return "t= " + ts.ToString() + " [d.h:min:sec]";

        }

        private void clearView()
        {
            if( invokeObject.isInvokeRequired )
            {
                invokeObject.invoke( new MethodInvoker( clearView ) );
            }
            else
            {
                // Empties the dictionary and every graph, resets the visible x range to 0..20 s
                // (growing the absolute range to 20 s if it is smaller) and sets m_fT back to 0,
                // which the decoder reads as no start yet.
                m_XCoordinateDictionary.Clear();
                // Jetzt alle drinnen befindlichen Graphen löschen
                foreach( CPointLineGraph pointLineGraph in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children )
                {
                    pointLineGraph.dataCore.graphPoints.Clear();
                    pointLineGraph.dataCore.dataUpdated();
                }
                m_ctrlIGfWPFControl.XAxes[0].currentRange = m_fExpectedLoggingTime;
                if( m_ctrlIGfWPFControl.XAxes[0].absoluteRange < m_fExpectedLoggingTime )
                {
                    m_ctrlIGfWPFControl.XAxes[0].absoluteRange = m_fExpectedLoggingTime;
                }
                m_ctrlIGfWPFControl.XAxes[0].currentMin = 0;
                m_fT = 0.0;
                initComment();
            }

        }

        private void initAxesAndControls()
        {
            // One x axis for time in seconds that can be extended as data grows; setXAxeToDefault
            // then sets it to 0..20 s.
            CXAxe xAxe = new CXAxe() { axeName = "t", axeUnit = "s", axeCore = new CTPlusAxeCore(), axeScrollMode = TAxeScrollMode.EXTENDABLE };
            m_ctrlIGfWPFControl.XAxes.Add( xAxe );
            // Defaultmäßig die x-Achse auf 20s von 0 bis 20 einstellen
            setXAxeToDefault();
            // The y axes are added by index: 0 for e, 1 for y on the right side, 2 for x and w.
            // createGrid reads index 2, and getYAxeIndex in print relies on this order.
            CYAxe[] yAxes = new CYAxe[3];
            // Dann die Y-Achsen hinzufügen
            yAxes[2] = new CYAxe() { axeName = "x,w", axeUnit = "%",
                absoluteMin = -120.0,
                absoluteRange = 240.0,
                currentMin = -10.0,
                currentRange = 120.0,
                defaultMin = -10.0,
                defaultRange = 120.0,
                minimumRange = 1.0
            };
            yAxes[1] = new CYAxe() { axeName = "y", axeUnit = "1/s", yAxePlacement = TYAxePlacement.Right,
                absoluteMin = 0.0,
                absoluteRange = 10000.0,
                currentMin = 0.0,
                currentRange = 10000.0,
                defaultMin = 0.0,
                defaultRange = 10000.0,
                minimumRange = 10.0
            };
            yAxes[0] = new CYAxe() { axeName = "e", axeUnit = "%",
                absoluteMin = -120.0,
                absoluteRange = 240.0,
                currentMin = -10.0,
                currentRange = 20.0,
                defaultMin = -10.0,
                defaultRange = 20.0,
                minimumRange = 0.1
            };

            m_fT = 0;
            initComment();

            m_ctrlIGfWPFControl.YAxes.Add( yAxes[0] );
            m_ctrlIGfWPFControl.YAxes.Add( yAxes[1] );
            m_ctrlIGfWPFControl.YAxes.Add( yAxes[2] );

            createGrid( m_ctrlIGfWPFControl );

            CPointLineGraph[] graphs = new CPointLineGraph[4];
            // Graphs 0 (x) and 1 (w) share the "x,w" axis, graph 2 (e) uses the e axis and graph 3
            // (y) the y axis with whole-number formatting. Their order in the panel is the order
            // that every indexed Children access in this class depends on.
            graphs[0] = new CPointLineGraph() { fixedXFormatString = "0.0", fixedYFormatString = "0.0", graphShortName = "x", foreground = Brushes.Blue, xAxeCore = xAxe.axeCore, yAxeCore = yAxes[2].axeCore, dataCore = new CLoggingDataCore() };
            graphs[1] = new CPointLineGraph() { fixedXFormatString = "0.0", fixedYFormatString = "0.0", graphShortName = "w", foreground = Brushes.Red, xAxeCore = xAxe.axeCore, yAxeCore = yAxes[2].axeCore, dataCore = new CLoggingDataCore() };
            graphs[2] = new CPointLineGraph() { fixedXFormatString = "0.0", fixedYFormatString = "0.0", graphShortName = "e", foreground = Brushes.Green, xAxeCore = xAxe.axeCore, yAxeCore = yAxes[0].axeCore, dataCore = new CLoggingDataCore() };
            Brush darkBrush = new SolidColorBrush( Color.FromRgb( 0xdf, 0xb3, 0x00 ) );
            darkBrush.Freeze();
            graphs[3] = new CPointLineGraph() { fixedXFormatString = "0.0", fixedYFormatString = "0", graphShortName = "y", foreground = darkBrush, xAxeCore = xAxe.axeCore, yAxeCore = yAxes[1].axeCore, dataCore = new CLoggingDataCore() };
            m_graphInfos[0] = new CWPFGraphInfo( graphs[0], null, null, 0, 0, null, null );
            m_graphInfos[1] = new CWPFGraphInfo( graphs[1], null, null, 0, 0, null, null );
            m_graphInfos[2] = new CWPFGraphInfo( graphs[2], null, null, 0, 0, null, null );
            m_graphInfos[3] = new CWPFGraphInfo( graphs[3], null, null, 0, 0, null, null );

            foreach( CPointLineGraph graph in graphs )
            {
                m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add( graph );
            }
            // Starts with an empty map and a start time of 0, matching the empty graphs.
            m_XCoordinateDictionary.Clear();
            m_fT = 0.0;
            initComment();
        }

        /// <summary>
        /// Draws a light grey grid behind the graphs, bound to the x axis and to y axis 2 ("x,w"),
        /// so the control needs at least three y axes first.
        /// </summary>
        private void createGrid(CIGfWPF a_ctrlIGfWPFControl)
        {
            CGrid grid = new CGrid();
            grid.xAxeCore = a_ctrlIGfWPFControl.XAxes[0].axeCore;
            grid.yAxeCore = a_ctrlIGfWPFControl.YAxes[2].axeCore;
            grid.foreground = Brushes.LightGray;
            a_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Add( grid );
        }

        private void setXAxeToDefault()
        {
            m_ctrlIGfWPFControl.XAxes[0].absoluteMin = 0;
            m_ctrlIGfWPFControl.XAxes[0].absoluteRange = m_fExpectedLoggingTime;
            m_ctrlIGfWPFControl.XAxes[0].currentMin = 0;
            m_ctrlIGfWPFControl.XAxes[0].currentRange = m_fExpectedLoggingTime;
            m_ctrlIGfWPFControl.XAxes[0].defaultMin = 0;
            m_ctrlIGfWPFControl.XAxes[0].defaultRange = m_fExpectedLoggingTime;
            // Sets every x range to the expected 20 s logging time starting at 0; the shortest
            // zoom range is one eighth of that, 2.5 s.
            m_ctrlIGfWPFControl.XAxes[0].minimumRange = m_fExpectedLoggingTime / 8;
        }

        private void initLanguages( IList<ITreeItem> a_dataList, ref int a_nOffset  )
        {
            // Titel
            m_strTitle = a_dataList[a_nOffset++].Value;
            m_ctrlIGfWPFControl.titleElement = new TextBlock() { Text = m_strTitle, FontSize = 14, Margin = new Thickness( 5 ), TextAlignment = TextAlignment.Center };
            // Gives each graph the next tree item as its name, in panel order, with each ¶
            // replaced by a space. It therefore reads one item per graph present, four after
            // initAxesAndControls.
            foreach( CGraph graph in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children )
            {
                // Nun die Kurven
                graph.graphName = a_dataList[a_nOffset++].Value.Replace( '¶', ' ' );
            }
        }

        /// <summary>
        /// Passes the four graphs to the value table so it rebuilds its rows, marshalled to the UI
        /// thread when needed.
        /// </summary>
        private void updateValueTable()
        {
            if( invokeObject.isInvokeRequired )
            {
                invokeObject.invoke( new MethodInvoker( updateValueTable ) );
            }
            else
            {
                CPointLineGraph[] val = new CPointLineGraph[4];
                val[0] = m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0] as CPointLineGraph;
                val[1] = m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[1] as CPointLineGraph;
                val[2] = m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[2] as CPointLineGraph;
                val[3] = m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[3] as CPointLineGraph;
                m_ctrlValueTableControl.refreshRows( val );
            }

        }

        private void update()
        {
            if( invokeObject.isInvokeRequired )
            {
                invokeObject.invoke( new MethodInvoker( update ) );
            }
            else
            {
                // Prüfe den Graphen um Top Elemente zu haben der letzte X Wert....
                IList<TGraphPoint> graphPoints = ( m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children[0] as CPointLineGraph ).dataCore.graphPoints;
                if( graphPoints.Count > 0 )
                {
                    // Auto-scroll: it only acts when the last point lies beyond the visible end of
                    // the x axis.
                    double X = graphPoints[graphPoints.Count - 1].x;
                    if( X > m_ctrlIGfWPFControl.XAxes[0].axeCore.currentMax )
                    {
                        CAxeCore longestAxe = m_ctrlIGfWPFControl.XAxes[0].axeCore;
                        // The view follows new data only if its end is within 1% of the axis's
                        // absolute end.
                        bool moveCaption = longestAxe.absoluteMax - longestAxe.currentMax < longestAxe.absoluteRange / 100;
                        if( X > longestAxe.absoluteMax )
                        {
                            // Grows the absolute range to the new point plus a tenth of the
                            // visible range. Example: 0..20 showing 0..20 and X = 21 give an
                            // absolute range of 23, and because the view was at the end it moves
                            // to 3..23.
                            longestAxe.absoluteRange = X - longestAxe.absoluteMin + ( longestAxe.currentRange ) / 10d;
                            if( moveCaption )
                            {
                                longestAxe.currentMin = longestAxe.absoluteMax - longestAxe.currentRange;
                            }
                        }
                    }
                }

                // Tells every graph that its data changed and asks it to redraw, then updates the
                // marker panel.
                foreach( CPointLineGraph child in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children )
                {
                    child.dataCore.dataUpdated();
                    child.InvalidateVisual();
                }

                ( m_ctrlIGfWPFControl.foregroundMainGraphPanel as CXMarkMainGraphPanel ).updatedGraphData();
            }

        }

        /// <summary>
        /// Returns the position in YAxes of the axis the graph is bound to, or -1 if none matches.
        /// </summary>
        private int getYAxeIndex(CAxeBoundGraphPanelContent a_axeBoundContent)
        {
            int index = 0;
            foreach( CYAxe val in m_ctrlIGfWPFControl.YAxes )
            {
                if( val.axeCore == a_axeBoundContent.yAxeCore )
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /**
         * Set the current range of an axe "atomicly" by setting upper and lower value at once.
         * <b>Beware: This method is not thread safe.</b>
         * @param a_bYAxe true for an y axe, false for an x axe
         * @param a_nAxeIndex index of the axe
         * @param a_fMin new lower value of the axe
         * @param a_fMax new upper value of the axe
         */
        private void setAxeCurrentRangeCommandHandler(bool a_bYAxe, int a_nAxeIndex, double a_fMin, double a_fMax)
        {
            CAxeCore axeCore = null;
            if( a_bYAxe )
            {
                axeCore = m_ctrlIGfWPFControl.YAxes[a_nAxeIndex].axeCore;
            }
            else
            {
                axeCore = m_ctrlIGfWPFControl.XAxes[a_nAxeIndex].axeCore;
            }
            // Sets the range from the two bounds, then clamps it. The range is widened to the
            // minimum, the lower bound is raised to the absolute minimum, and the range is
            // shortened if it ends past the absolute maximum. Example: -5..3 with minimum range 10
            // and limits 0..100 becomes 0..10.
            axeCore.currentMin = a_fMin;
            axeCore.currentRange = a_fMax - a_fMin;

            if( axeCore.currentRange < axeCore.minimumRange )
            {
                axeCore.currentRange = axeCore.minimumRange;
            }
            if( axeCore.currentMin < axeCore.absoluteMin )
            {
                axeCore.currentMin = axeCore.absoluteMin;
            }
            if( axeCore.currentMax > axeCore.absoluteMax )
            {
                axeCore.currentRange = axeCore.absoluteMax - axeCore.currentMin;
            }
        }
    }
}
