using System;
using System.Reflection;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Marks an assembly as beta version, or as nightly build. The static methods tell whether the
    /// running program holds such assemblies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class BetaVersionAttribute : Attribute
    {
        private bool m_bNightlyBuild;
        private static bool s_bHooked;
        private static EventHandler s_betaAssemblyLoadedEvent;
        private static readonly object s_lock = new object();

        public BetaVersionAttribute()
        {
        }

        public BetaVersionAttribute(bool a_bNightlyBuild)
        {
            m_bNightlyBuild = a_bNightlyBuild;
        }

        public bool isNightlyBuild
        {
            get { return m_bNightlyBuild; }
        }

        /// <summary>
        /// Raised when an assembly marked as beta is loaded into the application domain.
        /// </summary>
        public static event EventHandler betaAssemblyLoadedEvent
        {
            add
            {
                lock (s_lock)
                {
                    if (!s_bHooked)
                    {
                        AppDomain.CurrentDomain.AssemblyLoad += onAssemblyLoad;
                        s_bHooked = true;
                    }
                    s_betaAssemblyLoadedEvent += value;
                }
            }
            remove
            {
                lock (s_lock)
                {
                    s_betaAssemblyLoadedEvent -= value;
                }
            }
        }

        private static void onAssemblyLoad(object a_sender, AssemblyLoadEventArgs a_args)
        {
            EventHandler handler = s_betaAssemblyLoadedEvent;
            if (handler != null && isAssemblyBeta(a_args.LoadedAssembly))
            {
                handler(null, EventArgs.Empty);
            }
        }

        private static BetaVersionAttribute getAttribute(Assembly a_assembly)
        {
            if (a_assembly == null)
            {
                return null;
            }
            try
            {
                return (BetaVersionAttribute)Attribute.GetCustomAttribute(a_assembly, typeof(BetaVersionAttribute), false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True when the assembly carries the beta attribute (nightly builds included).
        /// </summary>
        public static bool isAssemblyBeta(Assembly a_assembly)
        {
            return getAttribute(a_assembly) != null;
        }

        /// <summary>
        /// True when any assembly loaded into the application domain is a beta version.
        /// </summary>
        public static bool isBetaAppDomain()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (isAssemblyBeta(assembly))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the program (the entry assembly) is a nightly build.
        /// </summary>
        public static bool isNightlyBuildAppDomain()
        {
            BetaVersionAttribute attribute = getAttribute(Assembly.GetEntryAssembly());
            return attribute != null && attribute.isNightlyBuild;
        }
    }
}
