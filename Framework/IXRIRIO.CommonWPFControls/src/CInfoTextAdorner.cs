using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Draws the info text of a CInfoTextBox greyed over its empty content.
  /// </summary>
  internal class CInfoTextAdorner : Adorner {
    private readonly CInfoTextBox m_textBox;

    public CInfoTextAdorner(CInfoTextBox a_textBox)
      : base(a_textBox) {
      m_textBox = a_textBox;
      IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext drawingContext) {
      string strInfoText = m_textBox.infoText;
      if (strInfoText.Length == 0) {
        return;
      }
      FormattedText text = new FormattedText(strInfoText, CultureInfo.CurrentUICulture, m_textBox.FlowDirection,
        new Typeface(m_textBox.FontFamily, FontStyles.Italic, m_textBox.FontWeight, m_textBox.FontStretch),
        m_textBox.FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
      text.MaxTextWidth = System.Math.Max(1, m_textBox.ActualWidth - m_textBox.Padding.Left - m_textBox.Padding.Right - 6);
      text.MaxLineCount = 1;
      text.Trimming = TextTrimming.CharacterEllipsis;
      drawingContext.DrawText(text, new Point(m_textBox.Padding.Left + m_textBox.BorderThickness.Left + 3, (m_textBox.ActualHeight - text.Height) / 2));
    }
  }
}
