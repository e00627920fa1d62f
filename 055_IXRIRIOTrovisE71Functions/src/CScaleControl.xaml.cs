/*
 * Draws a horizontal scale: a baseline across the middle, then one vertical tick per item in
 * scaleValuesList, left to right at scaleLineDistance spacing, each with its text centred under
 * it. All drawing happens in OnRender. Brush, thickness and spacing come from dependency
 * properties, while tick height, tick thickness and label come from each CScaleItem. Only the base
 * render happens while scaleValuesList is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.TrovisE71Functions;

public partial class CScaleControl : UserControl
{
    /// <summary>
    /// These four properties are registered with a default value only and no AffectsRender flag, so
    /// changing one does not redraw the scale by itself. The same holds for replacing
    /// scaleValuesList, so an owner must call InvalidateVisual.
    /// </summary>
    public static readonly DependencyProperty scaleLineBrushProperty = DependencyProperty.Register("scaleLineBrush",
        (global::System.Type)typeof(Brush), (global::System.Type)typeof(CScaleControl),
        (PropertyMetadata)new FrameworkPropertyMetadata((object)Brushes.Black));

    public static readonly DependencyProperty scaleLineBrushThicknessProperty = DependencyProperty.Register(
        "scaleLineBrushThickness", (global::System.Type)typeof(double), (global::System.Type)typeof(CScaleControl),
        (PropertyMetadata)new FrameworkPropertyMetadata((object)1.0));

    public static readonly DependencyProperty scaleLineDistanceProperty = DependencyProperty.Register(
        "scaleLineDistance", (global::System.Type)typeof(double), (global::System.Type)typeof(CScaleControl),
        (PropertyMetadata)new FrameworkPropertyMetadata((object)5.0));

    public static readonly DependencyProperty textBrushProperty = DependencyProperty.Register("textBrush",
        (global::System.Type)typeof(Brush), (global::System.Type)typeof(CScaleControl),
        (PropertyMetadata)new FrameworkPropertyMetadata((object)Brushes.Black));

    public Brush scaleLineBrush
    {
        get => (Brush)GetValue(scaleLineBrushProperty);
        set => SetValue(scaleLineBrushProperty, (object)value);
    }

    public double scaleLineBrushThickness
    {
        get => (double)GetValue(scaleLineBrushThicknessProperty);
        set => SetValue(scaleLineBrushThicknessProperty, (object)value);
    }

    public double scaleLineDistance
    {
        get => (double)GetValue(scaleLineDistanceProperty);
        set => SetValue(scaleLineDistanceProperty, (object)value);
    }

    public IList<CScaleItem> scaleValuesList { get; set; }

    public Brush textBrush
    {
        get => (Brush)GetValue(textBrushProperty);
        set => SetValue(textBrushProperty, (object)value);
    }

    public CScaleControl()
    {
        InitializeComponent();
        // Starting height; OnRender raises Height when an item's lineHeight exceeds the current
        // ActualHeight.
        Height = 10.0;
    }

    protected override void OnRender(DrawingContext a_drawingContext)
    {
        base.OnRender(a_drawingContext);
        if (scaleValuesList == null)
            return;
        Pen pen = new Pen(scaleLineBrush, scaleLineBrushThickness);
        double y = ActualHeight / 2.0;
        a_drawingContext.DrawLine(pen, new Point(0.0, y), new Point(m_ctrlScaleControl.ActualWidth, y));
        double x = 0.0;
        double tickOffset = 0.0;
        foreach (CScaleItem scaleValues in scaleValuesList)
        {
            // ActualHeight changes only after the next layout pass. In this render a taller item's
            // tickOffset is still computed from the old height, goes negative, and the tick runs
            // past the top and bottom edges.
            if (scaleValues.lineHeight > ActualHeight)
                Height = scaleValues.lineHeight;
            // Centres the tick vertically: with ActualHeight 10 and lineHeight 4, tickOffset is 3 and the
            // tick runs from y 3 to y 7. A lineHeight of 0 gives no visible tick.
            tickOffset = (ActualHeight - scaleValues.lineHeight) / 2.0;
            a_drawingContext.DrawLine(new Pen(scaleLineBrush, scaleValues.lineThickness), new Point(x, 0.0 + tickOffset),
                new Point(x, ActualHeight - tickOffset));
            if (!string.IsNullOrEmpty(scaleValues.value))
            {
                FormattedText formattedText = new FormattedText(scaleValues.value,
                    CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Verdana"), 10.0,
                    textBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // Text sits at y = ActualHeight, just below the control's bottom edge, and is
                // shifted left by half its width, so the label at x 0 starts half its width left
                // of the control.
                a_drawingContext.DrawText(formattedText,
                    new Point(x - formattedText.Width / 2.0, ActualHeight));
            }

            // Positions depend only on item order: with the default distance 5, the fourth item's
            // tick is at x 15.
            x += scaleLineDistance;
        }
    }
}
