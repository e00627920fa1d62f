using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities.Controls
{
    /// <summary>
    /// A tool bar button with an arrow that opens a list of further choices (new test kinds, the
    /// recently opened files). A click on the button raises MainButtonClick, a double click on a
    /// choice closes the list and raises PopupListViewDoubleClick with the choice.
    /// </summary>
    public class CustomSplitButtonCtrlV2 : UserControl
    {
        public delegate void ListViewItemDoubleClickEventHandler(object item, MouseButtonEventArgs e);

        private readonly Button m_ctrlButton = new Button();
        private readonly ToggleButton m_ctrlPopupToggleButton = new ToggleButton { Width = 16 };
        private readonly Popup m_ctrlPopup = new Popup { Placement = PlacementMode.Bottom, StaysOpen = false };
        private readonly ListView m_ctrlPopupListView = new ListView();

        public event MouseButtonEventHandler MainButtonClick;
        public event ListViewItemDoubleClickEventHandler PopupListViewDoubleClick;

        public CustomSplitButtonCtrlV2()
        {
            m_ctrlPopupToggleButton.Content = new System.Windows.Shapes.Path { Data = Geometry.Parse("M 0 0 L 4 4 L 8 0 Z"), Fill = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            m_ctrlPopup.PlacementTarget = m_ctrlButton;
            m_ctrlPopup.Child = new Border { Background = Brushes.White, Child = m_ctrlPopupListView };
            m_ctrlPopupToggleButton.Checked += (sender, e) => m_ctrlPopup.IsOpen = true;
            m_ctrlPopup.Closed += (sender, e) => m_ctrlPopupToggleButton.IsChecked = false;
            m_ctrlButton.PreviewMouseLeftButtonUp += (sender, e) => MainButtonClick?.Invoke(this, e);
            m_ctrlPopupListView.MouseDoubleClick += (sender, e) =>
            {
                if (m_ctrlPopupListView.SelectedItem != null)
                {
                    m_ctrlPopup.IsOpen = false;
                    PopupListViewDoubleClick?.Invoke(m_ctrlPopupListView.SelectedItem, e);
                }
            };
            DockPanel panel = new DockPanel { LastChildFill = false };
            panel.Children.Add(m_ctrlButton);
            panel.Children.Add(m_ctrlPopupToggleButton);
            panel.Children.Add(m_ctrlPopup);
            Content = panel;
        }

        /// <summary>
        /// The image on the button; null when the button shows something else.
        /// </summary>
        public Image MainButtonImage
        {
            get => m_ctrlButton.Content as Image;
            set => m_ctrlButton.Content = value;
        }

        /// <summary>
        /// The choices of the list; the arrow is hidden while there are none.
        /// </summary>
        public List<object> PopupListViewItems
        {
            get => m_ctrlPopupListView.Items.Cast<object>().Where(item => item != null).ToList();
            set
            {
                m_ctrlPopupListView.Items.Clear();
                foreach (object item in value)
                {
                    m_ctrlPopupListView.Items.Add(item);
                }
                m_ctrlPopupToggleButton.Visibility = m_ctrlPopupListView.Items.Count > 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }
}
