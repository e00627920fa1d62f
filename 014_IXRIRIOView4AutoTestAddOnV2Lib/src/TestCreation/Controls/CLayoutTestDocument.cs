using System;
using AvalonDock.Layout;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// A document of the add-on window that shows one page of the selected test (properties,
    /// start, configuration and watch parameters); its title is the page's translated title.
    /// </summary>
    public class CLayoutTestDocument : LayoutDocument
    {
        private IPageControls m_page;

        /// <summary>
        /// Creates the page of the given type and joins it to the window's events.
        /// </summary>
        public void InitializeDoc(string a_strTitleRaw, IEventsAutoTestAddOnV2 a_inst, Type a_ctrl)
        {
            m_page = (IPageControls)Activator.CreateInstance(a_ctrl);
            m_page.Initialize(a_strTitleRaw, a_inst);
            Content = m_page;
            UpdateLanguage();
        }

        /// <summary>
        /// Shows the data of a test on the page.
        /// </summary>
        public bool DataDoc(IBaseDatabase a_database, object a_data)
        {
            return m_page != null && m_page.ApplyData(a_database, a_data);
        }

        /// <summary>
        /// Detaches the page from the window's events before the document is removed.
        /// </summary>
        public void DeleteDoc(IEventsAutoTestAddOnV2 a_inst)
        {
            m_page?.CleanUp(a_inst);
        }

        public void UpdateLanguage()
        {
            if (m_page != null)
            {
                Title = m_page.TitlePage;
            }
        }
    }
}
