/*
 * Lays out text, lines, rectangles, images and a footer on one WPF FixedPage sized to the paper
 * described by a CPrintDataObject, using a write cursor that moves like a line printer's. The
 * cursor (m_currPosX, m_currPosY) is relative to the top-left corner of the printable area. Most
 * writers add minPosX/minPosY when placing a child, then advance X by the measured width and raise
 * m_maxLineHeight. newLine then moves Y down by the tallest item plus 2 and resets X and the tab
 * index. Text style comes from the template m_TextBlock, from which MakeTextBlock builds each
 * placed block. Init must run before writing so the cursor starts at the text margins, and the two
 * header lines are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using IXRIRIO.TV4DatabasePrinter;

namespace IXRIRIO.PrUtils
{
    public class CPrFixedPage
    {
        /// <summary>
        /// Distance from the printable area's top edge to the first text line; Init and IsFirstLine
        /// use it through m_TopTextMargin.
        /// </summary>
        public const double LEFT_TEXT_MARGIN = 0;
        public const double TOP_TEXT_MARGIN = 60;
        public const double RIGHT_TEXT_MARGIN = 0;
        /// <summary>
        /// Space kept free above the printable area's bottom edge; RestY subtracts it through
        /// m_BottomTextMargin. Title1 also uses this value, 40, as a font size.
        /// </summary>
        public const double BOTTOM_TEXT_MARGIN = 40;
        public const double TOP_HEADER_MARGIN = 50;
        public const double LEFT_HEADER_MARGIN = 0;
        public const double RIGHT_HEADER_MARGIN = 0;

        public const double LEFT_FOOTER_MARGIN = 0;
        public const double RIGHT_FOOTER_MARGIN = 0;
        /// <summary>
        /// Gap between the bottom of the printable area and the footer rule; FootPagination and
        /// ShowCaption measure upward from m_maxAbsY by this amount.
        /// </summary>
        public const double BOTTOM_FOOTER_MARGIN = 14;

        /// <summary>
        /// Static header texts shared by all instances and printed by ShowHeader when they are not
        /// empty; SetLine1 and SetLine2 set them.
        /// </summary>
        private static string m_line1 = "";
        private static string m_line2 = "";

        private static List<string> neueTexte = new List<string>();

        /// <summary>
        /// Source of the paper size and margins, read only in the constructor.
        /// </summary>
        CPrintDataObject m_PrintDate;

        /// <summary>
        /// The page that every output method adds children to; callers get it through fixedPage.
        /// </summary>
        FixedPage m_FixedPage = new FixedPage();
        /// <summary>
        /// Style template. The font setters change it, and MakeTextBlock builds each new block from
        /// it, so a change affects only blocks created afterwards.
        /// </summary>
        protected TextBlock m_TextBlock = new TextBlock();

        /// <summary>
        /// Absolute page coordinates of the printable area (paper size minus margins); logo,
        /// caption and footer are placed with these directly.
        /// </summary>
        double m_minAbsX;
        double m_maxAbsX;
        double m_minAbsY;
        double m_maxAbsY;

        /// <summary>
        /// Bounds used by the cursor-based writers; they equal the absolute bounds, and every
        /// placement adds minPosX/minPosY to the relative cursor.
        /// </summary>
        double m_minPosX;
        double m_maxPosX;
        double m_minPosY;
        double m_maxPosY;

        /// <summary>
        /// Cursor relative to (minPosX, minPosY); X grows as items are written on a line, and Y
        /// grows on newLine.
        /// </summary>
        double m_currPosX;
        double m_currPosY;

        double m_usableWidth;
        double m_usableHeight;
        double m_TopTextMargin;
        double m_BottomTextMargin;
        double m_LeftTextMargin;
        double m_RightTextMargin;

        /// <summary>
        /// Height of the tallest item on the current line. It only grows through the maxLineHeight
        /// setter and is reset to 0 by newLine.
        /// </summary>
        double m_maxLineHeight;

        // default tabDefinition for parameter tables
        private double[] pageTabArray = new double[] { 0, 20, 336, 350, 365, 530, 600 };
        /// <summary>
        /// Alternative stops at 20-unit steps, selected by SetContentTabs.
        /// </summary>
        private double[] contentTabArray = new double[] { 0, 20, 40, 60, 80, 100, 120, 140, 160, 180, 200 };

        double[] TabArray; // Tabulatorendefinition
        /// <summary>
        /// Index of the next tab stop to consider; CR and newLine reset it to 0.
        /// </summary>
        int TabPos;

        /// <summary>
        /// Derives the printable area from paper size and margins. For example, width 800 with
        /// margins 40 gives minPosX 40, maxPosX 760 and usableWidth 720. The cursor is left at its
        /// default of 0 until Init runs.
        /// </summary>
        public CPrFixedPage(CPrintDataObject a_PrintData)
        {
            m_PrintDate = a_PrintData;
            m_minAbsX = m_PrintDate.MarginLeft;
            m_maxAbsX = m_PrintDate.PaperWidth - m_PrintDate.MarginRight;
            m_minAbsY = m_PrintDate.MarginTop;
            m_maxAbsY = m_PrintDate.PaperHeight - m_PrintDate.MarginBottom;
            m_FixedPage.Width = m_PrintDate.PaperWidth;
            m_FixedPage.Height = m_PrintDate.PaperHeight;
            m_minPosX = m_minAbsX;
            m_maxPosX = m_maxAbsX;
            m_minPosY = m_minAbsY;
            m_maxPosY = m_maxAbsY;
            m_usableWidth = m_maxPosX - m_minPosX;
            m_usableHeight = m_maxPosY - m_minPosY;
            TabArray = pageTabArray;
            m_TopTextMargin = TOP_TEXT_MARGIN;
            m_BottomTextMargin = BOTTOM_TEXT_MARGIN;
            m_LeftTextMargin = 0;
            m_RightTextMargin = 0;
        }

        /// <summary>
        /// Puts the cursor at the top-left text position, for example Y 60 with the default margin,
        /// and clears the line height. This is needed before writing each page's content.
        /// </summary>
        public void Init()
        {
            m_currPosX = m_LeftTextMargin;
            m_currPosY = m_TopTextMargin;
            m_maxLineHeight = 0;
        }

        /// <summary>
        /// Clears all placed children but keeps the cursor, so a caller that reuses the page also
        /// needs Init.
        /// </summary>
        public void RemoveItems()
        {
            m_FixedPage.Children.Clear();
        }

        /// <summary>
        /// Sets or reads the template's size, which is used by every block created afterwards.
        /// </summary>
        public double FontSize
        { set { m_TextBlock.FontSize = value; } get { return m_TextBlock.FontSize; } }

        public FontWeight FontWeight
        { set { m_TextBlock.FontWeight = value; } get { return m_TextBlock.FontWeight; } }

        public FontStyle FontStyle
        { set { m_TextBlock.FontStyle = value; } get { return m_TextBlock.FontStyle; } }

        public TextWrapping TextWrapping
        { set { m_TextBlock.TextWrapping = value; } get { return m_TextBlock.TextWrapping; } }

        /// <summary>
        /// True while nothing has moved the cursor below the top text margin, i.e. no newLine has
        /// run since Init.
        /// </summary>
        public bool IsFirstLine()
        {
            return m_currPosY <= m_TopTextMargin;
        }

        /// <summary>
        /// Resets the template to 12-unit normal upright unwrapped text.
        /// </summary>
        public void TextDefault()
        {
            FontSize = 12;
            FontWeight = FontWeights.Normal;
            FontStyle = FontStyles.Normal;
            TextWrapping = TextWrapping.NoWrap;
        }

        // convenience functions
        public int Title1(string strText)
        {
            // Uses BOTTOM_TEXT_MARGIN (40) as the font size, giving the largest of the three title
            // sizes.
            return Title(strText, BOTTOM_TEXT_MARGIN);
        }

        public int Title2(string strText)
        {
            return Title(strText, 30);
        }
        public int Title3(string strText)
        {
            return Title(strText, 20);
        }

        /// <summary>
        /// Builds a block from the template at the given size, centers it, and moves Y down by its
        /// height plus 4. Returns the child index.
        /// </summary>
        public int Title(string strText, double Fontsize)
        {
            TextBlock tb = MakeTextBlock();
            tb.FontSize = Fontsize;
            tb.Text = strText;
            return CenterText(tb, strText);
        }

        /// <summary>
        /// Writes bold text at the cursor with a rule beneath it. Null or empty text writes
        /// nothing, and the result is always 0.
        /// </summary>
        public int TitleLeftUnderlined(string strText)
        {
            if (strText == null || strText == "")
            {
                return 0;
            }

            TextBlock tb = MakeTextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = strText;
            WriteTextBlockUnderlined(tb);
            return 0;
        }

        private TextBlock MakeTextBlock()
        {
            return CTextUtils.Clone(m_TextBlock);

        }

        /// <summary>
        /// Measures text without layout. The Typeface is built from the family name only, so the
        /// block's FontWeight and FontStyle do not enter the measured size. DPI comes from the
        /// block itself.
        /// </summary>
        private FormattedText GetFormattedText(string a_strText, TextBlock a_src)
        {
            return new FormattedText(a_strText,
                                     System.Globalization.CultureInfo.CurrentCulture,
                                     FlowDirection.LeftToRight,
                                     new Typeface(a_src.FontFamily.Source),
                                     a_src.FontSize,
                                     System.Windows.Media.Brushes.Black,
                                     VisualTreeHelper.GetDpi(a_src).PixelsPerDip);
        }

        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage.
        /// </summary>
        /// <param name="strText"></param>        
        /// <param name="weight"></param>
        /// <returns></returns>
        public int WriteTextBlock(string strText, FontWeight weight)
        {
            // Temporarily swaps the template weight so the cloned block picks it up, then restores
            // it so later writes keep the old weight.
            FontWeight oldWeight = m_TextBlock.FontWeight;
            m_TextBlock.FontWeight = weight;
            int retVal = WriteTextBlock(strText);
            m_TextBlock.FontWeight = oldWeight;
            return retVal;
        }


        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public int WriteTextBlock(string strText)
        {
            // Places one block at the cursor and then ends the line, so consecutive calls stack
            // lines vertically.
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            FixedPage.SetLeft(tb, this.currPosX + this.minPosX);
            FixedPage.SetTop(tb, this.currPosY + this.minPosY);
            int ret = m_FixedPage.Children.Add(tb);

            // When no vertical room remains, the block is still added but the cursor does not move
            // and the result is 0 instead of the child index.
            if (RestY > 0)
            {
                // Measures within the printable width and remaining height to get the line height
                // that newLine will advance by, for example 16 for one line moving Y by 18.
                Size availableSize = new Size(this.maxPosX - this.minPosX, RestY);
                tb.Measure(availableSize);
                Size desiredSize = tb.DesiredSize;
                this.maxLineHeight = desiredSize.Height;

                newLine();
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public int WriteTextRaw(string strText)
        {
            // Places text at the cursor without measuring it and without moving the cursor or
            // changing the line height.
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            return WriteTextBlockAt(tb, this.currPosX, this.currPosY);
        }

        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public int WriteTextRaw(string strText, double xOffs, double yOffs)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            return WriteTextBlockAt(tb, this.currPosX + xOffs, this.currPosY + yOffs);
        }

        /// <summary>
        /// Fits text into maxWidth by shrinking its font one unit at a time, for example 12, then
        /// 11, then 10, then 9. The loop stops at 9 or below. Widths under 4 write nothing and
        /// return 0.
        /// </summary>
        public int WriteTextRawTrim(string strText, double xOffs, double yOffs, double maxWidth)
        {
            if (maxWidth < 4)
            {
                return 0;
            }
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            bool trimIt = false;
            double savedFontSize = tb.FontSize;
            while (tb.FontSize > 9.5)
            {
                tb.FontSize = tb.FontSize - 1;
                // trimIt becomes true as soon as a smaller font fits, which means no ellipsis is
                // needed.
                if (TextSize(strText, tb).Width <= maxWidth)
                {
                    trimIt = true;
                    break;
                }
            }

            // No reduced size fitted (or the font was already at 9.5 or below), so the original
            // size is restored and the block is cut to maxWidth with an ellipsis.
            if (trimIt == false)
            {
                tb.FontSize = savedFontSize;
                tb.Width = maxWidth;
                tb.TextTrimming = TextTrimming.CharacterEllipsis;
            }
            return WriteTextBlockAt(tb, this.currPosX + xOffs, this.currPosY + yOffs);
        }


        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public int WriteText(string strText)
        {
            // Writes text at the cursor and moves X past it by its measured width plus a 4-unit
            // gap, keeping Y on the same line.
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            int ret = WriteTextBlockAt(tb, this.currPosX, this.currPosY);

            // Measures against the printable width and a height of 100, which caps the measured
            // height of an unwrapped line.
            Size availableSize = new Size(this.maxPosX - this.minPosX, 100);
            tb.Measure(availableSize);
            Size desiredSize = tb.DesiredSize;
            m_currPosX += desiredSize.Width + 4;
            this.maxLineHeight = desiredSize.Height;
            return ret;
        }

        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public void WriteTextML(string a_strText)
        {
            // Writes wrapped text into the space remaining right of and below the cursor. The
            // measured size is stored as MaxWidth and MaxHeight so the placed block cannot grow
            // past the area it was measured for.
            TextBlock tb = MakeTextBlock();
            tb.Text = a_strText;
            tb.TextWrapping = TextWrapping.Wrap;
            // calculate height and width
            Size availableSize = new Size(this.RestX, this.RestY);
            tb.Measure(availableSize);
            Size desiredSize = tb.DesiredSize;
            tb.MaxWidth = desiredSize.Width;
            tb.MaxHeight = desiredSize.Height;
            WriteTextBlockAt(tb, this.currPosX, this.currPosY);
            m_currPosX += desiredSize.Width + 4;
            this.maxLineHeight = desiredSize.Height;
        }

        /// <summary>
        /// Prüft, ob der Textblock nicht mehr auf die Seite passt.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public bool CheckTextBlock(string a_strText)
        {
            // Returns true when the wrapped text, measured in the remaining width with unlimited
            // height, would leave less than 15 units of vertical room. For example, RestY 100 and
            // a height of 90 leaves 10, which gives true.
            TextBlock tb = MakeTextBlock();
            tb.Text = a_strText;
            tb.TextWrapping = TextWrapping.Wrap;
            // calculate height and width
            Size availableSize = new Size(this.RestX, Double.PositiveInfinity);
            tb.Measure(availableSize);
            Size desiredSize = tb.DesiredSize;
            if (RestY - desiredSize.Height < 15)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public void WriteTextWithAttr(string strText, FontWeight fontWeight)
        {
            // Places the block and then sets its weight. Because the added child is the same
            // object, the weight applies to it as printed and to the measurement that follows.
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            WriteTextBlockAt(tb, this.currPosX, this.currPosY);

            tb.FontWeight = fontWeight;

            Size availableSize = new Size(this.maxPosX - this.minPosX, 100);

            tb.Measure(availableSize);
            Size desiredSize = tb.DesiredSize;
            m_currPosX += desiredSize.Width + 4;
            this.maxLineHeight = desiredSize.Height;
        }

        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public void WriteTextWithAttr(string strText, Color color)
        {
            // The colour is applied to the already added block, so it prints in that colour. The
            // width advance is measured as for WriteText.
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            WriteTextBlockAt(tb, this.currPosX, this.currPosY);

            tb.Foreground = new SolidColorBrush(color);

            Size availableSize = new Size(this.maxPosX - this.minPosX, 100);

            tb.Measure(availableSize);
            Size desiredSize = tb.DesiredSize;
            m_currPosX += desiredSize.Width + 4;
            this.maxLineHeight = desiredSize.Height;
        }

        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public void WriteTextWithAttr(string strText, FontWeight fontWeight, Color color)
        {
            // Combines the weight and colour variants: place first, then style the same object,
            // then measure to advance X.
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            WriteTextBlockAt(tb, this.currPosX, this.currPosY);
            tb.FontWeight = fontWeight;
            tb.Foreground = new SolidColorBrush(color);
            Size availableSize = new Size(this.maxPosX - this.minPosX, 100);
            tb.Measure(availableSize);
            Size desiredSize = tb.DesiredSize;
            m_currPosX += desiredSize.Width + 4;
            this.maxLineHeight = desiredSize.Height;
        }

        /// <summary>
        /// Textbox mit einem FIX vorgegebenem Platz (1. Schritt, align rechts)
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public int WriteValueRaw(string strText, double size)
        {
            // Right-aligns text inside a box of fixed width that starts at the cursor; the cursor
            // X is not moved.
            return WriteValueRaw(strText, size, 0, 0);
        }


        public int WriteValueRaw(string strText, double size, double xOffs, double yOffs)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            // diff is the free space left of the text. For a size of 100 and a text width of 40,
            // diff is 60, which pushes the text to the box's right edge. Text wider than the box
            // starts at the left edge.
            double diff = 0;

            // get height and width
            Size availableSize = new Size(size, 32);
            tb.Measure(availableSize);
            Size desiredSize = tb.DesiredSize;
            maxLineHeight = desiredSize.Height;
            if (size > desiredSize.Width)
            {
                diff = size - desiredSize.Width;
            }

            FixedPage.SetLeft(tb, this.currPosX + this.minPosX + diff + xOffs);
            FixedPage.SetTop(tb, this.currPosY + this.minPosY + yOffs);
            return m_FixedPage.Children.Add(tb);
        }
        /// <summary>
        /// Ausgabe eines textBlocks im Standard-Format des FixedPage mit fixed width.
        /// </summary>
        /// <param name="strText"></param>        
        /// <returns></returns>
        public int WriteValueRawTrim(string strText, double maxWidth, double xOffs, double yOffs)
        {
            // Same font-shrink-then-ellipsis rule as WriteTextRawTrim, with right text alignment.
            // The alignment only has an effect when the fallback fixes the block width to
            // maxWidth.
            if (maxWidth < 4)
            {
                return 0;
            }
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            tb.TextAlignment = TextAlignment.Right;
            bool trimIt = false;
            double savedFontSize = tb.FontSize;
            while (tb.FontSize > 9.5)
            {
                tb.FontSize = tb.FontSize - 1;
                if (TextSize(strText, tb).Width <= maxWidth)
                {
                    trimIt = true;
                    break;
                }
            }

            if (trimIt == false)
            {
                tb.FontSize = savedFontSize;
                tb.Width = maxWidth;
                tb.TextTrimming = TextTrimming.CharacterEllipsis;
            }
            return WriteTextBlockAt(tb, this.currPosX + xOffs, this.currPosY + yOffs);
        }

        /// <summary>
        /// Centers text across the printable width. With a width of 720 and text 200 wide, x is
        /// 260, plus minPosX 40 gives 300. Text wider than the area starts at minPosX. Y then moves
        /// down by the height plus 4.
        /// </summary>
        public int CenterText(string strText)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;

            Size availableSize = new Size(this.maxPosX - this.minPosX, 100);
            tb.Measure(availableSize);
            Size desiredSize = tb.DesiredSize;
            double x = (this.maxPosX - this.minPosX - desiredSize.Width) / 2;
            x = ((x < 0) ? this.minPosX : x + this.minPosX);
            FixedPage.SetLeft(tb, x);
            FixedPage.SetTop(tb, this.currPosY + this.minPosY);
            int ret = m_FixedPage.Children.Add(tb);
            m_currPosY += desiredSize.Height + 4;
            return ret;
        }

        /// <summary>
        /// Same centering as the string overload, but uses the caller's block and its styling;
        /// Title relies on this to keep its font size.
        /// </summary>
        public int CenterText(TextBlock tb, string strText)
        {
            tb.Text = strText;
            Size availableSize = new Size(this.maxPosX - this.minPosX, 100);
            tb.Measure(availableSize);
            Size desiredSize = tb.DesiredSize;
            double x = (this.maxPosX - this.minPosX - desiredSize.Width) / 2;
            x = ((x < 0) ? this.minPosX : x + this.minPosX);
            FixedPage.SetLeft(tb, x);
            FixedPage.SetTop(tb, this.currPosY + this.minPosY);
            int ret = m_FixedPage.Children.Add(tb);
            m_currPosY += desiredSize.Height + 4;
            return ret;
        }

        /// <summary>
        /// Measures with the template's style; null or empty text gives a zero size without calling
        /// FormattedText.
        /// </summary>
        public Size TextSize(string a_strText)
        {
            if (String.IsNullOrEmpty(a_strText))
                return new Size(0, 0);
            FormattedText text = GetFormattedText(a_strText, m_TextBlock);

            return new Size(text.Width, text.Height);
        }

        public Size TextSize(string a_strText, TextBlock a_tb)
        {
            if (String.IsNullOrEmpty(a_strText))
                return new Size(0, 0);
            FormattedText text = GetFormattedText(a_strText, a_tb);
            return new Size(text.Width, text.Height);
        }


        /// <summary>
        /// The single place where a relative cursor position becomes a page coordinate; the cursor
        /// itself is not changed.
        /// </summary>
        public int WriteTextBlockAt(TextBlock tb, double posx, double posy)
        {
            FixedPage.SetLeft(tb, posx + this.minPosX);
            FixedPage.SetTop(tb, posy + this.minPosY);
            return m_FixedPage.Children.Add(tb);
        }

        /// <summary>
        /// Draws a 1-unit rule across the full usable width on a line of its own.
        /// </summary>
        public void Trennzeile()
        {
            Trennzeile(1);
        }
        public void Trennzeile(double thickness)
        {
            // The first newLine finishes any open line. The rule's thickness then becomes the line
            // height, so the second newLine moves below it by thickness plus 2.
            this.newLine();
            this.WriteLineH(0, this.currPosY, this.m_usableWidth, thickness);
            this.maxLineHeight = thickness;
            this.newLine();
        }
        /// <summary>
        /// Writes text with a rule along its bottom. Y is raised only while drawing and is then
        /// restored, and X is not advanced. The line height of text height plus 2 keeps the next
        /// newLine clear of the rule.
        /// </summary>
        public void WriteTextUnderlined(string strText)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            WriteTextBlockAt(tb, this.currPosX, this.currPosY);
            Size sizeString = TextSize(strText, tb);
            this.maxLineHeight = sizeString.Height + 2;
            this.currPosY += sizeString.Height;
            this.WriteLineH(this.currPosX, this.currPosY, sizeString.Width, 1);
            this.currPosY -= sizeString.Height;
        }

        /// <summary>
        /// Same as WriteTextUnderlined but with a prepared block, whose own style is used for the
        /// rule's length.
        /// </summary>
        public void WriteTextBlockUnderlined(TextBlock a_textBlock)
        {
            WriteTextBlockAt(a_textBlock, this.currPosX, this.currPosY);
            Size sizeString = TextSize(a_textBlock.Text, a_textBlock);
            this.maxLineHeight = sizeString.Height + 2;
            this.currPosY += sizeString.Height;
            this.WriteLineH(this.currPosX, this.currPosY, sizeString.Width, 1);
            this.currPosY -= sizeString.Height;
        }

        /// <summary>
        /// Writes text clipped to end at endXPos and fills the rest of the span with a rule at the
        /// text's bottom. The rule's start uses the untrimmed text width. With X at 20, endXPos 300
        /// and text 100 wide, the rule runs from 136 to 300. No rule is drawn when no width
        /// remains, and Y is restored afterwards.
        /// </summary>
        public void WriteTextWithLine(string strText, double endXPos, TextTrimming a_Trim)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            FixedPage.SetLeft(tb, currPosX + minPosX);
            FixedPage.SetTop(tb, currPosY + minPosY);
            tb.Width = endXPos - currPosX;
            tb.TextTrimming = a_Trim;
            m_FixedPage.Children.Add(tb);

            Size sizeString = TextSize(strText, tb);
            currPosX = currPosX + sizeString.Width + 16;
            currPosY = currPosY + sizeString.Height;
            double width = endXPos - currPosX;
            if (width > 0)
            {
                WriteLineH(currPosX, currPosY, width, 1);
            }
            currPosY = currPosY - sizeString.Height;
        }


        /// <summary>
        /// Draws a grey bordered bar across the full width at the current Y and overlays the text 4
        /// units in.
        /// </summary>
        public void WriteTextWithBorder(string strText, double height)
        {
            Rectangle r = new Rectangle();
            CR();
            r.Fill = Brushes.LightGray;
            r.Stroke = Brushes.Black;
            r.StrokeThickness = 1;
            r.Width = this.usableWidth;
            r.Height = height;
            ShowUIElement(r, r.Width, r.Height);
            // The second CR returns X to the left edge so the text lands on the bar rather than
            // after it.
            CR();
            currPosX += 4;
            WriteText(strText);
            // Clearing the line height directly means the next newLine advances only by 2, so the
            // caller controls the vertical step over the bar.
            m_maxLineHeight = 0;
        }
        /// <summary>
        /// Draws a 16-unit bar in the given brush with a red border and the text 6 units in, then
        /// moves down by a fixed 13. The thickness argument is not read.
        /// </summary>
        public void DrawTextInGrid(string strText, System.Windows.Media.Brush br, double thickness)
        {
            Rectangle r = new Rectangle();
            CR();
            r.Fill = br;
            r.Stroke = Brushes.Red;
            r.StrokeThickness = 1;
            r.Width = this.usableWidth;
            r.Height = 16;
            // Ends the previous line before the bar, using that line's height.
            this.newLine();
            ShowUIElement(r, r.Width, r.Height);
            CR();
            currPosX += 6;
            WriteText(strText);
            m_maxLineHeight = 0;
            newLine(13);
        }


        /// <summary>
        /// Converts a cursor-relative start to page coordinates and draws a horizontal black rule
        /// of the given width.
        /// </summary>
        public void WriteLineH(double posX, double posY, double width, double thickness)
        {
            DrawRawLine(posX + minPosX, posY + minPosY, posX + minPosX + width, posY + minPosY, Brushes.Black, thickness);
        }
        public void WriteLineV(double posX, double posY, double height, double thickness)
        {
            DrawRawLine(posX + minPosX, posY + minPosY, posX + minPosX, posY + minPosY + height, Brushes.Black, thickness);
        }
        /// <summary>
        /// Both ends use y1, so the line is horizontal whatever y2 is; ShowCaption and
        /// FootPagination rely on this overload.
        /// </summary>
        public void DrawRawLine(double x1, double y1, double x2, double y2)
        {
            DrawRawLine(x1, y1, x2, y1, Brushes.Black, 1);
        }
        /// <summary>
        /// Adds a line in absolute page coordinates. Exceptions derived from SystemException are
        /// caught and nothing is added.
        /// </summary>
        public void DrawRawLine(double x1, double y1, double x2, double y2, Brush stroke, double thickness)
        {
            try
            {
                Line line = new Line() { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = stroke, StrokeThickness = thickness };
                m_FixedPage.Children.Add(line);
            }
            catch (SystemException a_except)
            {
                string strError = a_except.Message;
            }
        }

        /// <summary>
        /// Places an outline rectangle by its Margin from the page's top-left. Its size comes from
        /// the two corners, and thickness is not applied. If setting a size throws an exception
        /// derived from SystemException, the rectangle is not added.
        /// </summary>
        public void DrawRawRect(double x1, double y1, double x2, double y2, Brush stroke, double thickness)
        {
            try
            {
                Rectangle rect = new Rectangle();
                rect.Stroke = stroke;
                rect.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                rect.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                rect.Margin = new Thickness(x1, y1, 0, 0);
                rect.Height = y2 - y1;
                rect.Width = x2 - x1;

                m_FixedPage.Children.Add(rect);
            }
            catch (SystemException en)
            {
                string strEx = en.Message;
            }
        }


        /// <summary>
        /// Looks a name up in resources and returns true when a new FrameworkElement's lookup finds
        /// it. The cast result is assigned only to the local parameter, so the caller's reference
        /// is unchanged.
        /// </summary>
        private bool InitSource(DrawingImage drwImg, String strName)
        {
            try
            {
                String location = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string[] names = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();

                FrameworkElement el = new FrameworkElement();
                object o = el.TryFindResource(strName);

                Application curApp = Application.Current;

                object o1 = curApp.TryFindResource(strName);
                if (o != null)
                {
                    drwImg = (DrawingImage)o;
                    return true;
                }
                return false;
            }
            catch (SystemException en)
            {
                string strEx = en.Message;
                drwImg = null;
                return false;
            }
        }



        /// <summary>
        /// Wraps a drawing in a 12 by 12 image; a null drawing gives null.
        /// </summary>
        private Image GetImage(DrawingImage drwSource)
        {
            if (drwSource == null)
            {
                return null;
            }
            return new Image() { Width = 12, Height = 12, Source = drwSource };
        }

        /// <summary>
        /// Places an image at the cursor and raises the line height to the image's Height. X is not
        /// advanced, so the next item overlaps unless the caller moves the cursor.
        /// </summary>
        public int AddImage(Image Img)
        {
            FixedPage.SetLeft(Img, currPosX + minPosX);
            FixedPage.SetTop(Img, currPosY + minPosY);
            Img.Stretch = Stretch.Uniform;
            int ret = m_FixedPage.Children.Add(Img);

            maxLineHeight = Img.Height;
            return ret;
        }
        public int AddImage(Image Img, double offsX, double offsY)
        {
            FixedPage.SetLeft(Img, currPosX + minPosX + offsX);
            FixedPage.SetTop(Img, currPosY + minPosY + offsY);
            Img.Stretch = Stretch.Uniform;
            int ret = m_FixedPage.Children.Add(Img);

            maxLineHeight = Img.Height;
            return ret;
        }

        /// <summary>
        /// Prints a new Image with a cloned copy of the source at its natural source size, then
        /// advances X by the source width plus 4 and the line height by the source height plus 4.
        /// </summary>
        public int ShowImage(Image img)
        {
            Image resized = new Image();
            resized.Source = img.Source.Clone();
            resized.Stretch = Stretch.Fill;
            FixedPage.SetLeft(resized, this.currPosX + minPosX);
            FixedPage.SetTop(resized, this.currPosY + minPosY);
            int ret = m_FixedPage.Children.Add(resized);
            this.m_currPosX += resized.Source.Width + 4;
            this.maxLineHeight = resized.Source.Height + 4;
            return ret;
        }
        /// <summary>
        /// Returns the element's declared Width and Height, which are NaN when they have not been
        /// set.
        /// </summary>
        public Size CheckUIElement(FrameworkElement item)
        {
            return new Size(item.Width, item.Height);
        }
        /// <summary>
        /// Places any element at the cursor and advances X and the line height by the caller's
        /// values rather than by measuring.
        /// </summary>
        public int ShowUIElement(FrameworkElement item, double width, double height)
        {
            FixedPage.SetLeft(item, currPosX + minPosX);
            FixedPage.SetTop(item, currPosY + minPosY);
            int ret = m_FixedPage.Children.Add(item);
            this.m_currPosX += width;
            this.maxLineHeight = height;
            return ret;
        }

        /// <summary>
        /// Frames the element with a rectangle 3 units larger in each direction and places the
        /// element 1 unit inside it. X advances by width only, without the frame's extra 3.
        /// </summary>
        public int ShowUIElementWithRect(FrameworkElement item, double width, double height)
        {
            DrawRawRect(currPosX + minPosX, currPosY + minPosY,
                        currPosX + minPosX + width + 3, currPosY + minPosY + height + 3,
                        Brushes.Black, 1);
            item.Width = width;
            item.Height = height;
            FixedPage.SetLeft(item, currPosX + minPosX + 1);
            FixedPage.SetTop(item, currPosY + minPosY + 1);
            int ret = m_FixedPage.Children.Add(item);

            this.m_currPosX += width;

            this.maxLineHeight = height;
            return ret;
        }

        /// <summary>
        /// Horizontal room left on the current line. With maxPosX 760, minPosX 40, right margin 0
        /// and X 100, it is 620. It is clamped to 0 rather than going negative.
        /// </summary>
        public double RestX
        {
            get
            {
                double rest = maxPosX - m_RightTextMargin - currPosX - minPosX;
                return (rest <= 0) ? 0 : rest;
            }
        }

        /// <summary>
        /// Vertical room left above the bottom text margin. With maxPosY 1060, minPosY 40, bottom
        /// margin 40 and Y 60, it is 920. It is clamped to 0.
        /// </summary>
        public double RestY
        {
            get
            {
                double rest = maxPosY - m_BottomTextMargin - currPosY - minPosY;
                return (rest <= 0) ? 0 : rest;
            }
        }

        /// <summary>
        /// The setter keeps the maximum of all values given since the last reset, so several items
        /// on one line yield the tallest. It never lowers the value; only newLine or a direct field
        /// write does that.
        /// </summary>
        public double maxLineHeight
        {
            set
            {
                if (value > m_maxLineHeight)
                {
                    m_maxLineHeight = value;
                }
            }
            get
            {
                return m_maxLineHeight;
            }
        }

        /// <summary>
        /// Returns to the left edge and the first tab stop without moving down.
        /// </summary>
        public void CR()
        {
            m_currPosX = 0;
            TabPos = 0;
        }

        /// <summary>
        /// Moves down by the tallest item plus 2 (for example 16 gives 18), then starts a fresh
        /// line at X 0.
        /// </summary>
        public void newLine()
        {
            m_currPosY += maxLineHeight + 2;
            m_currPosX = 0;
            m_maxLineHeight = 0;
            TabPos = 0;
        }

        /// <summary>
        /// Moves down by a fixed amount and ignores the current line height.
        /// </summary>
        public void newLine(double vorschub)
        {
            m_currPosY += vorschub;
            m_currPosX = 0;
            m_maxLineHeight = 0;
            TabPos = 0;
        }

        // Tabulatordefinition für parameter tables
        public void SetContentTabs()
        {
            TabArray = contentTabArray;
        }

        /// <summary>
        /// Replacing the array does not reset TabPos, so a CR or newLine is usually needed before
        /// the new stops are used.
        /// </summary>
        public double[] Tabulator
        {
            get { return TabArray; }
            set { TabArray = value; }
        }

        /// <summary>
        /// Moves X to the next stop to its right. With page tabs and X 0, stop 0 is skipped because
        /// it is not greater than X, X becomes 20, and the next call gives 336. When all stops are
        /// used up, X stays where it is.
        /// </summary>
        public double Tab_Next()
        {
            if (TabPos >= TabArray.Length)
            {
                return currPosX;
            }

            if (TabArray[TabPos] > currPosX)
            {
                // Wenn der aktuelle Tabulator noch nicht überschritten ist, dann aktuellen nehmen
                m_currPosX = TabArray[TabPos];
                TabPos++;
                return m_currPosX;
            }

            double newPos;
            // The loop reads at most up to the next-to-last stop. The last stop is reached only
            // through the first branch, when it is the current index and lies right of X.
            while (TabPos < (TabArray.Length - 1))
            {
                newPos = TabArray[TabPos];
                TabPos++;
                if (newPos > m_currPosX)
                {
                    m_currPosX = newPos;
                    return currPosX;
                }
            }
            return currPosX;
        }

        /// <summary>
        /// Jumps directly to a stop, clamping the index into range; with seven stops, an index of
        /// 10 becomes 6. TabPos then points past it, so Tab_Next continues from the following stop.
        /// </summary>
        public double Tab_Goto(int tabIndex)
        {
            if (tabIndex < 0)
            {
                tabIndex = 0;
            }

            if (tabIndex >= TabArray.Length)
            {
                tabIndex = TabArray.Length - 1;
            }

            TabPos = tabIndex;
            m_currPosX = TabArray[TabPos];

            TabPos++;
            return m_currPosX;
        }


        /// <summary>
        /// Places a 49 by 49 logo from resources at the top-right corner of the printable area in
        /// absolute coordinates, independent of the cursor. Returns 0 if the resource is missing,
        /// -1 on an exception, otherwise the child index.
        /// </summary>
        public int ShowLogo()
        {
            Image logo = new Image();
            logo.Width = 49;
            logo.Height = 49;

            logo.Stretch = Stretch.Fill;

            try
            {
                FrameworkElement el = new FrameworkElement();
                DrawingImage di = (DrawingImage)el.TryFindResource("ixririoImage");
                if (di == null)
                {
                    return 0;
                }
                logo.Source = di;
                // ensure right position of logo
                double posx = this.m_maxAbsX - logo.Width - 0;
                double posy = 0 + this.m_minAbsY;
                
                FixedPage.SetLeft(logo, posx);
                FixedPage.SetTop(logo, posy);
                return m_FixedPage.Children.Add(logo);
            }

            catch (SystemException en)
            {
                string strEx = en.Message;
                return -1;
            }
        }

        /// <summary>
        /// Draws the logo, then each non-empty static header line as its own line at the cursor.
        /// </summary>
        public void ShowHeader()
        {
            ShowLogo();

            if (m_line1 != "")
            {
                WriteTextBlock(m_line1);
            }

            if (m_line2 != "")
            {
                WriteTextBlock(m_line2);
            }
        }

        /// <summary>
        /// Puts the legend just above the footer. With m_maxAbsY 1060 and a legend 30 high, the
        /// rule is at 1060 - 14 - 8 - 30 = 1008 and the legend starts 4 below it. Legende.Height
        /// must be an explicit value for this arithmetic.
        /// </summary>
        public void ShowCaption(TV4DatabasePrinter.CPrLegende Legende)
        {
            double posx = this.m_minAbsX;
            double posy = this.m_maxAbsY - BOTTOM_FOOTER_MARGIN - 8 - Legende.Height;

            DrawRawLine(posx, posy, this.m_maxAbsX, posy + 1);
            posy += 4;
            FixedPage.SetLeft(Legende, posx);
            FixedPage.SetTop(Legende, posy);
            m_FixedPage.Children.Add(Legende);
        }

        /// <summary>
        /// Draws the footer rule 18 units above the printable bottom, the left text (for example
        /// strFootLine followed by 3/7) under it, and a non-empty Level right-aligned to m_maxAbsX.
        /// It returns the index of the last child added.
        /// </summary>
        public int FootPagination(string strFootLine, int currNum, int maxNum, string Level)
        {
            double posx = this.m_minAbsX;
            double posy = this.m_maxAbsY - BOTTOM_FOOTER_MARGIN - 4;
            DrawRawLine(posx, posy, this.m_maxAbsX, posy + 1);
            posy += 4;

            TextBlock tb = new TextBlock();
            string pageNum = strFootLine + currNum.ToString() + "/" + maxNum.ToString();

            tb.Text = pageNum;
            tb.FontSize = 12;
            FixedPage.SetLeft(tb, m_minAbsX + 0);
            FixedPage.SetTop(tb, posy);
            int ret = m_FixedPage.Children.Add(tb);
            if (Level != "")
            {
                TextBlock tb1 = CTextUtils.Clone(tb);
                // Level is measured with the cloned block's 12-unit font before its text is set,
                // so that its right edge lands on m_maxAbsX.
                Size tbSize = TextSize(Level, tb1);
                tb1.Text = Level;
                FixedPage.SetLeft(tb1, m_maxAbsX - 0 - tbSize.Width);
                FixedPage.SetTop(tb1, posy);

                ret = m_FixedPage.Children.Add(tb1);
            }
            return ret;
        }

        public FixedPage fixedPage
        {
            get { return m_FixedPage; }
        }

        /// <summary>
        /// Cursor accessors for cooperating classes; values are relative to minPosX/minPosY.
        /// </summary>
        internal double currPosX
        {
            get { return m_currPosX; }
            set { m_currPosX = value; }
        }

        internal double currPosY
        {
            get { return m_currPosY; }
            set { m_currPosY = value; }
        }

        internal double minPosX
        {
            get { return m_minPosX; }
        }
        internal double minPosY
        {
            get { return m_minPosY; }
        }

        internal double maxPosX
        {
            get { return m_maxPosX; }
        }
        internal double maxPosY
        {
            get { return m_maxPosY; }
        }

        /// <summary>
        /// Changing this after Init affects where the next Init starts and the result of
        /// IsFirstLine.
        /// </summary>
        internal double TopTextMargin
        {
            set { m_TopTextMargin = value; }
            get { return m_TopTextMargin; }
        }
        /// <summary>
        /// Changing this alters RestY and therefore where WriteTextBlock and CheckTextBlock
        /// consider the page full.
        /// </summary>
        internal double BottomTextMargin
        {
            set { m_BottomTextMargin = value; }
            get { return m_BottomTextMargin; }
        }

        /// <summary>
        /// Printable width fixed at construction; used for full-width rules and bars.
        /// </summary>
        internal double usableWidth
        {
            get { return m_usableWidth; }
        }

        internal double usableHeight
        {
            get { return m_usableHeight; }
        }


        /// <summary>
        /// Sets the first header line for every instance, since the field is static.
        /// </summary>
        public static void SetLine1(string a_strText)
        {
            m_line1 = a_strText;
        }
        public static void SetLine2(string a_strText)
        {
            m_line2 = a_strText;
        }
    }
}
