/*
 * Adds an entry for the export window to the host's device menu, with its header and 16-pixel icon
 * taken from the add-on resources. A click opens the floating export window without command-line
 * arguments. On a language change, the base class retranslates the shared view first and then the
 * header is refreshed.
 */
namespace IXRIRIO.View4.LorraVia;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;
using System.Windows.Controls;

class LorraViaMenuItem : LorraViaItem, IAddOnMenuItem
{
    public LorraViaMenuItem(IBaseDatabase a_baseDatabase) : base(a_baseDatabase)
    {
        this.m_menuItem = new MenuItem
        {
            Header = LorraViaResources.LanguageManager.getString("AddOnTitle"),
            Icon = new Image
            {
                Height = 16,
                Source = LorraViaResources.ExportDataIcon,
            },
            Name = "m_ctrlRenvirexExportMenuItem2",
        };

        this.m_menuItem.Click += (sender, e) =>
        {
            this.OpenAddOnWindow();
        };
    }

    #region Events
    internal override void OnLanguageChanged()
    {
        base.OnLanguageChanged();
        // The header was set as a plain string at construction, so it must be set again to follow
        // the new language.
        this.m_menuItem.Header = LorraViaResources.LanguageManager.getString("AddOnTitle");
    }
    #endregion Events

    #region IAddOnMenuItem implementation
    /// <summary>
    /// Names the parent menu item this entry is placed under; order gives its sort value of 5001.
    /// </summary>
    public string parentMenuItemName => "m_ctrlDeviceMenuItem";
    public string nextName => null;
    public int nextOffset => 0;
    public int order => 5001;
    public object menuItem => this.m_menuItem;
    #endregion IAddOnMenuItem implementation

    #region Private Fields
    private MenuItem m_menuItem = null;
    #endregion Private Fields
}
