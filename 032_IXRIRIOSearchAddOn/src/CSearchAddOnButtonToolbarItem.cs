/*
 * Builds an image-only WPF button and exposes it as a toolbar item in the same named toolbar as
 * the search text box. The button has no click logic of its own: the text item attaches its Click
 * handler and sets IsEnabled. setDatabase subscribes to language changes and translates the button
 * once straight away. Each language change also raises PropertyChanged for toolBarTitle so the
 * host can refresh the localized title.
 */
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;
using System.ComponentModel;
using System;
using IXRIRIO.CoreObjects;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using System.Windows.Media;

namespace IXRIRIO.SearchAddOn
{
    public class CSearchAddOnButtonToolbarItem : IAddOnToolBarItem, INotifyPropertyChanged
    {
        CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("SearchAddOnLanguages.xml");

        private FrameworkElement m_frameworkElement;

        private IBaseDatabase m_database;

        public CSearchAddOnButtonToolbarItem()
        {
            Button newButton = new Button();
            newButton.Name = "m_ctrlSearchButton";
            // The image below is looked up by key, so this dictionary must be assigned before
            // FindResource is called.
            newButton.Resources = new ResourceDictionary { Source = new Uri("pack://application:,,,/SearchAddOn;Component/images/Search.xaml") };

            // newkBAKeyButton is only a second reference to the same button, so setting its
            // Content sets the button's content.
            Button newkBAKeyButton = newButton;
            Image key = new Image();
            key.Source = newButton.FindResource("searchImage") as ImageSource;
            key.Height = 18;
            key.Width = 18;
            key.VerticalAlignment = VerticalAlignment.Center;

            newkBAKeyButton.Content = key;

            m_frameworkElement = newButton;
        }

        #region IAddOnToolBarItem Members

        public string toolBarName
        {
            get { return "m_ctrlSearchToolBar"; }
        }

        public string toolBarTitle
        {
            get { return m_rm.getString("strToolBarTitle"); }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        public int order
        {
            // One higher than the text box item's order of 100.
            get { return 101; }
        }

        public object toolBarItem
        {
            get { return m_frameworkElement; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);
            // Called once directly so the button is translated for the language already active,
            // not only on later changes.
            m_database_languageChangedEvent(null, EventArgs.Empty);
        }

        private void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            m_rm.setLanguage(m_database.language);
            m_rm.translateControl(m_frameworkElement);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("toolBarTitle"));
            }
        }
    }
}
