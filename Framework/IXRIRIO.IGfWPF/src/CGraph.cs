using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A graph in a graph panel: its names (the legend shows them), its colour and the formats of
    /// its values.
    /// </summary>
    public partial class CGraph : CAxeBoundGraphPanelContent
    {
        public static readonly DependencyProperty graphNameProperty = DependencyProperty.Register(
            "graphName", typeof(string), typeof(CGraph), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty graphShortNameProperty = DependencyProperty.Register(
            "graphShortName", typeof(string), typeof(CGraph), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty foregroundProperty = DependencyProperty.Register(
            "foreground", typeof(Brush), typeof(CGraph), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public string graphName
        {
            get { return (string)GetValue(graphNameProperty); }
            set { SetValue(graphNameProperty, value); }
        }

        public string graphShortName
        {
            get { return (string)GetValue(graphShortNameProperty); }
            set { SetValue(graphShortNameProperty, value); }
        }

        public Brush foreground
        {
            get { return (Brush)GetValue(foregroundProperty); }
            set { SetValue(foregroundProperty, value); }
        }

        /// <summary>
        /// The legend item class created for the graph in the legend area; null for none.
        /// </summary>
        public Type legendItemType { get; set; }

        /// <summary>
        /// .NET number formats of the x and y values (e.g. "0.000").
        /// </summary>
        public string fixedXFormatString { get; set; } = "";

        public string fixedYFormatString { get; set; } = "";
    }
}
