using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
    /// <summary>
    /// Data core of the event log screen. Its directory's items are: the fields (the text ids of
    /// the columns, "strTime;strEvent"), the choices of the items-per-page box ("10;50;all"),
    /// then the events, each as one parameter per field. The events' parameters are read with the
    /// directory; the screen shows their values.
    /// </summary>
    public class CEventLoggingSif : CBaseSIFDataCore, IEventLoggingSIF
    {
        private const int FIRST_EVENT_ITEM = 2;

        private static readonly CBaseLanguageResourceManager m_controlLanguageManager = new CBaseLanguageResourceManager("StandardTrovisCommonSIF_Languages.xml");

        private readonly List<IBaseParameter[]> m_events = new List<IBaseParameter[]>();

        /// <summary>The texts of the event log screen.</summary>
        public static CBaseLanguageResourceManager controlLanguageManager
        {
            get { return m_controlLanguageManager; }
        }

        public CEventLoggingConfiguration eventLoggingConfiguration { get; private set; }

        public IEventLoggingGUI gui { get; set; }

        public CEventLoggingControlViewModel viewModel { get; } = new CEventLoggingControlViewModel();

        public IList<IBaseParameter[]> createEventLoggingItemsList()
        {
            return m_events.ToList();
        }

        /// <summary>
        /// The value of the field as the tree shows it (texts of combo values in the current
        /// language).
        /// </summary>
        public string translateEventLoggingItem(IBaseParameter a_parameter, string a_strEventLoggingFieldName)
        {
            return a_parameter == null ? "" : ((ITreeItem)a_parameter).Value;
        }

        public void resetEventLoggingDataReadOut()
        {
            gui?.clearData();
            gui?.updateData();
        }

        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            controlLanguageManager.setLanguage(a_applicationInfo.language);
            CEventLoggingConfiguration configuration = new CEventLoggingConfiguration(a_params[0].Value, a_params[1].Value, 0);
            int nFields = configuration.eventLoggingFields.Count;
            for (int i = FIRST_EVENT_ITEM; nFields > 0 && i + nFields <= a_params.Count; i += nFields)
            {
                m_events.Add(a_params.Skip(i).Take(nFields).Cast<IBaseParameter>().ToArray());
            }
            eventLoggingConfiguration = new CEventLoggingConfiguration(a_params[0].Value, a_params[1].Value, m_events.Count);
        }

        protected override void onLanguageChanged(string a_language)
        {
            controlLanguageManager.setLanguage(a_language);
            gui?.updateLanguage();
        }

        /// <summary>
        /// The events were read with the directory; the screen shows them anew.
        /// </summary>
        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            gui?.updateData();
            return TParameterErrorInfo.NO_ERROR;
        }

        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            return TParameterErrorInfo.NO_ERROR;
        }

        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
        }

        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            gui?.updateData();
        }

        /// <summary>
        /// The events' values are parameters of the file; the screen shows them anew.
        /// </summary>
        public override void readFromFile(CTroFile a_file)
        {
            gui?.updateData();
        }

        public override void writeToFile(CTroFile a_file)
        {
        }

        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            CTurboDataTable table = new CTurboDataTable("EventLogging");
            foreach (CEventLoggingField field in eventLoggingConfiguration.eventLoggingFields)
            {
                table.addColumn(field.name);
            }
            foreach (IBaseParameter[] item in m_events)
            {
                table.addRow(eventLoggingConfiguration.eventLoggingFields.Select((f, i) => translateEventLoggingItem(item[i], f.name)).ToArray());
            }
            a_dataSet.addTable(table);
        }

        public override int getReadItemCount()
        {
            return 1;
        }

        public override int getWriteItemCount()
        {
            return 0;
        }

        public override void reinitialize()
        {
            resetEventLoggingDataReadOut();
        }

        public override void verifyOnlineMode()
        {
            gui?.enableControls(!isOnlineModeActive);
        }
    }
}
