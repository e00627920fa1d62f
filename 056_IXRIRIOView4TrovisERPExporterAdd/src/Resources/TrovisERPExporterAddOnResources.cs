/*
 * Holds resources shared across the add-on. One is a language manager built from the add-on's
 * language XML file. The other is the export icon, loaded on first access from a XAML resource
 * dictionary in the add-on assembly.
 */
using System;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Resources
{
    internal static class TrovisERPExporterAddOnResources
    {
        internal static CWPFLanguageResourceManager LanguageManager { get; } = new CWPFLanguageResourceManager($"TrovisERPExporterAddOnLanguages.xml");

        private static ResourceDictionary m_exportDataIconResourceDictionary;

        internal static ImageSource ExportDataIcon
        {
            get
            {
                // The dictionary is created on the first read and kept in the static field. Later
                // reads reuse it and only look up the "Export_Data_Icon" key.
                m_exportDataIconResourceDictionary ??= new ResourceDictionary()
                {
                    Source = new Uri("pack://application:,,,/TrovisERPExporterAddOn;component/Views/Resources/ResourceDictionaries/Images/Export_Data_Icon.xaml", UriKind.RelativeOrAbsolute)
                };

                return (ImageSource)m_exportDataIconResourceDictionary["Export_Data_Icon"];
            }
        }
    }
}
