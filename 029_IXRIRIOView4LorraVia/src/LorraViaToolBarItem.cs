/*
 * Adds a toolbar button that opens the floating export window. It shows the 24-pixel export icon,
 * with the add-on title as its tooltip, and opens the window on click without command-line
 * arguments. On a language change, the base class retranslates the shared view first and then the
 * tooltip is refreshed.
 */
namespace IXRIRIO.View4.LorraVia;

using System.ComponentModel;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;

class LorraViaToolBarItem : LorraViaItem, IAddOnToolBarItem, INotifyPropertyChanged
{
    public LorraViaToolBarItem(IBaseDatabase a_baseDatabase) : base(a_baseDatabase)
    {
        this.m_toolBarButton = new Button
        {
            Content = new Image
            {
                Height = 24,
                Source = LorraViaResources.ExportDataIcon,
            },
            Name = "m_ctrlRenvirexExportToolBarItem2",
            ToolTip = LorraViaResources.LanguageManager.getString("AddOnTitle"),
        };

        this.m_toolBarButton.Click += (sender, e) =>
        {
            this.OpenAddOnWindow();
        };
    }

    #region Events
    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string a_propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
    }

    internal override void OnLanguageChanged()
    {
        base.OnLanguageChanged();
        // The tooltip was set as a plain string at construction, so it must be set again here to
        // follow the new language.
        this.m_toolBarButton.ToolTip = LorraViaResources.LanguageManager.getString("AddOnTitle");
    }
    #endregion Events

    #region IAddOnToolBarItem implementation
    public string nextName => null;
    public int nextOffset => 0;
    public int order => 2500;
    public object toolBarItem => this.m_toolBarButton;
    /// <summary>
    /// Reports the button's own Name, so renaming the button changes the toolbar name the host
    /// receives.
    /// </summary>
    public string toolBarName => this.m_toolBarButton.Name;
    public string toolBarTitle => "RenvirexExportToolBar";
    #endregion IAddOnToolBarItem implementation

    #region Private Fields
    private Button m_toolBarButton = null;
    #endregion Private Fields
}
