namespace IXRIRIO.CommonWPFControls.Wizard {
  /// <summary>
  /// A wizard page whose content is set from outside (innerContent) or written as the page's own
  /// XAML content.
  /// </summary>
  public class CWizardPage : CWizardBasePage {
    public object innerContent {
      get { return Content; }
      set { Content = value; }
    }
  }
}
