/*
 * Builds WPF display elements from flat parameter lists: each public entry point reads ITreeItem
 * fields by position, creates a control, and stores it under "guiElement" for the caller to pick
 * up. The elements are bar-graph stacks, an XY point graph with optional shaded zones, images
 * loaded from files, images decoded from packed one-bit hex data, and parameter tiles that pick an
 * icon by value. Fields are consumed in a fixed order, so each caller's list must match that
 * layout exactly, including fields that end up hidden or ignored. The parameter tiles can also
 * change the main window's taskbar overlay through setTaskbarIcon, which caches loaded icons in a
 * static dictionary shared by all calls.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.IGfWPF;
using IXRIRIO.CoreObjects;
using System.Windows.Controls;
using IXRIRIO.IGfAllBase;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.Common;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.StandardTrovisCommonTools3;


namespace IXRIRIO.TrovisCommonTools3
{
    public partial class CView
    {
        // GUI Stuff
        public static Enum convertEnum(Type a_enum, string a_strValue)
        {
            // Swapping "|" for ", " turns a piped flag list such as "ShowLegend|IsQR" into the
            // comma form that Enum.Parse combines into one flags value, and the final argument
            // makes the name match case-insensitive.
            return (Enum)Enum.Parse(a_enum, a_strValue.Replace("|", ", "), true);
        }

        /// <summary>
        /// Expects item 0 to hold the bar count, followed by one block per bar of 13 + m items:
        /// name, short name, unit, format, min, max, two colors, base value, min bar, max bar,
        /// marker count m, the m markers, and the displayed value.
        /// </summary>
        public static void DrawBarGraph(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            Grid ctrlGrid = new Grid();
            int nBarCount = a_params[0].intValue;
            // p is the running read cursor shared by all bars. For example, with 2 bars where the
            // first has 2 markers, the first block spans items 1..15 and the second starts at 16.
            int p = 1;

            for (int i = 0; i < nBarCount; ++i)
            {
                // Every bar gets its own row, so the row index equals the loop counter i.
                ctrlGrid.RowDefinitions.Add(new RowDefinition() { MinHeight = 65 });
                CBarGraph bg = new CBarGraph();

                bg.name = a_params[p].Value; p++;
                bg.shortName = a_params[p].Value; p++;
                bg.unit = a_params[p].Value; p++;
                bg.formatString = a_params[p].Value; p++;
                bg.min = a_params[p].doubleValue; p++;
                bg.max = a_params[p].doubleValue; p++;
                bg.barColor = wpfColorFromString(a_params[p]); p++;
                bg.barColor2 = wpfColorFromString(a_params[p]); p++;
                bg.baseValue = a_params[p].doubleValue; p++;
                bg.minBar = a_params[p].doubleValue; p++;
                bg.maxBar = a_params[p].doubleValue; p++;
                // The marker count item sizes the array, and the following m items fill it, which
                // moves the cursor past all of them.
                double[] markers = new double[a_params[p].intValue]; p++;
                for (int l = 0; l < markers.Length; ++l)
                {
                    markers[l] = a_params[p].doubleValue; p++;
                }
                bg.markers = markers;
                double dValue = 0;
                // A numeric value sets the bar position from the item's doubleValue. Otherwise the
                // bar sits at 0, and any non-blank text is shown as the value text instead of
                // being dropped.
                if (CMathHelper.tryParseDouble(a_params[p].Value, out dValue))
                {
                    bg.Value = a_params[p].doubleValue;
                }
                else
                {
                    bg.Value = 0;
                    if (a_params[p].Value.Trim().Length > 0)
                    {
                        bg.valueText = a_params[p].Value;
                    }
                }
                p++;

                ctrlGrid.Children.Add(bg);
                bg.SetValue(Grid.RowProperty, i);
                bg.MinWidth = 600;
                bg.MinHeight = 65;
                bg.MaxHeight = 150;
            }

            // The caller collects the finished grid through this "guiElement" slot rather than
            // through a return value.
            a_applicationInfo.setAdditionalValue("guiElement", ctrlGrid);  
        }

        /// <summary>
        /// Uses the same per-bar layout as DrawBarGraph plus one trailing show flag per bar, giving
        /// 14 + m items per block.
        /// </summary>
        public static void DrawBarGraphEx(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
        	Grid ctrlGrid = new Grid();
            int nBarCount = a_params[0].intValue;
            int p = 1;

            for (int k = 0; k < nBarCount; ++k)
            {
                CBarGraph bg = new CBarGraph();

                bg.name = a_params[p].Value; p++;
                bg.shortName = a_params[p].Value; p++;
                bg.unit = a_params[p].Value; p++;
                bg.formatString = a_params[p].Value; p++;
                bg.min = a_params[p].doubleValue; p++;
                bg.max = a_params[p].doubleValue; p++;
                bg.barColor = wpfColorFromString(a_params[p]); p++;
                bg.barColor2 = wpfColorFromString(a_params[p]); p++;
                bg.baseValue = a_params[p].doubleValue; p++;
                bg.minBar = a_params[p].doubleValue; p++;
                bg.maxBar = a_params[p].doubleValue; p++;
                double[] markers = new double[a_params[p].intValue]; p++;
                for (int l = 0; l < markers.Length; ++l)
                {
                    markers[l] = a_params[p].doubleValue; p++;
                }
                bg.markers = markers;
                double dValue = 0;
                if (CMathHelper.tryParseDouble(a_params[p].Value, out dValue))
                {
                    bg.Value = a_params[p].doubleValue;
                }
                else
                {
                    bg.Value = 0;
                    if (a_params[p].Value.Trim().Length > 0)
                    {
                        bg.valueText = a_params[p].Value;
                    }
                }
                p++;

                // A zero flag hides the bar, but all of its fields have already been read, so the
                // cursor stays aligned for the next bar.
                bool bShow = a_params[p].intValue!=0; p++;
                if (bShow)
                {
                    ctrlGrid.RowDefinitions.Add(new RowDefinition() { MinHeight = 65 });
                    ctrlGrid.Children.Add(bg);
                    // Rows are only added for shown bars, and Count - 1 is the row just added, so
                    // hidden bars leave no empty rows. For example, if the flags are shown,
                    // hidden, shown, the two visible bars land in rows 0 and 1.
                    bg.SetValue(Grid.RowProperty, ctrlGrid.RowDefinitions.Count - 1);
                    bg.MinWidth = 600;
                    bg.MinHeight = 65;
                    bg.MaxHeight = 150;
                }
            }

            a_applicationInfo.setAdditionalValue("guiElement", ctrlGrid);  
        }

        /// <summary>
        /// Reads fixed positions: 0 view flags, 1 title, 2 presentation flags, 3 x caption, 4 x
        /// axis name, 5 x unit, 6 y caption, 7 y axis name, 8 y unit, 11/12 x min/max, 13/14 y
        /// min/max, 15 point count N, then N x/y pairs. Optional zone blocks and an optional
        /// minimum size follow.
        /// </summary>
        public static void DrawGraph_XY(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            CIGfWPF ctrlGraph = new CIGfWPF();
            ctrlGraph.MinWidth = 300;
            ctrlGraph.MinHeight = 300;
            ctrlGraph.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            ctrlGraph.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            // Toolbar, legend and axis dialog are switched off so the graph is display-only;
            // ShowLegend below widens the legend area again.
            ctrlGraph.toolbar.Visibility = System.Windows.Visibility.Collapsed;
            ctrlGraph.legendAreaWidth = new System.Windows.GridLength(0);
            ctrlGraph.isLegendAreaResizeable = false;
            ctrlGraph.isLegendAreaVisible = false;
            ctrlGraph.allowEditAxeDialog = false;

            CXAxe xAxe = new CXAxe() { keepScalesSmall = true };
            CYAxe yAxe = new CYAxe() { keepScalesSmall = true };          

            xAxe.axeName = a_params[4].Value;
            xAxe.axeUnit = a_params[5].Value;
            yAxe.axeName = a_params[7].Value;
            yAxe.axeUnit = a_params[8].Value;
            xAxe.absoluteMin = a_params[11].doubleValue;
            // The range is max minus min. For example, x min 0 and x max 100 give absoluteMin 0
            // and absoluteRange 100.
            xAxe.absoluteRange = a_params[12].doubleValue - a_params[11].doubleValue;
            // The minimum range and the current view are set to the full range, so the graph opens
            // showing exactly the configured box.
            xAxe.minimumRange = xAxe.absoluteRange;
            yAxe.absoluteMin = a_params[13].doubleValue;
            yAxe.absoluteRange = a_params[14].doubleValue - a_params[13].doubleValue;
            yAxe.minimumRange = yAxe.absoluteRange;
            xAxe.currentMin = xAxe.absoluteMin;
            xAxe.currentRange = xAxe.absoluteRange;
            yAxe.currentMin = yAxe.absoluteMin;
            yAxe.currentRange = yAxe.absoluteRange;
            ctrlGraph.XAxes.Add(xAxe);
            ctrlGraph.YAxes.Add(yAxe);

            // The grid lines and the point graph share the axes' cores, so all of them map
            // coordinates through the same scales.
            CGrid ctrlGridGrid = new CGrid() { xAxeCore = xAxe.axeCore, yAxeCore = yAxe.axeCore };
            ctrlGraph.backgroundMainGraphPanel.Children.Add(ctrlGridGrid);

            CPointLineGraph ctrlPointGraph = new CPointLineGraph()
            {
                xAxeCore = xAxe.axeCore,
                yAxeCore = yAxe.axeCore,                
                legendItemType = typeof(CPointLineGraphSimpleLegendItem)
            };
            ctrlGraph.foregroundMainGraphPanel.Children.Add(ctrlPointGraph);

            // The x caption sits in the bottom-right corner of the plot area, while the y caption
            // is placed top-left and turned upright.
            ctrlGraph.foregroundMainGraphPanel.Children.Add(new TextBlock()
            {
                Text = a_params[3].Value,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Margin = new System.Windows.Thickness(10, 3, 10, 3)
            });
            TextBlock ctrlTextBlockYName = new TextBlock()
            {
                Text = a_params[6].Value,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            // RenderTransform rotates around the element's top-left corner, so the -90 degree turn
            // swings the text up above its layout slot.
            ctrlTextBlockYName.RenderTransform = new RotateTransform(-90);
            ctrlGraph.foregroundMainGraphPanel.Children.Add(ctrlTextBlockYName);

            // The text's width is only known after a measure pass. Pushing the top margin down by
            // that width plus 10 brings the rotated text back into the plot: text 80 wide gets a
            // top margin of 90.
            ctrlGraph.Loaded += delegate(object s,System.Windows.RoutedEventArgs e) {
                ctrlTextBlockYName.Measure(new System.Windows.Size(
                        System.Double.PositiveInfinity, System.Double.PositiveInfinity));

                ctrlTextBlockYName.Margin = new System.Windows.Thickness(3, ctrlTextBlockYName.DesiredSize.Width + 10, 0, 0);
            };

            TGraphViewFlags viewFlags = (TGraphViewFlags)convertEnum(typeof(TGraphViewFlags), a_params[0].Value);
            // The IsQR flag fixes the aspect ratio at 1 and implies Isotrope, which the isIsotrope
            // assignment below then picks up.
            if((viewFlags & TGraphViewFlags.IsQR) == TGraphViewFlags.IsQR)
            {
                ctrlGraph.graphAspectRatio = 1;
                viewFlags = viewFlags | TGraphViewFlags.Isotrope;
            }

            // When the legend is on, the point graph is named after the x caption (item 3) and the
            // x axis name (item 4).
            if ((viewFlags & TGraphViewFlags.ShowLegend) == TGraphViewFlags.ShowLegend)
            {
                ctrlGraph.legendAreaWidth = System.Windows.GridLength.Auto;
                ctrlPointGraph.graphName = a_params[3].Value;
                ctrlPointGraph.graphShortName = a_params[4].Value;
            }
            ctrlGraph.isIsotrope = (viewFlags & TGraphViewFlags.Isotrope) == TGraphViewFlags.Isotrope;
            xAxe.isArrowVisible = (viewFlags & TGraphViewFlags.ShowArrows) == TGraphViewFlags.ShowArrows;
            yAxe.isArrowVisible = (viewFlags & TGraphViewFlags.ShowArrows) == TGraphViewFlags.ShowArrows;
            xAxe.axeCore.absoluteScaleValues = (viewFlags & TGraphViewFlags.AbsoluteXValues) == TGraphViewFlags.AbsoluteXValues;
            yAxe.axeCore.absoluteScaleValues = (viewFlags & TGraphViewFlags.AbsoluteYValues) == TGraphViewFlags.AbsoluteYValues;

            ctrlGraph.titleElement = new TextBlock() {
                Text = a_params[1].Value,
                FontSize = 14,
                Margin = new System.Windows.Thickness(5),
                TextAlignment = System.Windows.TextAlignment.Center
            };

            // The presentation flags use the same piped text form as the view flags.
            TGraphPresentationFlags presentationFlags = (TGraphPresentationFlags)convertEnum(typeof(TGraphPresentationFlags), a_params[2].Value);
            if ((presentationFlags & TGraphPresentationFlags.ShowAxis) != TGraphPresentationFlags.ShowAxis)
            {
                xAxe.Visibility = System.Windows.Visibility.Collapsed;
                yAxe.Visibility = System.Windows.Visibility.Collapsed;
            }
            ctrlGridGrid.showXGrid = (presentationFlags & TGraphPresentationFlags.ShowGridX) == TGraphPresentationFlags.ShowGridX;
            ctrlGridGrid.showYGrid = (presentationFlags & TGraphPresentationFlags.ShowGridY) == TGraphPresentationFlags.ShowGridY;
            // Combinations that include ShowZeroLinesBlack throw NotSupportedException, so no
            // element is produced for them.
            if ((presentationFlags & TGraphPresentationFlags.ShowZeroLinesBlack) == TGraphPresentationFlags.ShowZeroLinesBlack)
            {
                throw new NotSupportedException();
            }
            // With ShowPoints set, the samples are drawn as stars only.
            if ((presentationFlags & TGraphPresentationFlags.ShowPoints) == TGraphPresentationFlags.ShowPoints)
            {
                ctrlPointGraph.drawPointStyle = TDrawPointStyles.DrawStarsOnly;
            }

            int p;
            for (int i = 0; i < a_params[15].intValue; ++i)
            {
                // If either coordinate is empty, the point is added as a hidden placeholder at
                // Double.MaxValue, so the point list keeps one entry per input pair.
                if (a_params[16 + i * 2].Value == "" || a_params[17 + i * 2].Value == "")
                {
                    ctrlPointGraph.dataCore.graphPoints.Add(new TGraphPoint()
                    {
                        x = System.Double.MaxValue,
                        y = System.Double.MaxValue,
                        isVisible = false
                    });
                }
                else
                {
                    ctrlPointGraph.dataCore.graphPoints.Add(new TGraphPoint()
                    {
                        x = a_params[16 + i * 2].doubleValue,
                        y = a_params[17 + i * 2].doubleValue,
                        isVisible = true
                    });
                }
            }
            // The cursor moves past the point pairs. For example, 3 points occupy items 16..21, so
            // p becomes 22.
            p = 16 + a_params[15].intValue * 2;
            // Zones are optional: they are read only if the list continues past the points. Item p
            // holds the zone count, and each zone uses 9 items.
            if (a_params.Count > p)
            {
                int nZonesNum = a_params[p].intValue; p++;
                for (int n = 0; n < nZonesNum; ++n)
                {
                    // All 9 zone fields are read before the visibility check, so invisible zones
                    // still advance the cursor.
                    bool bIsVisible = a_params[p].intValue != 0; p++;
                    string strBackground = a_params[p].Value; p++;
                    double dValue = a_params[p].doubleValue; p++;
                    Color color1 = wpfColorFromString(a_params[p]); p++;
                    Color color2 = wpfColorFromString(a_params[p]); p++;
                    Color strokecolor = wpfColorFromString(a_params[p]); p++;
                    string strDescription = a_params[p].Value; p++;
                    double dWidth = a_params[p].doubleValue; p++;
                    string strToolTip = a_params[p].Value; p++;

                    if (bIsVisible)
                    {
                        CShadeBlock shadeBlock = null;

                        // mainShadeBlock is drawn as a line in the stroke color along the zone
                        // border at dValue; the cases below set its endpoints.
                        CShadeBlock mainShadeBlock = new CShadeBlock()
                        {
                            isLine = true,
                            xAxeCore = xAxe.axeCore,
                            yAxeCore = yAxe.axeCore,
                            startColor = strokecolor,
                            endColor = strokecolor
                        };

                        // The label is tied to the axis cores, so it moves with graph coordinates.
                        // Its position is set per case, with dWidth as the offset along the
                        // border.
                        CAxeBoundText textBlock = new CAxeBoundText()
                        {
                            text = strDescription,
                            xAxeCore = xAxe.axeCore,
                            yAxeCore = yAxe.axeCore,
                            ToolTip = strToolTip,
                            avoidClipping = true
                        };

                        // The side is matched after lower-casing and trimming. dValue is a y value
                        // for top and bottom zones and an x value for left and right zones.
                        switch (strBackground.ToLowerInvariant().Trim())
                        {
                            // Fills from y = dValue up to the top of the configured y range,
                            // across the full x range, with a vertical gradient running from
                            // color2 to color1. The label is anchored at its bottom, so it sits on
                            // the border line.
                            case "top":
                                shadeBlock = new CShadeBlock()
                                {
                                    xAxeCore = xAxe.axeCore,
                                    yAxeCore = yAxe.axeCore,
                                    startColor = color2,
                                    endColor = color1,
                                    startPoint = new System.Windows.Point(xAxe.absoluteMin, dValue),
                                    endPoint = new System.Windows.Point(xAxe.absoluteMin + xAxe.absoluteRange,
                                        yAxe.absoluteMin + yAxe.absoluteRange),
                                    colorAngle = 90
                                };
                                mainShadeBlock.startPoint = new System.Windows.Point(xAxe.absoluteMin, dValue);
                                mainShadeBlock.endPoint = new System.Windows.Point(xAxe.absoluteMin + xAxe.absoluteRange, dValue);

                                textBlock.anchorBottom = true;
                                textBlock.point = new System.Windows.Point(dWidth, dValue);
                                break;
                            // Fills from the bottom of the y range up to y = dValue, with the
                            // gradient running from color1 to color2.
                            case "bottom":
                                shadeBlock = new CShadeBlock()
                                {
                                    xAxeCore = xAxe.axeCore,
                                    yAxeCore = yAxe.axeCore,
                                    startColor = color1,
                                    endColor = color2,
                                    startPoint = new System.Windows.Point(xAxe.absoluteMin,
                                        yAxe.absoluteMin),
                                    endPoint = new System.Windows.Point(xAxe.absoluteMin + xAxe.absoluteRange, dValue),
                                    colorAngle = 90
                                };
                                mainShadeBlock.startPoint = new System.Windows.Point(xAxe.absoluteMin, dValue);
                                mainShadeBlock.endPoint = new System.Windows.Point(xAxe.absoluteMin + xAxe.absoluteRange, dValue);

                                textBlock.anchorBottom = false;
                                textBlock.point = new System.Windows.Point(dWidth, dValue);
                                break;
                            // Fills from the left edge of the x range to x = dValue, with a
                            // horizontal gradient (angle 0). The border becomes a vertical line,
                            // and the label is rotated 270 degrees at height dWidth.
                            case "left":
                                shadeBlock = new CShadeBlock()
                                {
                                    xAxeCore = xAxe.axeCore,
                                    yAxeCore = yAxe.axeCore,
                                    startColor = color2,
                                    endColor = color1,
                                    startPoint = new System.Windows.Point(xAxe.absoluteMin,
                                        yAxe.absoluteMin),
                                    endPoint = new System.Windows.Point(dValue,
                                        yAxe.absoluteMin + yAxe.absoluteRange),
                                    colorAngle = 0
                                };
                                mainShadeBlock.startPoint = new System.Windows.Point(dValue, yAxe.absoluteMin);
                                mainShadeBlock.endPoint = new System.Windows.Point(dValue, yAxe.absoluteMin + yAxe.absoluteRange);

                                textBlock.anchorBottom = true;
                                textBlock.rotationAngle = 270;
                                textBlock.point = new System.Windows.Point(dValue, dWidth);
                                break;
                            // Fills from x = dValue to the right edge of the x range; this is the
                            // mirror of the left case, with the label rotated 90 degrees.
                            case "right":
                                shadeBlock = new CShadeBlock()
                                {
                                    xAxeCore = xAxe.axeCore,
                                    yAxeCore = yAxe.axeCore,
                                    startColor = color1,
                                    endColor = color2,
                                    startPoint = new System.Windows.Point(dValue,
                                        yAxe.absoluteMin),
                                    endPoint = new System.Windows.Point(xAxe.absoluteMin + xAxe.absoluteRange,
                                        yAxe.absoluteMin + yAxe.absoluteRange),
                                    colorAngle = 0
                                };
                                mainShadeBlock.startPoint = new System.Windows.Point(dValue, yAxe.absoluteMin);
                                mainShadeBlock.endPoint = new System.Windows.Point(dValue, yAxe.absoluteMin + yAxe.absoluteRange);

                                textBlock.anchorBottom = true;
                                textBlock.rotationAngle = 90;
                                textBlock.point = new System.Windows.Point(dValue, dWidth);
                                break;
                            // Any other side text throws ArgumentException, and the graph is then
                            // not published.
                            default:
                                throw new System.ArgumentException("Unknown :" + strBackground);
                        }

                        // The fill goes in the background panel behind the grid and the points,
                        // while the border line and the label go in the foreground.
                        ctrlGraph.backgroundMainGraphPanel.Children.Add(shadeBlock);
                        ctrlGraph.foregroundMainGraphPanel.Children.Add(mainShadeBlock);
                        ctrlGraph.foregroundMainGraphPanel.Children.Add(textBlock);
                    }
                }
            }

            // Two more optional items, if present, override the 300 x 300 minimum size.
            if (a_params.Count > p)
            {
                ctrlGraph.MinWidth = a_params[p].doubleValue; p++;
                ctrlGraph.MinHeight = a_params[p].doubleValue; p++;
                
            }
            
            a_applicationInfo.setAdditionalValue("guiElement", ctrlGraph);  
        }

        // Image        
        static Dictionary<string, System.Windows.Media.ImageSource> m_TaskbarIconDict = new Dictionary<string, System.Windows.Media.ImageSource>();

        /// <summary>
        /// Writes one 4-byte pixel into a row-major buffer in B, G, R, A order, which puts the
        /// first three bytes where Bgr32 expects blue, green and red.
        /// </summary>
        private static void setPixelSW(byte[] a_pixels, int a_nX, int a_nY, int a_nWidth, System.Windows.Media.Color zeroColor)
        {
            // For example, x = 2, y = 1 and width 10 give index (2 + 10) * 4 = 48, so bytes 48..51
            // are written.
            int nPixelIndex = a_nX + a_nY * a_nWidth;
            nPixelIndex *= 4;

            a_pixels[nPixelIndex] = zeroColor.B;
            a_pixels[nPixelIndex + 1] = zeroColor.G;
            a_pixels[nPixelIndex + 2] = zeroColor.R;
            a_pixels[nPixelIndex + 3] = zeroColor.A;
        }

        /// <summary>
        /// Item 0 is the file name, an optional item 1 is a directory, and the image is resolved
        /// from the combined path.
        /// </summary>
        public static void ViewImage(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            string s = a_params[0].Value;
            // An empty name publishes null, so the caller gets no element rather than an error.
            if (string.IsNullOrEmpty(s))
            {
                a_applicationInfo.setAdditionalValue("guiElement", null);
                return;
            }
            // Path.Combine joins the directory in item 1 with the file name.
            if (a_params.Count > 1)
            {
                s = System.IO.Path.Combine(a_params[1].Value, s);
            } 
            // A path with no backslash is taken as relative to the module directory; for example,
            // "logo.png" becomes ModuleDirectory\logo.png.
            if (s.IndexOf('\\') < 0)
            {
                s = System.IO.Path.Combine((string)a_applicationInfo.getAdditionalValue("ModuleDirectory"), s);
            }
            Image im = new Image();
            im.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            im.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            im.Margin = new System.Windows.Thickness(2);
            // The combined path is split back into file name and directory because
            // CIconManager.getImage takes them separately.
            im.Source = CIconManager.getImage(System.IO.Path.GetFileName(s), System.IO.Path.GetDirectoryName(s));

            a_applicationInfo.setAdditionalValue("guiElement", im);
        }

        /// <summary>
        /// Items 0 and 1 are width and height, 2 and 3 are the colors for clear and set bits, item
        /// 4 is skipped, and from item 5 on the items hold hex text that may be split across
        /// several items.
        /// </summary>
        public static void viewSWImageFromByteArray(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int k = 0;
            int sx = a_params[k].intValue; k++;
            int sy = a_params[k].intValue; k++;
            System.Windows.Media.Color zeroColor = wpfColorFromString(a_params[k]); k++;
            System.Windows.Media.Color oneColor = wpfColorFromString(a_params[k]); k++;
            k++;
            // Each byte holds 8 vertically stacked pixels of one column, so the buffer needs width
            // times the height rounded up to whole bytes: 10 x 12 gives 10 * 2 = 20 bytes.
            byte[] pixels = new byte[sx * ((sy + 7) / 8)];
            int l = 0;

            for (int i = 0; i < pixels.Length; ++i)
            {
                // Two hex characters make one byte. If an item ends mid-pair, for example an
                // odd-length string, the method publishes null instead of an image.
                if (a_params[k].Value.Length < l + 2)
                {
                    a_applicationInfo.setAdditionalValue("guiElement", null);
                    return;
                }
                string s = a_params[k].Value.Substring(l, 2);
                // Convert.ToByte with base 16 throws FormatException for non-hex characters.
                pixels[i] = System.Convert.ToByte(s, 16);
                l += 2;
                // When an item's text is used up, reading moves on to the next item. If the list
                // ends while bytes are still missing, null is published.
                if (l >= a_params[k].Value.Length)
                {
                    if (k + 1 >= a_params.Count && i + 1 < pixels.Length)
                    {
                        a_applicationInfo.setAdditionalValue("guiElement", null);
                        return;
                    }
                    k++;
                    l = 0;
                }
            }
            byte[] imgdta = new byte[sx * sy * 4];

            for (int y = 0; y < sy; y++)
            {
                for (int x = 0; x < sx; x++)
                {
                    // Byte (y / 8) * width + x holds the column, and bit y % 8 selects the row.
                    // For example, pixel (3, 9) at width 10 reads byte 13 with mask 2.
                    int pixel = pixels[x + (y / 8) * sx];
                    int mask = 1 << (y % 8);
                    if ((pixel & mask) == mask)
                    {
                        setPixelSW(imgdta, x, y, sx, oneColor);
                    }
                    else
                    {
                        setPixelSW(imgdta, x, y, sx, zeroColor);
                    }
                }
            }

            // The stride is width * 4 bytes, which matches the 4-byte pixels written by
            // setPixelSW.
            WriteableBitmap writeableBitmap = new WriteableBitmap(sx, sy, 24.0, 24.0, PixelFormats.Bgr32, null);
            writeableBitmap.WritePixels(new System.Windows.Int32Rect(0, 0, sx, sy), imgdta, sx * 4, 0);

            Image im = new Image();
            im.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            im.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            im.Source = writeableBitmap;

            a_applicationInfo.setAdditionalValue("guiElement", im);
        }

        /// <summary>
        /// Turns an item's text into a WPF color through CColorHelper; every color read in this
        /// file goes through here.
        /// </summary>
        public static Color wpfColorFromString(ITreeItem a_Item)
        {
            return CColorHelper.colorFromString(a_Item.Value);
        }

        /// <summary>
        /// Text starting with a digit is parsed as a node ID and must name a directory tree node,
        /// otherwise an exception is thrown. Any other text is returned unchanged. Int32.Parse
        /// throws on text such as "12ab", and the caller only passes non-empty text.
        /// </summary>
        private static object parseCommand(string a_strCommand, IBaseDatabase a_database)
        {
            if (Char.IsDigit(a_strCommand[0]))
            {
                int nNodeID = Int32.Parse(a_strCommand);
                if (!(a_database.currentTreeTable.nodeDictionary[nNodeID] is ITV4DirectoryTreeNode))
                {
                    throw new Exception("Link must point to a directory tree node!");
                }
                return a_database.currentTreeTable.nodeDictionary[nNodeID];
            }
            return a_strCommand;
        }

        /// <summary>
        /// An empty file name clears the main window's taskbar overlay. Otherwise the method looks
        /// in a_strPath for "&lt;name&gt;.ico" and, if that is missing, for "&lt;name&gt;_16.ico".
        /// </summary>
        public static void setTaskbarIcon(string a_strFileName, string a_strPath)
        {
            if (string.IsNullOrEmpty(a_strFileName))
            {
                if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null)
                {
                    System.Windows.Application.Current.MainWindow.TaskbarItemInfo.Overlay = null;
                }
                return;
            }

            // The extension is replaced with ".ico". A tile icon "pump_32.ico" reaches this method
            // as "pump", so the first path tried is a_strPath\pump.ico.
            string path = System.IO.Path.Combine(a_strPath, System.IO.Path.GetFileNameWithoutExtension(a_strFileName) + ".ico");
            System.Windows.Media.ImageSource i = null;
            if (!System.IO.File.Exists(path))
            {
                // Cutting the last 4 characters removes ".ico" before "_16.ico" is appended.
                path = path.Substring(0, path.Length - 4) + "_16.ico";
            }

            // Icons are cached by full path, and only files that exist are loaded and added. If
            // neither file exists, i stays null and the overlay is cleared. Nothing in this class
            // removes cache entries.
            if (m_TaskbarIconDict.ContainsKey(path))
            {
                i = m_TaskbarIconDict[path];
            }
            else
            {
                if (System.IO.File.Exists(path))
                {
                    i = new BitmapImage(new Uri(path));
                    m_TaskbarIconDict.Add(path, i);
                }
            }

            // The overlay is only set when an application with a main window exists.
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null)
            {
                System.Windows.Application.Current.MainWindow.TaskbarItemInfo.Overlay = i;
            }
        }

        /// <summary>
        /// Shared by all tile builders; every call to viewParameter or viewParameterList overwrites
        /// it with the value from the current application info.
        /// </summary>
        private static IApplicationRemoteControl m_applicationRemoteControl;

        /// <summary>
        /// Builds a single parameter tile that starts at item 0. Because the whole list length is
        /// passed as the record size, extended icon info is read only when the list is long enough.
        /// </summary>
        public static void viewParameter(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            m_applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

            int nOffset = 0;
            System.Windows.UIElement e=createGUIParameterElement(a_params, a_applicationInfo, ref nOffset, IconExtendedInfoMode.Optional, a_params.Count);
            // Unlike the graph and image builders, the tiles are published on the database's
            // additional values.
            a_applicationInfo.getDatabase().setAdditionalValue("guiElement", e);
        }

        /// <summary>
        /// Optional decides from the record size whether tooltip, class and command triples are
        /// present. False never reads them, and True always reads them.
        /// </summary>
        enum IconExtendedInfoMode
        {
            Optional,
            False,
            True,
        }

        /// <summary>
        /// Item 0 holds the tile count. Each tile has three header items (a first field, a field
        /// compared with it, and a mode word) before its record.
        /// </summary>
        public static void viewParameterList(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            m_applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

            StackPanel p = new StackPanel();
            
            int nOffset = 0;
            int n = a_params[nOffset].intValue; nOffset++;
            for (int i = 0; i < n; ++i)
            {
                string strFirstField = a_params[nOffset].Value; nOffset++;
                // When the second header item differs from the first, the tile is still built and
                // its items consumed, but it is not added to the panel.
                bool bSkipTile = a_params[nOffset].Value != strFirstField;
                nOffset++;
                IconExtendedInfoMode newMode = IconExtendedInfoMode.False;
                // The word "ext", in any case and ignoring surrounding spaces, means the record
                // carries tooltip, class and command triples; any other word means it does not.
                if (a_params[nOffset].Value.ToLowerInvariant().Trim() == "ext") newMode=IconExtendedInfoMode.True;
                nOffset++;

                // The offset comes back pointing past this tile's record, so the next loop pass
                // starts at the next tile's header.
                System.Windows.UIElement e = createGUIParameterElement(a_params, a_applicationInfo, ref nOffset, newMode);

                if (!bSkipTile) p.Children.Add(e);
            }
            // In nightly-build app domains, the panel gets a gray gradient at its left edge and
            // the first tile is indented by 50.
            if (BetaVersionAttribute.isNightlyBuildAppDomain())
            {
                p.Background = new LinearGradientBrush(Colors.Transparent, Colors.Gray, 0) { StartPoint = new System.Windows.Point(0, 0), EndPoint = new System.Windows.Point(.1, 0) };
                ((StackPanel)p.Children[0]).Margin = new System.Windows.Thickness(50, 0, 0, 0);
            }

            a_applicationInfo.getDatabase().setAdditionalValue("guiElement", p);
        }

        /// <summary>
        /// A record at offset o holds caption (o), value (o+1, whose unit is also used), raw value
        /// (o+2), icon path (o+3) and icon count n (o+4), then n value/icon pairs, then a default
        /// icon. In extended mode, n+1 triples of tooltip, class and command follow.
        /// </summary>
        private static System.Windows.UIElement createGUIParameterElement(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, ref int a_nParameterOffset, IconExtendedInfoMode a_extIconMode, int a_nStructSize = 0)
        {
            string strPath = a_params[a_nParameterOffset + 3].Value;
            // The "VAR_CURRENT_MODULE_PATH" placeholder is replaced by the application's module
            // directory.
            if (strPath== "VAR_CURRENT_MODULE_PATH")
            {
                strPath = a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
            }
            int val = a_params[a_nParameterOffset + 2].intValue;
            int n = a_params[a_nParameterOffset + 4].intValue;
            int p = 5;
            CIconInfo iconInfo = null;
            // The loop stops at the first pair whose value equals the raw value. If none matches
            // it runs through i == n, so iconInfo ends up as the default entry. The "_32.ico"
            // suffix is stripped from icon names so that only the base name is kept.
            for (int i = 0; i <= n; ++i)
            {
                iconInfo = new CIconInfo();
                iconInfo.isDefault = (i == n);
                if (iconInfo.isDefault)
                {
                    iconInfo.iconFileName = a_params[a_nParameterOffset + p + i * 2].Value.Replace("_32.ico", "");
                }
                else
                {
                    iconInfo.rawValue = a_params[a_nParameterOffset + p + i * 2].intValue;
                    iconInfo.iconFileName = a_params[a_nParameterOffset + p + 1 + i * 2].Value.Replace("_32.ico", "");
                }

                // The triple for entry i starts after the default icon at p + 2n + 1 + 3i. In
                // Optional mode it is read only if the record size reaches past that index;
                // otherwise the class is DONT_CARE.
                if (((a_extIconMode == IconExtendedInfoMode.Optional && (a_nStructSize) > p + n * 2 + 1 + i * 3)
                     || (a_extIconMode == IconExtendedInfoMode.True)))
                {
                    iconInfo.toolTipText = a_params[a_nParameterOffset + p + n * 2 + 1 + i * 3].Value;
                    // Enum.Parse here is case-sensitive and throws if the class text is not an
                    // IconClass name.
                    iconInfo.iconClass = (CIconInfo.IconClass)Enum.Parse(typeof(CIconInfo.IconClass), a_params[a_nParameterOffset + p + n * 2 + 1 + i * 3 + 1].Value);
                    iconInfo.command = a_params[a_nParameterOffset + p + n * 2 + 1 + i * 3 + 2].Value;
                }
                else
                    iconInfo.iconClass = CIconInfo.IconClass.DONT_CARE;
                
                if (iconInfo.rawValue == val)
                {
                    break;
                }
            }
            Image im = new Image();
            im.Source = CIconManager.getImage(iconInfo.iconFileName, strPath);
            im.Margin = new System.Windows.Thickness(5);
            im.ToolTip = iconInfo.toolTipText;

            StackPanel stackPanel1 = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Vertical, VerticalAlignment = System.Windows.VerticalAlignment.Center };

            System.Windows.Controls.TextBlock captionBlock = new System.Windows.Controls.TextBlock();
            captionBlock.Text = a_params[a_nParameterOffset].Value;
            captionBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            captionBlock.Foreground = System.Windows.SystemColors.HighlightTextBrush;

            System.Windows.Controls.TextBlock valueBlock = new System.Windows.Controls.TextBlock();
            valueBlock.Text = a_params[a_nParameterOffset + 1].Value;
            valueBlock.Foreground = System.Windows.SystemColors.HighlightTextBrush;

            // A non-empty unit on the raw-value item is appended after a space, so "42" and "bar"
            // display as "42 bar".
            if (a_params[a_nParameterOffset+2].unit != "")
            {
                valueBlock.Text = a_params[a_nParameterOffset + 1].Value+" "+a_params[a_nParameterOffset + 2].unit;
            }

            // The FontSize converter turns "11pt" into device-independent units: 11 * 96 / 72 ≈
            // 14.67.
            TypeConverter fontSizeConverter = TypeDescriptor.GetProperties(captionBlock)["FontSize"].Converter;
            captionBlock.FontSize = (double)fontSizeConverter.ConvertFromString("11pt");
            valueBlock.FontSize = captionBlock.FontSize;
            captionBlock.FontFamily = new System.Windows.Media.FontFamily("Arial");
            valueBlock.FontFamily = captionBlock.FontFamily;

            System.Windows.Controls.Border tvBorder = new System.Windows.Controls.Border();
            tvBorder.BorderThickness = new System.Windows.Thickness(1);
            tvBorder.BorderBrush = System.Windows.Media.Brushes.Black;
            tvBorder.Child = valueBlock;
            tvBorder.SnapsToDevicePixels = true;
            tvBorder.Padding = new System.Windows.Thickness(2, 1, 2, 1);
            tvBorder.Margin = new System.Windows.Thickness(0,2,0,1);
            tvBorder.HorizontalAlignment =  System.Windows.HorizontalAlignment.Center;

            stackPanel1.Children.Add(captionBlock);            
            stackPanel1.Children.Add(tvBorder);

            // An ERROR class clears the taskbar overlay, while any other class except DONT_CARE
            // shows the chosen icon there. Building a tile can therefore change the window even if
            // the tile is never shown.
            if (iconInfo.iconClass != CIconInfo.IconClass.DONT_CARE)
            {
                if (iconInfo.iconClass == CIconInfo.IconClass.ERROR)
                {
                    setTaskbarIcon("", "");
                }
                else
                {
                    setTaskbarIcon(iconInfo.iconFileName, strPath);
                }
            }

            StackPanel sp = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };
            // Only tiles with a command become clickable. The tag carries the parsed command,
            // which is either a directory node or the raw text, for the mouse-down handler, and
            // the transparent background lets clicks register on empty areas.
            if (!string.IsNullOrEmpty(iconInfo.command))
            {
                sp.MouseDown += viewParameter_MouseDown;
                sp.Cursor = Cursors.Hand;
                sp.Tag = parseCommand(iconInfo.command, a_applicationInfo.getDatabase());
                sp.Background = Brushes.Transparent;
            }

            sp.Height = 48;
            sp.Children.Add(stackPanel1);
            sp.Children.Add(im);
            sp.Margin = new System.Windows.Thickness(15, 5, 5, 5);
            // ERROR and DONT_CARE tiles are shrunk to 75%, and ERROR tiles also get a red glow.
            if(iconInfo.iconClass==CIconInfo.IconClass.ERROR ||  iconInfo.iconClass==CIconInfo.IconClass.DONT_CARE) 
            sp.LayoutTransform = new ScaleTransform() { ScaleX = 0.75, ScaleY = 0.75 };

            if (iconInfo.iconClass== CIconInfo.IconClass.ERROR)            
            {
                sp.Effect = new System.Windows.Media.Effects.DropShadowEffect() { Color = Colors.Red, BlurRadius = 10, ShadowDepth = 0, Direction = 0 };
            }


            // Moves the offset to the last item of the record, and the caller's own ++ steps past
            // it. Extended records span 5n + 9 items and plain ones 2n + 6, so n = 2 gives 19 and
            // 10.
            if (((a_extIconMode == IconExtendedInfoMode.Optional && ((a_nStructSize) >= p + n * 2 + 1 + n * 3))
                        || (a_extIconMode == IconExtendedInfoMode.True)))
            {
                a_nParameterOffset = a_nParameterOffset + (p + ((n + 1) * 5) - 1);
            }
            else
                a_nParameterOffset = a_nParameterOffset + (p + ((n + 1) * 2) - 1);

            return sp;
        }
    }

}
