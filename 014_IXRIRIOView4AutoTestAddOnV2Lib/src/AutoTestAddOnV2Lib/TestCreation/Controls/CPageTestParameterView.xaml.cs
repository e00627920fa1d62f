/*
 * Hosts three child parameter controls (pre-configuration, start and monitoring) in group boxes
 * and forwards language, data, tree-node and cleanup calls to each of them. Initialize stores the
 * raw title key, subscribes to the given event source and applies its current language. CleanUp
 * must later receive that same source so the handlers are detached. ApplyData hands the data to
 * every child, and CalcInvalidTreeNodes merges their results.
 */
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CPageTestParameterView.xaml
    /// </summary>
    public partial class CPageTestParameterView : UserControl, IPageControls
    {
        #region public events

        /// <summary>
        /// Raised only through DoUpdate, which passes both arguments unchanged to the subscribers
        /// and does nothing when there are none.
        /// </summary>
        public event Action<object, UpdateArgs>? OnUpdate;

        #endregion public events



        #region private fields

        /// <summary>
        /// Wird in ApplyData auf den korrekt typisierten Wert gesetzt
        /// </summary>
        ITestInstruction? m_testInstruction = null;

        #endregion private fields

        #region protected fields

        /// <summary>
        /// Stays null until SetLanguage runs, so TitlePage cannot translate before that.
        /// </summary>
        protected CWPFLanguageResourceManager? m_rm = null;
        protected string? m_strLanguage;

        protected IBaseDatabase? m_base_database = null;
        protected Object? m_base_data = null;

        /// <summary>
        /// Holds the untranslated resource key, which is looked up again on every read of
        /// TitlePage, so the title follows language changes.
        /// </summary>
        protected string? m_strTitleRaw = null;

        #endregion protected fields



        #region public properties

        public string TitlePage
        {
            get
            {
                // Before Initialize, or when the event source had no LangManager, one of these is
                // null and the title is "-undef-".
                if ((m_rm != null) && (m_strTitleRaw != null))
                {
                    return m_rm.getString(m_strTitleRaw);
                }
                else return "-undef-";
            }
        }

        #endregion public properties



        #region protected methods

        /// <summary>
        /// The manager is stored before the headers are set, so TitlePage uses the new one at once;
        /// rm must not be null because getString is called on it directly.
        /// </summary>
        protected virtual void SetLanguage(CWPFLanguageResourceManager rm, string strLanguage)
        {
            m_rm = rm;
            m_strLanguage = strLanguage;

            m_grpTestPreConfiguration.Header = rm.getString("strAutoTestAddonV2_Vorkonfiguration");
            m_grpTestStart.Header = rm.getString("strAutoTestAddonV2_Startparameter");
            m_grpTestMonitoring.Header = rm.getString("strAutoTestAddonV2_Beobachtungswerte");

            m_testPreConfiguration.DoSetLanguage(rm, strLanguage);
            m_testStart.DoSetLanguage(rm, strLanguage);
            m_testMonitoring.DoSetLanguage(rm, strLanguage);
        }


        protected void DoUpdate(object a_val, UpdateArgs a_arg)
        {
            OnUpdate?.Invoke(a_val, a_arg);
        }

        #endregion protected methods



        #region Constructor

        public CPageTestParameterView()
        {
            Trace.WriteLine("CPageTestParameterView - Konstruktor: " + DateTime.Now.ToString("HH.mm.ss.fff"));

            InitializeComponent();
        }

        #endregion



        #region public methods

        /// <summary>
        /// If LangManager is null, the headers stay unset until the first language event arrives;
        /// each call adds another subscription, so calling it twice runs the handlers twice.
        /// </summary>
        public void Initialize(string a_strTitleRaw, IEventsAutoTestAddOnV2 a_inst)
        {
            m_strTitleRaw = a_strTitleRaw;

            // Update-Event subscriben
            // Wird direkt aus dem Dialog aufgerufen
            a_inst.OnUpdateLanguage += OnUpdateLanguage;
            a_inst.OnAddTreeNodes += OnAddTreeNodes;

            if (a_inst.LangManager != null)
                SetLanguage(a_inst.LangManager, a_inst.LangManager.currentLanguage);
        }


        /// <summary>
        /// Detaches handlers only from the instance passed here, so it must be the same source
        /// given to Initialize.
        /// </summary>
        public void CleanUp(IEventsAutoTestAddOnV2 a_inst)
        {
            m_testPreConfiguration?.CleanUp(a_inst);
            m_testStart?.CleanUp(a_inst);
            m_testMonitoring?.CleanUp(a_inst);
            m_base_database = null;
            m_base_data = null;

            a_inst.OnUpdateLanguage -= OnUpdateLanguage;
            a_inst.OnAddTreeNodes -= OnAddTreeNodes;
        }


        /// <summary>
        /// The database and data fields are set before the try, so they keep the new values even
        /// when the method returns false.
        /// </summary>
        public virtual bool ApplyData(IBaseDatabase a_database, object a_data)
        {
            // Aufruf um alle bei IPageControl vorhandenen Variablen zu belegen
            m_base_database = a_database;
            m_base_data = a_data;

            try
            {
                // Für den Rumpf der Seite, factorisieren wir dieses Vorgehen in der Regel nicht mehr,
                // da es für die jeweilig angefertigte Anwendung dann bequemer angepasst bzw. austradiert werden kann
                m_testInstruction = a_data as ITestInstruction;

                // Fixe Höhen der Gruppen
                m_testPreConfiguration.MinHeight = 70;
                // Equal minimum and maximum pin the start group at 60, while the other two groups
                // only have a minimum of 70 and can grow.
                m_testStart.MinHeight = 60;
                m_testStart.MaxHeight = 60; // Höhe fixieren
                m_testMonitoring.MinHeight = 70;


                // GroupBoxen sind alle gleich
                bool bResult1 = m_testPreConfiguration.ApplyData(m_base_database, a_data);
                // The results are stored first and combined afterwards, so a failing child does
                // not stop the remaining children from receiving the data.
                bool bResult2 = m_testStart.ApplyData(m_base_database, a_data);
                bool bResult3 = m_testMonitoring.ApplyData(m_base_database, a_data);

                // Liefert true wenn alles OK war
                return bResult1 && bResult2 && bResult3;
            }
            catch (Exception)
            { }
            // Reached only when a child throws; the exception itself is discarded.
            return false;
        }


        public virtual List<int> CalcInvalidTreeNodes()
        {
            // The result order is pre-configuration, then start, then monitoring; duplicates are
            // kept, and the list is empty when no child reports anything.
            List<int> list = new List<int>();
            list.AddRange(m_testPreConfiguration.CalcInvalidTreeNodes());
            list.AddRange(m_testStart.CalcInvalidTreeNodes());
            list.AddRange(m_testMonitoring.CalcInvalidTreeNodes());

            return list;
        }

        #endregion public methods



        #region EventHandling

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded and Unloaded only write a timestamped trace line.
            Trace.WriteLine("CPageTestParameterView - Loaded: " + DateTime.Now.ToString("HH.mm.ss.fff"));
        }


        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("CPageTestParameterView - Unloaded: " + DateTime.Now.ToString("HH.mm.ss.fff"));
        }


        private void OnUpdateLanguage(UpdateLanguageArgs value)
        {
            // A null argument is ignored, leaving the current texts in place.
            if (value != null)
            {
                SetLanguage(value.LangManager, value.Language);
            }
        }


        private void OnAddTreeNodes(object? a_Value1, object? a_Value2)
        {
            // Both values must match exactly, for example a List<object> fails the second test,
            // and any mismatch is ignored silently.
            if ((a_Value1 is Enum && a_Value1 is CPageBase.EAutoTestAddonParameterType pagetype) &&
                (a_Value2 is List<IBaseTreeNode> treeNodes) )
            {
                m_testPreConfiguration.DoAddTreeNodes(pagetype, treeNodes);
                m_testStart.DoAddTreeNodes(pagetype, treeNodes);
                m_testMonitoring.DoAddTreeNodes(pagetype, treeNodes);
            }
        }

        #endregion EventHandling



    }
}
