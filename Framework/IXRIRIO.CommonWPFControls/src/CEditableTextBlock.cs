using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Shows its Text as a text block; in edit mode (isInEditMode, or renameCommand executed on it) a
  /// text box takes its place. Enter or losing the focus takes the edited text, Escape drops it;
  /// both end the edit mode and raise endEdit.
  /// </summary>
  public class CEditableTextBlock : ContentControl {
    public static RoutedCommand renameCommand = new RoutedCommand("rename", typeof(CEditableTextBlock));

    public static readonly RoutedEvent endEditEvent = EventManager.RegisterRoutedEvent("endEdit", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CEditableTextBlock));

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CEditableTextBlock),
      new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onTextChanged));

    private readonly TextBlock m_textBlock = new TextBlock();
    private TextBox m_textBox;

    public CEditableTextBlock() {
      Content = m_textBlock;
      CommandBindings.Add(new CommandBinding(renameCommand, (s, e) => isInEditMode = true));
    }

    public event RoutedEventHandler endEdit {
      add { AddHandler(endEditEvent, value); }
      remove { RemoveHandler(endEditEvent, value); }
    }

    public static void AddendEditHandler(DependencyObject a_element, RoutedEventHandler a_handler) {
      ((UIElement)a_element).AddHandler(endEditEvent, a_handler);
    }

    public static void RemoveendEditHandler(DependencyObject a_element, RoutedEventHandler a_handler) {
      ((UIElement)a_element).RemoveHandler(endEditEvent, a_handler);
    }

    public string Text {
      get { return (string)GetValue(TextProperty); }
      set { SetValue(TextProperty, value); }
    }

    public bool isInEditMode {
      get { return m_textBox != null; }
      set {
        if (value == isInEditMode) {
          return;
        }
        if (value) {
          beginEdit();
        }
        else {
          finishEdit(false);
        }
      }
    }

    private static void onTextChanged(DependencyObject a_object, DependencyPropertyChangedEventArgs a_args) {
      ((CEditableTextBlock)a_object).m_textBlock.Text = (string)a_args.NewValue;
    }

    private void beginEdit() {
      m_textBox = new TextBox();
      m_textBox.Text = Text;
      m_textBox.KeyDown += textBox_KeyDown;
      m_textBox.LostKeyboardFocus += textBox_LostKeyboardFocus;
      Content = m_textBox;
      Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => {
        if (m_textBox != null) {
          m_textBox.Focus();
          m_textBox.SelectAll();
        }
      }));
    }

    /// <summary>
    /// Leaves the edit mode, taking the edited text if asked, and raises endEdit.
    /// </summary>
    private void finishEdit(bool a_bTakeText) {
      TextBox textBox = m_textBox;
      m_textBox = null;
      textBox.KeyDown -= textBox_KeyDown;
      textBox.LostKeyboardFocus -= textBox_LostKeyboardFocus;
      if (a_bTakeText) {
        Text = textBox.Text;
      }
      Content = m_textBlock;
      RaiseEvent(new RoutedEventArgs(endEditEvent, this));
    }

    private void textBox_KeyDown(object sender, KeyEventArgs e) {
      if (e.Key == Key.Enter) {
        finishEdit(true);
        e.Handled = true;
      }
      else if (e.Key == Key.Escape) {
        finishEdit(false);
        e.Handled = true;
      }
    }

    private void textBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
      if (m_textBox != null) {
        finishEdit(true);
      }
    }
  }
}
