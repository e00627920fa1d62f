/*
 * Describes the members each table class has to provide (names, cached column and row lookups,
 * loading errors, cloning) and adds default members for making a new instance of the same type and
 * checking emptiness.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

public interface ITurboDataSetTable : ICloneable
{
    string TableName { get; init; }

    string InstanceTableName { get; set; }

    Dictionary<int, int> CachedTableNameRowIndex { get; set; }

    List<RLoadingError> LoadingErrors { get; init; }

    string LoadingError { get; set; }

    List<ColumnInfo> CachedColumnInfos { get; set; }

    public ITurboDataSetTable CreateNewInstance() => (ITurboDataSetTable)Activator.CreateInstance(this.GetType());

    /// <summary>
    /// Compares against a freshly created instance of the same runtime type through Equals, so the
    /// result depends on how that type overrides Equals.
    /// </summary>
    public bool IsEmpty() => this.CreateNewInstance().Equals(this);

    public void AfterInitialize()
    {
    }

    public record ColumnInfo(System.Reflection.PropertyInfo PropertyInfo, CTurboDataSetColumn ColumnAttribute);
}
