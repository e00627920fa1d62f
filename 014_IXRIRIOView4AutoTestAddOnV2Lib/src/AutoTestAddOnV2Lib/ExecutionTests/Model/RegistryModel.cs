/*
 * Lists the Windows registry lazily as a tree. A null parent yields the five root hives. A
 * RegistryKey parent yields its openable subkeys first, then one RegValue for each of its values.
 * HasChildren reports only keys as expandable, so values are leaves.
 */
using Microsoft.Win32;
using System.Collections;

// ReSharper disable all
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model
{
    internal class RegistryModel
    {
        public IEnumerable GetChildren(object parent)
        {
            // A parent that is neither null nor a RegistryKey, such as a RegValue, reaches neither
            // branch and yields nothing.
            var key = parent as RegistryKey;

            if (parent == null)
            {
                // Base (root)
                yield return Registry.ClassesRoot;
                yield return Registry.CurrentUser;
                yield return Registry.LocalMachine;
                yield return Registry.Users;
                yield return Registry.CurrentConfig;
            }
            else if (key != null)
            {
                // First we supply all the keys...
                foreach (string subKeyName in key.GetSubKeyNames())
                {
                    RegistryKey? subKey = null;
                    // If OpenSubKey throws, subKey stays null and that subkey is left out without
                    // an error.
                    try
                    {
                        subKey = key.OpenSubKey(subKeyName);
                    }
                    catch
                    {
                        // Access denied or the like, ignore for now
                    }

                    if (subKey != null)
                        yield return subKey;
                }

                // Then we supply all values
                foreach (string valueName in key.GetValueNames())
                {
                    // The data and kind are read from the key when the enumerator reaches this
                    // value.
                    yield return new  RegValue()
                    {
                        Name = valueName,
                        Data = key.GetValue(valueName),
                        Kind = key.GetValueKind(valueName)
                    };
                }
            }
        }

        public bool HasChildren(object parent)
        {
            return parent is RegistryKey;
        }
    }

    public struct RegValue
    {
        public string Name { get; set; }
        public object Data { get; set; }
        public RegistryValueKind Kind { get; set; }
    }
}
