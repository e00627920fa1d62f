/*
 * Draws a toggle button with an ellipse as a lamp, whose fill shows the active colour while
 * checked and the inactive colour otherwise. Each route that changes the state or a colour builds
 * a new brush to repaint the lamp: the constructor, the user click handler, the isChecked setter
 * and the colour setters.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

//==========================================================================
namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CLEDToggleButton.xaml
    /// </summary>
    public partial class CLEDToggleButton
    {
        //==========================================================================
        protected Color m_ElipseStrokeColor = Colors.Black;
        /// <summary>
        /// A derived class changing these fields directly gets no repaint until the next state
        /// change or colour setter call.
        /// </summary>
        protected Color m_EllipseFillColorActive = Colors.Red;
        protected Color m_EllipseFillColorInactive = Colors.DarkRed;

        //==========================================================================
        public CLEDToggleButton()
        {
            // InitializeComponent must run first because it creates the named toggle button,
            // ellipse and text block used below, after the field defaults have already been
            // applied.
            InitializeComponent();

            // The button's current state is read through isChecked and written back, and the lamp
            // is then painted to match it.
            this.m_ctrlToggleButton.IsChecked = isChecked;
            m_ctrlEllipse.Stroke = new SolidColorBrush(this.m_ElipseStrokeColor);

            if (isChecked)
            {
                m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorActive);
            }
            else
            {
                m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorInactive);
            }
        }

        //==========================================================================
        private void m_ctrlToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // A user click changes IsChecked before this handler runs, so the fill follows the new
            // state, and an indeterminate state counts as unchecked.
            if (this.m_ctrlToggleButton.IsChecked.GetValueOrDefault())
            {
                this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorActive);
            }
            else
            {
                this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorInactive);
            }
        }

        //=========================================================================
        public bool isChecked
        {
            get
            {
                // The getter reads IsChecked.Value, so it expects the button to be checked or
                // unchecked, never indeterminate.
                if (true == this.m_ctrlToggleButton.IsChecked.Value)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Setting IsChecked from code raises no Click, so the setter repaints the lamp
                // itself.
                this.m_ctrlToggleButton.IsChecked = value;
                if (false == value)
                {
                    this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorInactive);
                }
                else
                {
                    this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorActive);
                }
            }
        }
        //==========================================================================
        public string text
        {
            get
            {
                return this.m_ctrlTextBlock.Text;
            }
            set
            {
                this.m_ctrlTextBlock.Text = value;
            }
        }

        //==========================================================================
        public Color ellipseStrokeColor
        {
            get
            {
                return this.m_ElipseStrokeColor;
            }
            set
            {
                // Unlike the fill colours, the stroke is repainted at once whatever the button's
                // state is.
                this.m_ElipseStrokeColor = value;
                this.m_ctrlEllipse.Stroke = new SolidColorBrush(this.m_ElipseStrokeColor);
            }
        }

        //==========================================================================
        public Color ellipseFillColorActive
        {
            get
            {
                return this.m_EllipseFillColorActive;
            }
            set
            {
                this.m_EllipseFillColorActive = value;
                // The lamp is repainted with the active colour only while the button is checked.
                if (this.m_ctrlToggleButton.IsChecked.GetValueOrDefault())
                {
                    this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorActive);
                }
            }
        }

        //==========================================================================
        public Color ellipseFillColorInactive
        {
            get
            {
                return this.m_EllipseFillColorInactive;
            }
            set
            {
                this.m_EllipseFillColorInactive = value;
                // Likewise the lamp takes the inactive colour here only while the button is
                // unchecked.
                if (!this.m_ctrlToggleButton.IsChecked.GetValueOrDefault())
                {
                    this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorInactive);
                }
            }
        }
    }
}
