using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.AddonConfig
{
    public partial class CAddonConfig
    {
        private static CAddonConfig s_Config;

        private List<CModuleHardware> m_ModuleHardware = new List<CModuleHardware>();

        /// <summary>
        /// The add-on's configuration AutoTestAddOnV2Config.xml from the program folder (or its
        /// AddOnConfigurations folder), read on first use; without the file it holds no module.
        /// </summary>
        public static CAddonConfig Config
        {
            get
            {
                if (s_Config == null)
                {
                    CAddonConfig config = new CAddonConfig();
                    string strFolder = Path.GetDirectoryName(Environment.ProcessPath ?? "") ?? "";
                    string strFile = new[] { "AutoTestAddOnV2Config.xml", Path.Combine("AddOnConfigurations", "AutoTestAddOnV2Config.xml") }
                        .Select(f => Path.Combine(strFolder, f)).FirstOrDefault(File.Exists);
                    if (strFile != null)
                    {
                        CTurboDataSet ds = new CTurboDataSet();
                        ds.readXml(strFile);
                        config.m_ModuleHardware = CTurboDataSetHelper.LoadAsList<CModuleHardware>(ds, "ModuleHardware");
                    }
                    s_Config = config;
                }
                return s_Config;
            }
        }

        /// <summary>
        /// The display settings of the database's module, or null when the configuration names none.
        /// </summary>
        public CModuleHardware GetConfigForCurrentModule(IBaseDatabase a_Database)
        {
            return m_ModuleHardware.FirstOrDefault(m => string.Equals(m.ModuleName, a_Database.moduleName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
