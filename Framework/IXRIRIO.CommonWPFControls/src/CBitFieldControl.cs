using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// A row of cells that are set or not (a bit field, e.g. the quarter hours of a day). A click on
  /// a cell turns it over and a drag paints the cells it passes with that state; with the focus,
  /// the arrow keys move the highlighted cell and the space bar turns it over. Before each change
  /// BeforeBitFieldItemStateChange tells the states to come (a handler may refuse them), after it
  /// BitFieldItemStateChanged is raised.
  /// </summary>
  public class CBitFieldControl : UserControl {
    public static readonly RoutedEvent BeforeBitFieldItemStateChangeEvent = EventManager.RegisterRoutedEvent(
      "BeforeBitFieldItemStateChange", RoutingStrategy.Bubble, typeof(EventHandler<CBeforeBitFieldItemStateChangeEventArgs>), typeof(CBitFieldControl));

    private readonly StackPanel m_panel = new StackPanel() { Orientation = Orientation.Horizontal };
    private int m_nHighlightedIndex = -1;
    // the state a drag paints, null while no drag runs
    private bool? m_paintState;

    public CBitFieldControl() {
      Content = m_panel;
      Focusable = true;
      bitFieldItems.CollectionChanged += (sender, e) => rebuildCells();
    }

    public event EventHandler<CBeforeBitFieldItemStateChangeEventArgs> BeforeBitFieldItemStateChange {
      add { AddHandler(BeforeBitFieldItemStateChangeEvent, value); }
      remove { RemoveHandler(BeforeBitFieldItemStateChangeEvent, value); }
    }

    public event EventHandler BitFieldItemStateChanged;

    public event HighlightedIndexChangedEventHandler HighlightedIndexChanged;

    public ObservableCollection<CBitFieldItem> bitFieldItems { get; } = new ObservableCollection<CBitFieldItem>();

    /// <summary>
    /// The states of the cells; setting them adds cells that are missing.
    /// </summary>
    public IList<bool?> bitFieldItemStates {
      get { return bitFieldItems.Select(i => i.isSet).ToList(); }
      set {
        for (int i = 0; value != null && i < value.Count; i++) {
          if (i < bitFieldItems.Count) {
            bitFieldItems[i].isSet = value[i];
          }
          else {
            bitFieldItems.Add(new CBitFieldItem() { isSet = value[i] });
          }
        }
        refreshCells();
      }
    }

    /// <summary>
    /// The highlighted cell (-1: none).
    /// </summary>
    public int highlightedIndex {
      get { return m_nHighlightedIndex; }
      set {
        m_nHighlightedIndex = value;
        refreshCells();
      }
    }

    private void rebuildCells() {
      m_panel.Children.Clear();
      for (int i = 0; i < bitFieldItems.Count; i++) {
        int nIndex = i;
        Border cell = new Border() { Width = 8, Height = 16, BorderThickness = new Thickness(1), Margin = bitFieldItems[i].margin, ToolTip = bitFieldItems[i].toolTipText };
        cell.MouseLeftButtonDown += (sender, e) => {
          m_paintState = bitFieldItems[nIndex].isSet != true;
          Focus();
          setState(nIndex, m_paintState);
          e.Handled = true;
        };
        cell.MouseEnter += (sender, e) => {
          setHighlightedIndex(nIndex);
          if (m_paintState.HasValue && e.LeftButton == MouseButtonState.Pressed) {
            setState(nIndex, m_paintState);
          }
        };
        m_panel.Children.Add(cell);
      }
      refreshCells();
    }

    private void refreshCells() {
      for (int i = 0; i < m_panel.Children.Count && i < bitFieldItems.Count; i++) {
        Border cell = (Border)m_panel.Children[i];
        bool? isSet = bitFieldItems[i].isSet;
        cell.Background = isSet == true ? Brushes.SteelBlue : isSet == false ? Brushes.White : Brushes.LightGray;
        cell.BorderBrush = i == m_nHighlightedIndex ? Brushes.Orange : Brushes.Gray;
      }
    }

    private void setHighlightedIndex(int a_nIndex) {
      if (a_nIndex == m_nHighlightedIndex) {
        return;
      }
      highlightedIndex = a_nIndex;
      HighlightedIndexChanged?.Invoke(this, new CHighlightedIndexChangedEventArgs(a_nIndex));
    }

    /// <summary>
    /// Gives the cell the state, unless a handler of BeforeBitFieldItemStateChange refuses it.
    /// </summary>
    private void setState(int a_nIndex, bool? a_state) {
      if (bitFieldItems[a_nIndex].isSet == a_state) {
        return;
      }
      IList<bool?> newStates = bitFieldItemStates;
      newStates[a_nIndex] = a_state;
      CBeforeBitFieldItemStateChangeEventArgs args = new CBeforeBitFieldItemStateChangeEventArgs(BeforeBitFieldItemStateChangeEvent, newStates);
      RaiseEvent(args);
      if (args.Handled) {
        return;
      }
      bitFieldItems[a_nIndex].isSet = a_state;
      refreshCells();
      BitFieldItemStateChanged?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
      m_paintState = null;
      base.OnMouseLeftButtonUp(e);
    }

    protected override void OnMouseLeave(MouseEventArgs e) {
      m_paintState = null;
      setHighlightedIndex(-1);
      base.OnMouseLeave(e);
    }

    protected override void OnKeyDown(KeyEventArgs e) {
      if (bitFieldItems.Count > 0) {
        if (e.Key == Key.Left || e.Key == Key.Right) {
          int nIndex = m_nHighlightedIndex < 0 ? 0 : m_nHighlightedIndex + (e.Key == Key.Left ? -1 : 1);
          setHighlightedIndex(Math.Max(0, Math.Min(bitFieldItems.Count - 1, nIndex)));
          e.Handled = true;
        }
        else if (e.Key == Key.Space && m_nHighlightedIndex >= 0) {
          setState(m_nHighlightedIndex, bitFieldItems[m_nHighlightedIndex].isSet != true);
          e.Handled = true;
        }
      }
      base.OnKeyDown(e);
    }
  }
}
