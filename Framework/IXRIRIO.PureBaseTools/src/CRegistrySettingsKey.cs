using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// A key of settings (named int and string values) of the current user or of the machine: a
    /// registry key on Windows; elsewhere, where there is no registry, a file of the same path
    /// below the user's application data folder ("IXRIRIO/Registry/CurrentUser" or
    /// ".../LocalMachine").
    /// </summary>
    public sealed class CRegistrySettingsKey : IDisposable
    {
        private readonly RegistryKey m_registryKey;
        private readonly string m_strFile;
        private readonly XElement m_values;

        private CRegistrySettingsKey(RegistryKey a_registryKey)
        {
            m_registryKey = a_registryKey;
        }

        private CRegistrySettingsKey(string a_strFile)
        {
            m_strFile = a_strFile;
            m_values = File.Exists(a_strFile) ? XElement.Load(a_strFile) : new XElement("Values");
        }

        /// <summary>
        /// The key of the current user, created when missing.
        /// </summary>
        public static CRegistrySettingsKey currentUser(string a_strPath)
        {
            return open(false, a_strPath, true);
        }

        /// <summary>
        /// The key of the machine; null when missing.
        /// </summary>
        public static CRegistrySettingsKey localMachine(string a_strPath)
        {
            return open(true, a_strPath, false);
        }

        public static CRegistrySettingsKey open(bool a_bLocalMachine, string a_strPath, bool a_bCreate)
        {
            if (OperatingSystem.IsWindows())
            {
                RegistryKey root = a_bLocalMachine ? Registry.LocalMachine : Registry.CurrentUser;
                RegistryKey key = a_bCreate ? root.CreateSubKey(a_strPath) : root.OpenSubKey(a_strPath);
                return key == null ? null : new CRegistrySettingsKey(key);
            }
            string strFile = Path.Combine(new[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IXRIRIO", "Registry", a_bLocalMachine ? "LocalMachine" : "CurrentUser" }
                .Concat(a_strPath.Split('\\', StringSplitOptions.RemoveEmptyEntries)).ToArray()) + ".xml";
            if (!a_bCreate && !File.Exists(strFile))
            {
                return null;
            }
            return new CRegistrySettingsKey(strFile);
        }

        /// <summary>
        /// The value (an int or a string); null when the key has none of that name.
        /// </summary>
        public object GetValue(string a_strName)
        {
            if (m_registryKey != null)
            {
                return m_registryKey.GetValue(a_strName);
            }
            XElement value = m_values.Elements("Value").FirstOrDefault(v => (string)v.Attribute("Name") == a_strName);
            if (value == null)
            {
                return null;
            }
            return (string)value.Attribute("Type") == "Int32" ? int.Parse(value.Value, CultureInfo.InvariantCulture) : value.Value;
        }

        /// <summary>
        /// Stores an int or a string; null throws, as the registry does.
        /// </summary>
        public void SetValue(string a_strName, object a_value)
        {
            if (a_value == null)
            {
                throw new ArgumentNullException(nameof(a_value));
            }
            if (m_registryKey != null)
            {
                m_registryKey.SetValue(a_strName, a_value);
                return;
            }
            m_values.Elements("Value").Where(v => (string)v.Attribute("Name") == a_strName).Remove();
            m_values.Add(new XElement("Value", new XAttribute("Name", a_strName), new XAttribute("Type", a_value is int ? "Int32" : "String"), Convert.ToString(a_value, CultureInfo.InvariantCulture)));
            Directory.CreateDirectory(Path.GetDirectoryName(m_strFile));
            m_values.Save(m_strFile);
        }

        public void Close()
        {
            m_registryKey?.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
