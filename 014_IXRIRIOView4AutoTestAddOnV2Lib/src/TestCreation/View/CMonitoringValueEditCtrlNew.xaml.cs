/*
 * Edits a boolean value expression for one row of a monitoring list, for one of three watch test
 * steps (pre, active, expected). WatchTestStep decides which string, which parameter-values view
 * model and which display-check model of the bound row the accessors read and write; any step
 * other than PreValues or ActiveValues falls back to the expected-values members. Setting Value
 * parses the text with CBoolParser and records parse errors through INotifyDataErrorInfo. It then
 * raises a Value notification, which the control's own handler answers on the dispatcher by
 * re-evaluating which list entries the expression selects and rebuilding the preview text.
 * Checkbox and button clicks feed back into Value. Display-check view models are created lazily
 * when the popup opens and, together with the parameter-values view model, drive a combined count
 * of checks.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.TestSteps;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View
{
    public partial class CMonitoringValueEditCtrl : UserControl, IValueEditCtrl, INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Backing store for Parameter; the Parameter getter casts whatever is stored here to
        /// CWatchParameterItem.
        /// </summary>
        private static readonly DependencyProperty WatchParameterProperty = DependencyProperty.Register("Parameter", typeof(CAutoTestBasisParameter), typeof(CMonitoringValueEditCtrl), new FrameworkPropertyMetadata(null));
        private static readonly DependencyProperty checkedItemsProperty = DependencyProperty.Register("checkedItems", typeof(string), typeof(CMonitoringValueEditCtrl), new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// Holds the full list of selectable items. Its change callback is entries_Changed, while
        /// filtering into entriesFiltered is started by the CLR setter of entries.
        /// </summary>
        private static readonly DependencyProperty entriesProperty = DependencyProperty.Register("entries", typeof(IList<CMultiSelectItem>), typeof(CMonitoringValueEditCtrl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(entries_Changed)));
        private static readonly DependencyProperty stateProperty = DependencyProperty.Register("state", typeof(StateValueEditCtrl), typeof(CMonitoringValueEditCtrl), new FrameworkPropertyMetadata(StateValueEditCtrl.Undef));
        /// <summary>
        /// The change callback text_Changed only reads monitoringListViewEntry; reparsing for new
        /// text is done in the CLR setter of text.
        /// </summary>
        private static readonly DependencyProperty textProperty = DependencyProperty.Register("text", typeof(string), typeof(CMonitoringValueEditCtrl), new FrameworkPropertyMetadata(string.Empty, new PropertyChangedCallback(text_Changed)));
        private static readonly DependencyProperty monitoringListViewEntryProperty = DependencyProperty.Register("monitoringListViewEntry", typeof(CMonitoringListViewEntry), typeof(CMonitoringValueEditCtrl));
        /// <summary>
        /// The callback forwards changes of this dependency property as a PropertyChanged
        /// notification for IsOrExpression; the CLR property of the same name keeps its own field
        /// m_IsOrExpression.
        /// </summary>
        private static readonly DependencyProperty IsOrExpressionProperty = DependencyProperty.Register("IsOrExpression", typeof(bool), typeof(CMonitoringValueEditCtrl), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsOrExpressionChanged)));
        /// <summary>
        /// Registered without metadata, so its default is the enum's zero value; every step switch
        /// below routes values other than PreValues and ActiveValues to the expected-values branch.
        /// </summary>
        private static readonly DependencyProperty WatchTestStepProperty = DependencyProperty.Register("WatchTestStep", typeof(CWatchTestStep.EWatchTestStep), typeof(CMonitoringValueEditCtrl));

        /// <summary>
        /// Timing entry created in the constructor, closed in UserControl_Loaded and then set to
        /// null.
        /// </summary>
        private CServerDiagnosticData.TimeItem? m_perfData;
        /// <summary>
        /// Parser for the current Value. It is null until Value or text is set, and the text setter
        /// resets it to null so the Value setter is forced to build a new one.
        /// </summary>
        private CBoolParser? m_ValuesParser;

        #region Deklaration

        /// <summary>
        /// Getter returns the row's parameter-values view model for the current step, or null when
        /// no row is bound.
        /// </summary>
        public CWatchParameterInfoViewModel? GetSetParameterValuesViewModel
        {
            get
            {
                if (this.monitoringListViewEntry == null)
                {
                    return null;
                }
                switch (this.WatchTestStep)
                {
                    case CWatchTestStep.EWatchTestStep.PreValues:
                        return this.monitoringListViewEntry.WatchParameterInfosPreViewModel;
                    case CWatchTestStep.EWatchTestStep.ActiveValues:
                        return this.monitoringListViewEntry.WatchParameterInfosActiveViewModel;
                    case CWatchTestStep.EWatchTestStep.ExpectedValues:
                        return this.monitoringListViewEntry.WatchParameterInfosExpectedViewModel;
                    default:
                        return this.monitoringListViewEntry.WatchParameterInfosExpectedViewModel;
                }
            }
            // The assigned value is only checked for null. The setter re-wires
            // ParameterValuesViewModel_PropertyChanged to the row's view model for the current
            // step and refreshes the check counter.
            set
            {
                if (this.monitoringListViewEntry == null || value == null)
                {
                    return;
                }
                // Detaching first means that repeated sets for the same step leave exactly one
                // handler attached instead of stacking duplicates.
                if (this.GetSetParameterValuesViewModel != null)
                {
                    this.GetSetParameterValuesViewModel.PropertyChanged -= this.ParameterValuesViewModel_PropertyChanged;
                }
                switch (this.WatchTestStep)
                {
                    case CWatchTestStep.EWatchTestStep.PreValues:
                        this.monitoringListViewEntry.WatchParameterInfosPreViewModel.PropertyChanged += this.ParameterValuesViewModel_PropertyChanged;
                        break;
                    case CWatchTestStep.EWatchTestStep.ActiveValues:
                        this.monitoringListViewEntry.WatchParameterInfosActiveViewModel.PropertyChanged += this.ParameterValuesViewModel_PropertyChanged;
                        break;
                    case CWatchTestStep.EWatchTestStep.ExpectedValues:
                        this.monitoringListViewEntry.WatchParameterInfosExpectedViewModel.PropertyChanged += this.ParameterValuesViewModel_PropertyChanged;
                        break;
                    default:
                        this.monitoringListViewEntry.WatchParameterInfosExpectedViewModel.PropertyChanged += this.ParameterValuesViewModel_PropertyChanged;
                        break;
                }
                // Recomputes NumberOfParameterInfoChecks and the display-check text now that the
                // handler is attached.
                this.updateParameterViewModelCounter();
            }
        }
        /// <summary>
        /// One lazily created display-check view model per step, built by OpenPopup and cached, so
        /// reopening the popup reuses the same instance and its subscription.
        /// </summary>
        private CDisplayCheckViewModel? DisplayCheckReferencePreViewModel { get; set; } = null;
        private CDisplayCheckViewModel? DisplayCheckReferenceActiveViewModel { get; set; } = null;
        private CDisplayCheckViewModel? DisplayCheckReferenceExpectedViewModel { get; set; } = null;


        private bool m_OpenPopup = false;
        /// <summary>
        /// Raises its own notification on every set. Only on opening, and only with a watch
        /// parameter, does it refresh the check counter and create the display-check view model for
        /// the current step if that is still missing.
        /// </summary>
        public bool OpenPopup
        {
            get
            {
                return this.m_OpenPopup;
            }
            set
            {
                this.m_OpenPopup = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OpenPopup"));

                // Closing does nothing more; from now on GetDisplayCheckViewModel returns null
                // because it checks OpenPopup first.
                if (!this.m_OpenPopup)
                    return;

                if (this.WatchParameter is null)
                    return;
                // Lets the popup binding pick up an already cached view model before the lazy
                // creation below runs.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GetDisplayCheckViewModel"));
                updateParameterViewModelCounter();

                var tc_control = CSingletonData.Instance.TestExecutionControlUnit;
                try
                {
                    // Each branch builds the view model from the step's own display-check
                    // reference and subscribes it so area changes update the counter. A second
                    // notification is then sent, because the first one was raised while the field
                    // was still null.
                    switch (this.WatchTestStep)
                    {
                        case CWatchTestStep.EWatchTestStep.PreValues:
                            if (this.DisplayCheckReferencePreViewModel is null)
                            {
                                this.DisplayCheckReferencePreViewModel = new CDisplayCheckViewModel(tc_control, this.WatchParameter.DisplayCheckReferencePre, this.WatchParameter);
                                this.DisplayCheckReferencePreViewModel.PropertyChanged += ParameterValuesViewModel_PropertyChanged;
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GetDisplayCheckViewModel"));
                            }
                            break;
                        case CWatchTestStep.EWatchTestStep.ActiveValues:
                            if (this.DisplayCheckReferenceActiveViewModel is null)
                            {
                                this.DisplayCheckReferenceActiveViewModel = new CDisplayCheckViewModel(tc_control, this.WatchParameter.DisplayCheckReferenceActive, this.WatchParameter);
                                this.DisplayCheckReferenceActiveViewModel.PropertyChanged += ParameterValuesViewModel_PropertyChanged;
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GetDisplayCheckViewModel"));
                            }
                            break;
                        case CWatchTestStep.EWatchTestStep.ExpectedValues:
                            if (this.DisplayCheckReferenceExpectedViewModel is null)
                            {
                                this.DisplayCheckReferenceExpectedViewModel = new CDisplayCheckViewModel(tc_control, this.WatchParameter.DisplayCheckReferenceExpected, this.WatchParameter);
                                this.DisplayCheckReferenceExpectedViewModel.PropertyChanged += ParameterValuesViewModel_PropertyChanged;
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GetDisplayCheckViewModel"));
                            }
                            break;
                    }


                }
                catch (AutoTestAddOnV2Lib.Utilities.AddonConfig.CAddonConfig.CConfigException ex)
                {
                    // The exception is raised before the field is assigned, so the step's view
                    // model stays null and the next opening of the popup tries to build it again.
                    MessageBox.Show(ex.Message, "Config Error");
                    return;
                }

            }
        }

        /// <summary>
        /// Returns the cached view model for the current step, but only while the popup is open and
        /// a watch parameter is set. It can still be null if OpenPopup could not create it.
        /// </summary>
        public CDisplayCheckViewModel? GetDisplayCheckViewModel
        {
            get
            {
                if (!this.OpenPopup)
                {
                    return null;
                }
                if (this.WatchParameter is null)
                {
                    return null;
                }
                switch (this.WatchTestStep)
                {
                    case CWatchTestStep.EWatchTestStep.PreValues:
                        return this.DisplayCheckReferencePreViewModel;
                    case CWatchTestStep.EWatchTestStep.ActiveValues:
                        return this.DisplayCheckReferenceActiveViewModel;
                    case CWatchTestStep.EWatchTestStep.ExpectedValues:
                        return this.DisplayCheckReferenceExpectedViewModel;
                    default:
                        return this.DisplayCheckReferenceExpectedViewModel;
                }
            }
        }
        /// <summary>
        /// Returns the step's display-check model straight from the watch parameter, whether or not
        /// the popup is open; updateParameterViewModelCounter counts its areas.
        /// </summary>
        public CDisplayCheckReference? GetDisplayCheckModel()
        {
            if (this.WatchParameter is null)
            {
                return null;
            }
            switch (this.WatchTestStep)
            {
                case CWatchTestStep.EWatchTestStep.PreValues:
                    return this.WatchParameter.DisplayCheckReferencePre;
                case CWatchTestStep.EWatchTestStep.ActiveValues:
                    return this.WatchParameter.DisplayCheckReferenceActive;
                case CWatchTestStep.EWatchTestStep.ExpectedValues:
                    return this.WatchParameter.DisplayCheckReferenceExpected;
                default:
                    return this.WatchParameter.DisplayCheckReferenceExpected;
            }
        }

        /// <summary>
        /// Despite its name this serves all three steps: it reads or writes the row's PreValues,
        /// ActiveValues or ExpectedValues string. It yields an empty string, and ignores writes,
        /// when no row is bound.
        /// </summary>
        public string? GetSetExpectedValue
        {
            get
            {
                if (this.monitoringListViewEntry == null)
                {
                    return "";
                }

                switch (this.WatchTestStep)
                {
                    case CWatchTestStep.EWatchTestStep.PreValues:
                        return this.monitoringListViewEntry.PreValues;
                    case CWatchTestStep.EWatchTestStep.ActiveValues:
                        return this.monitoringListViewEntry.ActiveValues;
                    case CWatchTestStep.EWatchTestStep.ExpectedValues:
                        return this.monitoringListViewEntry.ExpectedValues;
                    default:
                        return this.monitoringListViewEntry.ExpectedValues;
                }
            }
            set
            {
                if (this.monitoringListViewEntry == null)
                {
                    return;
                }
                switch (this.WatchTestStep)
                {
                    case CWatchTestStep.EWatchTestStep.PreValues:
                        this.monitoringListViewEntry.PreValues = value;
                        break;
                    case CWatchTestStep.EWatchTestStep.ActiveValues:
                        this.monitoringListViewEntry.ActiveValues = value;
                        break;
                    case CWatchTestStep.EWatchTestStep.ExpectedValues:
                        this.monitoringListViewEntry.ExpectedValues = value;
                        break;
                    default:
                        this.monitoringListViewEntry.ExpectedValues = value;
                        break;
                }
            }
        }

        /// <summary>
        /// An empty string means no error. getValuesFromSelection stores an exception message here,
        /// and ValueFormatted and makePreviewTexts then show that message instead of an evaluated
        /// result.
        /// </summary>
        private string? m_errorMessage = "";

        /// <summary>
        /// Prüft rekursiv, ob ein BoolExpressionTree nur OR-Operatoren enthält.
        /// </summary>
        /// <param name="node">Der aktuelle Knoten im Tree</param>
        /// <returns>True, wenn nur OR-Operatoren im Tree vorhanden sind, ansonsten False.</returns>
        private bool boolExpressionContainsOnlyOr(CBoolTreeNode? node)
        {
            // Any token type other than AND, leaf values included, is accepted, so only an AND
            // node anywhere in the tree makes the result false.
            if (node == null)
                return true; // Ein leerer Knoten wird als "OR" betrachtet

            if (node.TokenType == AutoTestAddOnV2Lib.Utilities.BoolParser.BoolTokenType.AND)
                return false;

            // Rekursive Aufrufe für linken und rechten Teilbaum
            if (node.Left != null && !boolExpressionContainsOnlyOr(node.Left))
                return false;

            if (node.Right != null && !boolExpressionContainsOnlyOr(node.Right))
                return false;

            return true; // Wenn alle Knoten OR sind, wird der Tree als valid betrachtet
        }

        /// <summary>
        /// Preview text shown for the expression, written by makePreviewTexts.
        /// </summary>
        private string m_FormattedValue = "";
        public string? FormattedValue
        {
            get { return this.m_FormattedValue; }
            set
            {
                // Notifies only on a real change, so repeated preview rebuilds with the same text
                // cause no UI update.
                if (this.m_FormattedValue != value)
                {
                    this.m_FormattedValue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FormattedValue"));
                }
            }
        }

        /// <summary>
        /// Starts true. The Value setter sets it: true for an empty expression or one parsed
        /// without any AND, false otherwise. It switches between OR and AND display and between the
        /// two checkbox behaviours.
        /// </summary>
        private bool m_IsOrExpression = true;
        public bool IsOrExpression
        {
            get { return this.m_IsOrExpression; }
            set
            {
                if (this.m_IsOrExpression != value)
                {
                    this.m_IsOrExpression = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOrExpression"));
                    // IsOrVisible and IsAndVisible are derived from this field, so both are
                    // announced here as well.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOrVisible"));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAndVisible"));
                }
            }
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the hidden OR or AND element keeps its layout
        /// space and the surrounding layout does not shift when the mode toggles.
        /// </summary>
        public Visibility IsOrVisible
        {
            get
            {
                if (this.m_IsOrExpression)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }
        public Visibility IsAndVisible
        {
            get
            {
                if (this.m_IsOrExpression)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Three states: true or false from the last evaluation, and null when there is no compiled
        /// expression or evaluation threw. It is written only as a side effect of reading
        /// ValueFormatted.
        /// </summary>
        private bool? m_EvaluatedResult = false;
        public bool? EvaluatedResult
        {
            get
            {
                return this.m_EvaluatedResult;
            }
            set
            {
                if (value != this.m_EvaluatedResult)
                {
                    this.m_EvaluatedResult = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EvaluatedResult"));
                }
            }
        }
        /// <summary>
        /// The getter has side effects. It loads the watched parameter's current value into the
        /// row's VariableDict, applies and evaluates the expression, stores EvaluatedResult and
        /// returns the parser's formatted text. Checks run in a fixed order: stored error message,
        /// empty expression, missing execution unit or database, then evaluation.
        /// </summary>
        public string? ValueFormatted
        {
            get
            {
                try
                {
                    if (this.m_errorMessage != "")
                    {
                        return m_errorMessage;
                    }
                    if (this.m_ValuesParser == null || this.m_ValuesParser.CompiledStatement == "")
                    {
                        this.EvaluatedResult = null;
                        return "";
                    }
                    // Returns "--" without touching EvaluatedResult, which then keeps its previous
                    // value.
                    if (CSingletonData.Instance.TestExecutionControlUnit == null || CSingletonData.Instance.Database == null)
                        return "--";

                    if (this.WatchParameter is not null) {
                    // The tree node is looked up by the parameter's treeId. If it is not found,
                    // evaluation runs on whatever values VariableDict already holds.
                    var entry = CSingletonData.Instance.Database.currentTreeTable.nodeDictionary.GetValueOrDefault(this.WatchParameter.treeId);
                        if (entry is not null)
                            CSingletonData.Instance.TestExecutionControlUnit.SetParameterValue(entry.treeItemParameter, this.WatchParameter.itemId, monitoringListViewEntry.VariableDict);
                    }
                    // ApplyValues runs before Evaluate and ToFormattedString, both of which use
                    // the same VariableDict and RefResolver.
                    this.m_ValuesParser.ApplyValues(monitoringListViewEntry.VariableDict, CSingletonData.Instance.TestExecutionControlUnit.RefResolver);
                    this.EvaluatedResult = this.m_ValuesParser.Evaluate(monitoringListViewEntry.VariableDict, CSingletonData.Instance.TestExecutionControlUnit.RefResolver, false);
                    return this.m_ValuesParser.ToFormattedString(CSingletonData.Instance.TestExecutionControlUnit.RefResolver);

                }
                catch (Exception)
                {
                    // Any failure, including a missing row or resolver, gives an empty preview and
                    // an undetermined result instead of an exception in the binding.
                    this.EvaluatedResult = null;
                    return "";
                }
            }
        }

        /// <summary>
        /// The getter delegates to the row's string for the current step. The setter reparses only
        /// when the text differs or no parser exists; the text setter forces the second case by
        /// clearing the parser.
        /// </summary>
        public string? Value
        {
            get
            {
                return GetSetExpectedValue;
            }
            set
            {
                if (this.monitoringListViewEntry == null) return;

                if (this.GetSetExpectedValue != value || this.m_ValuesParser == null)
                {
                    if (value != "")
                    {
                        // Parsing resolves names against the row's VariableDict. Errors are
                        // recorded under the key "Value", because CallerMemberName in
                        // IsPropertyValid picks up this property's name.
                        this.m_ValuesParser = new CBoolParser(value);
                        bool parseResult = m_ValuesParser.Parse(monitoringListViewEntry.VariableDict);

                        this.IsPropertyValid(value, _ =>
                            parseResult
                                ? (true, Enumerable.Empty<object>())
                                : (false, m_ValuesParser.Errors.ToArray()));

                        // A failed parse also yields false here, so invalid text puts the control
                        // into AND mode, where IsAndVisible is Visible and checkbox clicks append
                        // values instead of rebuilding the list.
                        this.IsOrExpression = m_ValuesParser.IsParsed && boolExpressionContainsOnlyOr(m_ValuesParser.Root);
                    }
                    else
                    {
                        // An empty expression still gets a parser, so getValuesFromSelection can
                        // run and deselect every entry. Earlier errors are cleared, and OR mode is
                        // restored.
                        this.m_ValuesParser = new CBoolParser(value);
                        m_ValuesParser.Parse(monitoringListViewEntry.VariableDict);
                        this.IsPropertyValid(value, _ => (true, Enumerable.Empty<object>()));
                        this.IsOrExpression = true;

                    }

                    // The text is stored in the row even when parsing failed; the errors remain
                    // visible through INotifyDataErrorInfo.
                    GetSetExpectedValue = value;
                    // This notification reaches CMonitoringValueEditCtrl_PropertyChanged, which
                    // queues the re-evaluation of list selection and the preview rebuild on the
                    // dispatcher.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
                }

                // Raised even when the text did not change, so forced reparses still refresh the
                // preview binding.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValueFormatted"));
            }
        }

        /// <summary>
        /// Sum of the parameter-value checks and the display-check areas for the current step. The
        /// setter also drives NumberOfParameterChecksVisible: for example 3 gives Visible, while 0
        /// or a negative count gives Hidden.
        /// </summary>
        private int m_NumberOfParameterInfoChecks = 0;
        public int NumberOfParameterInfoChecks
        {
            get { return m_NumberOfParameterInfoChecks; }
            set
            {
                if (m_NumberOfParameterInfoChecks != value)
                {
                    m_NumberOfParameterInfoChecks = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NumberOfParameterInfoChecks"));

                    if (value > 0)
                    {
                        NumberOfParameterChecksVisible = Visibility.Visible;
                    }
                    else
                    {
                        NumberOfParameterChecksVisible = Visibility.Hidden;
                    }

                }
            }
        }

        private Visibility m_NumberOfParameterChecksVisible = Visibility.Hidden;
        public Visibility NumberOfParameterChecksVisible
        {
            get { return m_NumberOfParameterChecksVisible; }
            set
            {
                if (m_NumberOfParameterChecksVisible != value)
                {
                    m_NumberOfParameterChecksVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NumberOfParameterChecksVisible"));
                }
            }
        }

        /// <summary>
        /// True while getValuesFromSelection rewrites isSelected on the entries, so
        /// CheckBox_CheckedChanged returns early during that loop instead of writing the selection
        /// back into Value.
        /// </summary>
        private bool isUpdatingText = false;

        /// <summary>
        /// Marks each list entry as selected when the current expression is true for that entry's
        /// value. For every entry it puts the entry's numeric value into VariableDict as value, raw
        /// value and processed value, then evaluates. Example: entries "1", "2", "3" and an
        /// expression that is true only for 2 leave only the second entry checked.
        /// </summary>
        private void getValuesFromSelection()
        {
            if (this.entries == null)
                return;

            // Needs a successfully parsed expression; otherwise the checkboxes keep their current
            // state.
            if (this.m_ValuesParser == null || !this.m_ValuesParser.IsParsed)
                return;

            this.isUpdatingText = true;
            // The loop overwrites these three variables, so their previous contents are saved and
            // put back afterwards.
            object? originalValue = monitoringListViewEntry.VariableDict.GetValueOrDefault("value");
            object? originalValueRaw = monitoringListViewEntry.VariableDict.GetValueOrDefault("valueRaw");
            object? originalValueProcessed = monitoringListViewEntry.VariableDict.GetValueOrDefault("valueProcessed");

            bool is_error = false;

            foreach (var item in this.entries)
            {
                try
                {
                    // An empty compiled expression deselects every entry without evaluating
                    // anything.
                    if (this.m_ValuesParser.CompiledStatement == "")
                    {
                        item.isSelected = false;
                        continue;
                    }
                    // double.Parse uses the current culture. A value it cannot read throws, which
                    // stops the loop and leaves the remaining entries unchanged.
                    monitoringListViewEntry.VariableDict.SetParameterValue(double.Parse(item.value), double.Parse(item.value), double.Parse(item.value));

                    item.isSelected = this.m_ValuesParser.Evaluate(monitoringListViewEntry.VariableDict, CSingletonData.Instance.TestExecutionControlUnit.RefResolver, true);
                }
                catch (Exception ex)
                {
                    // The message stays in effect until a later run finishes without an exception.
                    this.m_errorMessage = ex.Message;
                    is_error = true;
                    break;
                }
            }
            // Only a complete run clears the stored error and refreshes ValueFormatted.
            if (!is_error)
            {
                this.m_errorMessage = "";
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValueFormatted"));
            }
            // The original variable values are restored after an error as well, so ValueFormatted
            // later evaluates against the watched parameter rather than the last list entry.
            monitoringListViewEntry.VariableDict.SetParameterValue(originalValue, originalValueRaw, originalValueProcessed);

            this.isUpdatingText = false;
        }
        #endregion

        #region ReferenceProperties

        /// <summary>
        /// Every step-dependent accessor in this control reads this value on each access rather
        /// than caching it.
        /// </summary>
        public CWatchTestStep.EWatchTestStep WatchTestStep
        {
            get
            {
                return (CWatchTestStep.EWatchTestStep)GetValue(WatchTestStepProperty);
            }
            set
            {
                SetValue(WatchTestStepProperty, value);
            }
        }
        /// <summary>
        /// True only for ExpectedValues itself, even though unknown steps use the expected-values
        /// members.
        /// </summary>
        public bool IsExpectedStep
        {
            get
            {
                return this.WatchTestStep == CWatchTestStep.EWatchTestStep.ExpectedValues;
            }
        }

        /// <summary>
        /// The bound row. It supplies the three step strings, the three parameter-values view
        /// models and the VariableDict used for parsing and evaluation.
        /// </summary>
        public CMonitoringListViewEntry monitoringListViewEntry
        {
            get
            {
                return (CMonitoringListViewEntry)GetValue(monitoringListViewEntryProperty);
            }
            set
            {


                SetValue(monitoringListViewEntryProperty, value);
            }
        }

        /// <summary>
        /// Selects which editor part is shown, through TextStateVisible and ListboxStateVisible.
        /// </summary>
        public StateValueEditCtrl state
        {
            get
            {
                return (StateValueEditCtrl)GetValue(stateProperty);
            }
            set
            {
                SetValue(stateProperty, value);
            }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the inactive editor takes no layout space.
        /// </summary>
        public Visibility TextStateVisible
        {
            get
            {
                if (this.state == StateValueEditCtrl.Text)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility ListboxStateVisible
        {
            get
            {
                if (this.state == StateValueEditCtrl.ListBox)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Assigning through this setter clears the parser before forwarding to Value, so the text
        /// is reparsed even when it equals the stored string.
        /// </summary>
        public string text
        {
            get
            {
                return (string)GetValue(textProperty);
            }
            set
            {
                SetValue(textProperty, value);
                this.m_ValuesParser = null;
                this.Value = value;
            }
        }
        /// <summary>
        /// Null assignments are ignored. The setter moves the Parameter_PropertyChanged
        /// subscription from the previous parameter to the new one, announces both Parameter and
        /// WatchParameter, and initialises the three Has flags.
        /// </summary>
        public CAutoTestBasisParameter? Parameter
        {
            get
            {
                return (CWatchParameterItem?)GetValue(WatchParameterProperty);
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                if (this.Parameter != null)
                {
                    this.Parameter.PropertyChanged -= Parameter_PropertyChanged;
                }
                SetValue(WatchParameterProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Parameter"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WatchParameter"));
                this.Parameter.PropertyChanged += Parameter_PropertyChanged;
                // Example: an ActiveValuesStr of "" gives false, and a PostActiveDelay or RowDelay
                // of 0 gives false for that flag.
                this.HasActiveValues = this.WatchParameter?.ActiveValuesStr != null && this.WatchParameter.ActiveValuesStr != "";
                this.HasPostActiveDelay = this.WatchParameter?.PostActiveDelay != 0;
                this.HasRowDelay = this.WatchParameter?.RowDelay != 0;
            }
        }

        /// <summary>
        /// Keeps the three Has flags in step with later edits of the parameter; all other property
        /// names are ignored.
        /// </summary>
        private void Parameter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveValuesStr")
            {
                this.HasActiveValues = this.WatchParameter?.ActiveValuesStr != null && this.WatchParameter.ActiveValuesStr != "";

            }
            if (e.PropertyName == "PostActiveDelay")
            {
                this.HasPostActiveDelay = this.WatchParameter?.PostActiveDelay != 0;

            }
            if (e.PropertyName == "RowDelay")
            {
                this.HasRowDelay = this.WatchParameter?.RowDelay != 0;

            }
        }

        /// <summary>
        /// The same object as Parameter, typed as a watch parameter item.
        /// </summary>
        public CWatchParameterItem? WatchParameter
        {
            get
            {
                return (CWatchParameterItem?)this.Parameter;
            }
        }
        /// <summary>
        /// UI flags that are recomputed from the watch parameter by the Parameter setter and by
        /// Parameter_PropertyChanged.
        /// </summary>
        private bool m_HasActiveValues = false;
        private bool m_HasPostActiveDelay = false;
        private bool m_HasRowDelay = false;
        public bool HasActiveValues
        {
            get => m_HasActiveValues;
            set
            {
                if (value != m_HasActiveValues)
                {
                    m_HasActiveValues = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasActiveValues"));
                }
            }
        }

        public bool HasPostActiveDelay
        {
            get => m_HasPostActiveDelay;
            set
            {
                if (value != m_HasPostActiveDelay)
                {
                    m_HasPostActiveDelay = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasPostActiveDelay"));
                }
            }
        }

        public bool HasRowDelay
        {
            get => m_HasRowDelay;
            set
            {
                if (value != m_HasRowDelay)
                {
                    m_HasRowDelay = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasRowDelay"));
                }
            }
        }


        /// <summary>
        /// Returns without changing anything when no parameter-values view model exists for the
        /// current step. Otherwise it adds that view model's check count to the number of display
        /// areas. Example: 2 checks and 3 areas give 5, with the text "Checking 3 Display Area(s)"
        /// and NoDisplayCheck false.
        /// </summary>
        private void updateParameterViewModelCounter()
        {
            if (this.GetSetParameterValuesViewModel == null)
            {
                return;
            }

            CDisplayCheckReference? displayCheck = this.GetDisplayCheckModel();
            // A missing display-check model counts as zero areas.
            int numDisplayChecks = displayCheck?.Areas.Count() ?? 0;

            this.NumberOfParameterInfoChecks = this.GetSetParameterValuesViewModel.GetNumberOfChecks() + numDisplayChecks;

            if (numDisplayChecks > 0)
            {
                this.DisplayCheckText = $"Checking {numDisplayChecks} Display Area(s)";
                this.NoDisplayCheck = false;
            }
            else
            {
                // Zero areas restore the initial text and flag, so the display reads the same as
                // before any check was added.
                this.DisplayCheckText = noCheckText;
                this.NoDisplayCheck = true;
            }
        }

        /// <summary>
        /// Caption string assembled by CheckBox_CheckedChanged while user event logging is on.
        /// </summary>
        public string checkedItems
        {
            get
            {
                return (string)GetValue(checkedItemsProperty);
            }
            set
            {
                SetValue(checkedItemsProperty, value);
            }
        }
        /// <summary>
        /// Starts true to match the initial noCheckText.
        /// </summary>
        private bool m_NoDisplayCheck = true;
        public bool NoDisplayCheck
        {
            get => m_NoDisplayCheck;
            set
            {
                if (value != m_NoDisplayCheck)
                {
                    m_NoDisplayCheck = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NoDisplayCheck"));
                }
            }
        }

        private const string noCheckText = "No Display check";
        private string m_DisplayCheckText = noCheckText;
        public string DisplayCheckText
        {
            get => m_DisplayCheckText;
            set
            {
                if (value != m_DisplayCheckText)
                {
                    m_DisplayCheckText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayCheckText"));
                }
            }
        }

        /// <summary>
        /// The setter refills entriesFiltered, using the current filter text.
        /// </summary>
        public IList<CMultiSelectItem> entries
        {
            get
            {
                return (IList<CMultiSelectItem>)GetValue(entriesProperty);
            }
            set
            {
                SetValue(entriesProperty, value);
                ApplyFilter();
            }
        }

        /// <summary>
        /// Always the same collection instance; ApplyFilter clears and refills it, so a bound
        /// ItemsSource keeps its reference.
        /// </summary>
        private ObservableCollection<CMultiSelectItem> m_entriesFiltered = new ObservableCollection<CMultiSelectItem>();
        public ObservableCollection<CMultiSelectItem> entriesFiltered
        {
            get
            {
                return m_entriesFiltered;
            }
        }

        private string m_FilterText = "";
        public string FilterText
        {
            get
            {
                return m_FilterText;
            }
            set
            {
                // An unchanged filter text skips the refill.
                if (m_FilterText == value)
                    return;

                m_FilterText = value;
                ApplyFilter();
            }
        }

        /// <summary>
        /// Indices of selected entries, rebuilt by getCheckedItemString.
        /// </summary>
        public IList<int> selectedIndices
        {
            get
            {
                return m_selectedIndices;
            }
            private set
            {
                m_selectedIndices = value;
            }
        }


        /// <summary>
        /// Ignored while getValuesFromSelection is updating. With user event logging on, the
        /// checked captions are kept in checkedItems. Otherwise OR mode rebuilds Value from all
        /// selected entries, and AND mode appends the clicked entry's value. SelectionChanged is
        /// raised at the end in both modes.
        /// </summary>
        private void CheckBox_CheckedChanged(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            if (isUpdatingText)
                return;

            if (CPageBase.isUserEventLogging)
            {
                CheckBox checkbox = new CheckBox();
                checkbox = (CheckBox)a_sender;

                if (checkbox == null)
                    return;

                if (checkbox.IsChecked == true && checkbox.IsChecked.Value)
                {
                    string? clickedItem = checkbox.Content.ToString();
                    // The test is a substring match on the whole string, so a caption already
                    // contained in checkedItems is not appended a second time.
                    if (clickedItem != null && !(checkedItems.Contains(clickedItem)))
                    {
                        checkedItems += checkbox.Content.ToString();
                        for (int Protocol_ID1 = 1; Protocol_ID1 <= CPageBase.Protocol_ID2; Protocol_ID1++)
                        {
                        }
                    }
                }
                else
                {
                    string? clickedItem = checkbox.Content.ToString();
                    if (clickedItem != null && checkedItems.Contains(clickedItem))
                    {
                        // Removes only the first occurrence of the caption.
                        int index = checkedItems.IndexOf(clickedItem);
                        checkedItems = checkedItems.Remove(index, clickedItem.Length);
                    }
                }
            }
            else
            {
                // The checkbox's DataContext must be a list item with a value; otherwise Value is
                // left alone, but SelectionChanged still fires.
                var entry = ((CheckBox)a_sender).DataContext as CMultiSelectItem;
                if (entry != null && entry.value != null)
                {
                    if (IsOrExpression)
                    {
                        // Example: with entries valued 1 and 3 checked, Value becomes "1, 3" and
                        // is reparsed.
                        makePreviewTexts(true);
                    }
                    else
                    {
                        addSelectionToExpression(entry.value);
                    }
                }


            }
            if (this.SelectionChanged != null)
                this.SelectionChanged(this, a_routedEventArgs);
        }


        /// <summary>
        /// Builds the preview text. A stored error wins, then AND mode shows the raw expression. In
        /// OR mode it joins the texts of the selected entries with ", ", and when updateValues is
        /// set it also writes their joined values back into Value.
        /// </summary>
        private void makePreviewTexts(bool updateValues = false)
        {
            if (m_errorMessage != "")
            {
                FormattedValue = this.m_errorMessage;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValueFormatted"));
                return;
            }
            if (entries == null)
            {
                return;
            }
            if (!IsOrExpression)
            {
                FormattedValue = this.Value;
                return;
            }

            var formattedSources = new System.Text.StringBuilder("");
            var sources = new System.Text.StringBuilder("");

            foreach (var item in entries)
            {
                if (item.isSelected)
                {
                    formattedSources.Append(item.text + ", ");
                    sources.Append(item.value + ", ");
                }
            }
            // Drops the trailing ", " left by the last item. Example: "A, B, " becomes "A, B".
            if (formattedSources.Length > 2)
            {
                formattedSources.Remove(formattedSources.Length - 2, 2);
            }
            if (sources.Length > 2)
            {
                sources.Remove(sources.Length - 2, 2);
            }
            string? selectionStr = formattedSources.ToString();

            // When nothing in the list is selected but an expression exists, the expression itself
            // is shown, since it matches none of the list items.
            if (selectionStr == "" && Value != "")
            {
                FormattedValue = Value; //OR expression doesn't contain a single item from a list
            }
            else
            {
                FormattedValue = selectionStr;
            }

            if (updateValues)
            {
                // Assigning Value reparses and queues another pass through
                // CMonitoringValueEditCtrl_PropertyChanged. That pass calls
                // makePreviewTexts(false), so the write-back does not repeat itself.
                Value = sources.ToString();
            }
        }

        /// <summary>
        /// Reads monitoringListViewEntry and discards the result; no state is changed here.
        /// </summary>
        private static void text_Changed(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
        {
            _ = ((CMonitoringValueEditCtrl)a_dependencyObject).monitoringListViewEntry;
        }


        /// <summary>
        /// Raised from CheckBox_CheckedChanged with the checkbox's routed event arguments.
        /// </summary>
        public event System.Windows.RoutedEventHandler? SelectionChanged;

        private static void entries_Changed(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
        {
        }

        private static void IsOrExpressionChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
        {
            // Forwards dependency property changes to PropertyChanged listeners.
            CMonitoringValueEditCtrl control = (CMonitoringValueEditCtrl)a_dependencyObject;
            control.PropertyChanged?.Invoke(control, new PropertyChangedEventArgs("IsOrExpression"));
        }

        #endregion

        /// <summary>
        /// The timer starts before InitializeComponent, so the span that UserControl_Loaded closes
        /// includes loading the XAML. The control subscribes to its own PropertyChanged so it can
        /// react to Value.
        /// </summary>
        public CMonitoringValueEditCtrl()
        {
            m_perfData = CServerDiagnosticData.Instance.CreateAndAdd("CMonitoringValueEditCtrl", "CMonitoringValueEditCtrl", null);
            m_perfData?.TimeStatistic.SetTimer("InitMonitoringValueEditCtrl");
            InitializeComponent();
            PropertyChanged += CMonitoringValueEditCtrl_PropertyChanged;
        }

        private void CMonitoringValueEditCtrl_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                // Deferred with BeginInvoke so it runs after the Value setter has stored the row
                // text and raised ValueFormatted. The selection is synchronised before the preview
                // is rebuilt, because makePreviewTexts reads isSelected.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    getValuesFromSelection();
                    makePreviewTexts(false);
                }));
            }
        }

        /// <summary>
        /// Display-check or parameter-values changes refresh the combined check count.
        /// </summary>
        private void ParameterValuesViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            updateParameterViewModelCounter();
        }



        IList<int> m_selectedIndices { get; set; } = new List<int>();
        IList<string> m_entryValues { get; set; } = new List<string>();



        /// <summary>
        /// Refills entriesFiltered from entries. An empty filter copies all entries; otherwise the
        /// match is a case-insensitive substring test on the item text, so "temp" matches
        /// "Temperature".
        /// </summary>
        public void ApplyFilter()
        {
            this.m_entriesFiltered.Clear();
            if (m_FilterText == string.Empty)
            {
                foreach (var entry in this.entries)
                {
                    this.m_entriesFiltered.Add(entry);
                }
            }
            else
            {

                foreach (var entry in this.entries)
                {
                    if (entry.text.ToLower().Contains(this.m_FilterText.ToLower()))
                    {
                        this.m_entriesFiltered.Add(entry);
                    }
                }
            }

            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs("entriesFiltered"));
        }

        /// <summary>
        /// Rebuilds selectedIndices and returns the texts of the selected entries joined with "; ".
        /// Example: entries 0 and 2 selected with texts "A" and "C" give "A; C" and indices [0, 2].
        /// </summary>
        private string getCheckedItemString()
        {
            if (this.entries == null)
                return "";

            this.selectedIndices.Clear();
            string checkedItemString = string.Empty;

            for (int index = 0; index < this.entries.Count; index++)
            {
                if (this.entries[index].isSelected)
                {
                    checkedItemString += this.entries[index].text + "; ";
                    if (!this.selectedIndices.Contains(index))
                        this.selectedIndices.Add(index);
                }
            }
            // TrimEnd removes every trailing ';' and space, including any that end the last item's
            // own text.
            return checkedItemString.TrimEnd(new char[] { ';', ' ' });
        }


        /// <summary>
        /// Records the initialisation time once; clearing m_perfData keeps later Loaded events from
        /// recording it again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            m_perfData?.TimeStatistic.BuildTimeSpan(CTimeHelper.TypeStatisticItem.Init, "InitMonitoringValueEditCtrl", "", null, null);
            m_perfData = null;
        }

        /// <summary>
        /// Tears down only when Tag is a row flagged StateDispose: it detaches the view model,
        /// parameter and self handlers and empties the hosting ContentPresenter. Without that flag
        /// every subscription stays, so an unload followed by a reload keeps working.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var userCtrl = (sender as CMonitoringValueEditCtrl);
            var s = (userCtrl?.TemplatedParent as ContentPresenter);

            if (userCtrl != null && userCtrl.Tag != null && userCtrl.Tag is CMonitoringListViewEntry entry && entry.StateDispose)
            {
                if (this.GetSetParameterValuesViewModel != null)
                    this.GetSetParameterValuesViewModel.PropertyChanged -= ParameterValuesViewModel_PropertyChanged;
                // GetDisplayCheckViewModel yields a view model only while the popup is open and a
                // watch parameter is set.
                if (this.GetDisplayCheckViewModel != null)
                    this.GetDisplayCheckViewModel.PropertyChanged -= ParameterValuesViewModel_PropertyChanged;

                this.Parameter.PropertyChanged -= Parameter_PropertyChanged;
                this.PropertyChanged -= CMonitoringValueEditCtrl_PropertyChanged;

                if (s != null)
                {
                    // Emptying the presenter's content detaches this control from its template
                    // host, and marking the event handled stops it from routing further.
                    s.Content = null;
                    e.Handled = true;
                }

                m_perfData = null;
            };
        }



        /// <summary>
        /// TextBox that is currently being updated. Each gets a timer. When the timer finishes, finish editing and set the source value to the current value.
        /// </summary>
        private async Task DoTextChangedDelayed(object a_sender)
        {

            // The sender must be a TextBox whose Tag is a CMonitoringListViewEntry or null,
            // because both casts throw otherwise.
            var view_model_element = (TextBox)a_sender;
            var item = (CMonitoringListViewEntry)view_model_element.Tag;


            string? strResult = null;
            // The debouncer is given the text and a 500 ms delay. The source is updated only if it
            // hands back a result through the callback.
            await Debouncer.DelayProcessing(view_model_element.Text, x => { strResult = x; }, 500);

            // Pushes the box's current text to its binding source.
            if (strResult != null)
            {
                ((TextBox)a_sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }
        private async void TextChangedDelayed(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            // An already handled event is skipped. The event is marked handled only after the
            // delayed update has finished.
            if (a_textChangedEventArgs.Handled)
                return;

            await DoTextChangedDelayed(a_sender);
            a_textChangedEventArgs.Handled = true;
        }

        private async void ExpressionTextChangedDelayed(object a_sender, TextChangedEventArgs e)
        {
            // Same delayed source update as TextChangedDelayed, used for the expression text box.
            if (e.Handled)
                return;

            await DoTextChangedDelayed(a_sender);
            e.Handled = true;
        }
        /// <summary>
        /// Validates the property with the given delegate and adds errors to the property's error list.
        /// </summary>
        /// <typeparam name="TValue">The property type.</typeparam>
        /// <param name="value">The property value.</param>
        /// <param name="validationDelegate">A delegate that points to the validation delegate for property's value.</param>
        /// <param name="propertyName">The property name.</param>
        /// <returns>Returns <c>true</c> if no errors found; otherwise <c>false</c>.</returns>
        public bool IsPropertyValid<TValue>(TValue value, Func<TValue, (bool isValid, IEnumerable<object> errors)>? validationDelegate, [CallerMemberName] string? propertyName = null)
        {
            // Errors from the previous validation are cleared first, so a now-valid value leaves
            // no stale entries. A null delegate counts as valid.
            ClearErrors(propertyName);
            var (isValid, errors) = validationDelegate?.Invoke(value) ?? (true, Enumerable.Empty<object>());
            if (!isValid) AddErrorRange(propertyName, errors);
            return isValid;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// ClearErrors removes property names from this set.
        /// </summary>
        HashSet<string> ValidatedAttributedProperties = new HashSet<string>();

        /// <summary>
        /// Adds a list of error messages to property's error list.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="newErrors">List of errors to be added to property's error list.</param>
        private void AddErrorRange(string? propertyName, IEnumerable<object> newErrors, bool isWarning = false)
        {
            // An empty error list adds no key and raises no event, so HasErrors stays false.
            if (!newErrors.Any())
            {
                return;
            }

            // Get the exist errors or create a new one
            if (!this.Errors.TryGetValue(propertyName ?? "", out var errorsForProperty))
                this.Errors.Add(propertyName ?? "", errorsForProperty = new List<object>());

            // Add new errors
            if (isWarning)
                foreach (var error in newErrors)
                    errorsForProperty.Add(error);
            else
                foreach (var error in newErrors)
                    errorsForProperty.Insert(0, error);

            // Raise error changed for property if there are new errors
            this.OnErrorsChanged(propertyName ?? "");
        }

        /// <summary>
        /// Clears all error messages for a particular property or global if the supplied property is empty.
        /// </summary>
        /// <param name="propertyName">The property name. If <c>null</c> or empty all errors would be cleared.</param>
        /// <returns>Returns <c>true</c> if there was an error to be cleared; otherwise <c>false</c>.</returns>
        public bool ClearErrors(string? propertyName)
        {
            // Entries are keyed by property name, and a null name maps to the empty-string key.
            this.ValidatedAttributedProperties.Remove(propertyName ?? "");

            // ErrorsChanged is raised only when errors were actually removed.
            if (this.Errors.Remove(propertyName ?? ""))
            {
                // Raise all properties that there no longer are any errors
                this.OnErrorsChanged(propertyName ?? "");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the property has any errors.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <returns>Returns <c>true</c> if the property has any errors; otherwise <c>false</c>.</returns>
        public bool PropertyHasErrors(string? propertyName) => this.Errors.TryGetValue(propertyName, out var errors) ? errors.Any() : false;

        /// <summary>
        /// Occurs when errors for a property have changed.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

        /// <summary>
        /// A null or whitespace name returns an empty list rather than errors stored under the
        /// empty key. Otherwise it returns the stored list itself.
        /// </summary>
        public IEnumerable GetErrors(string? propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                return new List<object>();

            if (this.Errors.TryGetValue(propertyName, out var errors))
            {
                return errors;
            }

            return new List<object>();
        }

        /// <summary>
        /// True as soon as any key exists; AddErrorRange never stores an empty list.
        /// </summary>
        public bool HasErrors => this.Errors.Any();
        private Dictionary<string, IList<object>> Errors { get; } = new Dictionary<string, IList<object>>();

        protected virtual void OnErrorsChanged(string propertyName)
        {
            this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Appends the value to the current step's expression with ", ", or starts a new expression
        /// when it is empty. Example: "1" plus "3" gives "1, 3". The Value setter then reparses the
        /// result.
        /// </summary>
        private void addSelectionToExpression(string value)
        {
            if (GetSetExpectedValue != "")
                this.Value = this.Value + ", " + value;
            else
                this.Value = value;

            // An extra Value notification, which queues one more selection and preview pass on the
            // dispatcher.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }

        private void ParameterValue_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the list item whose value is appended.
            var entry = (sender as Button)?.Tag as CMultiSelectItem;
            if (entry == null)
            {
                return;
            }
            addSelectionToExpression(entry.value);

        }

        private void ValuesTextBlock_Drop(object sender, DragEventArgs a_dragEventArgs)
        {
            // Only the first data format offered by the drag source is read.
            object? data = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]);

            if (data != null)
            {
                var viewElement = sender as TextBox;
                if (data is List<CoreObjects.IBaseTreeNode> && viewElement != null)
                {
                    foreach (var item in (List<CoreObjects.IBaseTreeNode>)data)
                    {
                        // Each dropped tree node is appended as a lowercase hex reference to its
                        // parameter id; for example id 255 gives ", &0xff".
                        viewElement.Text += $", &0x{item.treeItemParameter.id:X}".ToLower();
                    }
                    a_dragEventArgs.Handled = true;
                }
                else if (data is CPageBase.DDdata && viewElement != null)
                {
                    var draggedData = ((CPageBase.DDdata)data).Data as List<CAutoTestAddOnBaseListViewEntry>;

                    // A dropped DDdata payload marks the event handled but leaves the text
                    // unchanged.
                    a_dragEventArgs.Handled = true;
                }
            }
        }

        private void ValuesTextBlock_DragOver(object sender, DragEventArgs a_dragEventArgs)
        {
        }

        private void Popup_MouseEnter(object sender, MouseEventArgs e)
        {
            // Gives keyboard focus to the display-check popup when the mouse enters it.
            this.m_ctrlDisplayCheckPopup.Focus();
        }

        private void m_ctrlTextTextBlock_PreviewDragOver(object sender, DragEventArgs a_dragEventArgs)
        {
            // The effect defaults to None and is set to Move only for tree node lists and DDdata
            // payloads.
            a_dragEventArgs.Effects = DragDropEffects.None;
            if (a_dragEventArgs.Data.GetDataPresent(a_dragEventArgs.Data.GetFormats()[0]))
            {
                var data = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]);
                if (data != null)
                {
                    // Parameter sind DragDrop erlaubt
                    if (data is List<CoreObjects.IBaseTreeNode>)
                    {
                        a_dragEventArgs.Effects = DragDropEffects.Move;
                    }
                    else if (data is CPageBase.DDdata)
                    {
                        a_dragEventArgs.Effects = DragDropEffects.Move;
                    }
                }
            }
            // Marking the preview event handled keeps later drag-over handling from replacing the
            // effect chosen here.
            a_dragEventArgs.Handled = true;
        }

        /// <summary>
        /// Forwards to FrameworkElement.Tag, the same value UserControl_Unloaded inspects for a
        /// disposable row.
        /// </summary>
        object IValueEditCtrl.Tag
        {
            get
            {
                return base.Tag;
            }
            set
            {
                base.Tag = value;
            }
        }
    }

}
