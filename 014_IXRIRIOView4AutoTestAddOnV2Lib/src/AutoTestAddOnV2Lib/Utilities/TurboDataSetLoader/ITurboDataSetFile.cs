/*
 * Holds a loaded and a saved CTurboDataSet, plus a settable cache of TableInstanceInfo records.
 * Each record pairs a reflected property with its table-row attribute and a list flag; the
 * interface is cloneable through ICloneable.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

public interface ITurboDataSetFile : ICloneable
{
    CTurboDataSet LoadedDataSet { get; set; }

    CTurboDataSet SavedDataSet { get; set; }

    List<TableInstanceInfo> CachedTableInstanceInfo { get; set; }

    public record TableInstanceInfo(PropertyInfo PropertyInfo, CTurboDataSetTableRowAttribute Attribute, bool IsList);
}
