/*
 * Extends the layout manager control with three wizard entry types: a wait animation, a choice and
 * a media player; every other entry type is passed to the base class. A choice becomes radio
 * buttons or a combo box. Each option is tagged with its entry id and the container with its
 * CChoiceTable, so the event handlers can write the picked id back to currentValue and raise
 * choiceChangedEvent. Media paths are resolved through the value resolver and, unless they are web
 * addresses, combined with the image directory. Visibility conditions can be forced to false
 * across the whole control.
 */
using System;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using System.Windows.Markup;
using System.Windows;
using IXRIRIO.TWizard.DataModel;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using System.IO;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;

namespace IXRIRIO.TWizard
{
    public class CTWizardUserPageControl : CBaseLayoutManagerControl
    {

        protected override FrameworkElement createFrameworkElement(CLayoutTableEntry a_entry, out bool a_bVolatile, out int a_nAddChildrenCount)
        {
            a_bVolatile = false;
            a_nAddChildrenCount = 0;

            // The entry value is cast to int and used as the animation's roundTime.
            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.WaitAnimation)
            {
                return new CWaitAnimation()
                {
                    roundTime =(int) a_entry.Value.entryValue
                };
            }

            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.Choice)
            {
                if (a_entry.Value.entryValue == null)
                {
                    throw new Exception("Missing Choice Table");
                }

                FrameworkElement choiceEntry;

                CChoiceTable choiceTable = (CChoiceTable)a_entry.Value.entryValue;
                // More than three rows gives a combo box, so 3 rows give radio buttons and 4 give
                // a combo box.
                if (choiceTable.table.rowCount > 3)
                {
                    choiceEntry = makeComboboxChoice(choiceTable, m_strImageDirectory);
                }
                else
                {
                    choiceEntry = makeRadioComboxChoice(choiceTable, m_strImageDirectory);
                }

                // Selecting the current option here raises the control's own Checked or
                // SelectionChanged handler, which writes the same value back and raises
                // choiceChangedEvent.
                updateChoice(choiceTable, choiceEntry);
                return choiceEntry;
            }

            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.MediaPlayer)
            {
                CMediaPlayer ctrlMediaPlayer = new CMediaPlayer();
                setValueForFrameworkElement(ctrlMediaPlayer, a_entry);
                
                // Volatility is decided by the resolver from the raw path text, not from the
                // resolved path.
                a_bVolatile = m_valueResolver.isVolatile(((CLString)a_entry.Value.entryValue).rawValue, null);

                return ctrlMediaPlayer;
            }           

            return base.createFrameworkElement(a_entry, out a_bVolatile, out a_nAddChildrenCount);
        }

        protected override void setValueForFrameworkElement(FrameworkElement a_frameworkElement, CLayoutTableEntry a_entry)
        {          
            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.MediaPlayer)
            {
                string strPath = m_valueResolver.parseText(((CLString)a_entry.Value.entryValue).rawValue, true, null);
                if (!strPath.ToLower().StartsWith("http://", StringComparison.Ordinal) && !strPath.ToLower().StartsWith("https://", StringComparison.Ordinal))
                {
                    // A relative name such as "intro.mp4" becomes the image directory joined with
                    // "intro.mp4". An already rooted path is returned unchanged by Path.Combine.
                    strPath = System.IO.Path.Combine(m_strImageDirectory, strPath);                    
                }

                ((CMediaPlayer)a_frameworkElement).openFile(strPath);
            }

            // The base handling runs for every entry type, media players included, after the file
            // has been opened.
            base.setValueForFrameworkElement(a_frameworkElement, a_entry);
        }

        private FrameworkElement makeRadioComboxChoice(CChoiceTable a_choiceTable, string a_strDirectory)
        {
            StackPanel stackpanel = new StackPanel();
            stackpanel.Tag = a_choiceTable;
            int nAddChildrenCount;

            foreach (var choiceEntry in a_choiceTable.layoutEntries)
            {
                FrameworkElement child = parseFrameworkElementEntry(choiceEntry, out nAddChildrenCount);
                // Each option must be exactly one element; an entry that would pull following
                // entries in as children is rejected.
                if (nAddChildrenCount > 0)
                {
                    throw new Exception("Panels without PanelTable or Decorator like Borders or scrollviewer are not allowed in a CHOICE.");
                }

                if (child == null)
                {                  
                    throw new ArgumentException(choiceEntry.layoutEntryType + " is not valid in a CHOICE");
                }
                
                // The entry id goes into Tag, and that id is the value written to currentValue
                // when this option is checked.
                var radioButton = new RadioButton()
                {
                    Margin = new Thickness(0, 0, 0, 10),
                    VerticalContentAlignment = VerticalAlignment.Center,                                        
                    Tag = choiceEntry.id,
                    Content = child
                };
                radioButton.Checked += ChoiceRadioButton_Checked;
                

                stackpanel.Children.Add(radioButton);
            }
            return stackpanel;
        }

        private void updateChoice(CChoiceTable a_choiceTable, FrameworkElement a_choiceElement)
        {
            if (a_choiceElement is StackPanel)
            {
                // Every child is cast to RadioButton, so this panel may hold nothing but the
                // option buttons. At most the button whose id equals currentValue ends up checked.
                foreach (RadioButton radioButton in ((StackPanel)a_choiceElement).Children)
                {
                    radioButton.IsChecked = ((int)radioButton.Tag == a_choiceTable.currentValue);
                }
            }

            if (a_choiceElement is ComboBox)
            {
                // The loop goes on after a match, so if two items share an id, the last one stays
                // selected.
                foreach (ComboBoxItem item in ((ComboBox)a_choiceElement).Items)
                {
                    if ((int)item.Tag == a_choiceTable.currentValue)
                    {
                        ((ComboBox)a_choiceElement).SelectedItem = item;
                    }
                }
            }
        }

        private void ChoiceRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            // The table is read from the parent StackPanel's Tag, which makeRadioComboxChoice set.
            CChoiceTable choiceTable = (((StackPanel)radioButton.Parent).Tag as CChoiceTable);            
            choiceTable.currentValue = (int)radioButton.Tag;
            onChoiceChanged();
        }

        
        private FrameworkElement makeComboboxChoice(CChoiceTable a_choiceTable, string a_strDirectory)
        {
            ComboBox combobox = new ComboBox();
            combobox.Tag = a_choiceTable;
            // Subscribed before the items are added, so the initial SelectedItem set in the loop
            // below already runs the handler during construction.
            combobox.SelectionChanged += combobox_SelectionChanged;

            int nAddChildrenCount;

            foreach (var choiceEntry in a_choiceTable.layoutEntries)
            {
                FrameworkElement child = parseFrameworkElementEntry(choiceEntry, out nAddChildrenCount);
                if (nAddChildrenCount > 0)
                {
                    throw new Exception("Panels without PanelTable or Decorator like Borders or scrollviewer are not allowed in a CHOICE.");
                }

                if (child == null)
                {
                    throw new ArgumentException(choiceEntry.layoutEntryType + " is not valid in a CHOICE");
                }
                
                var comboboxItem = new ComboBoxItem()
                {
                    Margin = new Thickness(0, 2, 0, 2),
                    Tag = choiceEntry.id,
                    Content = child
                };
                combobox.Items.Add(comboboxItem);

                if (choiceEntry.id == a_choiceTable.currentValue)
                {
                    combobox.SelectedItem = comboboxItem;
                }
            }

            return combobox;
        }

        void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = (ComboBox)sender;
            // The handler reads the new id from the selected item's Tag and stores it in the table
            // kept in the combo box's Tag.
            var selectedItem = (ComboBoxItem)combobox.SelectedItem;
            int nNewValue = (int)selectedItem.Tag;
            
            CChoiceTable choiceTable = (CChoiceTable)combobox.Tag;
            choiceTable.currentValue = nNewValue;
            onChoiceChanged();
        }

        public event EventHandler choiceChangedEvent;
        private void onChoiceChanged()
        {
            if (choiceChangedEvent != null)
            {
                choiceChangedEvent(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// When true, every visibility condition is set to false and the base evaluation is skipped
        /// entirely.
        /// </summary>
        public bool forceAllVisibletyConditionsToFalse { get; set; }
        protected override void updateVisiblityConditions()
        {
            if (forceAllVisibletyConditionsToFalse)
            {
                foreach (var condition in m_visibilityConditions)
                {
                    condition.setCurrentValue(false);
                }
                return;
            }
            base.updateVisiblityConditions();
        }
    }
}
