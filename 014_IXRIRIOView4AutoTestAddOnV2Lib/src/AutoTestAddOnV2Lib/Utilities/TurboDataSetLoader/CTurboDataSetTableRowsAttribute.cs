/*
 * A derived row attribute whose constructor takes only a table name and always passes Required as
 * true.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

[AttributeUsage(AttributeTargets.Property)]
public class CTurboDataSetTableRowsAttribute : CTurboDataSetTableRowAttribute
{
    public CTurboDataSetTableRowsAttribute(string a_TableName) : base(a_TableName, true)
    {
    }
}
