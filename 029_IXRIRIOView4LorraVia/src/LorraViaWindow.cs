/*
 * Supplies the dockable pane the host shows for the add-on. The constructor builds the export view
 * once and stores it as frameworkElement, passing the parsed command-line arguments so any
 * automatic export starts at that point. The title combines the translated add-on title with the
 * three-part version. It is rebuilt on each language change, and the host is notified through
 * PropertyChanged.
 */
namespace IXRIRIO.View4.LorraVia;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;
using System;
using System.ComponentModel;

class LorraViaWindow : LorraViaItem, IAddOnWindow, INotifyPropertyChanged
{
    /// <summary>
    /// Parsed on every read of guid; changing it gives the host a different window identity. The
    /// same value is on RenvirexExportView's Guid attribute.
    /// </summary>
    const string LORRAVIA_WINDOW_GUID = "E220FE75-111D-4F37-B123-7C499E7B0CD8";

    public LorraViaWindow(IBaseDatabase a_baseDatabase, LorraViaCommandLineArguments a_addOnCommandLineArguments) :
        base(a_baseDatabase)
    {
        // Written to the field rather than the property, so construction raises no
        // PropertyChanged.
        this.m_windowTitle = $"{LorraViaResources.LanguageManager.getString("AddOnTitle")} {LorraVia.GetAddOnVersionText(3)}";
        this.frameworkElement = this.CreateExportView(a_addOnCommandLineArguments);
    }

    #region Events
    public event EventHandler visiblityRequestedEvent;
    public event PropertyChangedEventHandler PropertyChanged;

    private void RaiseVisiblityRequestedEvent()
    {
        this.visiblityRequestedEvent?.Invoke(this, EventArgs.Empty);
    }

    internal override void OnLanguageChanged()
    {
        base.OnLanguageChanged();
        this.windowTitle = $"{LorraViaResources.LanguageManager.getString("AddOnTitle")} {LorraVia.GetAddOnVersionText(3)}";
    }
    #endregion Events

    #region IAddOnWindow implementation
    private string m_windowTitle;
    public Guid guid => new(LORRAVIA_WINDOW_GUID);
    public TDockSituations defaultDock => TDockSituations.dockRight;
    /// <summary>
    /// Every listed dock position, plus the floating, multi-dock and maximized modes, is allowed,
    /// while the pane opens docked on the right.
    /// </summary>
    public TDockSituations allowedDocking => TDockSituations.dockLeft | TDockSituations.dockTop | TDockSituations.dockRight | TDockSituations.dockBottom | TDockSituations.floating | TDockSituations.multiDock | TDockSituations.dockMaximized;
    public Guid mergeWithWindow => Guid.Empty;
    public int order => 0;
    public object frameworkElement { get; private set; }
    public string windowTitle
    {
        get => this.m_windowTitle;
        set
        {
            // Notifies only on a real change, so a language switch that yields the same title
            // raises nothing.
            if (this.m_windowTitle != value)
            {
                this.m_windowTitle = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(windowTitle)));
            }
        }
    }
    public TSize requestedSize => new(300, 300);
    #endregion IAddOnWindow implementation
}
