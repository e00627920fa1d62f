using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// A shipped 5573 module (Controller family) loaded as the program loads it, with its module
    /// directory and operating mode, for the tests of the 5573 parts.
    /// </summary>
    public abstract class C5573ModuleTests
    {
        protected readonly string m_strModuleDirectory;

        protected readonly CTV4BaseDatabase m_database;

        protected readonly COperatingMode m_operatingMode;

        protected C5573ModuleTests(string a_strModule)
        {
            // Modules are read from the shipped "Modules\Controller" folder next to the test
            // binaries.
            m_strModuleDirectory = Path.Combine(AppContext.BaseDirectory, "Modules", "Controller", a_strModule);
            m_database = new CTV4BaseDatabase("Controller\\" + a_strModule);
            m_database.language = "eng";
            m_database.loadDatabase(Path.Combine(m_strModuleDirectory, a_strModule + ".xml"));
            // Hooks that read module files take the directory from this additional value.
            m_database.setAdditionalValue("ModuleDirectory", m_database.moduleDirectory);
            // The operating mode is built on the loaded database and is handed to the hooks as the
            // program hands it.
            m_operatingMode = new COperatingMode(m_database);
            m_database.setAdditionalValue("OperatingMode", m_operatingMode);
        }

        protected CBaseParameter p(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        protected List<ITreeItem> tree()
        {
            // Every parameter of the current table, as tree items, for the tests that walk the
            // tree.
            return m_database.currentParameterTable.parameters.Values.Cast<ITreeItem>().ToList();
        }
    }
}
