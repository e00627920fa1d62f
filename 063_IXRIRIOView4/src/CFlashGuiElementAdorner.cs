/*
 * Draws a shimmering rounded frame in the adorner layer around one UI element, with an optional
 * translucent fill. Both brushes are static, so all instances share them. The static constructor
 * starts their offset animations once for the whole process, which makes every frame shimmer in
 * step. Each instance only sizes its rectangle from the element's desired size and the extend
 * properties, and picks the fill by isFilled. The frame ignores hit testing, so the element under
 * it stays usable.
 */
namespace IXRIRIO.View4
{
    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Controls;

    public class CFlashGuiElementAdorner : Adorner
    {
        /// <summary>
        /// Uniform margin added on every side of the frame. The per-side properties below add to it
        /// rather than replace it. All extend values default to zero, which puts the frame exactly
        /// on the element's desired bounds.
        /// </summary>
        public static readonly DependencyProperty extendProperty = DependencyProperty.Register( "extend", typeof( double ), typeof( CFlashGuiElementAdorner ), new FrameworkPropertyMetadata( (double)0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
        public static readonly DependencyProperty leftExtendProperty = DependencyProperty.Register( "leftExtend", typeof( double ), typeof( CFlashGuiElementAdorner ), new FrameworkPropertyMetadata( (double)0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
        public static readonly DependencyProperty topExtendProperty = DependencyProperty.Register( "topExtend", typeof( double ), typeof( CFlashGuiElementAdorner ), new FrameworkPropertyMetadata( (double)0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
        public static readonly DependencyProperty rightExtendProperty = DependencyProperty.Register( "rightExtend", typeof( double ), typeof( CFlashGuiElementAdorner ), new FrameworkPropertyMetadata( (double)0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
        public static readonly DependencyProperty bottomExtendProperty = DependencyProperty.Register( "bottomExtend", typeof( double ), typeof( CFlashGuiElementAdorner ), new FrameworkPropertyMetadata( (double)0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
        /// <summary>
        /// When true (the default) the interior shows the moving translucent band of the fill
        /// brush; when false only the outline is drawn.
        /// </summary>
        public static readonly DependencyProperty isFilledProperty = DependencyProperty.Register( "isFilled", typeof( bool ), typeof( CFlashGuiElementAdorner ), new FrameworkPropertyMetadata( true, FrameworkPropertyMetadataOptions.AffectsMeasure ) );

        /// <summary>
        /// Outline brush using the default diagonal gradient axis. Stops 1 to 3 form a light band
        /// inside orange, and the static constructor slides that band along the axis. Stops 0 and 4
        /// stay put and keep the ends orange.
        /// </summary>
        private static LinearGradientBrush m_PenBrush = new LinearGradientBrush( new GradientStopCollection( new[] { new GradientStop( Colors.Orange, -0.2), new GradientStop( Colors.Orange, -0.2), new GradientStop( Colors.LightYellow, -0.1), new GradientStop( Colors.Orange, 0.0), new GradientStop( Colors.Orange, 1.2) } ) );
        /// <summary>
        /// Same stop layout as the outline brush, but transparent everywhere except a semi-opaque
        /// white peak, so the fill only shows as a band passing through the interior.
        /// </summary>
        private static LinearGradientBrush m_fillBrush = new LinearGradientBrush( new GradientStopCollection( new[] { new GradientStop( Colors.Transparent, -0.2), new GradientStop( Colors.Transparent, -0.2), new GradientStop( Color.FromArgb( 150, 255, 255, 255 ), -0.1), new GradientStop( Colors.Transparent, 0.0), new GradientStop( Colors.Transparent, 1.0) } ) );

        static CFlashGuiElementAdorner()
        {
            // Each stop gets its own animation with identical settings, so the three offsets move
            // together and the band keeps its shape. By 1.5 with no From starts from the stop's
            // base offset: stop 1 runs from -0.2 to 1.3, stop 2 from -0.1 to 1.4 and stop 3 from
            // 0.0 to 1.5 within two seconds, then jumps back and repeats. AccelerationRatio 1
            // makes the band start slowly and speed up over the whole run.
            DoubleAnimation penAnimation1 = new DoubleAnimation();
            penAnimation1.By = 1.5;
            penAnimation1.RepeatBehavior = RepeatBehavior.Forever;
            penAnimation1.Duration = new TimeSpan( 0, 0, 2 );
            penAnimation1.AccelerationRatio = 1;
            DoubleAnimation penAnimation2 = new DoubleAnimation();
            penAnimation2.By = 1.5;
            penAnimation2.RepeatBehavior = RepeatBehavior.Forever;
            penAnimation2.Duration = new TimeSpan( 0, 0, 2 );
            penAnimation2.AccelerationRatio = 1;
            DoubleAnimation penAnimation3 = new DoubleAnimation();
            penAnimation3.By = 1.5;
            penAnimation3.RepeatBehavior = RepeatBehavior.Forever;
            penAnimation3.Duration = new TimeSpan( 0, 0, 2 );
            penAnimation3.AccelerationRatio = 1;


            // Indices 1 to 3 must match the band stops in the collection above.
            m_PenBrush.GradientStops[1].BeginAnimation( GradientStop.OffsetProperty, penAnimation1 );
            m_PenBrush.GradientStops[2].BeginAnimation( GradientStop.OffsetProperty, penAnimation2 );
            m_PenBrush.GradientStops[3].BeginAnimation( GradientStop.OffsetProperty, penAnimation3 );

            DoubleAnimation fillAnimation1 = new DoubleAnimation();
            fillAnimation1.By = 1.5;
            fillAnimation1.RepeatBehavior = RepeatBehavior.Forever;
            fillAnimation1.Duration = new TimeSpan( 0, 0, 2 );
            fillAnimation1.AccelerationRatio = 1;
            DoubleAnimation fillAnimation2 = new DoubleAnimation();
            fillAnimation2.By = 1.5;
            fillAnimation2.RepeatBehavior = RepeatBehavior.Forever;
            fillAnimation2.Duration = new TimeSpan( 0, 0, 2 );
            fillAnimation2.AccelerationRatio = 1;
            DoubleAnimation fillAnimation3 = new DoubleAnimation();
            fillAnimation3.By = 1.5;
            fillAnimation3.RepeatBehavior = RepeatBehavior.Forever;
            fillAnimation3.Duration = new TimeSpan( 0, 0, 2 );
            fillAnimation3.AccelerationRatio = 1;


            // The fill band runs on the same timing as the outline band, so both sweep across the
            // frame together.
            m_fillBrush.GradientStops[1].BeginAnimation( GradientStop.OffsetProperty, fillAnimation1 );
            m_fillBrush.GradientStops[2].BeginAnimation( GradientStop.OffsetProperty, fillAnimation2 );
            m_fillBrush.GradientStops[3].BeginAnimation( GradientStop.OffsetProperty, fillAnimation3 );
        }

        public bool isFilled
        {
            get
            {
                return (bool)GetValue( isFilledProperty );
            }
            set
            {
                SetValue( isFilledProperty, value );
            }
        }
        
        public double extend
        {
            get
            {
                return (double)GetValue( extendProperty );
            }
            set
            {
                SetValue( extendProperty, value );
            }
        }
        
        public double leftExtend
        {
            get
            {
                return (double)GetValue( leftExtendProperty );
            }
            set
            {
                SetValue( leftExtendProperty, value );
            }
        }

        public double topExtend
        {
            get
            {
                return (double)GetValue( topExtendProperty );
            }
            set
            {
                SetValue( topExtendProperty, value );
            }
        }

        public double rightExtend
        {
            get
            {
                return (double)GetValue( rightExtendProperty );
            }
            set
            {
                SetValue( rightExtendProperty, value );
            }
        }

        public double bottomExtend
        {
            get
            {
                return (double)GetValue( bottomExtendProperty );
            }
            set
            {
                SetValue( bottomExtendProperty, value );
            }
        }

        public CFlashGuiElementAdorner( UIElement a_element )
          : base( a_element )
        {
            // Without this, the frame drawn over and beyond the element would take the mouse input
            // meant for the element.
            IsHitTestVisible = false;
        }

        protected override void OnRender( DrawingContext a_drawingContext )
        {
            // The origin is the adorned element's top-left corner, so negative offsets push the
            // frame outward. Example: a desired size of 100 by 20 with extend 2 and leftExtend 3
            // gives x -5, y -2, width 100 + 4 + 3 = 107 and height 24.
            Rect rect = new Rect(
                -extend - leftExtend,
                -extend - topExtend,
                AdornedElement.DesiredSize.Width + extend * 2 + leftExtend + rightExtend,
                AdornedElement.DesiredSize.Height + extend * 2 + topExtend + bottomExtend );
            // The 4.5 wide pen is centred on the rectangle edge, so about half of its width lies
            // outside the computed rectangle.
            Pen pen = new Pen( m_PenBrush, 4.5 );

            if( isFilled)
                a_drawingContext.DrawRoundedRectangle( m_fillBrush, pen, rect, 3, 3 );
            else
                a_drawingContext.DrawRoundedRectangle( null, pen, rect, 3, 3 );
        }
    }
}
