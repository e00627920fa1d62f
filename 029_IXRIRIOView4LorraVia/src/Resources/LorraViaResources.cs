using System;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.LorraVia.Resources
{
    /// <summary>
    /// The texts (LorraViaLanguages.xml in the program folder) and the icon of the add-on.
    /// </summary>
    internal static class LorraViaResources
    {
        private static ResourceDictionary m_exportDataIconResourceDictionary;

        internal static CWPFLanguageResourceManager LanguageManager { get; } = new CWPFLanguageResourceManager("LorraViaLanguages.xml");

        internal static ImageSource ExportDataIcon
        {
            get
            {
                // The dictionary is loaded from the LorraVia assembly on first use only; later
                // calls reuse it.
                m_exportDataIconResourceDictionary ??= new ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/LorraVia;component/Views/Resources/Export_Data_Icon.xaml", UriKind.RelativeOrAbsolute)
                };
                // The key must match the one in the XAML; the indexer returns null for a missing
                // key, so the icon is then null.
                return (ImageSource)m_exportDataIconResourceDictionary["Export_Data_Icon"];
            }
        }
    }
}
