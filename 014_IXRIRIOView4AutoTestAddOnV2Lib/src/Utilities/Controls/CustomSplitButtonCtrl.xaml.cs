/*
 * User control that combines a main button with a toggle button that opens a popup list. It
 * exposes the button's command, image and click as properties and events. The popup list's
 * selection changes and double-clicks are re-raised as the control's own events. The toggle button
 * is shown only while the list has items.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities.Controls
{
    /// <summary>
    /// Interaction logic for CustomSplitButtonCtrl.xaml
    /// </summary>
    public partial class CustomSplitButtonCtrl : UserControl, INotifyPropertyChanged
    {
        public delegate void ListViewItemDoubleClickEventHandler(object item, MouseButtonEventArgs e);

        /// <summary>
        /// Dependency property so MainButtonCommand can be set through data binding. It defaults to
        /// null.
        /// </summary>
        public static readonly DependencyProperty MainButtonCommandProperty = DependencyProperty.Register("MainButtonCommand",
            typeof(ICommand), typeof(CustomSplitButtonCtrl),
            new UIPropertyMetadata(null));

        public event PropertyChangedEventHandler? PropertyChanged;
        public event RoutedEventHandler? MainButtonClick;
        public event SelectionChangedEventHandler? PopupListViewSelectionChanged;
        public event ListViewItemDoubleClickEventHandler? PopupListViewDoubleClick;

        public ICommand MainButtonCommand
        {
            get => (ICommand)GetValue(MainButtonCommandProperty);
            set => SetValue(MainButtonCommandProperty, value);
        }

        /// <summary>
        /// Returns null when the main button's content is something other than an Image.
        /// </summary>
        public Image? MainButtonImage
        {
            get => m_ctrlButton.Content as Image;
            set => m_ctrlButton.Content = value;
        }

        /// <summary>
        /// The getter returns a new list copied from the list view, without null entries. Changing
        /// it does not change the control.
        /// </summary>
        public List<object> PopupListViewItems
        {
            get
            {
                List<object> items = new List<object>();

                foreach (var item in m_strPopup_ListView.Items)
                {
                    if (item != null)
                    {
                        items.Add(item);
                    }
                }

                return items;
            }
            set
            {
                // The setter replaces all existing items.
                m_strPopup_ListView.Items.Clear();
                foreach (var item in value)
                {
                    m_strPopup_ListView.Items.Add(item);
                }

                // Hidden keeps the toggle button's layout space when the list is empty, so the
                // main button does not move.
                m_ctrlPopupToggleButton.Visibility = m_strPopup_ListView.Items.Count > 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public CustomSplitButtonCtrl()
        {
            InitializeComponent();
        }

        private void m_ctrlButton_Click(object sender, RoutedEventArgs e)
        {
            MainButtonClick?.Invoke(this, e);
        }

        /// <summary>
        /// Double-clicks are ignored when nothing is selected. Otherwise the popup is closed first,
        /// then the event is raised with the selected item as the sender.
        /// </summary>
        private void m_strPopup_ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (m_strPopup_ListView.SelectedItem != null)
            {
                m_ctrlPopup.IsOpen = false;
                PopupListViewDoubleClick?.Invoke(m_strPopup_ListView.SelectedItem, e);
            }
        }

        private void m_strPopup_ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Forwarded with this control as the sender, not the list view.
            PopupListViewSelectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
