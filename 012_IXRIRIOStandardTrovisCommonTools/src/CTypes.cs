using System;
using System.Linq;

namespace IXRIRIO.StandardTrovisCommonTools3
{
    /// <summary>
    /// Flags for Graph Channel Presentation
    /// </summary>
    [Flags]
    public enum TGraphPresentationFlags
    {
        /// <summary>
        /// Nothing is shown
        /// </summary>
        Empty = 0,
        /// <summary>
        /// show Axis origin X Axis
        /// </summary>
        ShowAxis = 1,
        /// <summary>
        /// show y-axis
        /// </summary>
        ShowGridY = 2,
        /// <summary>
        /// Y grid lines only where a mask of the diagram allows them.
        /// </summary>
        ShowGridYMask = 4,
        /// <summary>
        /// show x-axis
        /// </summary>
        ShowGridX = 8,
        /// <summary>
        /// Data points are relative to a given zero value
        /// </summary>
        DataIsRelativ = 16,
        /// <summary>
        /// Show areas as points
        /// </summary>
        ShowPoints = 32,
        /// <summary>
        /// automatic Y Scaling
        /// </summary>
        autoScaleY = 64,
        /// <summary>
        /// automatic Trim to first value 0
        /// </summary>
        automaticXOffsetTrim = 128,
        /// <summary>
        /// increasing values line added to every point
        /// </summary>
        increasing = 256,
        /// <summary>
        /// decreasing values line subtracted from every point
        /// </summary>
        decreasing = 512,
        /// <summary>
        /// fix first value of channel
        /// </summary>
        fixFirstXAxeValue = 1024,
        /// <summary>
        /// fix last value of channel
        /// </summary>
        fixLastXAxeValue = 2048,
        /// <summary>
        /// logarithmic x axis
        /// </summary>
        xAxeLogarithmic = 4096,
        /// <summary>
        /// zero lines drawn in black
        /// </summary>
        ShowZeroLinesBlack = 8192
    }

    /// <summary>
    /// Flags for Graph View Presentation
    /// </summary>
    [Flags]
    public enum TGraphViewFlags
    {
        None = 0,
        Isotrope = 1,
        CursorXY = 2, //old Selektorfenster
        BarGraph = 4, //Säulendiagramm
        XOriginLeft = 8, //X Koordinatenursprung links statt wie üblich Mitte
        ShowName = 16,
        ShowArrows = 32,
        CenterBarGraphValues = 128,
        ShowLegend = 256,
        /// <summary>
        /// Means the axis graduation is not drawn outside the plot area.
        /// </summary>
        showGradiationNotOutside = 512,  //new statt gridOnlyInside
        showDoubleGrid = 1024,
        showBackground = 2048,
        scaleFonts = 4096,
        equalYAxis = 8192,
        autoScaleX = 16384,
        squareSize = 32768,
        /// <summary>
        /// Unlike the other members, these need more than 16 bits, so they must stay in a type at
        /// least 32 bits wide.
        /// </summary>
        AbsoluteXValues = 65536,
        AbsoluteYValues = 131072,
        /// <summary>
        /// A QR view: a square graph with equal scales on both axes.
        /// </summary>
        IsQR = 262144,
        /// <summary>
        /// The user may reset the view to its default ranges.
        /// </summary>
        allowResetView = 524288
    };

}
