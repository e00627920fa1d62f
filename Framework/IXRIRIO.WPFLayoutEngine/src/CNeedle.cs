using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.BaseLayoutEngine
{
    /// <summary>
    /// The needle of a dial: a line from innerRadius to outerRadius around (centerX, centerY) at
    /// the angle that currentValue takes between minValue (startAngle) and maxValue (endAngle);
    /// angles in degrees, clockwise from the right. With limitCurrentValueOnMinMax a value outside
    /// the range stops at its end.
    /// </summary>
    public class CNeedle : FrameworkElement
    {
        public static readonly DependencyProperty centerXProperty = register("centerX", 50.0);
        public static readonly DependencyProperty centerYProperty = register("centerY", 50.0);
        public static readonly DependencyProperty innerRadiusProperty = register("innerRadius", 0.0);
        public static readonly DependencyProperty outerRadiusProperty = register("outerRadius", 40.0);
        public static readonly DependencyProperty startAngleProperty = register("startAngle", 135.0);
        public static readonly DependencyProperty endAngleProperty = register("endAngle", 405.0);
        public static readonly DependencyProperty minValueProperty = register("minValue", 0.0);
        public static readonly DependencyProperty maxValueProperty = register("maxValue", 100.0);
        public static readonly DependencyProperty currentValueProperty = register("currentValue", 0.0);
        public static readonly DependencyProperty needleStrokeThicknessProperty = register("needleStrokeThickness", 2.0);
        public static readonly DependencyProperty limitCurrentValueOnMinMaxProperty = register("limitCurrentValueOnMinMax", true);
        /// <summary>
        /// The cast makes T, and so the property type, Brush. Without it the type would be
        /// SolidColorBrush and a gradient brush could not be set.
        /// </summary>
        public static readonly DependencyProperty needleStrokeProperty = register("needleStroke", (Brush)Brushes.Red);

        /// <summary>
        /// The property type is typeof(T), so the default value fixes it. The property is
        /// registered with AffectsRender, so any change redraws the needle through OnRender.
        /// </summary>
        private static DependencyProperty register<T>(string a_strName, T a_default)
        {
            return DependencyProperty.Register(a_strName, typeof(T), typeof(CNeedle), new FrameworkPropertyMetadata(a_default, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public double centerX { get { return (double)GetValue(centerXProperty); } set { SetValue(centerXProperty, value); } }
        public double centerY { get { return (double)GetValue(centerYProperty); } set { SetValue(centerYProperty, value); } }
        public double innerRadius { get { return (double)GetValue(innerRadiusProperty); } set { SetValue(innerRadiusProperty, value); } }
        public double outerRadius { get { return (double)GetValue(outerRadiusProperty); } set { SetValue(outerRadiusProperty, value); } }
        public double startAngle { get { return (double)GetValue(startAngleProperty); } set { SetValue(startAngleProperty, value); } }
        public double endAngle { get { return (double)GetValue(endAngleProperty); } set { SetValue(endAngleProperty, value); } }
        public double minValue { get { return (double)GetValue(minValueProperty); } set { SetValue(minValueProperty, value); } }
        public double maxValue { get { return (double)GetValue(maxValueProperty); } set { SetValue(maxValueProperty, value); } }
        public double currentValue { get { return (double)GetValue(currentValueProperty); } set { SetValue(currentValueProperty, value); } }
        public double needleStrokeThickness { get { return (double)GetValue(needleStrokeThicknessProperty); } set { SetValue(needleStrokeThicknessProperty, value); } }
        public bool limitCurrentValueOnMinMax { get { return (bool)GetValue(limitCurrentValueOnMinMaxProperty); } set { SetValue(limitCurrentValueOnMinMaxProperty, value); } }
        public Brush needleStroke { get { return (Brush)GetValue(needleStrokeProperty); } set { SetValue(needleStrokeProperty, value); } }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            double dValue = currentValue;
            if (limitCurrentValueOnMinMax)
            {
                // Clamps between the smaller and the larger of the two limits, so a reversed range
                // still works: with minValue 100 and maxValue 0, a value of 150 becomes 100.
                dValue = Math.Max(Math.Min(minValue, maxValue), Math.Min(Math.Max(minValue, maxValue), dValue));
            }
            // When minValue equals maxValue the division would be by zero, so the needle stays at
            // startAngle. Unclamped values give shares below 0 or above 1 and pass the ends of the
            // arc.
            double dShare = maxValue == minValue ? 0 : (dValue - minValue) / (maxValue - minValue);
            // With the defaults and a value of 50, the angle is 135 + 0.5 * 270 = 270 degrees.
            // WPF's y axis points down, so that needle points straight up.
            double dAngle = (startAngle + dShare * (endAngle - startAngle)) * Math.PI / 180;
            Vector direction = new Vector(Math.Cos(dAngle), Math.Sin(dAngle));
            Point center = new Point(centerX, centerY);
            a_drawingContext.DrawLine(new Pen(needleStroke, needleStrokeThickness), center + innerRadius * direction, center + outerRadius * direction);
        }
    }
}
