/*
 * Code-behind of a dialog that offers a list of header choices bound through DataContext, keeps at
 * most one of them selected and enables the write button only for a usable selection. Callers fill
 * the list through choiceList. Each added entry gets a PropertyChanged handler and each removed
 * entry loses it, and any property change re-runs the selection rule and the button check.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using System.ComponentModel;
using System.Collections.Specialized;

namespace IXRIRIO.MemopenAddOn {
    /// <summary>
    /// Interaction logic for CWriteHeaderDlg.xaml
    /// </summary>
    public partial class CWriteHeaderDlg : System.Windows.Window {
        private CWPFLanguageResourceManager m_rm;
        private ObservableCollection<CHeaderChoiceEntry> m_choiceList = new ObservableCollection<CHeaderChoiceEntry>();

        public CWriteHeaderDlg( CWPFLanguageResourceManager a_rm ) {
            InitializeComponent();
            m_rm = a_rm;
            // Requires Application.Current.MainWindow to be set when the dialog is created.
            Icon = Application.Current.MainWindow.Icon;
            DataContext = m_choiceList;
            m_choiceList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_choiceList_CollectionChanged);
            m_rm.translateControl(this);
            updateWriteEnable();
        }

        /// <summary>
        /// Looks only at the first entry that is both selected and visible. A plain entry enables
        /// writing, and a logging entry enables it only when its selectedIndex is 0 or more. With
        /// no such entry, as with the empty list in the constructor, the button stays disabled.
        /// </summary>
        void updateWriteEnable() {
            bool bIsWriteable = false;
            foreach( CHeaderChoiceEntry entry in m_choiceList ) {
                if( entry.isSelected && entry.isVisible ) {
                    if( entry is CLoggingHeaderChoiceEntry ) {
                        bIsWriteable = ((CLoggingHeaderChoiceEntry)entry).selectedIndex>=0;
                        break;
                    } else {
                        bIsWriteable = true;
                        break;
                    }
                }
            }
            m_ctrlWriteButton.IsEnabled = bIsWriteable;
        }

        /// <summary>
        /// Adding entries alone does not re-run updateWriteEnable; only a later property change of
        /// an entry does.
        /// </summary>
        void m_choiceList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if( e.OldItems != null ) {
                foreach( CHeaderChoiceEntry entry in e.OldItems ) {
                    entry.PropertyChanged -= entry_PropertyChanged;
                }
            }
            if( e.NewItems != null ) {
                foreach( CHeaderChoiceEntry entry in e.NewItems ) {
                    entry.PropertyChanged += entry_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// The ListBox never keeps a selection of its own; the choice is held by the entries'
        /// isSelected.
        /// </summary>
        private void ListBoxItem_Selected(object sender, RoutedEventArgs e) {
            ((ListBoxItem)sender).IsSelected = false;
        }

        private void entry_PropertyChanged( object sender, PropertyChangedEventArgs e ) {
            CHeaderChoiceEntry changedEntry = (CHeaderChoiceEntry)sender;
            if( e.PropertyName == "isSelected" && changedEntry.isSelected ) {
                // no matter what entry, only one can be selected
                foreach( CHeaderChoiceEntry entry in m_choiceList ) {
                    if( changedEntry != entry ) {
                        entry.isSelected = false;
                    }
                }
            }
            updateWriteEnable();
        }

        public System.Collections.Generic.IList<CHeaderChoiceEntry> choiceList {
            get {
                return m_choiceList;
            }
        }
    }
}
