/*
 * Exposes the parameter-info part of a check-parameter model as bindable properties. A field left
 * unset (null, or an empty string) means that field is not checked. Every property setter writes
 * straight into the shared CParameterInfoModel and raises PropertyChanged only when the value
 * differs. The class listens to its own PropertyChanged event: changes to the seven data-source
 * checkboxes are folded back into the model's DataSource flag set, and any change refreshes the
 * check count and rebuilds a one-line preview text and a display width. The constructor fills the
 * checkboxes from the model before subscribing, and Dispose removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.CheckParameterStep
{
    /// <summary>
    /// Holds no copy of the parameter values: every CAbsolutParameter property reads and writes
    /// through ParameterInfoModel, so the model object, not this class, is where the values live.
    /// </summary>
    public class CParameterInfoViewModel : NotificationObject, IDisposable
    {
        #region EventHandlers
        #endregion EventHandlers


        #region Attributes
        /// <summary>
        /// Set once by the constructor and never replaced. Every model property is reached through
        /// it, so a null argument makes the constructor's first makePreviewText call throw.
        /// </summary>
        private CCheckParameterModel m_CheckParameterModel;
        /// <summary>
        /// Default display width; makePreviewText sets it to 20 while nothing is checked.
        /// </summary>
        private double m_Width = 150;
        #endregion Attributes


        #region Properties
        #region ParameterDataSource
        /// <summary>
        /// The seven ParameterDataSource_ flags are checkbox state for the individual bits of
        /// DataSource. They are filled from the model in the constructor; once the
        /// self-subscription exists, each change is folded back into the model by
        /// makeDataSourceFlags.
        /// </summary>
        private bool m_ParameterDataSource_None;
        public bool ParameterDataSource_None
        {
            get
            {
                return m_ParameterDataSource_None;
            }

            set
            {
                // Raising only on a real change matters here, because the class handles its own
                // PropertyChanged. An unconditional raise would re-run makeDataSourceFlags and
                // makePreviewText on every assignment, even an unchanged one.
                if (value != m_ParameterDataSource_None)
                {
                    m_ParameterDataSource_None = value;
                    OnPropertyChanged("ParameterDataSource_None");
                }
            }
        }

        private bool m_ParameterDataSource_Default;
        public bool ParameterDataSource_Default
        {
            get
            {
                return m_ParameterDataSource_Default;
            }

            set
            {
                if (value != m_ParameterDataSource_Default)
                {
                    m_ParameterDataSource_Default = value;
                    OnPropertyChanged("ParameterDataSource_Default");
                }
            }
        }

        private bool m_ParameterDataSource_Device;
        public bool ParameterDataSource_Device
        {
            get
            {
                return m_ParameterDataSource_Device;
            }

            set
            {
                if (value != m_ParameterDataSource_Device)
                {
                    m_ParameterDataSource_Device = value;
                    OnPropertyChanged("ParameterDataSource_Device");
                }
            }
        }

        private bool m_ParameterDataSource_Memopen;
        public bool ParameterDataSource_Memopen
        {
            get
            {
                return m_ParameterDataSource_Memopen;
            }

            set
            {
                if (value != m_ParameterDataSource_Memopen)
                {
                    m_ParameterDataSource_Memopen = value;
                    OnPropertyChanged("ParameterDataSource_Memopen");
                }
            }
        }

        private bool m_ParameterDataSource_Edit;
        public bool ParameterDataSource_Edit
        {
            get
            {
                return m_ParameterDataSource_Edit;
            }

            set
            {
                if (value != m_ParameterDataSource_Edit)
                {
                    m_ParameterDataSource_Edit = value;
                    OnPropertyChanged("ParameterDataSource_Edit");
                }
            }
        }

        private bool m_ParameterDataSource_IO;
        public bool ParameterDataSource_IO
        {
            get
            {
                return m_ParameterDataSource_IO;
            }

            set
            {
                if (value != m_ParameterDataSource_IO)
                {
                    m_ParameterDataSource_IO = value;
                    OnPropertyChanged("ParameterDataSource_IO");
                }
            }
        }

        private bool m_ParameterDataSource_File;
        public bool ParameterDataSource_File
        {
            get
            {
                return m_ParameterDataSource_File;
            }

            set
            {
                if (value != m_ParameterDataSource_File)
                {
                    m_ParameterDataSource_File = value;
                    OnPropertyChanged("ParameterDataSource_File");
                }
            }
        }
        #endregion ParameterDataSource

        #region Other
        /// <summary>
        /// Comma-separated summary of every field being checked. Only makePreviewText writes it,
        /// and it is an empty string when nothing is checked.
        /// </summary>
        private string m_PreviewText = "";
        public string PreviewText
        {
            get
            {
                return m_PreviewText;
            }

            set
            {
                if (value != m_PreviewText)
                {
                    m_PreviewText = value;
                    OnPropertyChanged("PreviewText");
                }
            }
        }
        #endregion Other

        #region CAbsolutParameter
        /// <summary>
        /// String getters turn a null model value into "", so bindings never see null. The setter
        /// compares against the raw model value, so clearing a field that is null in the model
        /// stores "" instead of keeping null: value "" against model null compares unequal and
        /// writes "". NumberOfChecks and makePreviewText treat both as unchecked.
        /// </summary>
        public string Name { get { return ParameterInfoModel.Name ?? ""; } set { if (value != ParameterInfoModel.Name) { ParameterInfoModel.Name = value; OnPropertyChanged("Name"); } } }
        public string ShortName { get { return ParameterInfoModel.ShortName ?? ""; } set { if (value != ParameterInfoModel.ShortName) { ParameterInfoModel.ShortName = value; OnPropertyChanged("ShortName"); } } }
        public string Unit { get { return ParameterInfoModel.Unit ?? ""; } set { if (value != ParameterInfoModel.Unit) { ParameterInfoModel.Unit = value; OnPropertyChanged("Unit"); } } }
        public string Comment { get { return ParameterInfoModel.Comment ?? ""; } set { if (value != ParameterInfoModel.Comment) { ParameterInfoModel.Comment = value; OnPropertyChanged("Comment"); } } }
        public string RawValue { get { return ParameterInfoModel.RawValue ?? ""; } set { if (value != ParameterInfoModel.RawValue) { ParameterInfoModel.RawValue = value; OnPropertyChanged("RawValue"); } } }
        public string ProcessedValue { get { return ParameterInfoModel.ProcessedValue ?? ""; } set { if (value != ParameterInfoModel.ProcessedValue) { ParameterInfoModel.ProcessedValue = value; OnPropertyChanged("ProcessedValue"); } } }
        public string Range             { get { return ParameterInfoModel.Range ?? ""; } set { if (value != ParameterInfoModel.Range)                           { ParameterInfoModel.Range = value;                            OnPropertyChanged("Range"); } } }
        /// <summary>
        /// Nullable properties use lifted comparison. Switching between null and a value, such as
        /// null to 5.0, counts as a change and notifies, while setting 5.0 over 5.0 does nothing.
        /// </summary>
        public double? MinValue         { get { return ParameterInfoModel.MinValue; } set { if (value != ParameterInfoModel.MinValue)                           { ParameterInfoModel.MinValue = value;                        OnPropertyChanged("MinValue"); } } }
        public double? MaxValue         { get { return ParameterInfoModel.MaxValue; } set { if (value != ParameterInfoModel.MaxValue)                           { ParameterInfoModel.MaxValue = value;                        OnPropertyChanged("MaxValue"); } } }
        public string DefaultRange      { get { return ParameterInfoModel.DefaultRange ?? ""; } set { if (value != ParameterInfoModel.DefaultRange)             { ParameterInfoModel.DefaultRange = value;                    OnPropertyChanged("DefaultRange"); } } }
        public int? IconIndex           { get { return ParameterInfoModel.IconIndex; } set { if (value != ParameterInfoModel.IconIndex)                         { ParameterInfoModel.IconIndex = value;                       OnPropertyChanged("IconIndex"); } } }
        public bool? IsAction { get { return ParameterInfoModel.IsAction; } set { if (value != ParameterInfoModel.IsAction) { ParameterInfoModel.IsAction = value; OnPropertyChanged("IsAction"); } } }
        public bool? IsCommunication    { get { return ParameterInfoModel.IsCommunication; } set { if (value != ParameterInfoModel.IsCommunication)             { ParameterInfoModel.IsCommunication = value;                 OnPropertyChanged("IsCommunication"); } } }
        public bool? IsExecuteable      { get { return ParameterInfoModel.IsExecuteable; } set { if (value != ParameterInfoModel.IsExecuteable)               { ParameterInfoModel.IsExecuteable = value;                   OnPropertyChanged("IsExecuteable"); } } }
        public bool? KeepUnchangedByLoadingDefaultFlag { get { return ParameterInfoModel.KeepUnchangedByLoadingDefaultFlag; } set { if (value != ParameterInfoModel.KeepUnchangedByLoadingDefaultFlag) { ParameterInfoModel.KeepUnchangedByLoadingDefaultFlag = value;     OnPropertyChanged("KeepUnchangedByLoadingDefaultFlag"); } } }
        public bool? IsInvalid          { get { return ParameterInfoModel.IsInvalid; } set { if (value != ParameterInfoModel.IsInvalid)                         { ParameterInfoModel.IsInvalid = value;                       OnPropertyChanged("IsInvalid"); } } }
        public bool? LowerLimitActive   { get { return ParameterInfoModel.LowerLimitActive; } set { if (value != ParameterInfoModel.LowerLimitActive)           { ParameterInfoModel.LowerLimitActive = value;                OnPropertyChanged("LowerLimitActive"); } } }
        public bool? UpperLimitActive   { get { return ParameterInfoModel.UpperLimitActive; } set { if (value != ParameterInfoModel.UpperLimitActive)           { ParameterInfoModel.UpperLimitActive = value;                OnPropertyChanged("UpperLimitActive"); } } }
        public bool? IsModified         { get { return ParameterInfoModel.IsModified; } set { if (value !=  ParameterInfoModel.IsModified)                      { ParameterInfoModel.IsModified = value;                      OnPropertyChanged("IsModified"); } } }
        public bool? HasInfo            { get { return ParameterInfoModel.HasInfo; } set { if (value != ParameterInfoModel.HasInfo)                             { ParameterInfoModel.HasInfo = value;                         OnPropertyChanged("HasInfo"); } } }
        public bool? IsDirect           { get { return ParameterInfoModel.IsDirect; } set { if (value != ParameterInfoModel.IsDirect)                           { ParameterInfoModel.IsDirect = value;                        OnPropertyChanged("IsDirect"); } } }
        public bool? HasStatus          { get { return ParameterInfoModel.HasStatus; } set { if (value != ParameterInfoModel.HasStatus)                         { ParameterInfoModel.HasStatus = value;                       OnPropertyChanged("HasStatus"); } } }
        public bool? HasCommunicationEntries { get { return ParameterInfoModel.HasCommunicationEntries; } set { if (value != ParameterInfoModel.HasCommunicationEntries) { ParameterInfoModel.HasCommunicationEntries = value;            OnPropertyChanged("HasCommunicationEntries"); } } }
        public bool? IsDefaultValueConst { get { return ParameterInfoModel.IsDefaultValueConst; } set { if (value != ParameterInfoModel.IsDefaultValueConst) { ParameterInfoModel.IsDefaultValueConst = value;                OnPropertyChanged("IsDefaultValueConst"); } } }
        /// <summary>
        /// DataSource is usually rebuilt from the ParameterDataSource_ checkboxes, which write the
        /// model directly. Setting it here updates the model and raises DataSource but does not
        /// update those checkboxes, which are read from the model only in the constructor.
        /// </summary>
        public TParameterDataSource? DataSource         { get { return ParameterInfoModel.DataSource; } set { if (value != ParameterInfoModel.DataSource)          { ParameterInfoModel.DataSource = value;                      OnPropertyChanged("DataSource"); } } }
        public string ErrorMessage      { get { return ParameterInfoModel.ErrorMessage ?? ""; } set { if (value != ParameterInfoModel.ErrorMessage)           { ParameterInfoModel.ErrorMessage = value;                    OnPropertyChanged("ErrorMessage"); } } }
        public string CommunicationItem { get { return ParameterInfoModel.CommunicationItem ?? ""; } set { if (value != ParameterInfoModel.CommunicationItem)   { ParameterInfoModel.CommunicationItem = value;                OnPropertyChanged("CommunicationItem"); } } }
        public bool? IsVisible          { get { return ParameterInfoModel.IsVisible; } set { if (value != ParameterInfoModel.IsVisible)                         { ParameterInfoModel.IsVisible = value;                       OnPropertyChanged("IsVisible"); } } }
        public bool? IsReadable         { get { return ParameterInfoModel.IsReadable; } set { if (value != ParameterInfoModel.IsReadable)                       { ParameterInfoModel.IsReadable = value;                      OnPropertyChanged("IsReadable"); } } }
        public bool? IsWriteable        { get { return ParameterInfoModel.IsWriteable; } set { if (value != ParameterInfoModel.IsWriteable)                     { ParameterInfoModel.IsWriteable = value;                     OnPropertyChanged("IsWriteable"); } } }
        public bool? IsLocked           { get { return ParameterInfoModel.IsLocked; } set { if (value != ParameterInfoModel.IsLocked)                           { ParameterInfoModel.IsLocked = value;                        OnPropertyChanged("IsLocked"); } } }
        /// <summary>
        /// Unlike the other string properties, Aspects passes null through unchanged. That is why
        /// NumberOfChecks and makePreviewText test it for null as well as for an empty string.
        /// </summary>
        public string Aspects           { get { return ParameterInfoModel.Aspects; } set { if (value != ParameterInfoModel.Aspects)                             { ParameterInfoModel.Aspects = value;                         OnPropertyChanged("Aspects"); } } }
        #endregion CAbsolutParameter


        /// <summary>
        /// Checkbox-style switch over Persistence: true means a persistence level is being checked.
        /// Setting true always writes Level0, even when another level was already chosen, and
        /// setting false writes null. CheckPersistence itself is raised on every set, changed or
        /// not, so the handler also runs each time.
        /// </summary>
        public bool CheckPersistence
        {
            get
            {
                return Persistence != null;
            }
            set
            {
                Persistence = (value) ? (PersistenceType?)PersistenceType.Level0 : null;
                OnPropertyChanged("CheckPersistence");
            }
        }

        /// <summary>
        /// A null value means persistence is not part of the check; the getter hands back the model
        /// value as it is.
        /// </summary>
        public PersistenceType? Persistence
        {
            get
            {
                return (ParameterInfoModel.Persistence == null) ? null : ParameterInfoModel.Persistence;
            }

            set
            {
                // Lifted comparison on the nullable enum: null to Level0, or one level to another,
                // notifies, while an equal value is ignored.
                if (value != ParameterInfoModel.Persistence)
                {
                    if (value == null)
                        ParameterInfoModel.Persistence = null;
                    else
                        ParameterInfoModel.Persistence = value;
                    OnPropertyChanged("Persistence");
                }
            }
        }

        /// <summary>
        /// Built once from all values of the PersistenceType enum and shared by every instance. A
        /// selector gets the full list in the order Enum.GetValues returns them.
        /// </summary>
        static List<PersistenceType> m_PersistenceTypes = System.Enum.GetValues(typeof(PersistenceType)).Cast<PersistenceType>().ToList();
        public List<PersistenceType> PersistenceTypes
        {
            get
            {
                return m_PersistenceTypes;
            }
        }
        /// <summary>
        /// Looks up the parameter by the model's ParameterId in CSingletonData.Instance and returns
        /// its aspects, or "" when the lookup yields null or carries no aspects. It is computed on
        /// each read and is never raised through PropertyChanged, so a binding sees changes only
        /// when it reads again.
        /// </summary>
        public string AspectsDatabase
        {
            get
            {
                return CSingletonData.Instance.GetAbsolutObjectParameter(m_CheckParameterModel.ParameterId)?.aspects ?? "";
            }
        }

        /// <summary>
        /// Read through m_CheckParameterModel on every access instead of being cached, so it
        /// follows whatever ParameterInfo the check model currently holds.
        /// </summary>
        public CParameterInfoModel ParameterInfoModel
        {
            get
            {
                return m_CheckParameterModel.ParameterInfo;
            }
        }

        /// <summary>
        /// Only makePreviewText assigns it in this class: 20 when the preview is empty, 150
        /// otherwise.
        /// </summary>
        public double Width
        {
            get
            {
                return m_Width;
            }

            set
            {
                if (value != m_Width)
                {
                    m_Width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// Counts the fields that take part in the check, using the same 33 fields and unset tests
        /// as makePreviewText, so the two lists must stay in step when a field is added. Strings
        /// count when non-empty, nullable values when they have a value. For example, Name "Speed",
        /// MinValue 0 and IsVisible false give 3, since false is still a value. Bindings learn of
        /// changes through the NumberOfChecks notification that the handler raises after other
        /// property changes.
        /// </summary>
        public int NumberOfChecks
        {
            get
            {
                int numberOfChecks = 0;
                if (Name != "") { numberOfChecks++; }
                if (ShortName != "") { numberOfChecks++; }
                if (Unit != "") { numberOfChecks++; }
                if (Comment != "") { numberOfChecks++; }
                if (RawValue != "") { numberOfChecks++; }
                if (ProcessedValue != "") { numberOfChecks++; }
                if (Range != "") { numberOfChecks++; }
                if (MinValue.HasValue) { numberOfChecks++; }
                if (MaxValue.HasValue) { numberOfChecks++; }
                if (DefaultRange != "") { numberOfChecks++; }
                if (IconIndex.HasValue) { numberOfChecks++; }
                if (IsAction.HasValue) { numberOfChecks++; }
                if (IsCommunication.HasValue) { numberOfChecks++; }
                if (IsExecuteable.HasValue) { numberOfChecks++; }
                if (KeepUnchangedByLoadingDefaultFlag.HasValue) { numberOfChecks++; }
                if (IsInvalid.HasValue) { numberOfChecks++; }
                if (LowerLimitActive.HasValue) { numberOfChecks++; }
                if (UpperLimitActive.HasValue) { numberOfChecks++; }
                if (IsModified.HasValue) { numberOfChecks++; }
                if (HasInfo.HasValue) { numberOfChecks++; }
                if (IsDirect.HasValue) { numberOfChecks++; }
                if (HasStatus.HasValue) { numberOfChecks++; }
                if (HasCommunicationEntries.HasValue) { numberOfChecks++; }
                if (IsDefaultValueConst.HasValue) { numberOfChecks++; }
                // DataSource counts as one check however many flags it combines.
                if (DataSource.HasValue) { numberOfChecks++; }
                if (ErrorMessage != "") { numberOfChecks++; }
                if (CommunicationItem != "") { numberOfChecks++; }
                if (IsVisible.HasValue) { numberOfChecks++; }
                if (IsReadable.HasValue) { numberOfChecks++; }
                if (IsWriteable.HasValue) { numberOfChecks++; }
                if (IsLocked.HasValue) { numberOfChecks++; }
                if (Aspects != null && Aspects != "") { numberOfChecks++; }
                if (Persistence.HasValue) { numberOfChecks++; }

                return numberOfChecks;
            }
        }
        #endregion Properties


        #region Constructors
        /// <summary>
        /// Expects a model whose ParameterInfo is not null. The preview and width are built first,
        /// then the checkboxes are filled from the model's DataSource flags.
        /// </summary>
        public CParameterInfoViewModel(CCheckParameterModel a_CheckParameterModel)
        {
            m_CheckParameterModel = a_CheckParameterModel;
            makePreviewText();
            if(ParameterInfoModel.DataSource.HasValue)
            if(ParameterInfoModel.DataSource.HasValue)
            {
                // Each checkbox is set independently with HasFlag and only ever to true. A
                // combined value such as DEFAULT | DEVICE therefore ticks both
                // ParameterDataSource_Default and ParameterDataSource_Device.
                TParameterDataSource? dataSource = ParameterInfoModel.DataSource.Value;
                if (dataSource.Value.HasFlag(TParameterDataSource.NULL))
                {
                    ParameterDataSource_None = true;
                }
                if (dataSource.Value.HasFlag(TParameterDataSource.DEFAULT))
                {
                    ParameterDataSource_Default = true;
                }
                if (dataSource.Value.HasFlag(TParameterDataSource.DEVICE))
                {
                    ParameterDataSource_Device = true;
                }
                if (dataSource.Value.HasFlag(TParameterDataSource.MEMORY))
                {
                    ParameterDataSource_Memopen = true;
                }
                if (dataSource.Value.HasFlag(TParameterDataSource.EDIT))
                {
                    ParameterDataSource_Edit = true;
                }
                if (dataSource.Value.HasFlag(TParameterDataSource.IO))
                {
                    ParameterDataSource_IO = true;
                }
                if (dataSource.Value.HasFlag(TParameterDataSource.FILE))
                {
                    ParameterDataSource_File = true;
                }
            }
            // Subscribing last keeps the checkbox assignments above from reaching the handler.
            // Otherwise the first one would call makeDataSourceFlags and overwrite the model's
            // DataSource with a value built from only the checkboxes set so far.
            PropertyChanged += CWatchParameterInfoViewModel_PropertyChanged;
        }

        
        #endregion Constructors



        /// <summary>
        /// Handles the instance's own PropertyChanged, so everything it sets re-enters it. A chain
        /// ends because setters raise only on change and NumberOfChecks is not re-raised for
        /// itself. For example, setting Unit raises Unit, then NumberOfChecks, handled without a
        /// further raise; then makePreviewText changes PreviewText, which re-enters and finds
        /// preview and width already current.
        /// </summary>
        private void CWatchParameterInfoViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // A checkbox change is first folded into the model's DataSource, so the count and
            // preview produced below already reflect the new flags.
            if(e.PropertyName != null)
            if(e.PropertyName.StartsWith("ParameterDataSource_"))
            {
                makeDataSourceFlags();
            }

            // NumberOfChecks is derived, so any other change may alter it. Excluding its own name
            // stops the handler from raising it again when that notification comes back here.
            if (e.PropertyName != null && e.PropertyName != "NumberOfChecks")
            {
                OnPropertyChanged("NumberOfChecks");
            }

            // Runs for every notification, including PreviewText and Width raised by
            // makePreviewText itself. Those nested calls rebuild the same text and width and so
            // raise nothing further.
            makePreviewText();
           
        }

        /// <summary>
        /// Rebuilds the DataSource flag set from the seven checkboxes and writes it to the model.
        /// With none checked the result is null, meaning the data source is not checked. For
        /// example, Default and Device checked give NULL | DEFAULT | DEVICE.
        /// </summary>
        private void makeDataSourceFlags()
        {
            TParameterDataSource? dataSource = null;
            if (ParameterDataSource_None || ParameterDataSource_Default || ParameterDataSource_Device || ParameterDataSource_Memopen || ParameterDataSource_Edit || ParameterDataSource_IO || ParameterDataSource_File)
            {
                // The seed also matters for the operators: the ORs below are lifted over a
                // nullable, and null | DEFAULT stays null, so without a non-null start no flag
                // would be recorded.
                dataSource = TParameterDataSource.NULL;//is set, because a default mode is required, when user select some of the dataSource-flags
            }
            if (ParameterDataSource_None)
            {
                dataSource = dataSource | TParameterDataSource.NULL;
            }
            if (ParameterDataSource_Default)
            {
                dataSource = dataSource | TParameterDataSource.DEFAULT;
            }
            if (ParameterDataSource_Device)
            {
                dataSource = dataSource | TParameterDataSource.DEVICE;
            }
            if (ParameterDataSource_Memopen)
            {
                dataSource = dataSource | TParameterDataSource.MEMORY;
            }
            if (ParameterDataSource_Edit)
            {
                dataSource = dataSource | TParameterDataSource.EDIT;
            }
            if (ParameterDataSource_IO)
            {
                dataSource = dataSource | TParameterDataSource.IO;
            }
            if (ParameterDataSource_File)
            {
                dataSource = dataSource | TParameterDataSource.FILE;
            }
            // Assigns the model directly, bypassing the DataSource property, so no DataSource
            // notification is raised from here. Going through the property would add another count
            // notification and preview rebuild via the handler.
            ParameterInfoModel.DataSource = dataSource;
        }

        

        /// <summary>
        /// Lists each checked field as "Label: value, " in the same order and with the same unset
        /// tests as NumberOfChecks, then trims the last separator. For example, Name "Speed" and
        /// Unit "rpm" give "Name: Speed, Unit: rpm". Nullable booleans use their default ToString,
        /// so IsVisible false appears as "IsVisible: False".
        /// </summary>
        private void makePreviewText()
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (Name != "") { stringBuilder.Append($"Name: {Name}, "); }
            if (ShortName != "") { stringBuilder.Append($"ShortName: {ShortName}, "); }
            if (Unit != "") { stringBuilder.Append($"Unit: {Unit}, "); }
            if (Comment != "") { stringBuilder.Append($"Comment: {Comment}, "); }
            if (RawValue != "") { stringBuilder.Append($"RawValue: {RawValue}, "); }
            if (ProcessedValue != "") { stringBuilder.Append($"ProcessedValue: {ProcessedValue}, "); }
            if (Range != "") { stringBuilder.Append($"Range: {Range}, "); }
            // Interpolation formats MinValue and MaxValue with the current culture, so the decimal
            // separator in the preview follows the culture settings.
            if (MinValue.HasValue) { stringBuilder.Append($"MinValue: {MinValue}, "); }
            if (MaxValue.HasValue) { stringBuilder.Append($"MaxValue: {MaxValue}, "); }
            if (DefaultRange != "") { stringBuilder.Append($"DefaultRange: {DefaultRange}, "); }
            if (IconIndex.HasValue) { stringBuilder.Append($"IconIndex: {IconIndex}, "); }
            if (IsAction.HasValue) { stringBuilder.Append($"IsAction: {IsAction}, "); }
            if (IsCommunication.HasValue) { stringBuilder.Append($"IsCommunication: {IsCommunication}, "); }
            if (IsExecuteable.HasValue) { stringBuilder.Append($"IsExecuteable: {IsExecuteable}, "); }
            if (KeepUnchangedByLoadingDefaultFlag.HasValue) { stringBuilder.Append($"KeepUnchangedByLoadingDefaultFlag: {KeepUnchangedByLoadingDefaultFlag}, "); }
            if (IsInvalid.HasValue) { stringBuilder.Append($"IsInvalid: {IsInvalid}, "); }
            if (LowerLimitActive.HasValue) { stringBuilder.Append($"LowerLimitActive: {LowerLimitActive}, "); }
            if (UpperLimitActive.HasValue) { stringBuilder.Append($"UpperLimitActive: {UpperLimitActive}, "); }
            if (IsModified.HasValue) { stringBuilder.Append($"IsModified: {IsModified}, "); }
            if (HasInfo.HasValue) { stringBuilder.Append($"HasInfo: {HasInfo}, "); }
            if (IsDirect.HasValue) { stringBuilder.Append($"IsDirect: {IsDirect}, "); }
            if (HasStatus.HasValue) { stringBuilder.Append($"HasStatus: {HasStatus}, "); }
            if (HasCommunicationEntries.HasValue) { stringBuilder.Append($"HasCommunicationEntries: {HasCommunicationEntries}, "); }
            if (IsDefaultValueConst.HasValue) { stringBuilder.Append($"IsDefaultValueConst: {IsDefaultValueConst}, "); }
            if (DataSource.HasValue) { stringBuilder.Append($"DataSource: {DataSource}, "); }
            if (ErrorMessage != "") { stringBuilder.Append($"ErrorMessage: {ErrorMessage}, "); }
            if (CommunicationItem != "") { stringBuilder.Append($"CommunicationItem: {CommunicationItem}, "); }
            if (IsVisible.HasValue) { stringBuilder.Append($"IsVisible: {IsVisible}, "); }
            if (IsReadable.HasValue) { stringBuilder.Append($"IsReadable: {IsReadable}, "); }
            if (IsWriteable.HasValue) { stringBuilder.Append($"IsWriteable: {IsWriteable}, "); }
            if (IsLocked.HasValue) { stringBuilder.Append($"IsLocked: {IsLocked}, "); }
            if (Aspects != null && Aspects != "") { stringBuilder.Append($"Aspects: {Aspects}, "); }
            if (Persistence.HasValue) { stringBuilder.Append($"Persistence: {Persistence}, "); }
            // Every appended entry ends in ", ", so when anything was appended the last two
            // characters are that separator. An empty builder is left alone and yields "".
            if (stringBuilder.Length > 2)
            {
                stringBuilder.Remove(stringBuilder.Length - 2, 2);
            }

            // Set through the property so PreviewText is raised only when the text really changed.
            PreviewText = stringBuilder.ToString();

            // An empty preview shrinks the view to 20; a preview with text restores the default.
            if (PreviewText == "")
            {
                Width = 20;
            }
            else
            {
                Width = 150;
            }
        }

        /// <summary>
        /// Only detaches the self-subscription and leaves the model as it is. After this, checkbox
        /// and field changes no longer update DataSource, the count notification or the preview.
        /// </summary>
        public virtual void Dispose()
        {
            PropertyChanged -= CWatchParameterInfoViewModel_PropertyChanged;
        }
    }
}
