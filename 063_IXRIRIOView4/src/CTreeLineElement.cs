/*
 * Draws the connector lines of one tree row, one column per nesting level, taken from a list of
 * flags. Changing the flag list or the column width resets Width to level count times column
 * width. OnRender walks the levels left to right at a fixed step. Each flagged level above the
 * deepest gets a full-height vertical line. The deepest flagged level gets a horizontal stub to
 * the right, plus a vertical line that stops at mid-height when isLastInDeep is set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace IXRIRIO.View4
{
    public class CTreeLineElement : FrameworkElement
    {
        /// <summary>
        /// Holds one flag per nesting level. Its change callback resizes the element so its width
        /// follows the level count, and the metadata flags force a new measure, arrange and render.
        /// </summary>
        public static readonly DependencyProperty drawDeepArrayProperty = DependencyProperty.Register("drawDeepArray",
                                                                                  typeof(IList<bool>),
                                                                                  typeof(CTreeLineElement),
                                                                                  new FrameworkPropertyMetadata
                                                                                  {
                                                                                      AffectsArrange = true,
                                                                                      AffectsMeasure = true,
                                                                                      AffectsRender = true,
                                                                                      PropertyChangedCallback =
                                                                                          widthChanged
                                                                                  });

        /// <summary>
        /// Only read for the deepest level: true ends that level's vertical line at mid-height, as
        /// for a final child, instead of running it through the whole row.
        /// </summary>
        public static readonly DependencyProperty isLastInDeepProperty = DependencyProperty.Register("isLastInDeep",
                                                                             typeof(bool),
                                                                             typeof(CTreeLineElement),
                                                                             new FrameworkPropertyMetadata
                                                                             {
                                                                                 AffectsArrange = true,
                                                                                 AffectsMeasure = true,
                                                                                 AffectsRender = true
                                                                             });


        /// <summary>
        /// Horizontal shift added to every column's line position; the setter only stores it, so it
        /// takes effect at the next render.
        /// </summary>
        private double m_fLeftOffset;


        /// <summary>
        /// Width of one nesting column in device-independent units, 10 by default.
        /// </summary>
        private double m_fStepWidth = 10;

        public CTreeLineElement()
        {
            // Default stroke is black and one unit thick; the pen property can replace it.
            pen = new Pen(Brushes.Black, 1);
        }


        public double stepWidth
        {
            get
            {
                return m_fStepWidth;
            }
            set
            {
                // Width depends on the step, so it is recomputed here as well as when the flag
                // list changes.
                m_fStepWidth = value;
                updateWidth();
            }
        }

        public double leftOffset
        {
            get
            {
                return m_fLeftOffset;
            }
            set
            {
                m_fLeftOffset = value;
            }
        }

        public bool isLastInDeep
        {
            get
            {
                return (bool)GetValue(isLastInDeepProperty);
            }
            set
            {
                SetValue(isLastInDeepProperty, value);
            }
        }

        public Pen pen
        {
            get;
            set;
        }

        public IList<bool> drawDeepArray
        {
            get
            {
                return (IList<bool>)GetValue(drawDeepArrayProperty);
            }
            set
            {
                SetValue(drawDeepArrayProperty, value);
            }
        }

        private static void widthChanged(DependencyObject a_source, DependencyPropertyChangedEventArgs a_args)
        {
            ((CTreeLineElement)a_source).updateWidth();
        }


        /// <summary>
        /// Width is level count times step; for example, 3 levels at step 10 give 30, and a null
        /// list gives 0.
        /// </summary>
        private void updateWidth()
        {
            if (drawDeepArray == null)
            {
                Width = 0;
                return;
            }
            Width = drawDeepArray.Count * m_fStepWidth;
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            if (drawDeepArray == null)
            {
                return;
            }

            // Centre of the first column; for example, step 10 and offset 2 give 7.
            double x = m_fStepWidth / 2 + m_fLeftOffset;


            for (int i = 0; i < drawDeepArray.Count; i++)
            {
                // An unflagged level draws nothing but still advances x, leaving an empty column.
                if (drawDeepArray[i])
                {
                    // Every flagged level above the deepest gets a pass-through line over the full
                    // row height.
                    if (i < drawDeepArray.Count - 1)
                    {
                        a_drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight));
                    }
                    else
                    {
                        // Horizontal stub from the column centre to the column's right edge. The
                        // end point x + step/2 - offset reduces to (i+1)*step, so for i=2, step 10
                        // and offset 2 it runs from 27 to 30 at half height.
                        a_drawingContext.DrawLine(pen,
                            new Point(x, ActualHeight / 2),
                            new Point(x + m_fStepWidth / 2 - m_fLeftOffset, ActualHeight / 2));

                        if (isLastInDeep)
                        {
                            a_drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight / 2));
                        }
                        else
                        {
                            a_drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight));
                        }
                    }
                }
                // Moves to the next column's centre, whether or not this level drew a line.
                x += m_fStepWidth;
            }
        }
    }
}
