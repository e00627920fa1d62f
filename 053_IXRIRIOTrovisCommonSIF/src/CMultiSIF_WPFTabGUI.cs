/*
 * Shows each child SIF GUI on its own tab, headed by the component's short name, and marks a tab
 * with a trailing asterisk while its data core is modified. After building the tabs it subscribes
 * to the data core's property-change and update events, and each of these rebuilds all headers.
 * Dispose removes those subscriptions before the base class disposes the children.
 */
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TrovisCommonSIF;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces ;
using System.ComponentModel;

namespace IXRIRIO.TrovisCommonSIF
{
    public class CMultiSIF_WPFTabGUI : CMultiSIF_WPFGUI
    {
        private TabControl m_tabControl;

        private void dataCore_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the modified flag affects the headers; all other property changes are ignored.
            if (e.PropertyName == "isModified")
            {
                updateTabHeaders();
            }
        }

        private void dataCore_UpdateFromSIFExecuted(object sender, EventArgs e)
        {
            updateTabHeaders();
        }

        private void dataCore_UpdateToSIFExecuted(object sender, EventArgs e)
        {            
            updateTabHeaders();
        }

        protected override FrameworkElement createGuiObject()
        {
            m_tabControl = new TabControl();
            foreach (CMultiSIFComponentsInfo childSif in dataCore.sifComponentsInformation)
            {
                IfSIF4GUI childGui = createGuiChild(childSif);

                var itemCollection = m_tabControl.Items;
                var tabItem = new TabItem { Header = childSif.sifShortName, Content = childGui.guiObject };
                itemCollection.Add(tabItem);
            }

            dataCore.PropertyChanged += dataCore_PropertyChanged;
            dataCore.UpdateFromSIFExecuted += dataCore_UpdateFromSIFExecuted;
            dataCore.UpdateToSIFExecuted += dataCore_UpdateToSIFExecuted;

            return m_tabControl;
        }

        public override void Dispose()
        {
            dataCore.PropertyChanged -= dataCore_PropertyChanged;
            dataCore.UpdateFromSIFExecuted -= dataCore_UpdateFromSIFExecuted;
            dataCore.UpdateToSIFExecuted -= dataCore_UpdateToSIFExecuted;

            base.Dispose();
        }

        private void updateTabHeaders()
        {
            invokeObject.invoke(new Action(() => {
                // Tab i, child i and component description i are paired by index. This holds
                // because createGuiObject added one tab per description in the same order. A
                // modified component named Config gets the header Config*.
                for (int i = 0; i < sifGuiChildren.Count; i++)
                {
                    CMultiSIFComponentsInfo childSif = dataCore.sifComponentsInformation.ElementAt(i);
                    TabItem tabItem = (TabItem)m_tabControl.Items[i];
                    // The header is reset to the plain name first, so an asterisk is never
                    // appended twice.
                    tabItem.Header = childSif.sifShortName;
                    if (childSif.sifDataCore.isModified)
                    {
                        tabItem.Header = tabItem.Header?.ToString() + "*";
                    }
                }
            }));
        }
    }
}
