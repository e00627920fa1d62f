using System.Collections;
using System.Globalization;
using System.Reflection;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Fills an options object from the program's command line. Each option is a property marked with
/// <see cref="CommandLineArgumentAttribute"/> and is given as "/Name value": a bool option alone
/// means true, a list option takes every value up to the next switch, and an older form
/// "/LegacyArgText:value" adds the text after the colon.
/// </summary>
public static class CCommandLineArgumentParser
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CommandLineArgumentAttribute : Attribute
    {
        public CommandLineArgumentAttribute(string a_Name)
        {
            Name = a_Name;
        }

        /// <summary>
        /// The switch without its leading "/".
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Informs only: a missing option takes its default.
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Value of an option that a new options object gets when the option is not given.
        /// </summary>
        public object Default { get; set; }

        /// <summary>
        /// Name of the older "/name:value" form of the option.
        /// </summary>
        public string LegacyArgText { get; set; }
    }

    /// <summary>
    /// Parses a_Args (the program's own arguments when null) into a_Options, or into a new object
    /// whose options that are not given take their defaults.
    /// </summary>
    public static T ParseArguments<T>(string[] a_Args, T a_Options) where T : new()
    {
        string[] args = a_Args ?? Environment.GetCommandLineArgs().Skip(1).ToArray();
        bool isNew = a_Options == null;
        T options = isNew ? new T() : a_Options;
        var given = new HashSet<PropertyInfo>();

        for (int i = 0; i < args.Length; i++)
        {
            if (!tryGetSwitch(args[i], out string name, out string legacyValue))
            {
                continue;
            }
            var option = findOption(typeof(T), name, legacyValue != null);
            if (option == null)
            {
                continue;
            }
            PropertyInfo property = option.Value.Property;
            var values = new List<string>();
            if (legacyValue != null)
            {
                values.Add(legacyValue);
            }
            else
            {
                while (i + 1 < args.Length && !tryGetSwitch(args[i + 1], out _, out _))
                {
                    values.Add(args[++i]);
                    if (!isList(property.PropertyType))
                    {
                        break;
                    }
                }
            }

            if (isList(property.PropertyType))
            {
                // The older form adds to what the same option already collected.
                var list = given.Contains(property) && property.GetValue(options) is IEnumerable<string> earlier ? earlier.ToList() : new List<string>();
                list.AddRange(values);
                property.SetValue(options, list);
            }
            else if (property.PropertyType == typeof(bool) && values.Count == 0)
            {
                property.SetValue(options, true);
            }
            else if (values.Count > 0)
            {
                property.SetValue(options, convert(values[0], property.PropertyType));
            }
            given.Add(property);
        }

        if (isNew)
        {
            foreach (var option in getOptions(typeof(T)).Where(o => !given.Contains(o.Property)))
            {
                if (option.Argument.Default != null)
                {
                    option.Property.SetValue(options, convert(option.Argument.Default, option.Property.PropertyType));
                }
            }
        }
        return options;
    }

    /// <summary>
    /// Whether a_Args names any option of T.
    /// </summary>
    public static bool ArgsArePresentFor<T>(string[] a_Args)
    {
        if (a_Args == null)
        {
            return false;
        }
        return a_Args.Any(arg => tryGetSwitch(arg, out string name, out string legacyValue) && findOption(typeof(T), name, legacyValue != null) != null);
    }

    private static IEnumerable<(PropertyInfo Property, CommandLineArgumentAttribute Argument)> getOptions(Type a_Type)
    {
        foreach (var property in a_Type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            var argument = property.GetCustomAttribute<CommandLineArgumentAttribute>(true);
            if (argument != null && property.CanWrite)
            {
                yield return (property, argument);
            }
        }
    }

    private static (PropertyInfo Property, CommandLineArgumentAttribute Argument)? findOption(Type a_Type, string a_Name, bool a_IsLegacyForm)
    {
        foreach (var option in getOptions(a_Type))
        {
            string name = a_IsLegacyForm ? option.Argument.LegacyArgText : option.Argument.Name;
            if (name != null && string.Equals(name, a_Name, StringComparison.OrdinalIgnoreCase))
            {
                return option;
            }
        }
        return null;
    }

    /// <summary>
    /// "/Name" gives the name; "/name:value" gives the name and the value of the older form.
    /// </summary>
    private static bool tryGetSwitch(string a_Arg, out string a_Name, out string a_LegacyValue)
    {
        a_Name = null;
        a_LegacyValue = null;
        if (string.IsNullOrEmpty(a_Arg) || a_Arg.Length < 2 || (a_Arg[0] != '/' && a_Arg[0] != '-'))
        {
            return false;
        }
        string text = a_Arg.Substring(1);
        int colon = text.IndexOf(':');
        if (colon > 0)
        {
            a_Name = text.Substring(0, colon);
            a_LegacyValue = text.Substring(colon + 1);
        }
        else
        {
            a_Name = text;
        }
        return true;
    }

    private static bool isList(Type a_Type)
    {
        return a_Type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(a_Type);
    }

    private static object convert(object a_Value, Type a_Type)
    {
        if (a_Value == null || a_Type.IsInstanceOfType(a_Value))
        {
            return a_Value;
        }
        if (isList(a_Type))
        {
            return new List<string> { Convert.ToString(a_Value, CultureInfo.InvariantCulture) };
        }
        Type type = Nullable.GetUnderlyingType(a_Type) ?? a_Type;
        if (type.IsEnum)
        {
            return Enum.Parse(type, Convert.ToString(a_Value, CultureInfo.InvariantCulture), true);
        }
        return Convert.ChangeType(a_Value, type, CultureInfo.InvariantCulture);
    }
}
