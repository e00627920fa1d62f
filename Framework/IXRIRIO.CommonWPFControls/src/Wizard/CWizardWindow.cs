using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace IXRIRIO.CommonWPFControls.Wizard {
  /// <summary>
  /// The frame of a wizard: the title, description and logo of the current page at the top, the
  /// page below, its bottom text, and the buttons Back, Next and Close. It keeps the pages shown
  /// so far, so that Back can return to them.
  /// </summary>
  public class CWizardWindow : Window {
    private readonly Stack<CWizardBasePage> m_history = new Stack<CWizardBasePage>();
    private readonly TextBlock m_ctrlTitleTextBlock = new TextBlock() { FontWeight = FontWeights.Bold, FontSize = 14, TextWrapping = TextWrapping.Wrap };
    private readonly TextBlock m_ctrlDescTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap };
    private readonly Image m_ctrlLogoImage = new Image() { Width = 48, Height = 48, Margin = new Thickness(8, 0, 0, 0) };
    private readonly ContentControl m_ctrlPageHost = new ContentControl() { Margin = new Thickness(8), ClipToBounds = true };
    private readonly TextBlock m_ctrlBottomTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8, 0, 8, 0) };
    private readonly Button m_ctrlBackButton = new Button() { MinWidth = 75, Margin = new Thickness(0, 0, 8, 0) };
    private readonly Button m_ctrlNextButton = new Button() { MinWidth = 75, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
    private readonly Button m_ctrlCloseButton = new Button() { MinWidth = 75, IsCancel = true };

    public CWizardWindow() {
      Width = 600;
      Height = 450;
      animationType = AnimationType.Slide;

      DockPanel header = new DockPanel() { Background = SystemColors.WindowBrush, Margin = new Thickness(0, 0, 0, 4) };
      DockPanel.SetDock(m_ctrlLogoImage, Dock.Right);
      header.Children.Add(m_ctrlLogoImage);
      header.Children.Add(new StackPanel() { Margin = new Thickness(8), Children = { m_ctrlTitleTextBlock, m_ctrlDescTextBlock } });

      StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8) };
      buttons.Children.Add(m_ctrlBackButton);
      buttons.Children.Add(m_ctrlNextButton);
      buttons.Children.Add(m_ctrlCloseButton);
      m_ctrlBackButton.Click += (s, e) => movePrev();
      m_ctrlNextButton.Click += (s, e) => moveNext();
      m_ctrlCloseButton.Click += (s, e) => Close();

      DockPanel frame = new DockPanel();
      DockPanel.SetDock(header, Dock.Top);
      DockPanel.SetDock(buttons, Dock.Bottom);
      DockPanel.SetDock(m_ctrlBottomTextBlock, Dock.Bottom);
      frame.Children.Add(header);
      frame.Children.Add(buttons);
      frame.Children.Add(m_ctrlBottomTextBlock);
      frame.Children.Add(m_ctrlPageHost);
      Content = frame;
      translate();
    }

    /// <summary>
    /// How a new page appears.
    /// </summary>
    public AnimationType animationType { get; set; }

    public CWizardBasePage currentPage { get; private set; }

    /// <summary>
    /// The page shown before the current one (null on the first page).
    /// </summary>
    public CWizardBasePage lastPage {
      get { return m_history.Count > 0 ? m_history.Peek() : null; }
    }

    public void translate() {
      m_ctrlBackButton.Content = "< " + CWPFCommonLanguages.rm.getString("strBack");
      m_ctrlNextButton.Content = CWPFCommonLanguages.rm.getString("strNext") + " >";
      m_ctrlCloseButton.Content = CWPFCommonLanguages.rm.getString("strClose");
    }

    /// <summary>
    /// Shows the page as the first one: the pages shown before are forgotten.
    /// </summary>
    public void startWith(CWizardBasePage a_page) {
      m_history.Clear();
      changePage(a_page);
    }

    /// <summary>
    /// Goes on to the next page of the current one, if it allows that.
    /// </summary>
    public void moveNext() {
      if (currentPage == null || !currentPage.allowMoveNext) {
        return;
      }
      currentPage.raisePreviewLeavePage();
      CWizardBasePage next = currentPage.nextPage;
      if (!currentPage.allowMoveNext || next == null || next == currentPage) {
        return;
      }
      m_history.Push(currentPage);
      changePage(next);
    }

    /// <summary>
    /// Goes back to the previous page of the current one (or the one shown before), if it allows
    /// that; the pages shown after that one are forgotten.
    /// </summary>
    public void movePrev() {
      if (currentPage == null || !currentPage.allowMovePrev) {
        return;
      }
      CWizardBasePage prev = currentPage.prevPage ?? lastPage;
      if (prev == null || prev == currentPage) {
        return;
      }
      while (m_history.Count > 0 && m_history.Pop() != prev) {
      }
      changePage(prev);
    }

    /// <summary>
    /// Leaves the current page for the given one.
    /// </summary>
    protected void changePage(CWizardBasePage a_page) {
      if (currentPage != null) {
        currentPage.PropertyChanged -= currentPage_PropertyChanged;
        currentPage.raiseLeavePage();
      }
      currentPage = a_page;
      m_ctrlPageHost.Content = a_page;
      if (a_page == null) {
        return;
      }
      a_page.PropertyChanged += currentPage_PropertyChanged;
      if (animationType == AnimationType.Slide) {
        TranslateTransform slide = new TranslateTransform();
        a_page.RenderTransform = slide;
        slide.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(Math.Max(ActualWidth, 100), 0, new Duration(TimeSpan.FromMilliseconds(250))));
      }
      else {
        a_page.RenderTransform = null;
      }
      a_page.raiseEnterPage();
      updateFrame();
    }

    private void currentPage_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      updateFrame();
    }

    private void updateFrame() {
      CWizardBasePage page = currentPage;
      m_ctrlTitleTextBlock.Text = page.titleText;
      m_ctrlDescTextBlock.Text = page.titleDesc;
      m_ctrlBottomTextBlock.Text = page.bottomText;
      m_ctrlLogoImage.Source = page.logoImageSource;
      m_ctrlNextButton.IsEnabled = page.allowMoveNext && page.nextPage != null && page.nextPage != page;
      CWizardBasePage prev = page.prevPage ?? lastPage;
      m_ctrlBackButton.IsEnabled = page.allowMovePrev && prev != null && prev != page;
    }
  }
}
