/*
 * The dockable window the host shows for the add-on. At construction it builds the export view
 * through its base class and exposes it as frameworkElement, together with a fixed GUID, docking
 * settings, a requested size and a localized title. On a language change it retranslates through
 * the base class, then updates the title and raises PropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;

namespace IXRIRIO.View4.TrovisERPExporterAddOn
{
    internal class TrovisERPExporterAddOnWindow : TrovisERPExporterAddOnItem, IAddOnWindow, INotifyPropertyChanged
    {
        private const string TROVIS_EXPORTER_ADD_ON_WINDOW_GUID = "70A14F43-7DB3-416F-ABBD-A6312445D0C5";

        private string m_windowTitle;

        public TrovisERPExporterAddOnWindow(IBaseDatabase a_baseDatabase, TrovisERPExporterAddOnCommandLineArguments a_addOnCommandLineArguments) : base(a_baseDatabase)
        {
            // The title is set through the field, so no PropertyChanged is raised during
            // construction.
            m_windowTitle = TrovisERPExporterAddOnResources.LanguageManager.getString($"AddOnTitle");

            // CreateExportView blocks until the services exist, so constructing this window waits
            // for that setup.
            frameworkElement = CreateExportView(a_addOnCommandLineArguments);
        }

        internal override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            windowTitle = TrovisERPExporterAddOnResources.LanguageManager.getString($"AddOnTitle");
        }

        /// <summary>
        /// A new Guid is parsed from the constant on each read and always has the same value.
        /// </summary>
        public Guid guid => new Guid(TROVIS_EXPORTER_ADD_ON_WINDOW_GUID);
        public TDockSituations defaultDock => TDockSituations.dockRight;
        /// <summary>
        /// All the listed docking modes are allowed, and defaultDock starts the window on the
        /// right.
        /// </summary>
        public TDockSituations allowedDocking => TDockSituations.dockLeft | TDockSituations.dockTop | TDockSituations.dockRight | TDockSituations.dockBottom | TDockSituations.floating | TDockSituations.multiDock | TDockSituations.dockMaximized;
        public Guid mergeWithWindow => Guid.Empty;
        public int order => 0;

        public object frameworkElement { get; private set; }

        public string windowTitle
        {
            get => m_windowTitle;
            set
            {
                // Assigning the current title again raises nothing.
                if (m_windowTitle != value)
                {
                    m_windowTitle = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(windowTitle)));
                }
            }
        }

        public TSize requestedSize => new TSize(300, 300);

#pragma warning disable CS0067
        public event EventHandler? visiblityRequestedEvent;
#pragma warning restore CS0067
        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
