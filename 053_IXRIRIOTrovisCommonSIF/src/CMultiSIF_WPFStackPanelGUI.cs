/*
 * Lays out every child SIF GUI in a dock panel, one under another in component order. All children
 * except the last are docked to the top, so the last one fills whatever space remains.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TrovisCommonSIF;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonSIF
{
    public class CMultiSIF_WPFStackPanelGUI : CMultiSIF_WPFGUI
    {
        private DockPanel m_dockPanel;

        protected override FrameworkElement createGuiObject()
        {
            m_dockPanel = new DockPanel();

            foreach (CMultiSIFComponentsInfo childSif in dataCore.sifComponentsInformation)
            {
                IfSIF4GUI childGui = createGuiChild(childSif);
                m_dockPanel.Children.Add((UIElement)childGui.guiObject);
                // Compared by reference with the final entry; that one stays undocked so it takes
                // the remaining space.
                if (dataCore.sifComponentsInformation.Last() != childSif)
                {
                    DockPanel.SetDock((UIElement)childGui.guiObject, Dock.Top);
                }
            }

            return m_dockPanel;
        }
    }
}
