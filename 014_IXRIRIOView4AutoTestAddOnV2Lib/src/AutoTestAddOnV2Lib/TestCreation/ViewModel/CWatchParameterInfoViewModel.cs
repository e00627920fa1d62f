/*
 * Wraps one TestData.CWatchParameterInfo record so a view can edit it, and keeps a one-line
 * preview of it. Most properties read and write straight through to the record and raise
 * PropertyChanged only when the value differs; string fields read null as "". Seven checkbox flags
 * live only in this object and are mapped to and from the record's single DataSource value. The
 * constructor sets the flags and the preview, then subscribes to its own PropertyChanged. From
 * then on each raised change rebuilds DataSource when a flag changed, rebuilds PreviewText and
 * Width, and tells the owning CWatchParameterItem; Dispose removes that subscription.
 */
using IXRIRIO.TroDatabase;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    /// <summary>
    /// Line infos
    /// </summary>
    public class CWatchParameterInfoViewModel : NotificationObject, IDisposable
    {
        /// <summary>
        /// Line infos
        /// </summary>
        public TestData.CWatchParameterInfo WatchParameterInfo { get; private set; }

        /// <summary>
        /// What is displayed if collapsed
        /// </summary>
        public string PreviewText
        {
            get { return m_PreviewText; }
            set
            {
                // The equality check also ends the loop that makePreviewText starts. Its
                // assignment raises PropertyChanged, so the handler builds the same text again,
                // and this second assignment raises nothing.
                if (value != m_PreviewText)
                {
                    m_PreviewText = value;
                    OnPropertyChanged("PreviewText");
                }
            }
        }
        /// <summary>
        /// Starts empty, so the constructor's first makePreviewText call changes it only when the
        /// record has at least one field set.
        /// </summary>
        private string m_PreviewText = "";
        /// <summary>
        /// Datasource: none
        /// </summary>
        public bool ParameterDataSource_None
        {
            get { return m_ParameterDataSource_None; }
            set
            {
                // The seven ParameterDataSource_ flags are stored only here. Their change
                // notifications carry the name prefix that the handler tests before it rebuilds
                // WatchParameterInfo.DataSource. A new flag must keep that prefix and be added
                // both to makeDataSourceFlags and to the constructor's mapping.
                if (value != m_ParameterDataSource_None)
                {
                    m_ParameterDataSource_None = value;
                    OnPropertyChanged("ParameterDataSource_None");
                }
            }
        }
        /// <summary>
        /// None and Default both stand for TParameterDataSource.constant, so either box yields
        /// constant. A record loaded with constant checks both boxes.
        /// </summary>
        private bool m_ParameterDataSource_None = false;
        /// <summary>
        /// Datasource: Default value (default)
        /// </summary>
        public bool ParameterDataSource_Default
        {
            get { return m_ParameterDataSource_Default; }
            set
            {
                // Clearing one box leaves the others as they are. makeDataSourceFlags then takes
                // the still-checked box that comes last in its order, or null if no box is left
                // checked.
                if (value != m_ParameterDataSource_Default)
                {
                    m_ParameterDataSource_Default = value;
                    OnPropertyChanged("ParameterDataSource_Default");
                }
            }
        }
        private bool m_ParameterDataSource_Default = false;
        /// <summary>
        /// Datasource: Connected Device
        /// </summary>
        public bool ParameterDataSource_Device
        {
            get { return m_ParameterDataSource_Device; }
            set
            {
                if (value != m_ParameterDataSource_Device)
                {
                    m_ParameterDataSource_Device = value;
                    OnPropertyChanged("ParameterDataSource_Device");
                }
            }
        }
        private bool m_ParameterDataSource_Device = false;
        /// <summary>
        /// Datasource: Backup in internal memory
        /// </summary>
        public bool ParameterDataSource_Memopen
        {
            get { return m_ParameterDataSource_Memopen; }
            set
            {
                if (value != m_ParameterDataSource_Memopen)
                {
                    m_ParameterDataSource_Memopen = value;
                    OnPropertyChanged("ParameterDataSource_Memopen");
                }
            }
        }
        private bool m_ParameterDataSource_Memopen = false;
        /// <summary>
        /// Datasource: User edited
        /// </summary>
        public bool ParameterDataSource_Edit
        {
            get { return m_ParameterDataSource_Edit; }
            set
            {
                if (value != m_ParameterDataSource_Edit)
                {
                    m_ParameterDataSource_Edit = value;
                    OnPropertyChanged("ParameterDataSource_Edit");
                }
            }
        }
        private bool m_ParameterDataSource_Edit = false;
        /// <summary>
        /// Datasource: Input/Output
        /// </summary>
        public bool ParameterDataSource_IO
        {
            get { return m_ParameterDataSource_IO; }
            set
            {
                if (value != m_ParameterDataSource_IO)
                {
                    m_ParameterDataSource_IO = value;
                    OnPropertyChanged("ParameterDataSource_IO");
                }
            }
        }
        private bool m_ParameterDataSource_IO = false;
        /// <summary>
        /// Datasource: Loaded from a parameter file
        /// </summary>
        public bool ParameterDataSource_File
        {
            get { return m_ParameterDataSource_File; }
            set
            {
                if (value != m_ParameterDataSource_File)
                {
                    m_ParameterDataSource_File = value;
                    OnPropertyChanged("ParameterDataSource_File");
                }
            }
        }
        /// <summary>
        /// File is tested last in makeDataSourceFlags, so while it is checked the DataSource is
        /// file, whatever other boxes are set.
        /// </summary>
        private bool m_ParameterDataSource_File = false;

        /// <summary>
        /// Parameter: Name
        /// </summary>
        public string Name
        {
            // The record may hold null, but this getter and the other string getters return "" for
            // it. That is why makePreviewText and GetNumberOfChecks compare these strings with ""
            // and not with null.
            get { return WatchParameterInfo.Name ?? ""; }
            set
            {
                // The comparison is against the raw record value. Writing "" over a stored null
                // therefore stores "" and raises a change, although the getter already showed "".
                if (value != WatchParameterInfo.Name)
                {
                    WatchParameterInfo.Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// Parameter: short name
        /// </summary>
        public string ShortName
        {
            get { return WatchParameterInfo.ShortName ?? ""; }
            set
            {
                if (value != WatchParameterInfo.ShortName)
                {
                    WatchParameterInfo.ShortName = value;
                    OnPropertyChanged("ShortName");
                }
            }
        }
        /// <summary>
        /// Value unit
        /// </summary>
        public string Unit
        {
            get { return WatchParameterInfo.Unit ?? ""; }
            set
            {
                if (value != WatchParameterInfo.Unit)
                {
                    WatchParameterInfo.Unit = value;
                    OnPropertyChanged("Unit");
                }
            }
        }
        /// <summary>
        /// Comment
        /// </summary>
        public string Comment
        {
            get { return WatchParameterInfo.Comment ?? ""; }
            set
            {
                if (value != WatchParameterInfo.Comment)
                {
                    WatchParameterInfo.Comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }
        /// <summary>
        /// Raw value
        /// </summary>
        public string RawValue
        {
            get { return WatchParameterInfo.RawValue ?? ""; }
            set
            {
                if (value != WatchParameterInfo.RawValue)
                {
                    WatchParameterInfo.RawValue = value;
                    OnPropertyChanged("RawValue");
                }
            }
        }
        /// <summary>
        /// Processed value
        /// </summary>
        public string ProcessedValue
        {
            get { return WatchParameterInfo.ProcessedValue ?? ""; }
            set
            {
                if (value != WatchParameterInfo.ProcessedValue)
                {
                    WatchParameterInfo.ProcessedValue = value;
                    OnPropertyChanged("ProcessedValue");
                }
            }
        }
        /// <summary>
        /// Allowed value range
        /// </summary>
        public string Range
        {
            get { return WatchParameterInfo.Range ?? ""; }
            set
            {
                if (value != WatchParameterInfo.Range)
                {
                    WatchParameterInfo.Range = value;
                    OnPropertyChanged("Range");
                }
            }
        }

        /// <summary>
        /// Lower bound of value range
        /// </summary>
        public double? MinValue
        {
            // Null means no bound and leaves MinValue out of both the preview and the check count.
            // A bound of 0 is a set value and is counted.
            get { return WatchParameterInfo.MinValue; }
            set
            {
                if (value != WatchParameterInfo.MinValue)
                {
                    WatchParameterInfo.MinValue = value;
                    OnPropertyChanged("MinValue");
                }
            }
        }
        /// <summary>
        /// Upper bound of value range
        /// </summary>
        public double? MaxValue
        {
            get { return WatchParameterInfo.MaxValue; }
            set
            {
                if (value != WatchParameterInfo.MaxValue)
                {
                    WatchParameterInfo.MaxValue = value;
                    OnPropertyChanged("MaxValue");
                }
            }
        }
        /// <summary>
        /// Default value range
        /// </summary>
        public string DefaultRange
        {
            get { return WatchParameterInfo.DefaultRange ?? ""; }
            set
            {
                if (value != WatchParameterInfo.DefaultRange)
                {
                    WatchParameterInfo.DefaultRange = value;
                    OnPropertyChanged("DefaultRange");
                }
            }
        }
        /// <summary>
        /// Status icon index
        /// </summary>
        public int? IconIndex
        {
            get { return WatchParameterInfo.IconIndex; }
            set
            {
                if (value != WatchParameterInfo.IconIndex)
                {
                    WatchParameterInfo.IconIndex = value;
                    OnPropertyChanged("IconIndex");
                }
            }
        }
        /// <summary>
        /// It's an action
        /// </summary>
        public bool? IsAction
        {
            // The bool? fields have three states. Null is unset and is skipped by the preview and
            // the count, while false is a set value and shows as "IsAction: False".
            get { return WatchParameterInfo.IsAction; }
            set
            {
                if (value != WatchParameterInfo.IsAction)
                {
                    WatchParameterInfo.IsAction = value;
                    OnPropertyChanged("IsAction");
                }
            }
        }
        /// <summary>
        /// Is abstract parameter (direct variable)
        /// </summary>
        public bool? IsCommunication
        {
            get { return WatchParameterInfo.IsCommunication; }
            set
            {
                if (value != WatchParameterInfo.IsCommunication)
                {
                    WatchParameterInfo.IsCommunication = value;
                    OnPropertyChanged("IsCommunication");
                }
            }
        }
        /// <summary>
        /// Is executeable
        /// </summary>
        public bool? IsExecuteable
        {
            get { return WatchParameterInfo.IsExecuteable; }
            set
            {
                if (value != WatchParameterInfo.IsExecuteable)
                {
                    WatchParameterInfo.IsExecuteable = value;
                    OnPropertyChanged("IsExecuteable");
                }
            }
        }
        /// <summary>
        /// Do not overwrite changed data by load default
        /// </summary>
        public bool? KeepUnchangedByLoadingDefaultFlag
        {
            get { return WatchParameterInfo.KeepUnchangedByLoadingDefaultFlag; }
            set
            {
                if (value != WatchParameterInfo.KeepUnchangedByLoadingDefaultFlag)
                {
                    WatchParameterInfo.KeepUnchangedByLoadingDefaultFlag = value;
                    OnPropertyChanged("KeepUnchangedByLoadingDefaultFlag");
                }
            }
        }
        /// <summary>
        /// Value is invalid
        /// </summary>
        public bool? IsInvalid
        {
            get { return WatchParameterInfo.IsInvalid; }
            set
            {
                if (value != WatchParameterInfo.IsInvalid)
                {
                    WatchParameterInfo.IsInvalid = value;
                    OnPropertyChanged("IsInvalid");
                }
            }
        }
        /// <summary>
        /// Lower limit is used to compute values
        /// </summary>
        public bool? LowerLimitActive
        {
            get { return WatchParameterInfo.LowerLimitActive; }
            set
            {
                if (value != WatchParameterInfo.LowerLimitActive)
                {
                    WatchParameterInfo.LowerLimitActive = value;
                    OnPropertyChanged("LowerLimitActive");
                }
            }
        }
        /// <summary>
        /// Upper limit is used to compute values
        /// </summary>
        public bool? UpperLimitActive
        {
            get { return WatchParameterInfo.UpperLimitActive; }
            set
            {
                if (value != WatchParameterInfo.UpperLimitActive)
                {
                    WatchParameterInfo.UpperLimitActive = value;
                    OnPropertyChanged("UpperLimitActive");
                }
            }
        }
        /// <summary>
        /// Value changed by user
        /// </summary>
        public bool? IsModified
        {
            get { return WatchParameterInfo.IsModified; }
            set
            {
                if (value != WatchParameterInfo.IsModified)
                {
                    WatchParameterInfo.IsModified = value;
                    OnPropertyChanged("IsModified");
                }
            }
        }
        /// <summary>
        /// Has additional infos
        /// </summary>
        public bool? HasInfo
        {
            get { return WatchParameterInfo.HasInfo; }
            set
            {
                if (value != WatchParameterInfo.HasInfo)
                {
                    WatchParameterInfo.HasInfo = value;
                    OnPropertyChanged("HasInfo");
                }
            }
        }
        /// <summary>
        /// Is 'direct' value
        /// </summary>
        public bool? IsDirect
        {
            get { return WatchParameterInfo.IsDirect; }
            set
            {
                if (value != WatchParameterInfo.IsDirect)
                {
                    WatchParameterInfo.IsDirect = value;
                    OnPropertyChanged("IsDirect");
                }
            }
        }
        /// <summary>
        /// Has status
        /// </summary>
        public bool? HasStatus
        {
            get { return WatchParameterInfo.HasStatus; }
            set
            {
                if (value != WatchParameterInfo.HasStatus)
                {
                    WatchParameterInfo.HasStatus = value;
                    OnPropertyChanged("HasStatus");
                }
            }
        }
        /// <summary>
        /// Has communication entries
        /// </summary>
        public bool? HasCommunicationEntries
        {
            get { return WatchParameterInfo.HasCommunicationEntries; }
            set
            {
                if (value != WatchParameterInfo.HasCommunicationEntries)
                {
                    WatchParameterInfo.HasCommunicationEntries = value;
                    OnPropertyChanged("HasCommunicationEntries");
                }
            }
        }
        /// <summary>
        /// Is 'default value' const
        /// </summary>
        public bool? IsDefaultValueConst
        {
            get { return WatchParameterInfo.IsDefaultValueConst; }
            set
            {
                if (value != WatchParameterInfo.IsDefaultValueConst)
                {
                    WatchParameterInfo.IsDefaultValueConst = value;
                    OnPropertyChanged("IsDefaultValueConst");
                }
            }
        }
        /// <summary>
        /// Parameter data source
        /// </summary>
        public TParameterDataSource? DataSource
        {
            // Setting DataSource here writes the record but leaves the seven checkbox flags as
            // they are; only the constructor derives flags from DataSource. The next change to any
            // flag recomputes DataSource from the flags and replaces a value set here.
            get { return WatchParameterInfo.DataSource; }
            set
            {
                if (value != WatchParameterInfo.DataSource)
                {
                    WatchParameterInfo.DataSource = value;
                    OnPropertyChanged("DataSource");
                }
            }
        }
        /// <summary>
        /// Error message if value is invalid
        /// </summary>
        public string ErrorMessage
        {
            get { return WatchParameterInfo.ErrorMessage ?? ""; }
            set
            {
                if (value != WatchParameterInfo.ErrorMessage)
                {
                    WatchParameterInfo.ErrorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }
        /// <summary>
        /// Communication entry
        /// </summary>
        public string CommunicationItem
        {
            get { return WatchParameterInfo.CommunicationItem ?? ""; }
            set
            {
                if (value != WatchParameterInfo.CommunicationItem)
                {
                    WatchParameterInfo.CommunicationItem = value;
                    OnPropertyChanged("CommunicationItem");
                }
            }
        }
        /// <summary>
        /// Visible According to user model
        /// </summary>
        public bool? IsVisible
        {
            get { return WatchParameterInfo.IsVisible; }
            set
            {
                if (value != WatchParameterInfo.IsVisible)
                {
                    WatchParameterInfo.IsVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }
        /// <summary>
        /// Readable According to user model
        /// </summary>
        public bool? IsReadable
        {
            get { return WatchParameterInfo.IsReadable; }
            set
            {
                if (value != WatchParameterInfo.IsReadable)
                {
                    WatchParameterInfo.IsReadable = value;
                    OnPropertyChanged("IsReadable");
                }
            }
        }
        /// <summary>
        /// Writeable According to user model
        /// </summary>
        public bool? IsWriteable
        {
            get { return WatchParameterInfo.IsWriteable; }
            set
            {
                if (value != WatchParameterInfo.IsWriteable)
                {
                    WatchParameterInfo.IsWriteable = value;
                    OnPropertyChanged("IsWriteable");
                }
            }
        }
        /// <summary>
        /// Value set does not accept change (INVALID at sectional data Set)
        /// </summary>
        public bool? IsLocked
        {
            get { return WatchParameterInfo.IsLocked; }
            set
            {
                if (value != WatchParameterInfo.IsLocked)
                {
                    WatchParameterInfo.IsLocked = value;
                    OnPropertyChanged("IsLocked");
                }
            }
        }
        /// <summary>
        /// Aspects
        /// </summary>
        public string Aspects 
        { 
            get 
            {
                // Unlike the other strings, this getter passes null through. makePreviewText and
                // GetNumberOfChecks therefore test Aspects for both null and "".
                return WatchParameterInfo.Aspects;
            }
            set
            {
                if (value != WatchParameterInfo.Aspects)
                {
                    WatchParameterInfo.Aspects = value;
                    OnPropertyChanged("Aspects");
                }
            }
        }

        public bool CheckPersistence
        {
            get
            {                
                // True whenever the record holds any persistence type, not only Project.
                return Persistence != null;
            }
            set
            {
                // Checking the box stores Project and replaces any other type already chosen;
                // unchecking clears it. The Persistence setter raises its own change first when
                // the value differs. CheckPersistence is then raised even if nothing changed, so
                // the handler runs once or twice.
                Persistence = value == false  ? null : TroDatabase.PersistenceType.Project;
                OnPropertyChanged("CheckPersistence");
            }
        }
        /// <summary>
        /// Persistence
        /// </summary>
        public PersistenceType? Persistence
        {
            get
            {
                // Both branches return the record value as it is. Null means no persistence, and
                // it is what CheckPersistence tests.
                if (WatchParameterInfo.Persistence == null)
                {
                    return null;
                }
                else
                {
                    return WatchParameterInfo.Persistence;
                }                
            }
            set
            {
                if (value != WatchParameterInfo.Persistence)
                {
                    if (value == null)
                    {
                        WatchParameterInfo.Persistence = null;
                    }
                    else
                    {
                        WatchParameterInfo.Persistence = value;
                    }                    
                    OnPropertyChanged("Persistence");
                }
            }
        }

        public List<PersistenceType> PersistenceTypes
        {
            // Set once in the constructor from Enum.GetValues, so it holds every PersistenceType
            // value.
            get; init;
        }

        public string AspectsDatabase
        {
            get
            {
                // Looked up again on each read from CSingletonData, using the owning item's
                // itemId. It gives "" when no object parameter is found or its aspects are null.
                // Nothing in this class raises a change notification for it.
                return CSingletonData.Instance.GetAbsolutObjectParameter(m_watchParameterItem.itemId)?.aspects ?? "";
            }
        }

        public double Width
        {
            get { return m_Width; }
            set
            {
               // Within this class only makePreviewText writes Width, with 20 or 150. The equality
               // check stops repeated rebuilds from raising Width again.
               if (value != m_Width)
                {
                    m_Width = value;
                    OnPropertyChanged("Width");
                }
            }
        }
        /// <summary>
        /// Default width of the collapsed preview. makePreviewText lowers it to 20 while the preview
        /// is empty and restores it once the preview has text.
        /// </summary>
        private double m_Width = 150;


        /// <summary>
        /// The owning tree item. It supplies itemId for AspectsDatabase and is told of every change
        /// through OnParameterInfoChanged.
        /// </summary>
        private CWatchParameterItem m_watchParameterItem;

        public CWatchParameterInfoViewModel(
            CWatchParameterItem watchParameterItem,
            TestData.CWatchParameterInfo infos)
        {
            // Both must be assigned before makePreviewText runs, because it reads every property
            // through WatchParameterInfo; infos must not be null.
            m_watchParameterItem = watchParameterItem;
            WatchParameterInfo = infos;
            PersistenceTypes = Enum.GetValues(typeof(PersistenceType)).Cast<PersistenceType>().ToList();
            // The preview is built before the flags are set and before the handler is attached.
            // The flag assignments below therefore do not rebuild it, and the text already shows
            // the record's DataSource.
            makePreviewText();
            // A record without a DataSource leaves all seven boxes unchecked.
            if ( WatchParameterInfo.DataSource != null)
            {
                if (WatchParameterInfo.DataSource != null)
                {
                    // The box of the stored data source is checked. Checkbox state lives only in
                    // this view model; the model keeps just the DataSource.
                    var source= WatchParameterInfo.DataSource.Value;
                    // Example: a record with constant sets both None and Default, while one with
                    // device sets only Device.
                    if (source == TParameterDataSource.constant) ParameterDataSource_None = true;
                    if (source == TParameterDataSource.constant) ParameterDataSource_Default = true;
                    if (source == TParameterDataSource.device) ParameterDataSource_Device = true;
                    if (source == TParameterDataSource.mempen) ParameterDataSource_Memopen = true;
                    if (source == TParameterDataSource.userAction) ParameterDataSource_Edit = true;
                    if (source == TParameterDataSource.io) ParameterDataSource_IO = true;
                    if (source == TParameterDataSource.file) ParameterDataSource_File = true;
                }
            }
            // Subscribing last keeps the flag assignments above from calling makeDataSourceFlags
            // or OnParameterInfoChanged while the object is still being built.
            PropertyChanged += CWatchParameterInfoViewModel_PropertyChanged;
        }

        /// <summary>
        /// Runs for every PropertyChanged this object raises. That includes the pass-through
        /// setters, the flags, CheckPersistence, and the PreviewText and Width changes raised from
        /// inside makePreviewText.
        /// </summary>
        private void CWatchParameterInfoViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only flag changes rebuild DataSource, so edits to other fields leave it as it is.
            if (e.PropertyName != null && e.PropertyName.StartsWith("ParameterDataSource_"))
                makeDataSourceFlags();
            // A nested call from makePreviewText's own assignments rebuilds the same text and
            // width. Because their setters then stay silent, the recursion stops after one extra
            // level.
            makePreviewText();

            // Called after the preview is rebuilt. It is also called once more for each
            // PreviewText or Width change raised from makePreviewText, so one edit can reach the
            // owner more than once.
            m_watchParameterItem.OnParameterInfoChanged();
        }

        /// <summary>
        /// Make data source flags from individual flags
        /// </summary>
        private void  makeDataSourceFlags()
        {
            // Starts null, so that with no box checked the record's DataSource is cleared.
            TParameterDataSource? dataSource= null;
            // The framework's data source is one value, not a set: the last checked box wins.
            if (ParameterDataSource_None) dataSource = TParameterDataSource.constant;
            if (ParameterDataSource_Default) dataSource = TParameterDataSource.constant;
            // Example: with Device and IO both checked, IO's assignment comes later and the record
            // gets io. With only None checked, it gets constant.
            if (ParameterDataSource_Device) dataSource = TParameterDataSource.device;
            if (ParameterDataSource_Memopen) dataSource = TParameterDataSource.mempen;
            if (ParameterDataSource_Edit) dataSource = TParameterDataSource.userAction;
            if (ParameterDataSource_IO) dataSource = TParameterDataSource.io;
            if (ParameterDataSource_File) dataSource = TParameterDataSource.file;
            // Writes the record field directly and bypasses the DataSource setter, so no
            // "DataSource" change is raised. The handler's following makePreviewText still shows
            // the new value.
            WatchParameterInfo.DataSource = dataSource;
        }

        /// <summary>
        /// Make preview text
        /// </summary>
        private void makePreviewText()
        {
            // Each field appears as "Label: value, " in a fixed order, and only when it is set:
            // non-empty for strings, non-null for nullable values.
            StringBuilder txt = new StringBuilder();
            if (Name != "")  txt.Append($"Name: {Name}, ");
            if (ShortName != "") txt.Append($"ShortName: {ShortName}, ");
            if (Unit != "") txt.Append($"Unit: {Unit}, ");
            if (Comment != "") txt.Append($"Comment: {Comment}, ");
            if (RawValue != "") txt.Append($"RawValue: {RawValue}, ");
            if (ProcessedValue != "") txt.Append($"ProcessedValue: {ProcessedValue}, ");
            if (Range != "") txt.Append($"Range: {Range}, ");
            if (MinValue != null) txt.Append($"MinValue: {MinValue}, ");
            if (MaxValue != null) txt.Append($"MaxValue: {MaxValue}, ");
            if (DefaultRange != "") txt.Append($"DefaultRange: {DefaultRange}, ");
            if (IconIndex != null) txt.Append($"IconIndex: {IconIndex}, ");
            if (IsAction != null) txt.Append($"IsAction: {IsAction}, ");
            if (IsCommunication != null) txt.Append($"IsCommunication: {IsCommunication}, ");
            if (IsExecuteable != null) txt.Append($"IsExecuteable: {IsExecuteable}, ");
            if (KeepUnchangedByLoadingDefaultFlag != null) txt.Append($"KeepUnchangedByLoadingDefaultFlag: {KeepUnchangedByLoadingDefaultFlag}, ");
            if (IsInvalid != null) txt.Append($"IsInvalid: {IsInvalid}, ");
            if (LowerLimitActive != null) txt.Append($"LowerLimitActive: {LowerLimitActive}, ");
            if (UpperLimitActive != null) txt.Append($"UpperLimitActive: {UpperLimitActive}, ");
            if (IsModified != null) txt.Append($"IsModified: {IsModified}, ");
            if (HasInfo != null) txt.Append($"HasInfo: {HasInfo}, ");
            if (IsDirect != null) txt.Append($"IsDirect: {IsDirect}, ");
            if (HasStatus != null) txt.Append($"HasStatus: {HasStatus}, ");
            if (HasCommunicationEntries != null) txt.Append($"HasCommunicationEntries: {HasCommunicationEntries}, ");
            if (IsDefaultValueConst != null) txt.Append($"IsDefaultValueConst: {IsDefaultValueConst}, ");
            // The enum value prints by its name, for example "DataSource: device".
            if (DataSource != null) txt.Append($"DataSource: {DataSource}, ");
            if (ErrorMessage != "") txt.Append($"ErrorMessage: {ErrorMessage}, ");
            if (CommunicationItem != "") txt.Append($"CommunicationItem: {CommunicationItem}, ");
            if (IsVisible != null) txt.Append($"IsVisible: {IsVisible}, ");
            if (IsReadable != null) txt.Append($"IsReadable: {IsReadable}, ");
            if (IsWriteable != null) txt.Append($"IsWriteable: {IsWriteable}, ");
            if (IsLocked != null) txt.Append($"IsLocked: {IsLocked}, ");            
            if (Aspects != null && Aspects != "") txt.Append($"Aspects: {Aspects}, ");
            if (Persistence != null) txt.Append($"Persistence: {Persistence}, ");

            // Drops the trailing ", " left by the last entry. Example: Name "Speed" and Unit "rpm"
            // give "Name: Speed, Unit: rpm". Every entry is longer than two characters, so the
            // test only skips the empty case.
            if (txt.Length > 2) txt.Remove(txt.Length - 2, 2);
            PreviewText = txt.ToString();
            // An empty preview shrinks the collapsed width to 20, and any text restores the
            // default of 150.
            if ( PreviewText == "")
            {
                Width = 20;
            }
            else
            {
                Width = 150;
            }
        }

        /// <summary>
        /// Counts the set fields with the same tests and order as makePreviewText, so the result
        /// ranges from 0 to 33. A field added to one of the two methods must be added to the other
        /// to keep the count and the preview in step.
        /// </summary>
        public int GetNumberOfChecks()
        {
            int checks= 0;
            if (Name != "")  checks++;
            if (ShortName != "") checks++;
            if (Unit != "") checks++;
            if (Comment != "") checks++;
            if (RawValue != "") checks++;
            if (ProcessedValue != "") checks++;
            if (Range != "") checks++;
            if (MinValue != null) checks++;
            if (MaxValue != null) checks++;
            if (DefaultRange != "") checks++;
            if (IconIndex != null) checks++;
            if (IsAction != null) checks++;
            if (IsCommunication != null) checks++;
            if (IsExecuteable != null) checks++;
            if (KeepUnchangedByLoadingDefaultFlag != null) checks++;
            if (IsInvalid != null) checks++;
            if (LowerLimitActive != null) checks++;
            if (UpperLimitActive != null) checks++;
            if (IsModified != null) checks++;
            if (HasInfo != null) checks++;
            if (IsDirect != null) checks++;
            if (HasStatus != null) checks++;
            if (HasCommunicationEntries != null) checks++;
            if (IsDefaultValueConst != null) checks++;
            // DataSource counts once, however many boxes are checked, because the flags themselves
            // are not counted.
            if (DataSource != null) checks++;
            if (ErrorMessage != "") checks++;
            if (CommunicationItem != "") checks++;
            if (IsVisible != null) checks++;
            if (IsReadable != null) checks++;
            if (IsWriteable != null) checks++;
            if (IsLocked != null) checks++;
            // Like the preview, this needs the null test because Aspects alone can return null.
            if (Aspects != null && Aspects != "") checks++;
            if (Persistence != null) checks++;
            return checks;
        }

        public virtual void Dispose()
        {      
            // Removes only this object's own subscription. Afterwards, edits still reach the
            // record and outside listeners, but the preview, DataSource and the owner are no
            // longer updated.
            this.PropertyChanged -= CWatchParameterInfoViewModel_PropertyChanged;                            
        }

    }
}
