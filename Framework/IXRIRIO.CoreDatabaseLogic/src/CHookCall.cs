using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A hook named by the module database: a public static method of a device module (or a public
    /// instance method, called on one instance of its class that is kept for later calls),
    /// written as <c>Assembly:Namespace.Class.method(arg;arg;...)</c>.
    /// The method takes <c>(IList&lt;ITreeItem&gt;, IApplicationInfo)</c> or
    /// <c>(IList&lt;ITreeItem&gt;, IApplicationInfo, IList&lt;IDelayedOperation&gt;)</c>.
    /// An argument <c>#N</c> is the parameter with the id N, <c>@N</c> the directory with the id N
    /// (see CDirectoryTableItem), <c>$</c> is the parameter the hook belongs to, the name of an
    /// argument list of the module (table "_ArgumentLists") stands for that list's arguments in its
    /// place, anything else is a constant text. An empty argument list hands over the
    /// parameter the hook belongs to.
    /// </summary>
    public class CHookCall
    {
        private static readonly Dictionary<string, Assembly> s_loadedAssemblies = new Dictionary<string, Assembly>();
        private static readonly Dictionary<Type, object> s_hookInstances = new Dictionary<Type, object>();

        private readonly string m_strAssemblyName;
        private readonly string m_strClassName;
        private readonly string m_strMethodName;
        private readonly string m_strArguments;
        private MethodInfo m_method;

        public CHookCall(string a_strHook)
        {
            definition = a_strHook.Trim();
            int nColon = definition.IndexOf(':');
            int nBracket = definition.IndexOf('(');
            if (nColon <= 0 || (nBracket >= 0 && nBracket < nColon))
            {
                throw new FormatException("Hook without assembly: " + definition);
            }
            m_strAssemblyName = definition.Substring(0, nColon).Trim();
            string strCall = nBracket < 0 ? definition.Substring(nColon + 1) : definition.Substring(nColon + 1, nBracket - nColon - 1);
            string strArguments = nBracket < 0 ? "" : definition.Substring(nBracket + 1);
            m_strArguments = strArguments.EndsWith(")", StringComparison.Ordinal) ? strArguments.Substring(0, strArguments.Length - 1) : strArguments;
            int nDot = strCall.LastIndexOf('.');
            if (nDot <= 0)
            {
                throw new FormatException("Hook without class: " + definition);
            }
            m_strClassName = strCall.Substring(0, nDot).Trim();
            m_strMethodName = strCall.Substring(nDot + 1).Trim();
        }

        public string definition { get; }

        /// <summary>
        /// The items the hook gets: the leading items (the value of a convert hook) followed by
        /// the arguments of the definition.
        /// </summary>
        public IList<ITreeItem> buildArguments(CBaseDatabase a_database, ITreeItem a_owner, params ITreeItem[] a_leadingItems)
        {
            List<ITreeItem> list = new List<ITreeItem>(a_leadingItems);
            if (m_strArguments.Trim().Length == 0)
            {
                if (a_leadingItems.Length == 0 && a_owner != null)
                {
                    list.Add(a_owner);
                }
                return list;
            }
            list.AddRange(parseArguments(a_database, m_strArguments, a_owner));
            return list;
        }

        /// <summary>
        /// The items that an argument list ("arg;arg;...", as in a hook definition) names.
        /// </summary>
        public static List<ITreeItem> parseArguments(CBaseDatabase a_database, string a_strArguments, ITreeItem a_owner)
        {
            List<ITreeItem> list = new List<ITreeItem>();
            foreach (string strArgument in expandArguments(a_database, a_strArguments))
            {
                string strTrimmed = strArgument.Trim();
                if (strTrimmed == "$")
                {
                    list.Add(a_owner);
                }
                else if (strTrimmed.Length > 1 && strTrimmed[0] == '#' && int.TryParse(strTrimmed.Substring(1), out int nId))
                {
                    list.Add(a_database.getParameter(nId));
                }
                else if (strTrimmed.Length > 1 && strTrimmed[0] == '@' && int.TryParse(strTrimmed.Substring(1), out int nDirectoryId)
                    && a_database.directoryTable.directories.TryGetValue(nDirectoryId, out IBaseDirectory directory))
                {
                    list.Add(new CDirectoryTableItem((CBaseDirectory)directory));
                }
                else
                {
                    list.Add(new CConstantTreeItem(strArgument));
                }
            }
            return list;
        }

        /// <summary>
        /// The parameters that the arguments of the definition name with #N.
        /// </summary>
        public IEnumerable<CBaseParameter> getParameterArguments(CBaseDatabase a_database)
        {
            foreach (string strArgument in expandArguments(a_database, m_strArguments))
            {
                string strTrimmed = strArgument.Trim();
                if (strTrimmed.Length > 1 && strTrimmed[0] == '#' && int.TryParse(strTrimmed.Substring(1), out int nId) && a_database.getParameter(nId) != null)
                {
                    yield return a_database.getParameter(nId);
                }
            }
        }

        /// <summary>
        /// The arguments of an argument list, with the arguments of each argument list that one names in its place.
        /// </summary>
        private static IEnumerable<string> expandArguments(CBaseDatabase a_database, string a_strArguments)
        {
            foreach (string strArgument in a_strArguments.Split(';'))
            {
                string strList = a_database.currentMainTable?.getArgumentList(strArgument.Trim());
                foreach (string strItem in strList == null ? new[] { strArgument } : strList.Split(';'))
                {
                    yield return strItem;
                }
            }
        }

        /// <summary>
        /// Calls the hook with the items and the application info; returns what the hook returns.
        /// </summary>
        public object invoke(IList<ITreeItem> a_items, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations, string a_strModuleDirectory)
        {
            MethodInfo method = resolve(a_strModuleDirectory);
            object[] args = method.GetParameters().Length == 3
                ? new object[] { a_items, a_applicationInfo, a_delayedOperations ?? new List<IDelayedOperation>() }
                : new object[] { a_items, a_applicationInfo };
            try
            {
                return method.Invoke(method.IsStatic ? null : getInstance(method.DeclaringType), args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw new CHookException(definition, ex.InnerException);
            }
        }

        private MethodInfo resolve(string a_strModuleDirectory)
        {
            if (m_method != null)
            {
                return m_method;
            }
            Assembly assembly;
            try
            {
                assembly = loadAssembly(m_strAssemblyName, a_strModuleDirectory);
            }
            catch (Exception ex) when (ex is IOException || ex is BadImageFormatException)
            {
                throw new CHookException(definition, ex);
            }
            Type type = assembly.GetType(m_strClassName)
                ?? assembly.GetTypes().FirstOrDefault(t => t.FullName.EndsWith("." + m_strClassName, StringComparison.Ordinal) || t.Name == m_strClassName);
            if (type == null)
            {
                throw new CHookException(definition, new TypeLoadException("Class " + m_strClassName + " not found in " + assembly.FullName));
            }
            // a static method of that name comes before an instance method
            m_method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .Where(m => m.Name == m_strMethodName && (m.GetParameters().Length == 2 || m.GetParameters().Length == 3))
                .OrderBy(m => m.IsStatic ? 0 : 1).FirstOrDefault();
            if (m_method == null)
            {
                throw new CHookException(definition, new MissingMethodException(type.FullName, m_strMethodName));
            }
            return m_method;
        }

        /// <summary>
        /// The instance of the class that its instance hooks run on, created on first use.
        /// </summary>
        private static object getInstance(Type a_type)
        {
            lock (s_hookInstances)
            {
                if (!s_hookInstances.TryGetValue(a_type, out object instance))
                {
                    instance = Activator.CreateInstance(a_type);
                    s_hookInstances[a_type] = instance;
                }
                return instance;
            }
        }

        private static Assembly loadAssembly(string a_strName, string a_strModuleDirectory)
        {
            string strName = a_strName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? a_strName.Substring(0, a_strName.Length - 4) : a_strName;
            lock (s_loadedAssemblies)
            {
                if (s_loadedAssemblies.TryGetValue(strName, out Assembly cached))
                {
                    return cached;
                }
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == strName);
                if (assembly == null)
                {
                    foreach (string strDirectory in new[] { a_strModuleDirectory, AppContext.BaseDirectory })
                    {
                        if (!String.IsNullOrEmpty(strDirectory) && File.Exists(Path.Combine(strDirectory, strName + ".dll")))
                        {
                            assembly = Assembly.LoadFrom(Path.Combine(strDirectory, strName + ".dll"));
                            break;
                        }
                    }
                }
                if (assembly == null)
                {
                    assembly = Assembly.Load(new AssemblyName(strName));
                }
                s_loadedAssemblies[strName] = assembly;
                return assembly;
            }
        }
    }
}
