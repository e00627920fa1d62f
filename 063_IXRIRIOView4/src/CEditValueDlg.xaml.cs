using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreDatabaseLogic;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für CEditValueDlg.xaml
    /// </summary>
    public partial class CEditValueDlg : Window
    {
        private CValueParameter m_parameter = null;
        private IBaseTreeNode m_treeNode = null;

        /// <summary>
        /// Creates a new <see cref="CEditValueDlg"/>.
        /// </summary>
        /// <param name="a_parameter">The parameter for which the value is changed.</param>
        /// <param name="a_treeNode">The tree node associated to the parameter.</param>
        /// <exception cref="InvalidOperationException">The parameter and the node are not consistent.</exception>
        public CEditValueDlg(CValueParameter a_parameter, IBaseTreeNode a_treeNode)
        {
            InitializeComponent();
            CGUIResourceManager.resourceManager.translateControl(this);
            m_parameter = a_parameter;
            m_treeNode = a_treeNode;
            // The fields are assigned before this check, but a mismatch throws out of the
            // constructor, so that dialog is never shown.
            if (a_treeNode.treeItemParameter != a_parameter) throw new InvalidOperationException();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_ctrlNameTextBox.Text = m_parameter.name;

            string sRange = m_parameter.getProcessedRangeString();
            string sValue = m_parameter.getProcessed();

            double fValue = 0;
            
            // If parsing fails, fValue is expected to stay 0, and the slider then starts at 0 or
            // at the clamped bound.
            CMathHelper.tryParseDouble(sValue, out fValue);

            if (!string.IsNullOrEmpty(sRange))
            {
                //we have to adjust the "hard" ranges of the parameter to the testrange given by the user!
                string sMin = (string)m_parameter.getProcessedFromRaw(m_parameter.minValue.ToString("r"));
                string sMax = (string)m_parameter.getProcessedFromRaw(m_parameter.maxValue.ToString("r"));
                // These defaults matter only if tryParseDouble leaves the out value untouched on
                // failure.
                double fMin = double.MinValue;
                double fMax = double.MaxValue;
                CMathHelper.tryParseDouble(sMin, out fMin);
                CMathHelper.tryParseDouble(sMax, out fMax);
                // The current value is clamped to the parameter's processed limits before those
                // limits are widened below. So the starting value always lies inside the real
                // range.
                if (fValue > fMax) fValue = fMax;
                if (fValue < fMin) fValue = fMin;

                // Limits beyond ±7.202560228569485e+28 are widened to the full double range for
                // the slider. The clamp above still used the real limit.
                if (fMin < -7.202560228569485e+28)
                {
                    //we have to adjust this typical user setting of smallest possible value to the smallest value possible in double!
                    //because otherwise the slider is not working properly!
                    fMin = double.MinValue;
                }
                if (fMax > 7.202560228569485e+28)
                {
                    //we have to adjust this typical user setting of biggest possible value to the biggest value possible in double!
                    //because otherwise the slider is not working properly!
                    fMax = double.MaxValue;
                }
                m_ctrlValueNumericSlider.Minimum = fMin;
                m_ctrlValueNumericSlider.Maximum = fMax;
                // "\x202F" is a narrow no-break space, so the range and its unit never wrap apart.
                m_ctrlRangeTextBox.Text = m_parameter.getProcessedRangeString() + "\x202F" + m_parameter.unit;
            }
            else
            {
                m_ctrlRangeTextBox.Text = CGUIResourceManager.resourceManager.getString("strUnlimitedRange");
                //we have to limit it to the double size!
                m_ctrlValueNumericSlider.Minimum = double.MinValue;
                m_ctrlValueNumericSlider.Maximum = double.MaxValue;
            }
            m_ctrlUnitTextBlock.Text = m_parameter.unit;
            //set decimal digits!
            m_ctrlValueNumericSlider.decimalPlaces = m_parameter.getDecimalPlaces();
            // The slider's step only guides input. setProcessed rounds to stepWidth again on OK.
            m_ctrlValueNumericSlider.minStepSize = m_parameter.stepWidth;
            
            m_ctrlValueNumericSlider.Value = fValue;
            m_ctrlValueNumericSlider.selectAll();

        }

        private void COKButton_Click(object sender, RoutedEventArgs e)
        {
            setProcessed(m_ctrlValueNumericSlider.Value);
        }


        /// <summary>
        /// Rounds to the nearest multiple of stepWidth, with halves rounded away from zero. For
        /// example, with stepWidth 0.5, 1.3 becomes 2.6+0.5=3.1, then floor gives 3, times 0.5
        /// gives 1.5. The value -1.3 becomes -3.1, ceiling gives -3, giving -1.5.
        /// </summary>
        private void setProcessed(double a_fValue)
        {
            double stepDouble = 0.5 * Math.Sign(a_fValue);
            a_fValue = a_fValue / m_parameter.stepWidth + stepDouble;
            if (a_fValue >= 0)
            {
                a_fValue = Math.Floor(a_fValue);
            }
            else
            {
                a_fValue = Math.Ceiling(a_fValue);
            }

            a_fValue *= m_parameter.stepWidth;

            // Invariant culture keeps "." as the decimal separator whatever the UI culture is.
            m_parameter.setProcessed(a_fValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        
    }
}
