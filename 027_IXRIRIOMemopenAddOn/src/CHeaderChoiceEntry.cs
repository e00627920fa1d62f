using System.ComponentModel;

namespace IXRIRIO.MemopenAddOn
{
  /// <summary>
  /// One selectable entry in the header dialog. Property changes are raised so bound checkboxes and
  /// texts update.
  /// </summary>
  public class CHeaderChoiceEntry : INotifyPropertyChanged
  {
    private string m_strText;
    private bool m_bIsSelected;
    private bool m_bIsVisible;

    /// <summary>The raw value to write to the pen.</summary>
    public byte rawValue { get; set; }

    /// <summary>A text which is displayed in the dialog.</summary>
    public string text
    {
      get { return m_strText; }
      set
      {
        // The event fires only on a real change. Assigning the current value raises nothing.
        if (m_strText != value)
        {
          m_strText = value;
          onPropertyChanged("text");
        }
      }
    }

    /// <summary>True when the checkbox is checked.</summary>
    public bool isSelected
    {
      get { return m_bIsSelected; }
      set
      {
        if (m_bIsSelected != value)
        {
          m_bIsSelected = value;
          onPropertyChanged("isSelected");
        }
      }
    }

    /// <summary>True makes the checkbox visible.</summary>
    public bool isVisible
    {
      get { return m_bIsVisible; }
      set
      {
        if (m_bIsVisible != value)
        {
          m_bIsVisible = value;
          onPropertyChanged("isVisible");
        }
      }
    }
       
    /// <summary>Handle the property changed event.</summary>
    /// <param name="a_strPropertyName">The name of the property that has changed.</param>
    protected void onPropertyChanged(string a_strPropertyName)
    {
        // With no subscriber, no event is raised.
        if(PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(a_strPropertyName));
        }
    }

    // Declare the event 
    public event PropertyChangedEventHandler PropertyChanged;
  }
}
