using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.SSGUIF;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A parameter of the module database (a row of table "_Parameters"). It keeps the raw value,
    /// the value as the device holds it; the processed value is what the user sees, made by the
    /// convert hooks of the parameter or by the formatting of the parameter class.
    /// </summary>
    public abstract partial class CBaseParameter : IBaseParameter, ITreeItem, ITV4Parameter, IParameterLayout
    {
        private string m_strValue = "";
        private string m_strNameId = "";
        private string m_strShortNameId = "";
        private string m_strUnitId = "";
        private string m_strHelpId = "";
        private string m_strCommentId = "";
        private CTurboDataTable m_table;
        private int m_nRow;

        protected CBaseParameter(CBaseDatabase a_database, int a_nId)
        {
            database = a_database;
            id = a_nId;
        }

        private TParameterFlags m_parameterFlags;
        private TTreeItemFlags m_treeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;

        public event TParameterValueChangedDelegate parameterValueChangedEvent;

        public event TParameterValueChangedDelegate parameterFlagsChangedEvent;

        public CBaseDatabase database { get; }

        IBaseDatabase ITreeItem.database
        {
            get { return database; }
        }

        public int id { get; }

        public string name
        {
            get { return database.translate(m_strNameId); }
        }

        public string shortName
        {
            get { return m_strShortNameId.Length == 0 ? name : database.translate(m_strShortNameId); }
        }

        public string unit
        {
            get { return database.translate(m_strUnitId); }
        }

        public string help
        {
            get { return database.translate(m_strHelpId); }
        }

        public string comment
        {
            get { return database.translate(m_strCommentId); }
        }

        public string defaultValue { get; private set; } = "";

        public string communicationItem { get; private set; } = "";

        public int readLevel { get; private set; }

        public int writeLevel { get; private set; }

        public bool actionFlag { get; private set; }

        public bool executeFlag { get; private set; }

        public bool infoFlag { get; private set; }

        public bool modifiedFlag { get; set; }

        public bool invalidFlag { get; set; }

        public string errorMessage { get; set; } = "";

        public int iconIndex { get; set; } = -1;

        public TParameterDataSource parameterSource { get; set; }

        /// <summary>
        /// The object (a medium, a tank, ...) the parameter belongs to: column ObjectGroup.
        /// </summary>
        public CObjectParameterLink objectParameterLink { get; private set; } = new CObjectParameterLink("");

        private DateTime m_lastDeviceTime;

        /// <summary>
        /// When the value was last read from or written to the device; setting it raises
        /// lastDeviceTimeChangedEvent.
        /// </summary>
        public DateTime lastDeviceTime
        {
            get { return m_lastDeviceTime; }
            set
            {
                m_lastDeviceTime = value;
                lastDeviceTimeChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler lastDeviceTimeChangedEvent;

        /// <summary>
        /// The colour of the parameter's graphs as ARGB (0xAARRGGBB); 0 for none.
        /// </summary>
        public int defaultColor { get; private set; }

        /// <summary>
        /// The raw values a graph of the parameter shows at first; NaN when not given.
        /// </summary>
        public double defaultRangeMin { get; private set; } = double.NaN;

        public double defaultRangeMax { get; private set; } = double.NaN;

        public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_source)
        {
            parameterSource = a_source;
            setProcessed(a_strValue);
        }

        public void setParameterSourceAccordingToCurrentAction()
        {
            IOperatingMode operatingMode = database.getAdditionalValue("OperatingMode") as IOperatingMode;
            TTV4Action action = operatingMode == null ? TTV4Action.None : operatingMode.getAction();
            if ((action & (TTV4Action.All | TTV4Action.Read)) != 0)
            {
                parameterSource = TParameterDataSource.device;
            }
            else if ((action & (TTV4Action.Edit | TTV4Action.Write)) != 0)
            {
                parameterSource = TParameterDataSource.userAction;
            }
        }

        public IEnumerable<IBaseParameter> getDirectCommunicationDependetParameters()
        {
            return hooks.SelectMany(h => h.getParameterArguments(database)).Where(p => p != this).Distinct().ToList();
        }

        public IBaseTreeNode currentTreeNode
        {
            get { return database.currentTreeTable?.getParameterTreeNodes(this).FirstOrDefault(); }
        }

        public TParameterFlags parameterFlags
        {
            get { return m_parameterFlags; }
            set
            {
                m_parameterFlags = value;
                parameterFlagsChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public TTreeItemFlags treeItemFlags
        {
            get { return m_treeItemFlags; }
            set
            {
                m_treeItemFlags = value;
                parameterFlagsChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public TDirectoryFlags directoryFlags { get; set; }

        /// <summary>
        /// Hidden by its flags: the tree does not show it.
        /// </summary>
        public bool isHiddenByFlags
        {
            get { return (parameterFlags & (TParameterFlags.FlagHide | TParameterFlags.FlagInvisible)) != 0 || (treeItemFlags & TTreeItemFlags.item_visible) == 0; }
        }

        /// <summary>
        /// Read-only by its flags: the user can't edit it.
        /// </summary>
        public bool isReadOnlyByFlags
        {
            get { return (parameterFlags & (TParameterFlags.FlagReadOnly | TParameterFlags.FlagDisabled)) != 0 || (treeItemFlags & TTreeItemFlags.item_writeable) == 0; }
        }

        public virtual bool upperLimitFlag
        {
            get { return false; }
        }

        public virtual bool lowerLimitFlag
        {
            get { return false; }
        }

        public virtual double minValue
        {
            get { return double.MinValue; }
        }

        public virtual double maxValue
        {
            get { return double.MaxValue; }
        }

        public CHookCall convertToProcessedHook { get; private set; }

        public CHookCall convertToRawHook { get; private set; }

        public CHookCall rangeHook { get; private set; }

        public CHookCall preEditHook { get; private set; }

        public CHookCall postEditHook { get; private set; }

        public CHookCall preReadHook { get; private set; }

        public CHookCall postReadHook { get; private set; }

        public CHookCall preWriteHook { get; private set; }

        public CHookCall postWriteHook { get; private set; }

        /// <summary>
        /// Edits the value in place of the program's dialog (a dialog of the device module).
        /// </summary>
        public CHookCall editHook { get; private set; }

        /// <summary>
        /// Computes the default value from other parameters.
        /// </summary>
        public CHookCall defaultHook { get; private set; }

        /// <summary>
        /// The raw value as text (invariant culture for numbers).
        /// </summary>
        public string Value
        {
            get { return m_strValue; }
            set
            {
                string strValue = value ?? "";
                if (strValue == m_strValue)
                {
                    return;
                }
                m_strValue = strValue;
                modifiedFlag = true;
                parameterValueChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public double doubleValue
        {
            get
            {
                double.TryParse(m_strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue);
                return dValue;
            }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public int intValue
        {
            get { return (int)doubleValue; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Reads the columns of the parameter row that every parameter class has.
        /// </summary>
        protected internal virtual void load(CTurboDataTable a_table, int a_nRow)
        {
            m_table = a_table;
            m_nRow = a_nRow;
            m_strNameId = CBaseDatabase.getItem(a_table, "Name", a_nRow);
            m_strShortNameId = CBaseDatabase.getItem(a_table, "ShortName", a_nRow);
            m_strUnitId = CBaseDatabase.getItem(a_table, "Unit", a_nRow);
            m_strHelpId = CBaseDatabase.getItem(a_table, "Help", a_nRow);
            m_strCommentId = CBaseDatabase.getItem(a_table, "Comment", a_nRow);
            defaultValue = CBaseDatabase.getItem(a_table, "Default", a_nRow);
            communicationItem = CBaseDatabase.getItem(a_table, "CommunicationItem", a_nRow);
            readLevel = CBaseDatabase.parseInt(CBaseDatabase.getItem(a_table, "ReadLevel", a_nRow), 0);
            writeLevel = CBaseDatabase.parseInt(CBaseDatabase.getItem(a_table, "WriteLevel", a_nRow), 0);
            actionFlag = CBaseDatabase.parseBool(CBaseDatabase.getItem(a_table, "Action", a_nRow), false);
            executeFlag = CBaseDatabase.parseBool(CBaseDatabase.getItem(a_table, "Execute", a_nRow), false);
            infoFlag = CBaseDatabase.parseBool(CBaseDatabase.getItem(a_table, "Info", a_nRow), false);
            objectParameterLink = new CObjectParameterLink(CBaseDatabase.getItem(a_table, "ObjectGroup", a_nRow));
            convertToProcessedHook = hook(a_table, "ConvertToProcessed", a_nRow);
            convertToRawHook = hook(a_table, "ConvertToRaw", a_nRow);
            rangeHook = hook(a_table, "Range", a_nRow);
            preEditHook = hook(a_table, "PreEdit", a_nRow);
            postEditHook = hook(a_table, "PostEdit", a_nRow);
            preReadHook = hook(a_table, "PreRead", a_nRow);
            postReadHook = hook(a_table, "PostRead", a_nRow);
            preWriteHook = hook(a_table, "PreWrite", a_nRow);
            postWriteHook = hook(a_table, "PostWrite", a_nRow);
            editHook = hook(a_table, "Edit", a_nRow);
            defaultHook = hook(a_table, "DefaultHook", a_nRow);
            string strColor = CBaseDatabase.getItem(a_table, "DefaultColor", a_nRow).Trim();
            bool bHex = strColor.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
            long nColor;
            defaultColor = long.TryParse(bHex ? strColor.Substring(2) : strColor, bHex ? NumberStyles.HexNumber : NumberStyles.Integer, CultureInfo.InvariantCulture, out nColor) ? unchecked((int)nColor) : 0;
            defaultRangeMin = CBaseDatabase.parseDouble(CBaseDatabase.getItem(a_table, "DefaultRangeMin", a_nRow), double.NaN);
            defaultRangeMax = CBaseDatabase.parseDouble(CBaseDatabase.getItem(a_table, "DefaultRangeMax", a_nRow), double.NaN);
            m_strValue = defaultValue;
        }

        private static CHookCall hook(CTurboDataTable a_table, string a_strColumn, int a_nRow)
        {
            string strHook = CBaseDatabase.getItem(a_table, a_strColumn, a_nRow);
            return strHook.Trim().Length == 0 ? null : new CHookCall(strHook);
        }

        /// <summary>
        /// All hooks of the parameter, for finding the parameters they depend on.
        /// </summary>
        public IEnumerable<CHookCall> hooks
        {
            get
            {
                foreach (CHookCall hookCall in new[] { convertToProcessedHook, convertToRawHook, rangeHook, preEditHook, postEditHook, preReadHook, postReadHook, preWriteHook, postWriteHook, editHook, defaultHook })
                {
                    if (hookCall != null)
                    {
                        yield return hookCall;
                    }
                }
            }
        }

        public bool hasCommunicationEntries
        {
            get { return communicationItem.Length > 0; }
        }

        public bool isDefaultValueConst
        {
            get { return defaultHook == null; }
        }

        /// <summary>
        /// Number of elements of an array parameter (column "Dimension"; 1: no array); element i is
        /// the parameter with the id id + i * dimensionIDInc (column "DimensionIDInc").
        /// </summary>
        public int dimension
        {
            get { return CBaseDatabase.parseInt(getValue("Dimension"), 1); }
        }

        public int dimensionIDInc
        {
            get { return CBaseDatabase.parseInt(getValue("DimensionIDInc"), 1); }
        }

        public IEnumerable<IBaseParameter> getDependentParameters(string a_strAction, TDependencyResolveFlags a_flags)
        {
            IBaseTreeNode node = currentTreeNode;
            return node == null ? Enumerable.Empty<IBaseParameter>() : database.currentTreeTable.getDependentParameters(a_strAction, node.id, a_flags);
        }

        public virtual CSimpleActionResult preRead(IList<IDelayedOperation> a_delayedOperations)
        {
            return callCommunicationHook(preReadHook, a_delayedOperations);
        }

        public virtual CSimpleActionResult postRead(IList<IDelayedOperation> a_delayedOperations)
        {
            return callCommunicationHook(postReadHook, a_delayedOperations);
        }

        public virtual CSimpleActionResult preWrite(IList<IDelayedOperation> a_delayedOperations)
        {
            return callCommunicationHook(preWriteHook, a_delayedOperations);
        }

        public virtual CSimpleActionResult postWrite(IList<IDelayedOperation> a_delayedOperations)
        {
            return callCommunicationHook(postWriteHook, a_delayedOperations);
        }

        public virtual CSimpleActionResult preEdit(IList<IDelayedOperation> a_delayedOperations)
        {
            return callCommunicationHook(preEditHook, a_delayedOperations);
        }

        public bool isReadable
        {
            get { return communicationItem.Length > 0 && database.userLevel >= readLevel; }
        }

        public bool isWriteable
        {
            get { return communicationItem.Length > 0 && !actionFlag && database.userLevel >= writeLevel && (parameterFlags & TParameterFlags.FlagWriteProtect) == 0 && (treeItemFlags & TTreeItemFlags.item_writeable) != 0; }
        }

        public string getProcessed()
        {
            return getProcessedFromRaw(m_strValue).Value;
        }

        /// <summary>
        /// The processed text of a raw value: the convert hook's answer, or the formatting of the
        /// parameter class; with the number behind it (a text answer of the hook: the text read as
        /// a number, else NaN).
        /// </summary>
        public TConvertInResult getProcessedFromRaw(string a_strRaw)
        {
            if (convertToProcessedHook == null)
            {
                return new TConvertInResult(formatProcessed(a_strRaw)) { convertedValue = processedNumber(a_strRaw) };
            }
            object result = database.callHook(convertToProcessedHook, this, null, new CConstantTreeItem(a_strRaw));
            if (result is TConvertInResult convertResult)
            {
                iconIndex = convertResult.iconIndex;
                return convertResult;
            }
            string strProcessed = result as string ?? "";
            return new TConvertInResult(strProcessed)
            {
                convertedValue = double.TryParse(strProcessed, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue) ? dValue : double.NaN
            };
        }

        /// <summary>
        /// The number behind the processed value of the parameter class; NaN for texts.
        /// </summary>
        protected virtual double processedNumber(string a_strRaw)
        {
            return double.NaN;
        }

        /// <summary>
        /// The text of a column of the parameter's row in "_Parameters"; "" gives the value, null a
        /// column the row does not have.
        /// </summary>
        public string getValue(string a_strColumn)
        {
            if (String.IsNullOrEmpty(a_strColumn))
            {
                return Value;
            }
            return m_table != null && m_table.containsColumn(a_strColumn) ? m_table.getItem(a_strColumn, m_nRow) : null;
        }

        /// <summary>
        /// Sets the raw value from a processed text; a text that gives no raw value (outside the
        /// range, not in the list, not a number) throws an ArgumentException.
        /// </summary>
        public void setProcessed(string a_strProcessed)
        {
            Value = getRawFromProcessed(a_strProcessed);
        }

        public string getRawFromProcessed(string a_strProcessed)
        {
            string strRaw;
            if (convertToRawHook == null)
            {
                strRaw = parseProcessed(a_strProcessed);
            }
            else
            {
                object result = database.callHook(convertToRawHook, this, null, new CConstantTreeItem(a_strProcessed));
                strRaw = result is TConvertInResult convertResult ? convertResult.Value : result as string;
            }
            if (strRaw == null)
            {
                throw new ArgumentException("No valid value for parameter " + id + ": " + a_strProcessed);
            }
            return strRaw;
        }

        /// <summary>
        /// The processed text of a raw value when the parameter has no convert hook.
        /// </summary>
        protected virtual string formatProcessed(string a_strRaw)
        {
            return a_strRaw;
        }

        /// <summary>
        /// The raw value of a processed text when the parameter has no convert hook; null if the
        /// text is no valid value.
        /// </summary>
        protected virtual string parseProcessed(string a_strProcessed)
        {
            return a_strProcessed;
        }

        /// <summary>
        /// The range string of the parameter: the answer of its range hook, or "".
        /// </summary>
        public string rangeString
        {
            get { return rangeHook == null ? "" : (database.callHook(rangeHook, this, null) as string ?? ""); }
        }

        /// <summary>
        /// Sets the default value of the database; a parameter with a default hook takes the
        /// hook's answer.
        /// </summary>
        public void loadDefault()
        {
            Value = defaultHook == null ? defaultValue : database.callHook(defaultHook, this, null) as string ?? defaultValue;
        }

        /// <summary>
        /// Edits the parameter: the pre-edit hook, the edit of the parameter class (a dialog of the
        /// program), then the post-edit hook. A failing pre-edit hook or a cancelled edit ends
        /// the edit with DoNotProcess.
        /// </summary>
        public CSimpleEditActionResult edit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
        {
            if (preEditHook != null && !isSuccess(database.callHook(preEditHook, this, a_delayedOperations)))
            {
                return CSimpleEditActionResult.DoNotProcess;
            }
            CSimpleEditActionResult result = editHook == null ? editValue(a_treeNode, a_delayedOperations) : editByHook(a_delayedOperations);
            if (!result.success)
            {
                return result;
            }
            return postEdit(a_delayedOperations) ? result : CSimpleEditActionResult.DoNotProcess;
        }

        /// <summary>
        /// Runs the post-edit hook; false if the hook reports a failure.
        /// </summary>
        public bool postEdit(IList<IDelayedOperation> a_delayedOperations)
        {
            return postEditHook == null || isSuccess(database.callHook(postEditHook, this, a_delayedOperations));
        }

        /// <summary>
        /// The edit hook edits the value itself; its answer (a CSimpleEditActionResult or a bool)
        /// tells whether the edit is to be taken.
        /// </summary>
        private CSimpleEditActionResult editByHook(IList<IDelayedOperation> a_delayedOperations)
        {
            object answer = database.callHook(editHook, this, a_delayedOperations);
            return answer as CSimpleEditActionResult ?? new CSimpleEditActionResult(isSuccess(answer));
        }

        /// <summary>
        /// The edit of the value itself; the program's parameter classes show their dialog here.
        /// </summary>
        protected virtual CSimpleEditActionResult editValue(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
        {
            return CSimpleEditActionResult.DoNotProcess;
        }

        /// <summary>
        /// Runs one of the read/write hooks of the parameter; true when there is none or it
        /// succeeds.
        /// </summary>
        public bool callCommunicationHook(CHookCall a_hook, IList<IDelayedOperation> a_delayedOperations)
        {
            return a_hook == null || isSuccess(database.callHook(a_hook, this, a_delayedOperations));
        }

        internal static bool isSuccess(object a_result)
        {
            if (a_result is CSimpleActionResult actionResult)
            {
                return actionResult.success;
            }
            if (a_result is bool bResult)
            {
                return bResult;
            }
            return a_result != null;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
