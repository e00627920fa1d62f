/*
 * Keeps a tab control in step with the view model's collection of message box settings view
 * models. Each item gets a CMessageBoxSettings tab inserted just before the final tab, and the
 * collection's CollectionChanged event adds or drops tabs afterwards. Picking the add tab asks the
 * view model for new settings. Loaded builds the tabs and subscribes once, and Unloaded
 * unsubscribes and clears them so the next Loaded starts fresh.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaktionslogik für CMessageBoxEdit.xaml
    /// </summary>
    public partial class CMessageBoxEdit : UserControl
    {
        public CMessageBoxEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by Loaded and cleared by Unloaded, so a repeated Loaded does not duplicate tabs or
        /// handler subscriptions.
        /// </summary>
        private bool isLoaded = false;

        private void addMessageBoxSettingsTab(CMessageBoxSettingsViewModel a_MessageBoxSettingsViewModel)
        {
            var addedTab = new CMessageBoxSettings();
            addedTab.DataContext = a_MessageBoxSettingsViewModel;
            // Inserting at Count - 1 keeps the final tab last; with [A, B, +] the index is 2,
            // giving [A, B, C, +] with C selected.
            var tabInsertIndex = m_ctrlTabs.Items.Count - 1;
            m_ctrlTabs.Items.Insert(tabInsertIndex, addedTab);
            m_ctrlTabs.SelectedIndex = tabInsertIndex;
        }

        private void MessageBoxSettingsViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace removes the old item's tab here, and the new item's tab is then appended
            // before the final tab, not put at the old position.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                if (e.OldItems != null)
                {
                    foreach (CMessageBoxSettingsViewModel item in e.OldItems)
                    {
                        foreach (CMessageBoxSettings editorTab in m_ctrlTabs.Items)
                        {
                            var dataContext = editorTab.DataContext as CMessageBoxSettingsViewModel;
                            if (dataContext != null && dataContext == item)
                            {
                                // Moves selection to the first tab before the removal, the same
                                // order Unloaded uses.
                                if (m_ctrlTabs.Items.Count > 1)
                                {
                                    m_ctrlTabs.SelectedIndex = 0;
                                }
                                m_ctrlTabs.Items.Remove(editorTab);
                                // Stops after the first matching tab, so each old item removes at
                                // most one tab.
                                break;
                            }
                        }
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (CMessageBoxSettingsViewModel item in e.NewItems)
                {
                    addMessageBoxSettingsTab(item);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                return;
            }

            var viewModel = this.DataContext as CMessageBoxEditViewModel;
            if (viewModel == null)
            {
                return;
            }

            foreach (CMessageBoxSettingsViewModel messageBoxSettingsViewModel in viewModel.MessageBoxSettingsViewModels)
            {
                addMessageBoxSettingsTab(messageBoxSettingsViewModel);
            }

            viewModel.MessageBoxSettingsViewModels.CollectionChanged += this.MessageBoxSettingsViewModels_CollectionChanged;

            isLoaded = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as CMessageBoxEditViewModel;
            if (viewModel != null)
            {
                viewModel.MessageBoxSettingsViewModels.CollectionChanged -= this.MessageBoxSettingsViewModels_CollectionChanged;
            }

            // Drops the settings tabs so Loaded can build them again. Removing from the back while
            // the first tab is selected means "+" is only selected once it is the sole tab left.
            m_ctrlTabs.SelectedIndex = 0;
            while (m_ctrlTabs.Items.Count > 1)
            {
                // With [A, B, +], this removes B and then A, leaving only the final tab.
                m_ctrlTabs.Items.RemoveAt(m_ctrlTabs.Items.Count - 2);
            }

            isLoaded = false;
        }

        private void m_ctrlTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Source check ignores SelectionChanged events bubbling up from selectors inside a
            // tab. The count check means that when the add tab is the only tab, selecting it
            // creates nothing.
            if (e.Source is TabControl && (sender as TabControl)?.Items.Count > 1 && m_ctrlAddNewTab.IsSelected)
            {
                var viewModel = this.DataContext as CMessageBoxEditViewModel;
                if (viewModel == null)
                {
                    return;
                }

                viewModel.AddNewMessageSettings(new TestData.CMessageBoxModelData());
            }
        }
    }
}
