using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls.Wizard {
  /// <summary>
  /// A page of a wizard (CWizardWindow): the texts and logo the wizard shows around it, and where
  /// the wizard may go from it. Next goes to nextPage while allowMoveNext is set; Back goes to
  /// prevPage (or, without one, to the page shown before) while allowMovePrev is set. The wizard
  /// raises previewLeavePageEvent before it leaves the page by Next (handlers may still change
  /// nextPage), leavePageEvent when the page is left and enterPageEvent when it is shown.
  /// </summary>
  public class CWizardBasePage : UserControl, INotifyPropertyChanged {
    private bool m_bAllowMoveNext = true;
    private bool m_bAllowMovePrev = true;
    private CWizardBasePage m_nextPage;
    private CWizardBasePage m_prevPage;
    private string m_strTitleText;
    private string m_strTitleDesc;
    private string m_strBottomText;
    private ImageSource m_logoImageSource;

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler enterPageEvent;
    public event EventHandler previewLeavePageEvent;
    public event EventHandler leavePageEvent;

    public bool allowMoveNext {
      get { return m_bAllowMoveNext; }
      set { setValue(ref m_bAllowMoveNext, value, "allowMoveNext"); }
    }

    public bool allowMovePrev {
      get { return m_bAllowMovePrev; }
      set { setValue(ref m_bAllowMovePrev, value, "allowMovePrev"); }
    }

    public CWizardBasePage nextPage {
      get { return m_nextPage; }
      set { setValue(ref m_nextPage, value, "nextPage"); }
    }

    public CWizardBasePage prevPage {
      get { return m_prevPage; }
      set { setValue(ref m_prevPage, value, "prevPage"); }
    }

    public string titleText {
      get { return m_strTitleText; }
      set { setValue(ref m_strTitleText, value, "titleText"); }
    }

    public string titleDesc {
      get { return m_strTitleDesc; }
      set { setValue(ref m_strTitleDesc, value, "titleDesc"); }
    }

    public string bottomText {
      get { return m_strBottomText; }
      set { setValue(ref m_strBottomText, value, "bottomText"); }
    }

    public ImageSource logoImageSource {
      get { return m_logoImageSource; }
      set { setValue(ref m_logoImageSource, value, "logoImageSource"); }
    }

    internal void raiseEnterPage() {
      enterPageEvent?.Invoke(this, EventArgs.Empty);
    }

    internal void raisePreviewLeavePage() {
      previewLeavePageEvent?.Invoke(this, EventArgs.Empty);
    }

    internal void raiseLeavePage() {
      leavePageEvent?.Invoke(this, EventArgs.Empty);
    }

    private void setValue<T>(ref T a_field, T a_value, string a_strName) {
      if (!Equals(a_field, a_value)) {
        a_field = a_value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strName));
      }
    }
  }
}
