using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Shows a text written in a small part of Markdown: headings ("# "), list items ("- ", "* "),
  /// blank lines between paragraphs, **bold**, *italic* and links [text](url). A click on a link
  /// raises hyperlinkClicked with its url; what the url means is up to the handler.
  /// </summary>
  public class CMarkDownTextBlock : TextBlock {
    public static readonly DependencyProperty markDownTextProperty = DependencyProperty.Register("markDownText", typeof(string), typeof(CMarkDownTextBlock), new FrameworkPropertyMetadata(null, onMarkDownTextChanged));

    private static readonly Regex s_inlineRegex = new Regex(@"\[(?<text>[^\]]*)\]\((?<url>[^)]*)\)|\*\*(?<bold>.+?)\*\*|\*(?<italic>[^*]+?)\*", RegexOptions.Compiled);

    public class CHyperlinkClickedEventArgs : EventArgs {
      public CHyperlinkClickedEventArgs(string a_strUrl) {
        url = a_strUrl;
      }

      public string url { get; private set; }
    }

    public event EventHandler<CHyperlinkClickedEventArgs> hyperlinkClicked;

    public CMarkDownTextBlock() {
      TextWrapping = TextWrapping.Wrap;
    }

    public string markDownText {
      get { return (string)GetValue(markDownTextProperty); }
      set { SetValue(markDownTextProperty, value); }
    }

    private void render(string a_strText) {
      Inlines.Clear();
      if (string.IsNullOrEmpty(a_strText)) {
        return;
      }
      string[] lines = a_strText.Replace("\r\n", "\n").Split('\n');
      bool bFirst = true;
      bool bLastEmpty = false;
      foreach (string rawLine in lines) {
        string line = rawLine.TrimEnd();
        if (line.Length == 0) {
          bLastEmpty = true;
          continue;
        }
        if (!bFirst) {
          Inlines.Add(new LineBreak());
          if (bLastEmpty) {
            Inlines.Add(new LineBreak());
          }
        }
        bFirst = false;
        bLastEmpty = false;

        Span span = new Span();
        string trimmed = line.TrimStart();
        if (trimmed.StartsWith("#", StringComparison.Ordinal)) {
          int level = 0;
          while (level < trimmed.Length && trimmed[level] == '#') {
            level++;
          }
          span.FontWeight = FontWeights.Bold;
          span.FontSize = FontSize * (level == 1 ? 1.4 : level == 2 ? 1.2 : 1.0);
          trimmed = trimmed.Substring(level).TrimStart();
        }
        else if (trimmed.StartsWith("- ", StringComparison.Ordinal) || trimmed.StartsWith("* ", StringComparison.Ordinal)) {
          span.Inlines.Add(new Run("  \u2022 "));
          trimmed = trimmed.Substring(2);
        }
        addInlines(span, trimmed);
        Inlines.Add(span);
      }
    }

    private void addInlines(Span a_span, string a_strText) {
      int pos = 0;
      foreach (Match m in s_inlineRegex.Matches(a_strText)) {
        if (m.Index > pos) {
          a_span.Inlines.Add(new Run(a_strText.Substring(pos, m.Index - pos)));
        }
        if (m.Groups["url"].Success) {
          string strUrl = m.Groups["url"].Value;
          Hyperlink link = new Hyperlink(new Run(m.Groups["text"].Value));
          link.Click += (s, e) => {
            if (hyperlinkClicked != null) {
              hyperlinkClicked(this, new CHyperlinkClickedEventArgs(strUrl));
            }
          };
          a_span.Inlines.Add(link);
        }
        else if (m.Groups["bold"].Success) {
          a_span.Inlines.Add(new Bold(new Run(m.Groups["bold"].Value)));
        }
        else {
          a_span.Inlines.Add(new Italic(new Run(m.Groups["italic"].Value)));
        }
        pos = m.Index + m.Length;
      }
      if (pos < a_strText.Length) {
        a_span.Inlines.Add(new Run(a_strText.Substring(pos)));
      }
    }

    private static void onMarkDownTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      ((CMarkDownTextBlock)d).render((string)e.NewValue);
    }
  }
}
