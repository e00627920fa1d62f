using System.Collections.Generic;
using System.Collections.ObjectModel;

using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.MemopenAddOn
{
  /// <summary>
  /// A header choice with its own list of logging entries. selectedIndex -1 means none is chosen.
  /// </summary>
  public class CLoggingHeaderChoiceEntry : CHeaderChoiceEntry
  {
    /// <summary>All possible entries for logging.</summary>
    private ObservableCollection<CLoggingEntry> m_loggingEntries = new ObservableCollection<CLoggingEntry>();

    /// <summary>The index of the selected logging entry.</summary>
    private int m_nSelectedIndex = -1;

    /// <summary>The left, right and middle logging entry.</summary>
    public IList<CLoggingEntry> loggingEntries { get { return m_loggingEntries; } }

    /// <summary>The index of the selected logging entry.</summary>
    public int selectedIndex
    {
      get { return m_nSelectedIndex; }
      set
      {
        // Bindings are notified only on an actual change.
        if (m_nSelectedIndex != value)
        {
          m_nSelectedIndex = value;
          onPropertyChanged("selectedIndex");
        }
      }
    }
  }
}
