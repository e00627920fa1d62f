/*
 * Extends the base histogram view with a bottom header row: an archive combo box, a slider that
 * picks a set within the chosen archive, and a text block with that set's name. Choosing an
 * archive sets the archive index on the data core, resets the slider, and sizes the slider to the
 * archive's set count. Every slider change pushes the set index to the data core and shows the
 * set's name. On a language change, the archive names are reloaded while the current archive and
 * set choices are kept.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TrovisCommonSIF;

namespace IXRIRIO.CalsaLor.Histogram
{
    public class CHistogramSIF_WPFGUI : CHistogramSIF_BaseWPFGUI
    {
        private Slider m_ctrlSelectionSlider;
        private ComboBox m_ctrlArchivCombobox;
        private DockPanel m_panel;
        private TextBlock m_ctrlArchivSetNameTextBlock;

        IHistogramArchivSIF_DataCore histogramArchivDataCore
        {
            get
            {
                // Assumes the data core assigned to this view implements
                // IHistogramArchivSIF_DataCore; otherwise the cast throws.
                return (IHistogramArchivSIF_DataCore)IGfDataCore;
            }
        }

        protected override FrameworkElement createGuiObject()
        {
            UIElement uiElement = base.createGuiObject();

            m_ctrlArchivCombobox = new ComboBox()
            {
                Margin = new Thickness(5),
            };
            for (int i = 0; i < histogramArchivDataCore.archivCount; i++)
            {
                m_ctrlArchivCombobox.Items.Add(histogramArchivDataCore.getArchivName(i));
            }

            m_ctrlSelectionSlider = new Slider()
            {
                Margin = new Thickness(5),
                Minimum = 0,
                Maximum = 11,
                TickFrequency = 1,
                LargeChange = 1,
                SmallChange = 1,
                MinWidth = 100,
                VerticalAlignment = VerticalAlignment.Center
            };

            m_ctrlSelectionSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_ctrlSelectionSlider_ValueChanged);

            m_ctrlArchivSetNameTextBlock = new TextBlock() { Margin = new Thickness(5), VerticalAlignment = VerticalAlignment.Center };
            // The handler is attached before SelectedIndex is set, so choosing archive 0 runs it
            // and sizes the slider. It also uses the text block, which is why that is created on
            // the line before.
            m_ctrlArchivCombobox.SelectionChanged += m_ctrlArchivCombobox_SelectionChanged;
            m_ctrlArchivCombobox.SelectedIndex = 0;

            StackPanel headerStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(7, 0, 0, 0)
            };
            DockPanel.SetDock(headerStack, Dock.Bottom);

            headerStack.Children.Add(m_ctrlArchivCombobox);
            headerStack.Children.Add(m_ctrlSelectionSlider);
            headerStack.Children.Add(m_ctrlArchivSetNameTextBlock);

            m_panel = new DockPanel();
            m_panel.Children.Add(headerStack);
            m_panel.Children.Add(uiElement);

            // Pushes the slider's current value to the data core and fills in the set name once
            // the layout is built.
            updateCurrentHistoramSet();

            return m_panel;
        }

        public override void onLanguageChanged()
        {
            base.onLanguageChanged();

            // sichern der Auswahl
            int nArchivIndex = m_ctrlArchivCombobox.SelectedIndex;
            int nArchivSetIndex = (int)m_ctrlSelectionSlider.Value;

            // Switches the shared language resource to the view's language before the archive
            // names are fetched again.
            CStaticLanguage.rm.setLanguage(IGfDataCore.language);

            // Eintragen der Namen für die neue Sprache
            for (int i = 0; i < histogramArchivDataCore.archivCount; i++)
            {
                // Replacing combo box items can clear the selection, which is why both indices are
                // saved above and restored below.
                m_ctrlArchivCombobox.Items[i] = histogramArchivDataCore.getArchivName(i);
            }
            // The archive is restored before the slider, because the selection handler resets the
            // slider to 0.
            m_ctrlArchivCombobox.SelectedIndex = nArchivIndex;
            m_ctrlSelectionSlider.Value = nArchivSetIndex;

        }

        private void m_ctrlArchivCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores a cleared selection, such as one left briefly while the items are replaced.
            if (m_ctrlArchivCombobox.SelectedIndex < 0)
            {
                return;
            }
            histogramArchivDataCore.setArchivIndex(m_ctrlArchivCombobox.SelectedIndex);
            // Resetting to 0 before changing Maximum keeps the value inside the new range.
            m_ctrlSelectionSlider.Value = 0;
            m_ctrlSelectionSlider.Maximum = histogramArchivDataCore.archivSetCount - 1;
            // With a single set (maximum 0), the slider and the set name are hidden, since there
            // is nothing to choose.
            if (m_ctrlSelectionSlider.Maximum == 0)
            {
                m_ctrlSelectionSlider.Visibility = Visibility.Collapsed;
                m_ctrlArchivSetNameTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_ctrlSelectionSlider.Visibility = Visibility.Visible;
                m_ctrlArchivSetNameTextBlock.Visibility = Visibility.Visible;
            }
            updateCurrentHistoramSet();


        }

        private void m_ctrlSelectionSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            updateCurrentHistoramSet();
        }

        void updateCurrentHistoramSet()
        {
            // The slider is fractional, so its value is cut down to a whole set index.
            histogramArchivDataCore.setArchivSetIndex((int)m_ctrlSelectionSlider.Value);
            m_ctrlArchivSetNameTextBlock.Text = histogramArchivDataCore.getArchivSetName((int)m_ctrlSelectionSlider.Value);
        }
    }
}
