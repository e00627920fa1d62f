/*
 * A WPF dialog that lists the indexed entries of a logging parameter array, lets the user check
 * entries and pick which columns (event, process, time stamp) to take, and returns those choices
 * in Result. The constructor stores the four parameters, wires change handlers and starts a
 * one-second refresh timer. Window_Loaded builds one row view model per index of the type
 * parameter. Every change to a row's IsChecked or to a column flag recomputes CanOK and the OK
 * tooltip. OK stores the choices and closes; Cancel leaves Result null; Unloaded stops the timer
 * and unwires the handlers.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Dialog
{
    public partial class SelectLoggingParametersView : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// One row of the list: the row's index into the shared parameter arrays plus the four
        /// parameters it reads from, with IsChecked as the only state of its own.
        /// </summary>
        public class CLoggingParameterViewModel : NotificationObject
        {
            private int m_Id;

            // General infos
            private CBaseParameter m_LogOperatingTime;
            private CBaseParameter m_LogTypeParameter;
            private CBaseParameter m_LogEventParameter;
            private CBaseParameter m_LogTimeParameter;

            // Specific infos
            private bool m_IsChecked = false;

            /// <summary>
            /// The display values are computed on each read and raise no change notification, so
            /// they show current data only when the list re-reads them. For example, index 7 gives
            /// ID "007".
            /// </summary>
            public string ID => m_Id.ToString("D3");
            public string Event => m_LogTypeParameter.getProcessed(m_Id);
            public string Process => m_LogEventParameter.getProcessed(m_Id);
            public string TimeStamp => m_LogTimeParameter.getProcessed(m_Id);
            /// <summary>
            /// Elapsed time is element 0 of the operating-time parameter minus this row's time
            /// stamp, turned into text and formatted by the operating-time parameter. For example,
            /// 5000 minus 4200 is passed as "800".
            /// </summary>
            public string TimeElapsed => (string)m_LogOperatingTime.getProcessedFromRaw((m_LogOperatingTime.getDoubleValue(0) - m_LogTimeParameter.getDoubleValue(m_Id)).ToString());
            
            public bool IsChecked
            {
                get
                {
                    return m_IsChecked;
                }
                set
                {
                    // Raising only on a real change avoids extra notifications, because each
                    // notification makes the dialog recompute CanOK.
                    if (m_IsChecked != value)
                    {
                        m_IsChecked = value;
                        OnPropertyChanged("IsChecked");
                    }
                }
            }

            public int IntID { get { return m_Id; } }
            public CBaseParameter LogTypeParameter { get { return m_LogTypeParameter; } }
            public CBaseParameter LogEventParameter { get { return m_LogEventParameter; } }
            public CBaseParameter LogTimeParameter { get { return m_LogTimeParameter; } }

            /// <summary>
            /// Constructor for the logging parameter ViewModel class.
            /// </summary>
            public CLoggingParameterViewModel(int a_Id, CBaseParameter a_LogOperatingTime, CBaseParameter a_LogTypeParameter, CBaseParameter a_LogEventParameter, CBaseParameter a_LogTimeParameter)
            {
                m_Id = a_Id;
                m_LogOperatingTime = a_LogOperatingTime;
                m_LogTypeParameter = a_LogTypeParameter;
                m_LogEventParameter = a_LogEventParameter;
                m_LogTimeParameter = a_LogTimeParameter;
            }
        }

        public ObservableCollection<CLoggingParameterViewModel> SelectedItems
        {
            get
            {
                return m_SelectedItems;
            }
        }

        /// <summary>
        /// The getter is false for an empty list and otherwise true only when every row is checked.
        /// </summary>
        public bool AllChecked
        {
            get
            {
                if (m_LoggingParameterViewModels.Count > 0)
                    return m_LoggingParameterViewModels.All(vm => vm.IsChecked);
                return false;
            }
            // The assigned value is ignored: the setter flips all rows to the opposite of the
            // current all-checked state. If any row is unchecked, every row becomes checked; if
            // all are checked, all are cleared.
            set
            {
                var allChecked = AllChecked;
                foreach (CLoggingParameterViewModel TSViewModel in m_LoggingParameterViewModels)
                {
                    TSViewModel.IsChecked = !allChecked;
                }
            }
        }

        /// <summary>
        /// The three column flags raise no PropertyChanged of their own; they only recompute CanOK
        /// and the tooltip.
        /// </summary>
        public bool EventsChecked
        {
            get
            {
                return m_EventsChecked;
            }
            set
            {
                m_EventsChecked = value;
                checkCanOk();
            }
        }

        public bool ProcessesChecked
        {
            get
            {
                return m_ProcessesChecked;
            }
            set
            {
                m_ProcessesChecked = value;
                checkCanOk();
            }
        }

        public bool TimeStampsChecked
        {
            get
            {
                return m_TimeStampsChecked;
            }
            set
            {
                m_TimeStampsChecked = value;
                checkCanOk();
            }
        }

        /// <summary>
        /// CanOK is set only in checkCanOk, which raises its change notification.
        /// </summary>
        public bool CanOK { get; set; }
        public string OkToolTip { 
            get
            {
                return m_OkToolTip;
            } 
            set
            {
                if (m_OkToolTip != value)
                {
                    m_OkToolTip = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("OkToolTip"));
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This collection reports property changes of the rows it holds, which lets a row's
        /// IsChecked change reach checkCanOk.
        /// </summary>
        private FullyObservableCollection<CLoggingParameterViewModel> m_LoggingParameterViewModels = new FullyObservableCollection<CLoggingParameterViewModel>();
        private ObservableCollection<CLoggingParameterViewModel> m_SelectedItems = new ObservableCollection<CLoggingParameterViewModel>();
        private DispatcherTimer m_RefreshTimer;
        private CBaseParameter m_LogOperatingTime;
        private CBaseParameter m_LogTypeParameterFirst;
        private CBaseParameter m_LogEventParameterFirst;
        private CBaseParameter m_LogTimeParameterFirst;
        private bool m_EventsChecked;
        private bool m_ProcessesChecked;
        private bool m_TimeStampsChecked;

        private const string notOkToolTip = "To insert parameters, at least one of the Headers (Event, Process, Time stamp) and at least one logging entry needs to be checked.";
        private const string okToolTip = "Add parameters to autotest.";
        /// <summary>
        /// The tooltip starts in the not-OK state because no row or column is checked at first.
        /// </summary>
        private string m_OkToolTip = notOkToolTip;

        public SelectLoggingParametersView(CBaseParameter a_LogOperatingTime, CBaseParameter a_LogTypeParameter, CBaseParameter a_LogEventParameter, CBaseParameter a_LogTimeParameter)
        {
            InitializeComponent();
            m_LogOperatingTime = a_LogOperatingTime;
            m_LogTypeParameterFirst = a_LogTypeParameter;
            m_LogEventParameterFirst = a_LogEventParameter;
            m_LogTimeParameterFirst = a_LogTimeParameter;
            // These handlers are detached in Window_Unloaded.
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
            m_LoggingParameterViewModels.ItemPropertyChanged += LoggingParameterViewModels_ItemPropertyChanged;

            m_RefreshTimer = new DispatcherTimer();
            m_RefreshTimer.Tick += RefreshTimer_Tick;
            // The view is refreshed once a second so the computed row values, which raise no
            // notifications, are read again.
            m_RefreshTimer.Interval = TimeSpan.FromMilliseconds(1000);
            m_RefreshTimer.Start();
        }

        private void LoggingParameterViewModels_ItemPropertyChanged(object? sender, ItemPropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                checkCanOk();
            }
        }

        /// <summary>
        /// OK needs at least one checked row and at least one checked column. A row alone or a
        /// column alone is not enough, and an empty list never allows OK.
        /// </summary>
        private void checkCanOk()
        {
            CanOK = m_LoggingParameterViewModels.Any(vm => vm.IsChecked) && (EventsChecked || ProcessesChecked || TimeStampsChecked);
            OkToolTip = CanOK ? okToolTip : notOkToolTip;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("CanOK"));
        }

        private void RefreshTimer_Tick(object? sender, EventArgs e)
        {
            // Refresh works on the default view of the collection that Window_Loaded sets as
            // ItemsSource.
            var collectionView = CollectionViewSource.GetDefaultView(m_LoggingParameterViewModels);
            collectionView.Refresh();
        }

        /// <summary>
        /// Each item added to SelectedItems flips its checkbox, so selecting a checked row unchecks
        /// it. Removed items are left as they are.
        /// </summary>
        private void SelectedItems_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CLoggingParameterViewModel item in e.NewItems)
                {
                    item.IsChecked = !item.IsChecked;
                }
            }
        }

        private void Window_Loaded(object? sender, RoutedEventArgs e)
        {
            // One row is built per index from 0 up to the type parameter's dimension, and all rows
            // share the same four parameter objects. A dimension of 0 gives an empty list.
            for (int i = 0; i < m_LogTypeParameterFirst.dimension; i++)
            {
                var vm = new CLoggingParameterViewModel(i, m_LogOperatingTime, m_LogTypeParameterFirst, m_LogEventParameterFirst, m_LogTimeParameterFirst);
                m_LoggingParameterViewModels.Add(vm);
            }
            m_ctrlLoggingParameters.ItemsSource = m_LoggingParameterViewModels;
        }

        public static IBaseParameter GetParameterByIdx(CBaseParameter a_Param, int a_Idx)
        {
            // The table index is the base id plus the index times the id step. For example, id
            // 100, step 2 and index 3 read entry 106.
            return a_Param.database.currentParameterTable.parameters[a_Param.id + a_Idx * a_Param.dimensionIDInc];
        }


        /// <summary>
        /// Result stays null unless OK is pressed. Its parameters member is a deferred LINQ query,
        /// so it reflects the IsChecked values at the time it is enumerated.
        /// </summary>
        public (bool events, bool processes, bool timeStamps, IEnumerable<CLoggingParameterViewModel> parameters)? Result;
        private void BtnClick_OK(object sender, RoutedEventArgs e)
        {
            Result = (EventsChecked, ProcessesChecked, TimeStampsChecked, m_LoggingParameterViewModels.Where(vm => vm.IsChecked));
            DialogResult = true;
            Close();
        }

        private void BtnClick_Cancel(object sender, RoutedEventArgs e)
        {
            // Cancel does not set Result, so callers can tell a cancel apart from an OK with no
            // data.
            DialogResult = false;
            Close();
        }
		
		private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer ends the periodic refreshes after the window is gone.
            m_RefreshTimer.Stop();
            SelectedItems.CollectionChanged -= SelectedItems_CollectionChanged;
            m_LoggingParameterViewModels.ItemPropertyChanged -= LoggingParameterViewModels_ItemPropertyChanged;
        }
	}
}
