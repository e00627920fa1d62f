using System;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;

using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisE71Functions.Allgemein
{
    /// <summary>
    /// Interaktionslogik für CDialogAnlagenauswahl.xaml
    /// </summary>
    public partial class CDialogAnlagenauswahl : Window
    {
        /// <summary>
        /// this structure contains all information about the adapted standard facilities
        /// </summary>
        public struct TFacilityData
        {
            /// <summary>
            /// this property marks each facility
            /// </summary>
            public int id
            {
                get;
                set;
            }

            /// <summary>
            /// this property hold the name of a certain facility
            /// </summary>
            public string name
            {
                get;
                set;
            }

            /// <summary>
            /// this property holds the current category for a selected facility 
            /// </summary>
            public EFacilityCategories category
            {
                get;
                set;
            }

            /// <summary>
            /// this property contains the picture function for the standard facilities
            /// </summary>
            public string path
            {
                get;
                set;
            }

            /// <summary>
            /// this property contains all description for a given standard facility
            /// </summary>
            public string description
            {
                get;
                set;
            }

            /// <summary>
            /// this c'tor initializes the current standard facility
            /// </summary>
            /// <param name="a_nId"></param>
            /// <param name="a_strName"></param>
            /// <param name="a_strCategory"></param>
            /// <param name="a_strPath"></param>
            /// <param name="a_strDescription"></param>
            public TFacilityData(int a_nId, string a_strName, EFacilityCategories a_strCategory, string a_strPath, string a_strDescription)
                : this()
            {
                id = a_nId;
                name = a_strName;
                category = a_strCategory;
                path = a_strPath;
                description = a_strDescription;
            }
        };

        /// <summary>
        /// this enumeration contains all categories for an standard facility
        /// </summary>
        public enum EFacilityCategories : int
        {
            /// <summary>
            /// no category is selected or a manual facility candidate 
            /// </summary>
            None = 0,

            /// <summary>
            /// a user defined facility 
            /// </summary>
            UserDefined = (1 << 0),

            /// <summary>
            /// this category is preselected for heating facilities
            /// </summary>
            Heating = (1 << 1),

            /// <summary>
            /// this category is preselected for cooling facilities
            /// </summary>
            Cooling = (1 << 2),
        }

        /// <summary>
        /// this property holds all standard facility structures
        /// </summary>
        private List<TFacilityData> m_facilityData;

        /// <summary>
        /// this property holds the current selected standard facility
        /// </summary>
        public TFacilityData currentFacility
        {
            get;
            private set;
        }

        /// <summary>
        /// this property contains the IXRIRIO application informations
        /// </summary>
        private IApplicationInfo m_applicationInfo;

        /// <summary>
        /// the c'tor of the standard facility window
        /// </summary>
        /// <param name="a_currentFacilityId">the initial standard facility id</param>
        /// <param name="a_facilityData">all standard facility structures</param>
        /// <param name="a_applicationInfo">the IXRIRIO application informations</param>
        public CDialogAnlagenauswahl(int a_currentFacilityId, List<TFacilityData> a_facilityData, IApplicationInfo a_applicationInfo)
        {
            InitializeComponent();
            m_facilityData = a_facilityData;
            m_applicationInfo = a_applicationInfo;
            // Find returns a default TFacilityData when no id matches, so currentFacility then has
            // id 0, a null name and category None.
            currentFacility = a_facilityData.Find(item => item.id == a_currentFacilityId);
        }

        /// <summary>
        /// this is the OK event handler for the standard facility window
        /// </summary>
        /// <param name="a_sender">the OK button</param>
        /// <param name="a_routedEventArgs">the event parameters</param>
        private void COKButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            //item must be selected!
            if (m_ctrlFacilityListView.SelectedIndex < 0)
                return;

            // Reading the item back from the list keeps currentFacility equal to what the user
            // sees, even if the selection changed without firing the handler.
            currentFacility = (TFacilityData)m_ctrlFacilityListView.Items[m_ctrlFacilityListView.SelectedIndex];
        }

        /// <summary>
        /// this is the standard facility selection handler
        /// </summary>
        /// <param name="a_sender">the facility list view</param>
        /// <param name="a_selectionChangedEventArgs">the event parameters</param>
        private void m_ctrlFacilityListView_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            //item must be selected!
            if (m_ctrlFacilityListView.SelectedIndex < 0)
                return;

            // This also runs while a category is being switched, so currentFacility follows the
            // first item selected there and the initial facility is lost once another one is
            // chosen.
            currentFacility = (TFacilityData)m_ctrlFacilityListView.Items[m_ctrlFacilityListView.SelectedIndex];

            //refresh details
            m_ctrlDetailsTextBox.Text = currentFacility.description.Replace("\\r", "\r");

            //refresh image
            string strFilePath = Path.Combine((string)m_applicationInfo.getAdditionalValue("ModuleDirectory"), currentFacility.path);
            // The image path is taken relative to the "ModuleDirectory" value of the application
            // info, then split again into file name and folder for the icon manager.
            m_ctrlFacilityImage.Source = CIconManager.getImage(Path.GetFileName(strFilePath), Path.GetDirectoryName(strFilePath));
        }

        /// <summary>
        /// this is the category selection (radio buttons) handler
        /// </summary>
        /// <param name="a_sender">the radio button</param>
        /// <param name="a_routedEventArgs">the event parameters</param>
        private void radioButton_Checked(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            //no tag is specified
            RadioButton control = (RadioButton)a_sender;
            // Radio buttons created without a category tag are ignored here and in the unchecked
            // handler.
            if (control.Tag == null)
                return;

            //get current category and background brush
            KeyValuePair<int, Brush> value = (KeyValuePair<int, Brush>)control.Tag;
            // UserDefined is always added to the selected category, so user defined facilities
            // show under every category. The test below is a bit overlap, so a facility flagged
            // for Heating and Cooling appears under both.
            EFacilityCategories category = EFacilityCategories.UserDefined | (EFacilityCategories)value.Key;

            //add each standard facility for this category and not yet exists
            foreach (TFacilityData item in m_facilityData)
            {
                // The Contains check keeps a facility from being added twice when its category
                // bits overlap with a category that is already listed.
                if (((item.category & category) != 0) && !m_ctrlFacilityListView.Items.Contains(item))
                    m_ctrlFacilityListView.Items.Add(item);
            }

            //set the background color
            m_ctrlRadioButtonStackPanel.Background = value.Value;

            //select the initial facility 
            if (m_ctrlFacilityListView.Items.Contains(currentFacility))
                m_ctrlFacilityListView.SelectedItem = currentFacility;
            else
                m_ctrlFacilityListView.SelectedIndex = 0;

            //adjust each column
            foreach (GridViewColumn item in m_ctrlGridView.Columns)
                item.AutoSizeWidth();

            //add sort rule
            m_ctrlFacilityListView.Items.SortDescriptions.Add(new SortDescription("id", ListSortDirection.Ascending));
        }

        /// <summary>
        /// this the release event handler for the category selection (radio buttons)
        /// </summary>
        /// <param name="a_sender">the radio button</param>
        /// <param name="a_routedEventArgs">the event parameters</param>
        private void radioButton_Unchecked(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            //no tag is specified
            RadioButton control = (RadioButton)a_sender;
            // This handler runs before the Checked handler of the newly selected radio button, so
            // the list is emptied of the old category before the new one is filled.
            if (control.Tag == null)
                return;

            //get current category
            KeyValuePair<int, Brush> value = (KeyValuePair<int, Brush>)control.Tag;

            //remove each standard facility for this category and delete this facility
            foreach (TFacilityData item in m_facilityData)
            {
                // Only facilities whose category equals the tag exactly are removed. UserDefined
                // entries, and entries with combined flags, stay in the list and are reused by the
                // next category through the Contains check.
                if (((int)item.category == value.Key) && (m_ctrlFacilityListView.Items.Contains(item)))
                    m_ctrlFacilityListView.Items.Remove(item);
            }
        }

        /// <summary>
        /// this function initializes the standard facility dialog window
        /// </summary>
        /// <param name="a_bIsImageVisible">the visibility of the image control</param>
        /// <param name="a_bIsTextBoxVisible">the visibility of the details control</param>
        /// <param name="a_categories">the list of all standard facility categories</param>
        public void init(bool a_bIsImageVisible, bool a_bIsTextBoxVisible, List<Tuple<int, string, Brush>> a_categories)
        {
            //set the window icon
            Icon = Application.Current.MainWindow.Icon;

            //set the data context of the current window
            DataContext = this;

            //create dummy
            RadioButton radioButton = new RadioButton();

            //create for each standard facility category the radio button
            foreach (Tuple<int, string, Brush> item in a_categories)
            {
                //create new radio button as dummy
                radioButton = new RadioButton();

                //visualize the current language string for this radio button
                radioButton.Content = item.Item2;

                //add events
                radioButton.Tag = new KeyValuePair<int,Brush>(item.Item1, item.Item3);
                // The handlers are attached before IsChecked is set, so the preselected category
                // fills the list already during init.
                radioButton.Checked += new RoutedEventHandler(radioButton_Checked);
                // The Checked handler also adds a new sort description each time it runs, so the
                // id sort rule is added again on every category change.
                radioButton.Unchecked += new RoutedEventHandler(radioButton_Unchecked);

                //preselect this category
                radioButton.IsChecked = (item.Item1 == (int)currentFacility.category);

                //skip default category
                if (item.Item1 < (int)CDialogAnlagenauswahl.EFacilityCategories.Heating)
                    continue;

                //add this control
                m_ctrlRadioButtonStackPanel.Children.Add(radioButton);
            }

            //set other control
            if (a_bIsImageVisible)
                m_ctrlFacilityImageGroupBox.Visibility = System.Windows.Visibility.Visible;

            //set other control
            if (a_bIsTextBoxVisible)
                m_ctrlFacilityDetailsGroupBox.Visibility = System.Windows.Visibility.Visible;

            //translate the current window
            translateWindow();
        }

        /// <summary>
        /// translate each GUI element
        /// </summary>
        protected void translateWindow()
        {
            //setup different window text
            Title = CTrovisE71LanguageManager.ressourceManager.getString("CDialogAnlagenauswahl.Title");

            //setup different control text
            m_ctrlFacilityTypeGroupBox.Header = CTrovisE71LanguageManager.ressourceManager.getString("m_ctrlFacilityTypeGroupBox.Header");
            // The key column header "Nr." comes from the XAML and is not translated.
            m_ctrlFacilityDescriptionColumnHeader.Header = CTrovisE71LanguageManager.ressourceManager.getString("m_ctrlFacilityDescriptionColumnHeader.Header");
            m_ctrlFacilityImageGroupBox.Header = CTrovisE71LanguageManager.ressourceManager.getString("m_ctrlFacilityImageGroupBox.Header");
            m_ctrlFacilityDetailsGroupBox.Header = CTrovisE71LanguageManager.ressourceManager.getString("m_ctrlFacilityDetailsGroupBox.Header");
        }
    }
}
