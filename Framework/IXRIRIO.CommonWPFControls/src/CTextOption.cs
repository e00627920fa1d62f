using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The text layout of the program's windows. Setting textOption on globalTextOption applies it
  /// to every open window and to each window loaded later.
  /// </summary>
  public class CTextOption : INotifyPropertyChanged {
    private static readonly CTextOption s_globalTextOption = new CTextOption(true);

    private TTextOption m_textOption = TTextOption.ideal;
    private readonly bool m_bGlobal;

    public CTextOption() {
    }

    private CTextOption(bool a_bGlobal) {
      m_bGlobal = a_bGlobal;
      EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(window_Loaded));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public static CTextOption globalTextOption {
      get { return s_globalTextOption; }
    }

    public TTextOption textOption {
      get { return m_textOption; }
      set {
        if (value != m_textOption) {
          m_textOption = value;
          if (m_bGlobal) {
            applyToWindows();
          }
          if (PropertyChanged != null) {
            PropertyChanged(this, new PropertyChangedEventArgs("textOption"));
          }
        }
      }
    }

    public TextFormattingMode textFormattingMode {
      get { return m_textOption == TTextOption.display ? TextFormattingMode.Display : TextFormattingMode.Ideal; }
    }

    private void applyToWindows() {
      if (Application.Current == null) {
        return;
      }
      foreach (Window w in Application.Current.Windows) {
        TextOptions.SetTextFormattingMode(w, textFormattingMode);
      }
    }

    private void window_Loaded(object sender, RoutedEventArgs e) {
      TextOptions.SetTextFormattingMode((Window)sender, s_globalTextOption.textFormattingMode);
    }
  }
}
