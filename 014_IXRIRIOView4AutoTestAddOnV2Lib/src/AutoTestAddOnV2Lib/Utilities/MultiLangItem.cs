/*
 * Pairs a display text with a language resource key and refreshes that text through a
 * CWPFLanguageResourceManager. It works either on a list of key and item pairs or on a combo box
 * whose ItemsSource is such a list. Other elements are handed to the manager's translateControl.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities
{
    public class MultiLangItem
    {
        public string Value
        {
            get;
            set;
        }

        public string LangIdent
        {
            get;
            set;
        }

        /// <summary>
        /// Returns Value, so controls that show the item through ToString display the current text.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// Replaces Value with the resource string for every item whose LangIdent is set; items
        /// with a null or empty LangIdent keep their text. A null list does nothing.
        /// </summary>
        public static void Translate(IList<KeyValuePair<string, MultiLangItem>> a_list, CWPFLanguageResourceManager a_rm)
        {
            if (a_list != null)
            {
                foreach (var item in a_list)
                {
                    if (!String.IsNullOrEmpty(item.Value.LangIdent))
                        item.Value.Value = a_rm.getString(item.Value.LangIdent);
                }
            }
        }

        public static void Translate(FrameworkElement a_elem, CWPFLanguageResourceManager a_rm)
        {
            if (a_elem != null)
            {
                if (a_elem is ComboBox)
                {
                    // Queued on the application dispatcher, so the translation runs later and this
                    // method returns before the combo box changes.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (((ComboBox)a_elem).ItemsSource is IList<KeyValuePair<string, MultiLangItem>> list)
                        {
                            // The selection is cleared while the items are translated and
                            // refreshed, then the saved index is set again so the same position
                            // stays selected. A combo box with another kind of ItemsSource is left
                            // as it is.
                            int index = ((ComboBox)a_elem).SelectedIndex;
                            ((ComboBox)a_elem).SelectedIndex = -1;
                            Translate(list, a_rm);
                            ((ComboBox)a_elem).Items.Refresh();
                            ((ComboBox)a_elem).SelectedIndex = index;
                        }
                    }));
                }
                else
                    a_rm.translateControl(a_elem);
            }
        }
    }
}
