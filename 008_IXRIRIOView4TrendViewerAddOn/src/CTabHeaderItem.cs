using System.ComponentModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// The header of a trend viewer tab: the trend directory it shows, whether the tab is frozen
  /// (not recording online) and whether the user may change that. The header template binds to it
  /// and edits the directory's name in place.
  /// </summary>
  public class CTabHeaderItem : INotifyPropertyChanged
  {
    private readonly CWPFLanguageResourceManager m_rm;
    private ITV4DirectoryTreeNode m_treeNode;
    private bool m_bIsFrozen;
    private bool m_bIsFreezableChangeable = true;
    private CEditableTextBlock m_textBlock;
    private bool m_bEditRequested;

    public CTabHeaderItem(CWPFLanguageResourceManager a_rm)
    {
      m_rm = a_rm;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public ITV4DirectoryTreeNode treeNode
    {
      get { return m_treeNode; }
      set { m_treeNode = value; raise("treeNode"); }
    }

    /// <summary>
    /// The name of the tab, the window title for a directory without a name.
    /// </summary>
    public string name
    {
      get
      {
        string strName = ((ITV4Directory)m_treeNode.treeItemDirectory).currentLanguageName;
        return string.IsNullOrEmpty(strName) ? m_rm.getString("strTrendViewerWindowTitle") : strName;
      }
    }

    public bool isFrozen
    {
      get { return m_bIsFrozen; }
      set
      {
        if (m_bIsFrozen != value)
        {
          m_bIsFrozen = value;
          raise("isFrozen");
        }
      }
    }

    public bool isFreezableChangeable
    {
      get { return m_bIsFreezableChangeable; }
      set
      {
        if (m_bIsFreezableChangeable != value)
        {
          m_bIsFreezableChangeable = value;
          raise("isFreezableChangeable");
        }
      }
    }

    /// <summary>
    /// Puts the name into edit mode; asked for before the header's text block exists, it is done
    /// as soon as the text block is handed over.
    /// </summary>
    public bool isInEditMode
    {
      get { return m_textBlock == null ? m_bEditRequested : m_textBlock.isInEditMode; }
      set
      {
        if (m_textBlock == null)
        {
          m_bEditRequested = value;
        }
        else
        {
          m_textBlock.isInEditMode = value;
        }
      }
    }

    /// <summary>
    /// The text block of the header template that shows the name.
    /// </summary>
    internal CEditableTextBlock textBlock
    {
      set
      {
        m_textBlock = value;
        if (m_bEditRequested)
        {
          m_bEditRequested = false;
          m_textBlock.isInEditMode = true;
        }
      }
    }

    /// <summary>
    /// The directory's name depends on the language: the header shows it again.
    /// </summary>
    internal void signalChangedLanguage()
    {
      raise("treeNode");
    }

    private void raise(string a_strPropertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strPropertyName));
    }
  }
}
