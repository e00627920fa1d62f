using System.Reflection;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Reaches other add-ons of the program by name, without a reference to their assemblies.
/// </summary>
public static class AddOnHelper
{
    /// <summary>
    /// The add-on of that type (full name) that the program has loaded; its control manager is
    /// the member a_ManagerMember of the database or else the database's "ApplicationRemoteControl".
    /// Null when the database is null or no such add-on is loaded.
    /// </summary>
    public static ITV4AddOn GetInstanceAddOn(CTV4BaseDatabase a_Database, string a_TypeName, string a_ManagerMember)
    {
        if (a_Database == null)
            return null;
        var manager = (GetValueProperty(a_Database, a_ManagerMember) ?? a_Database.getAdditionalValue("ApplicationRemoteControl")) as CTV4ApplicationControlManager;
        return manager?.addOns.FirstOrDefault(a => a.GetType().FullName == a_TypeName);
    }

    /// <summary>
    /// The value of the public property (or field) of that name of the object; null when it has none.
    /// </summary>
    public static object GetValueProperty(object a_Object, string a_Name)
    {
        if (a_Object == null)
            return null;
        Type type = a_Object.GetType();
        PropertyInfo property = type.GetProperty(a_Name, BindingFlags.Public | BindingFlags.Instance);
        if (property != null)
            return property.GetValue(a_Object);
        return type.GetField(a_Name, BindingFlags.Public | BindingFlags.Instance)?.GetValue(a_Object);
    }
}
