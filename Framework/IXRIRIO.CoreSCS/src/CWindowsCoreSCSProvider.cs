using System;
using System.IO;
using System.Reflection;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// Creates a communication module from its assembly qualified type name
    /// ("Namespace.Class, Assembly"); an assembly the program does not know is taken from the
    /// program folder.
    /// </summary>
    public class CWindowsCoreSCSProvider : ICoreSCSProvider
    {
        public ISCM createSCM(string a_strTypeName)
        {
            Type type = Type.GetType(a_strTypeName, false);
            if (type == null)
            {
                string[] parts = a_strTypeName.Split(',');
                if (parts.Length < 2)
                {
                    throw new ArgumentException("The communication module " + a_strTypeName + " names no assembly.");
                }
                Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, parts[1].Trim() + ".dll"));
                type = assembly.GetType(parts[0].Trim(), true);
            }
            return (ISCM)Activator.CreateInstance(type);
        }
    }
}
