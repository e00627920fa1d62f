/*
 * A WPF user control that lets the user pick a ReportPortal project for the bound test. Clicking
 * the popup toggle checks the stored ReportPortal settings, asks the server for the current user's
 * assigned projects through CReportPortalService, and fills ProjectList, marking the entry whose
 * name equals SelectedProjectName. SelectedProjectName is seeded from the test header each time
 * the TestBase dependency property changes. Clicking a list entry writes the name back to that
 * header, calls TestBase.Changed, re-syncs the selection flags and closes the popup. Loading and
 * error state are exposed as change-notifying properties for the XAML bindings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Resources;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using System.Collections.ObjectModel;
using System.IO;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ReportPortal;
using Path = System.IO.Path;
using ReportPortal.Client.Abstractions.Responses;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CSelectReportPortalProjectControl.xaml
    /// </summary>
    public partial class CSelectReportPortalProjectControl : UserControl, INotifyPropertyChanged
    {
        #region public attributes

        /// <summary>
        /// Defaults to null, and TestChanged runs on every value change, so SelectedProjectName
        /// follows whichever test is assigned.
        /// </summary>
        public static readonly DependencyProperty TestBaseProperty =
            DependencyProperty.Register("TestBase", typeof(CTestBase), typeof(CSelectReportPortalProjectControl),
                new FrameworkPropertyMetadata(null, TestChanged));

        /// <summary>
        /// One row of the project list. Only IsSelected raises change notification, so the row's
        /// selected state can be updated in place; the other values are set once by the
        /// constructor.
        /// </summary>
        public class ProjectListViewEntry : NotificationObject
        {
            bool m_IsSelected;

            public bool IsSelected
            {
                get { return m_IsSelected; }
                set {
                    m_IsSelected = value;
                    OnPropertyChanged("IsSelected"); }
            }

            public string ProjectName { get; set; }

            public string Role { get; set; }

            public string Url { get; set; }

            public ProjectListViewEntry(bool a_IsSelected, string a_ProjectName, string a_Role, string a_Url)
            {
                IsSelected = a_IsSelected;
                ProjectName = a_ProjectName;
                Role = a_Role;
                Url = a_Url;
            }
        }

        public CTestBase TestBase
        {
            get => (CTestBase)GetValue(TestBaseProperty);
            set => SetValue(TestBaseProperty, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Starts as "" and is set to "" instead of null when no name is available, so the name
        /// comparisons while loading and clicking always compare strings.
        /// </summary>
        string m_SelectedProjectName = "";

        /// <summary>
        /// getAllProjects clears and refills this same instance instead of replacing it, so a bound
        /// list view sees the changes through the collection's own notifications.
        /// </summary>
        ObservableCollection<ProjectListViewEntry> m_ProjectList = new ObservableCollection<ProjectListViewEntry>() { };
        public string SelectedProjectName
        {
            get
            {
                return m_SelectedProjectName;
            }
            set
            {
                if (m_SelectedProjectName != value)
                {
                    m_SelectedProjectName = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs($"SelectedProjectName"));
                }
            }
        }


        /// <summary>
        /// True only while getAllProjects is fetching, from just before the service is built until
        /// the fetch has succeeded or failed.
        /// </summary>
        bool m_LoadingProjects = false;
        public bool LoadingProjects
        {
            get
            {
                return m_LoadingProjects;
            }
            set
            {
                if (m_LoadingProjects != value)
                {
                    m_LoadingProjects = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs($"LoadingProjects"));
                }
            }
        }

        /// <summary>
        /// Set together with ErrorText: cleared after a successful fetch, set to true when the
        /// fetch throws.
        /// </summary>
        bool m_HasErrorText = false;
        public bool HasErrorText
        {
            get
            {
                return m_HasErrorText;
            }
            set
            {
                if (m_HasErrorText != value)
                {
                    m_HasErrorText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs($"HasErrorText"));
                }
            }
        }

        /// <summary>
        /// Holds the exception message from the last failed fetch. If the server call throws before
        /// Clear, the previously loaded entries stay in ProjectList.
        /// </summary>
        string m_ErrorText = "";
        public string ErrorText
        {
            get
            {
                return m_ErrorText;
            }
            set
            {
                if (m_ErrorText != value)
                {
                    m_ErrorText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs($"ErrorText"));
                }
            }
        }

        /// <summary>
        /// Updated only when the popup toggle is clicked; the refresh button does not update it.
        /// </summary>
        bool m_HasReportPortalSettings;
        public bool HasReportPortalSettings
        {
            get
            {
                return m_HasReportPortalSettings;
            }
            set
            {
                if (m_HasReportPortalSettings != value)
                {
                    m_HasReportPortalSettings = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs($"HasReportPortalSettings"));
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, the setter notifies even when the same collection is
        /// assigned again.
        /// </summary>
        public ObservableCollection<ProjectListViewEntry> ProjectList
        {
            get
            {
                return m_ProjectList;
            }
            set
            {
                m_ProjectList = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProjectList"));
            }
        }
        #endregion


        #region Constructor
        /// <summary>
        ///     Constructor <c>CSelectReportPortalProjectControl</c>
        /// </summary>
        /// <remarks>
        ///     Description:<br></br>
        ///         Basic constructor
        /// </remarks>
        public CSelectReportPortalProjectControl()
        {
            InitializeComponent();			
        }

        #endregion

        /// <summary>
        /// Returns false when the URL, default project or API key is exactly ""; for example Url ""
        /// gives false. A null value passes this check.
        /// </summary>
        private bool hasReportPortalSettings()
        {
            Config conf = AppHelper.SETTINGS.DATA.Option;

            string url = conf.Url;
            string project = conf.DefaultProject;
            string apiKey = conf.ApiKey;

            if (url == "" || project == "" || apiKey == "")
                return false;

            return true;
        }

        /// <summary>
        /// Returns early with no change when settings are missing. Otherwise it builds a service
        /// from the settings and replaces ProjectList with the user's assigned projects, recording
        /// any exception in ErrorText.
        /// </summary>
        private async Task getAllProjects()
        {
            if (!hasReportPortalSettings())
                return;

            LoadingProjects = true;

            Config conf = AppHelper.SETTINGS.DATA.Option;

            string url = conf.Url;
            string project = conf.DefaultProject;
            string apiKey = conf.ApiKey;

            // This null check is still needed: hasReportPortalSettings compares only against "",
            // so a null value reaches this point. It resets the loading flag before returning.
            if (url == null || project == null || apiKey == null)
            {
                LoadingProjects = false;
                return;
            }

            CReportPortalService service = new CReportPortalService(url, project, apiKey);

            try
            {
                // The await resumes on the caller's context. For the click handlers that is the UI
                // thread, so the bound collection is changed there.
                UserResponse userInfo = await service.ClientService.User.GetAsync();

                ProjectList.Clear();
                ErrorText = "";
                HasErrorText = false;

                foreach (var p in userInfo.AssignedProjects)
                {
                    // Each assigned project key becomes one entry. For example, with
                    // SelectedProjectName "alpha" and projects alpha and beta, only alpha starts
                    // selected. The role text comes from ProjectRole.ToString().
                    ProjectList.Add(new ProjectListViewEntry(p.Key == SelectedProjectName, p.Key, p.Value.ProjectRole.ToString(), service.MakeProjectUrl(p.Key)));
                }

            }
            catch(Exception e)
            {
                ErrorText = e.Message;
                HasErrorText = true;
            }

            // Runs after both the success and the catch paths, so the loading indicator is reset
            // either way.
            LoadingProjects = false;
        }

        /// <summary>
        /// Static property-changed callback for TestBase. The null-conditional chain gives "" when
        /// TestBase is null or the header has no project name.
        /// </summary>
        private static void TestChanged(System.Windows.DependencyObject a_dependencyObject,
                                        System.Windows.DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
        {
            CSelectReportPortalProjectControl thisCtrl = (CSelectReportPortalProjectControl)a_dependencyObject;
            thisCtrl.SelectedProjectName = thisCtrl?.TestBase?.Header.ReportPortalProjectName ?? "";
        }

        private async void m_ctrlPopupToggleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //This is needed for the popup to not close when clicking the combobox
            if (m_ctrlPopupToggleButton.IsChecked == false)
                m_ctrlPopupToggleButton.IsChecked = true;
           
            // Set before loading, so the bindings reflect missing settings even when
            // getAllProjects returns early.
            HasReportPortalSettings = hasReportPortalSettings();
            await getAllProjects();
        }

        /// <summary>
        /// Reloads the list with the current settings but does not recompute
        /// HasReportPortalSettings.
        /// </summary>
        private async void m_ctrlRefresh_Click(object sender, RoutedEventArgs e)
        {
            await getAllProjects();
        }

        /// <summary>
        /// Handles the preview mouse-down on a list row. The row's DataContext is the clicked
        /// ProjectListViewEntry.
        /// </summary>
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var selectedItem = (sender as ListViewItem)?.DataContext as ProjectListViewEntry;

            // Does nothing when the row has no entry or no test is bound.
            if(selectedItem != null && TestBase != null)
            {
                TestBase.Header.ReportPortalProjectName = selectedItem?.ProjectName;
                TestBase.Changed(this, "ReportPortalProjectName");

                // Read back from the header, with null turned into "", so the selection flags
                // match what was stored.
                SelectedProjectName = TestBase.Header.ReportPortalProjectName ?? "";

                // Sets IsSelected on every entry, so only entries whose name equals the stored
                // name stay selected.
                foreach (ProjectListViewEntry item in ProjectList)
                {
                    if(item.ProjectName == SelectedProjectName)
                    {
                        item.IsSelected = true;
                        continue;                     
                    }

                    item.IsSelected = false;
                }

                //close popup
                m_ctrlPopupToggleButton.IsChecked = false;

            }
        }

        

        /// <summary>
        /// Opens the link's absolute URI through the shell, which uses the system's default
        /// handler. Setting Handled stops any further handling of the navigation.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = e.Uri.AbsoluteUri,
                UseShellExecute = true
            });

            e.Handled = true;
        }
    }

}
