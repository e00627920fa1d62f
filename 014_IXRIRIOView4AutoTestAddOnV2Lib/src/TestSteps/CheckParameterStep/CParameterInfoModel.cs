/*
 * Describes one parameter as a row for the TurboDataSetLoader utilities: each property tagged with
 * CTurboDataSetColumn names the column of the same name, with a declared Default of -1 for Id and
 * null for every other column. Nullable value types keep a missing value apart from zero or false.
 * Both constructors pass the instance to ITurboDataSetTableProvider.Initialize, and Clone goes
 * through the same provider. LoadingErrors and LoadingError hold problems met during loading.
 */
using Newtonsoft.Json;
using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Resources;
using System.Runtime.CompilerServices;
using Utilities = IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.CheckParameterStep
{
    public class CParameterInfoModel : Utilities.TurboDataSetLoader.ITurboDataSetTable, ICloneable, INotifyPropertyChanged
    {
		/// <summary>
		/// InstanceTableName and the two caches carry no column attribute; only
		/// CachedTableNameRowIndex gets an initial value, an empty dictionary, while the other two
		/// stay null until something assigns them.
		/// </summary>
		public string InstanceTableName { get; set; }
		public List<Utilities.TurboDataSetLoader.ITurboDataSetTable.ColumnInfo> CachedColumnInfos { get; set; }
		public Dictionary<int, int> CachedTableNameRowIndex { get; set; } = new Dictionary<int, int>();

        // eigentümliche Art des ITurboDataSetTableProvider die eigentlichen PropertyBindings im class anzugeben
        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("Id", Default = -1)]
        public int Id { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("Name", Default = null)]
        public string Name { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("ShortName", Default = null)]
        public string ShortName { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("Unit", Default = null)]
        public string Unit { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("Comment", Default = null)]
        public string Comment { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("RawValue", Default = null)]
        public string RawValue { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("ProcessedValue", Default = null)]
        public string ProcessedValue { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("Range", Default = null)]
        public string Range { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("MinValue", Default = null)]
        public double? MinValue { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("MaxValue", Default = null)]
        public double? MaxValue { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("DefaultRange", Default = null)]
        public string DefaultRange { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IconIndex", Default = null)]
        public int? IconIndex { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsAction", Default = null)]
        public bool? IsAction { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsCommunication", Default = null)]
        public bool? IsCommunication { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsExecuteable", Default = null)]
        public bool? IsExecuteable { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("KeepUnchangedByLoadingDefaultFlag", Default = null)]
        public bool? KeepUnchangedByLoadingDefaultFlag { get; set; }
        
        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsInvalid", Default = null)]
        public bool? IsInvalid { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("LowerLimitActive", Default = null)]
        public bool? LowerLimitActive { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("UpperLimitActive", Default = null)]
        public bool? UpperLimitActive { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsModified", Default = null)]
        public bool? IsModified { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("HasInfo", Default = null)]
        public bool? HasInfo { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsDirect", Default = null)]
        public bool? IsDirect { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("HasStatus", Default = null)]
        public bool? HasStatus { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("HasCommunicationEntries", Default = null)]
        public bool? HasCommunicationEntries { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsDefaultValueConst", Default = null)]
        public bool? IsDefaultValueConst { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("DataSource", Default = null)]
        public TParameterDataSource? DataSource { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("ErrorMessage", Default = null)]
        public string ErrorMessage { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("CommunicationItem", Default = null)]
        public string CommunicationItem { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsVisible", Default = null)]
        public bool? IsVisible { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsReadable", Default = null)]
        public bool? IsReadable { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsWriteable", Default = null)]
        public bool? IsWriteable { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("IsLocked", Default = null)]
        public bool? IsLocked { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("Aspects", Default = null)]
        public string Aspects { get; set; }

        [Utilities.TurboDataSetLoader.CTurboDataSetColumn("Persistence", Default = null)]
        public PersistenceType? Persistence { get; set; }

        /// <summary>
        /// Init-only, starting as an empty list: the list reference can be replaced only in a
        /// constructor or object initializer, but entries can still be added or removed at any
        /// time.
        /// </summary>
        public List<Utilities.TurboDataSetLoader.RLoadingError> LoadingErrors { get; init; } = new List<Utilities.TurboDataSetLoader.RLoadingError>();
        public string LoadingError { get; set; }

        /// <summary>
        /// Defaults to "ParameterInfo"; being init-only, it can only be changed in a constructor
        /// or an object initializer.
        /// </summary>
        public string TableName { get; init; } = "ParameterInfo";

        /// <summary>
        /// Property initializers run before this body, so TableName is already "ParameterInfo" when
        /// Initialize receives the instance.
        /// </summary>
        public CParameterInfoModel()
        {
            Utilities.TurboDataSetLoader.ITurboDataSetTableProvider.Initialize(this);
        }

        public CParameterInfoModel(string a_TableName)
        {
            // TableName is set before Initialize runs, so Initialize sees the given name instead
            // of the "ParameterInfo" default; a null argument is stored as is.
            TableName = a_TableName;
            Utilities.TurboDataSetLoader.ITurboDataSetTableProvider.Initialize(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName supplies the calling member's name, so a call inside
        /// a Name setter raises the event for "Name"; the auto-properties here don't call it, so
        /// setting them raises no event by themselves.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unlike OnPropertyChanged, this raises the event with the given value as sender, so
        /// handlers receive that object in their sender argument rather than this model.
        /// </summary>
        protected void OnPropertyValueChanged(object value, [CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(value, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Delegates the copy to the provider's generic Clone for CParameterInfoModel; the result
        /// is typed object to satisfy ICloneable, so callers cast it back.
        /// </summary>
        public object Clone()
        {
            return Utilities.TurboDataSetLoader.ITurboDataSetTableProvider.Clone<CParameterInfoModel>(this);
        }
    }
}
