using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Dialog
{
    /// <summary>
    /// Picks a colour by its red, green and blue parts; the alpha part of the colour it is given
    /// is kept.
    /// </summary>
    public partial class CColorPickerControl : UserControl
    {
        private Color m_selectedColor = Colors.Black;
        private bool m_bUpdatingSliders;

        public CColorPickerControl()
        {
            InitializeComponent();
            showColor();
        }

        public Color SelectedColor
        {
            get { return m_selectedColor; }
            set
            {
                m_selectedColor = value;
                showColor();
            }
        }

        private void showColor()
        {
            m_bUpdatingSliders = true;
            m_ctrlRed.Value = m_selectedColor.R;
            m_ctrlGreen.Value = m_selectedColor.G;
            m_ctrlBlue.Value = m_selectedColor.B;
            m_bUpdatingSliders = false;
            m_ctrlPreview.Color = m_selectedColor;
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The controls are created one after the other, so a change may come before all exist.
            if (m_bUpdatingSliders || m_ctrlRed == null || m_ctrlGreen == null || m_ctrlBlue == null || m_ctrlPreview == null)
            {
                return;
            }
            m_selectedColor = Color.FromArgb(m_selectedColor.A, (byte)m_ctrlRed.Value, (byte)m_ctrlGreen.Value, (byte)m_ctrlBlue.Value);
            m_ctrlPreview.Color = m_selectedColor;
        }
    }
}
