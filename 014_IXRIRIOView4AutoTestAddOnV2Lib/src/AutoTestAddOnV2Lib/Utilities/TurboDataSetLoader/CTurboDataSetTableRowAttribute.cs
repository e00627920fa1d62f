/*
 * A property attribute that names a data set table and states whether that table is required;
 * Required defaults to true.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

[AttributeUsage(AttributeTargets.Property)]
public class CTurboDataSetTableRowAttribute : System.Attribute
{
    public virtual string TableName { get; init; }

    public virtual bool Required { get; init; }

    public CTurboDataSetTableRowAttribute(string a_TableName, bool a_Required = true)
    {
        TableName = a_TableName;
        Required = a_Required;
    }
}
