using log4net;
using Microsoft.Extensions.DependencyInjection;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Services;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.CheckParameterStep;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using IXRIRIO.Common.Controls.Mvvm;
using CBoolParser = IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CBoolParser;
using CBoolTreeNode = IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CBoolTreeNode;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestSteps.CheckParameterStep
{
    /// <summary>
    /// ViewModel for managing parameter value input, evaluation, and UI interaction
    /// in the check parameter window.
    /// </summary>
    public class CCheckParameterValueViewModel : NotificationObject, INotifyDataErrorInfo, IDisposable
    {
        /// <summary>
        /// Keyed by property name, with a null name stored under "". An entry is only created when
        /// there is at least one error, so an entry never holds an empty list.
        /// </summary>
        private Dictionary<string, IList<object>> Errors { get; } = new Dictionary<string, IList<object>>();

        /// <summary>
        /// Names of properties whose attribute based validation has been performed.
        /// </summary>
        private HashSet<string> ValidatedAttributedProperties = new HashSet<string>();

        /// <summary>
        /// Parser for evaluating value expressions.
        /// </summary>
        private CBoolParser m_ValuesParser;

        /// <summary>
        /// Result of evaluated boolean expression.
        /// </summary>
        private bool? m_bEvaluatedResult;

        /// <summary>
        /// Indicates if text is currently updating to prevent circular updates.
        /// </summary>
        private bool m_bIsUpdatingText = false;

        /// <summary>
        /// Indicates if the parameter has predefined selectable values (ComboBox).
        /// </summary>
        private bool m_bIsComboboxParameter = false;

        /// <summary>
        /// Indicates if the expression uses OR conditions.
        /// </summary>
        private bool m_bIsOrExpression = true;

        /// <summary>
        /// Holds any error message during parsing or evaluation.
        /// </summary>
        private string m_strErrorMessage = "";

        /// <summary>
        /// Human-readable formatted text of the parsed expression.
        /// </summary>
        private string m_strFormattedValue = "";

        /// <summary>
        /// Filter text for filtering available values.
        /// </summary>
        private string m_strFilterText = "";

        /// <summary>
        /// Mouse overlay text displayed during drag operations.
        /// </summary>
        private string m_strMouseOverlayText = "";

        /// <summary>
        /// Indicates whether the popup for value selection is open.
        /// </summary>
        private bool m_bPopupOpen;

        /// <summary>
        /// Collection of all available value selections.
        /// </summary>
        private List<CParameterValueViewModel> m_ParameterValueViewModels = new List<CParameterValueViewModel>();

        /// <summary>
        /// Reference to parameter execution view model.
        /// </summary>
        public CCheckParameterExecutionViewModel ParameterViewModel { get; init; }

        /// <summary>
        /// Service for database lookups.
        /// </summary>
        public CDatabaseService DatabaseService { get; init; }

        /// <summary>
        /// Variable dictionary for parameter evaluation context.
        /// </summary>
        public CVariableDict<object> VariableDict { get; init; }

        /// <summary>
        /// Resolver for references within expressions.
        /// </summary>
        public CRefResolver RefResolver { get; init; }

        /// <summary>
        /// View model for monitored parameters info.
        /// </summary>
        public CParameterInfoViewModel WatchParameterInfosPreViewModel { get; set; }

        /// <summary>
        /// Command invoked when dropping parameter drag data onto the value input.
        /// </summary>
        public ICommand ValuesTextDropCommand { get; init; }

        /// <summary>
        /// Command invoked during drag-over events on the value text box.
        /// </summary>
        public ICommand ValuesTextDragOverCommand { get; init; }

        /// <summary>
        /// Command to add a parameter value selection.
        /// </summary>
        public ICommand AddParameterValueCommand { get; init; }

        /// <summary>
        /// Indicates whether the parsed value contains computed (non-static) elements.
        /// </summary>
        public bool HasComputedValues => m_ValuesParser?.HasComputedValues() ?? false;

        /// <summary>
        /// Text shown as mouse overlay during drag-and-drop operations.
        /// </summary>
        public string MouseOverlayText
        {
            get => m_strMouseOverlayText;
            set
            {
                if (m_strMouseOverlayText == value) return;
                m_strMouseOverlayText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Controls popup visibility for value selection UI.
        /// </summary>
        public bool PopupOpen
        {
            get => m_bPopupOpen;
            set
            {
                if (m_bPopupOpen == value) return;
                m_bPopupOpen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Delay before reading parameter value after row selection (ms).
        /// </summary>
        public double RowDelay
        {
            get => this.ParameterViewModel.Model.RowDelay;
            set
            {
                if (this.ParameterViewModel.Model.RowDelay == value) return;
                this.ParameterViewModel.Model.RowDelay = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasRowDelay));
            }
        }

        /// <summary>
        /// Indicates if row delay is configured.
        /// </summary>
        public bool HasRowDelay => this.RowDelay > 0;

        /// <summary>
        /// Maximum delay to wait for condition to be true (ms).
        /// </summary>
        public double CheckFor
        {
            get => this.ParameterViewModel.Model.CheckFor;
            set
            {
                if (this.ParameterViewModel.Model.CheckFor == value) return;
                this.ParameterViewModel.Model.CheckFor = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasCheckFor));
            }
        }

        /// <summary>
        /// Indicates if check-for delay is configured.
        /// </summary>
        public bool HasCheckFor => this.CheckFor > 0;

        /// <summary>
        /// Indicates whether the parameter supports predefined discrete values.
        /// </summary>
        public bool IsComboboxParameter
        {
            get => this.m_bIsComboboxParameter;
            set
            {
                if (this.m_bIsComboboxParameter == value) return;
                this.m_bIsComboboxParameter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Text used to filter value view models by their display text.
        /// </summary>
        public string FilterText
        {
            get => m_strFilterText;
            set
            {
                if (m_strFilterText == value) return;
                m_strFilterText = value;
                ApplyFilter();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Collection of all available parameter value selections.
        /// </summary>
        public List<CParameterValueViewModel> ParameterValueViewModels
        {
            get => m_ParameterValueViewModels;
            set
            {
                m_ParameterValueViewModels = value;
                ApplyFilter();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Filtered subset of available value view models.
        /// </summary>
        public ObservableCollection<CParameterValueViewModel> ParameterValueViewModelsFiltered { get; init; }

        /// <summary>
        /// Indicates whether the expression uses OR logic.
        /// </summary>
        public bool IsOrExpression
        {
            get => m_bIsOrExpression;
            set
            {
                if (m_bIsOrExpression != value)
                {
                    m_bIsOrExpression = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Result of expression evaluation.
        /// </summary>
        public bool? EvaluatedResult
        {
            get => m_bEvaluatedResult;
            set
            {
                if (value != m_bEvaluatedResult)
                {
                    m_bEvaluatedResult = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Human-readable formatted text for display.
        /// </summary>
        public string FormattedValue
        {
            get => m_strFormattedValue;
            set
            {
                if (m_strFormattedValue != value)
                {
                    m_strFormattedValue = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Formatted expression string or error message.
        /// </summary>
        public string ExpressionFormatted
        {
            get
            {
                try
                {
                    // An error from marking the selectable values takes priority over evaluation,
                    // so the message stays visible until a later pass completes without error.
                    if (m_strErrorMessage != "")
                    {
                        return m_strErrorMessage;
                    }

                    // An empty compiled statement means there is nothing to check, so the previous
                    // result is cleared rather than left stale.
                    if (m_ValuesParser == null || m_ValuesParser.CompiledStatement == "")
                    {
                        EvaluatedResult = null;
                        return "";
                    }

                    // Without a control unit or database no live value can be read. The
                    // placeholder is returned and EvaluatedResult keeps its previous value.
                    if (CSingletonData.Instance.TestExecutionControlUnit == null
                        || CSingletonData.Instance.Database == null)
                    {
                        return "--";
                    }

                    // The live parameter value must be written into VariableDict before
                    // ApplyValues and Evaluate, which read from it. With an invalid tree node,
                    // evaluation uses whatever VariableDict already holds.
                    if (ParameterViewModel.TreeNodeValid)
                    {
                        IBaseTreeNode treeNode = ParameterViewModel.ExecutionModel.TreeNode;

                        // Read current parameter value
                        CSingletonData.Instance.TestExecutionControlUnit.SetParameterValue(
                            treeNode.treeItemParameter,
                            ParameterViewModel.ExecutionModel.ParameterId,
                            VariableDict);
                    }

                    // Values are applied before Evaluate and before formatting, so both see the
                    // same resolved state.
                    m_ValuesParser.ApplyValues(VariableDict, RefResolver);

                    // Evaluate and format current values
                    EvaluatedResult = m_ValuesParser.Evaluate(VariableDict, RefResolver, false);
                    return m_ValuesParser.ToFormattedString(RefResolver);
                }
                catch (Exception)
                {
                    // Any failure while reading or evaluating shows an empty preview and clears
                    // the result instead of letting the exception reach the binding.
                    EvaluatedResult = null;
                    return "";
                }
            }
        }

        /// <summary>
        /// Raw expression text to evaluate.
        /// </summary>
        public string Value
        {
            get => ParameterViewModel.Value;
            set
            {
                // Comparing with the stored value alone would skip the first parse, because the
                // constructor assigns the value already held by ParameterViewModel. The null check
                // forces a parser to exist.
                if (ParameterViewModel.Value != value || m_ValuesParser == null)
                {
                    if (value != "")
                    {
                        m_ValuesParser = new CBoolParser(value);
                        bool parseResult = m_ValuesParser.Parse(VariableDict);

                        // Called from inside this setter, so CallerMemberName records the errors
                        // under "Value". The error array is copied when validation runs.
                        this.IsPropertyValid(value, _ =>
                        {
                            return parseResult
                                ? (true, Enumerable.Empty<object>())
                                : (false, (IEnumerable<object>)m_ValuesParser.Errors.ToArray());
                        });

                        // A failed parse counts as not OR-only, so the preview falls back to the
                        // raw text.
                        IsOrExpression = m_ValuesParser.IsParsed
                                         && boolExpressionContainsOnlyOr(m_ValuesParser.Root);
                    }
                    else // Special case where the user erases all input -> No parse necessary
                    {
                        // A parser is still created for empty input so m_ValuesParser is never
                        // null afterwards. Its parse result is ignored and the empty value always
                        // validates.
                        m_ValuesParser = new CBoolParser(value);
                        _ = m_ValuesParser.Parse(VariableDict);

                        this.IsPropertyValid(value, _ =>
                        {
                            return (true, Enumerable.Empty<object>());
                        });

                        IsOrExpression = true;
                    }

                    // The model must hold the new text before the next two calls, because
                    // makePreviewTexts reads Value back from it.
                    ParameterViewModel.Value = value;

                    // Selection marking runs first because it sets or clears m_strErrorMessage,
                    // which makePreviewTexts checks.
                    getValuesFromSelection();
                    makePreviewTexts();
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(HasComputedValues));
                }
                // Raised even when the text is unchanged, so every assignment re-reads and
                // re-evaluates the live value.
                OnPropertyChanged(nameof(ExpressionFormatted));
            }
        }

        /// <summary>
        /// Constructs a new CCheckParameterValueViewModel for managing parameter value expressions.
        /// </summary>
        /// <param name="a_ParameterViewModel">
        /// The CCheckParameterExecutionViewModel instance associated with the current parameter check execution.
        /// </param>
        /// <param name="a_VariableDict">
        /// Dictionary of  variables used in boolean expressions. Provides access to base arguments.
        /// </param>
        /// <param name="a_RefResolver">
        /// Resolver for references within the parsed value expression.
        /// </param>
        public CCheckParameterValueViewModel(CCheckParameterExecutionViewModel a_ParameterViewModel,
            CVariableDict<object> a_VariableDict, CRefResolver a_RefResolver)
        {
            // Must be resolved before createValueViewModels, which queries it.
            DatabaseService = CServiceBootstrapper.ServiceProvider.GetRequiredService<CDatabaseService>();

            ParameterViewModel = a_ParameterViewModel;
            VariableDict = a_VariableDict;
            RefResolver = a_RefResolver;

            // The field is set directly, so no change notification fires during construction.
            m_bIsComboboxParameter = createValueViewModels();
            foreach (CParameterValueViewModel parameterValueViewModel in m_ParameterValueViewModels)
            {
                // Handlers are attached before the initial Value assignment. Their reaction to
                // IsSelected changes made while marking is suppressed by m_bIsUpdatingText.
                parameterValueViewModel.PropertyChanged += ParameterValueViewModels_PropertyChanged;
            }

            // Must exist before the first ApplyFilter call, which clears and refills it.
            ParameterValueViewModelsFiltered = new ObservableCollection<CParameterValueViewModel>(m_ParameterValueViewModels);
            ValuesTextDropCommand = new CRelayCommand<DragEventArgs>(ValuesTextOnDrop);
            ValuesTextDragOverCommand = new CRelayCommand<DragEventArgs>(ValuesTextOnDragOver);
            AddParameterValueCommand = new CRelayCommand<CParameterValueViewModel>(parameterValueViewModelClick);

            // Must run last. It performs the initial parse, validation, selection marking and
            // preview using everything set up above.
            Value = ParameterViewModel.Value;
        }

        /// <summary>
        /// Generates value view model entries for combobox parameters if applicable.
        /// </summary>
        private bool createValueViewModels()
        {
            // Returns false for anything that is not a combo parameter or has no linked table,
            // leaving the selection list empty.
            IBaseTreeNode baseTreeNode = DatabaseService.GetTreeNodeByTreeId(this.ParameterViewModel.ExecutionModel.TreeId);
            CComboParameter comboParameter = baseTreeNode?.treeItemParameter as CComboParameter;
            if (comboParameter == null)
            {
                return false;
            }

            IBaseUserTable baseUserTable = comboParameter.getLinkedTable();
            if (baseUserTable == null)
            {
                return false;
            }

            // Names and values are fetched with the same id, value column and range, and are then
            // indexed together. Both arrays must have the same length and order.
            string[] sNameSelections = baseUserTable.getCurrentNameColumn(comboParameter.id,
                comboParameter.getValueColumn(), comboParameter.getNameColumn(), comboParameter.rangeString);
            string[] sValueSelections = baseUserTable.getCurrentNameColumn(comboParameter.id,
                comboParameter.getValueColumn(), comboParameter.getValueColumn(), comboParameter.rangeString);

            for (int idx = 0; idx < sNameSelections.Length; idx++)
            {
                if (string.IsNullOrEmpty(sNameSelections[idx]))
                {
                    // The placeholder only affects the displayed text. The stored value is kept as
                    // returned.
                    sNameSelections[idx] = "<no value name>";
                }

                CParameterValueViewModel vm = new CParameterValueViewModel(
                    sNameSelections[idx], sValueSelections[idx], false);
                m_ParameterValueViewModels.Add(vm);
            }

            return true;
        }

        /// <summary>
        /// Handles click of a parameter value selection button by adding the value text to expression.
        /// </summary>
        /// <param name="a_ParameterValueViewModel">The selected parameter value view model.</param>
        private void parameterValueViewModelClick(CParameterValueViewModel a_ParameterValueViewModel)
        {
            // The leading comma makes the value one more entry in a comma-separated list.
            addTextToExpression($", {a_ParameterValueViewModel.Value}");
        }

        /// <summary>
        /// Appends given text to the current expression string.
        /// </summary>
        /// <param name="value">Text to append.</param>
        private void addTextToExpression(string value)
        {
            // Goes through the Value setter, so the combined text is reparsed, validated and
            // reflected in the selections. Trim drops the separator space when the expression was
            // empty, e.g. dropping " &0x1a" onto "" gives "&0x1a".
            Value = (Value + value).Trim();
        }

        /// <summary>
        /// Handles property changes for parameter value view models to update expression.
        /// </summary>
        private void ParameterValueViewModels_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsSelected changes made by getValuesFromSelection must not rewrite the expression,
            // or every reparse would feed back into itself.
            if (m_bIsUpdatingText) return;

            if (sender is CParameterValueViewModel parameterValueViewModel && e.PropertyName == nameof(parameterValueViewModel.IsSelected))
            {
                // For an OR-only expression with only static values, a toggle rebuilds the whole
                // expression from the currently selected entries. Otherwise the entry's value is
                // appended to the existing text.
                if (IsOrExpression)
                {
                    if (!(m_ValuesParser?.HasComputedValues() ?? false))
                    {
                        makePreviewTexts(true);
                        return;
                    }
                }

                parameterValueViewModelClick(parameterValueViewModel);
            }
        }

        /// <summary>
        /// Determines if the expression consists only of OR operations.
        /// </summary>
        /// <param name="node">Root node of boolean expression tree.</param>
        /// <returns>True if expression only uses OR; otherwise false.</returns>
        private bool boolExpressionContainsOnlyOr(CBoolTreeNode node)
        {
            // An empty subtree counts as OR-only. Only an AND node anywhere in the tree
            // disqualifies the expression; other token types do not.
            if (node == null) return true;

            if (node.TokenType == BoolTokenType.AND)
            {
                return false;
            }

            if (node.Left != null)
            {
                if (!boolExpressionContainsOnlyOr(node.Left)) return false;
            }

            if (node.Right != null)
            {
                if (!boolExpressionContainsOnlyOr(node.Right)) return false;
            }

            return true;
        }

        /// <summary>
        /// Scans values from current selections to update value replacement dictionary.
        /// </summary>
        private void getValuesFromSelection()
        {
            // Without a successful parse, the selection flags and error message keep their
            // previous state.
            if (m_ValuesParser == null || !m_ValuesParser.IsParsed)
            {
                return;
            }

            m_bIsUpdatingText = true;

            // The current value, valueRaw and valueProcessed are saved because each candidate
            // temporarily replaces all three. Missing keys are read as null and passed back as
            // such.
            object originalValue = VariableDict.GetValueOrDefault("value");
            object originalValueRaw = VariableDict.GetValueOrDefault("valueRaw");
            object originalValueProcessed = VariableDict.GetValueOrDefault("valueProcessed");

            bool bGeneratedError = false;
            foreach (CParameterValueViewModel parameterValueViewModel in ParameterValueViewModels)
            {
                try
                {
                    // An empty expression matches nothing, so every entry is deselected.
                    if (m_ValuesParser.CompiledStatement == "")
                    {
                        parameterValueViewModel.IsSelected = false;
                        continue;
                    }

                    // Each candidate is evaluated as if the parameter held its numeric value. An
                    // entry is marked when the expression is true for that value.
                    VariableDict.SetParameterValue(
                        parameterValueViewModel.NumericValue,
                        parameterValueViewModel.NumericValue,
                        parameterValueViewModel.NumericValue);
                    parameterValueViewModel.IsSelected = m_ValuesParser.Evaluate(VariableDict, RefResolver, true);
                }
                catch (Exception e)
                {
                    // The first failure stops the scan. Entries after it keep their previous
                    // IsSelected state.
                    m_strErrorMessage = e.Message;
                    bGeneratedError = true;
                    break;
                }
            }

            // The error is cleared only after every entry was evaluated without an exception.
            if (!bGeneratedError)
            {
                m_strErrorMessage = "";
                OnPropertyChanged(nameof(ExpressionFormatted));
            }

            // Runs on both paths, so the live values are put back even after an error.
            VariableDict.SetParameterValue(originalValue, originalValueRaw, originalValueProcessed);

            m_bIsUpdatingText = false;
        }

        /// <summary>
        /// Generates preview text of selected parameter values or raw value.
        /// </summary>
        /// <param name="a_bUpdateValues">If true, update the entered value string from the selection.</param>
        private void makePreviewTexts(bool a_bUpdateValues = false)
        {
            // A pending error replaces the preview.
            if (m_strErrorMessage != "")
            {
                FormattedValue = m_strErrorMessage;
                OnPropertyChanged(nameof(ExpressionFormatted));
                return;
            }

            // Mixed or AND expressions cannot be shown as a list of names, so the raw text is
            // shown.
            if (!IsOrExpression)
            {
                FormattedValue = Value;
                return;
            }

            StringBuilder stringBuilder = new StringBuilder("");
            StringBuilder valueBuilder = new StringBuilder("");

            string formattedValue;

            // Selected names and values are collected in list order. For example, selected "On"
            // (1) and "Off" (0) give "On, Off" and "1, 0".
            foreach (CParameterValueViewModel parameterValueViewModel in ParameterValueViewModels)
            {
                if (parameterValueViewModel.IsSelected)
                {
                    stringBuilder.Append(parameterValueViewModel.Text + ", ");
                    valueBuilder.Append(parameterValueViewModel.Value + ", ");
                }
            }

            // Removes the trailing ", " left by the last appended entry.
            if (stringBuilder.Length > 2)
            {
                stringBuilder.Remove(stringBuilder.Length - 2, 2);
            }

            if (valueBuilder.Length > 2)
            {
                valueBuilder.Remove(valueBuilder.Length - 2, 2);
            }

            formattedValue = stringBuilder.ToString();

            // When nothing matches a name, for example with computed values, the raw expression is
            // shown instead of an empty preview.
            if (formattedValue == "" && Value != "")
            {
                FormattedValue = Value;
            }
            else
            {
                FormattedValue = formattedValue;
            }

            if (a_bUpdateValues)
            {
                // Re-enters the Value setter, which calls this method again without the flag, so
                // the recursion stops after one level.
                Value = valueBuilder.ToString();
            }
        }

        /// <summary>
        /// Applies filtering to the parameter value view models based on the filter text.
        /// </summary>
        public void ApplyFilter()
        {
            ParameterValueViewModelsFiltered.Clear();

            // Matching is case-insensitive via ToLower on both sides. An empty filter shows every
            // entry.
            if (m_strFilterText == "")
            {
                foreach (CParameterValueViewModel parameterValueViewModel in ParameterValueViewModels)
                {
                    ParameterValueViewModelsFiltered.Add(parameterValueViewModel);
                }
            }
            else
            {
                foreach (CParameterValueViewModel parameterValueViewModel in ParameterValueViewModels)
                {
                    if (parameterValueViewModel.Text.ToLower().Contains(m_strFilterText.ToLower()))
                    {
                        ParameterValueViewModelsFiltered.Add(parameterValueViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the validity state of a property value and clears existing errors for that property.
        /// </summary>
        /// <typeparam name="TValue">Type of the property value.</typeparam>
        /// <param name="value">The value to validate.</param>
        /// <param name="validationDelegate">A function that returns validation status and any errors.</param>
        /// <param name="propertyName">The property name associated with the validation.</param>
        /// <returns>True if the validation passed without new errors.</returns>
        public bool IsPropertyValid<TValue>(TValue value,
            Func<TValue, (bool, IEnumerable<object>)> validationDelegate,
            [CallerMemberName] string propertyName = null)
        {
            // Earlier errors for the property are always dropped first, so only the latest
            // validation is reported. A null delegate counts as valid.
            this.ClearErrors(propertyName);

            (bool, IEnumerable<object>) validationResult =
                validationDelegate != null
                    ? validationDelegate.Invoke(value)
                    : (true, Enumerable.Empty<object>());

            if (!validationResult.Item1)
            {
                this.AddErrorRange(propertyName, validationResult.Item2);
            }

            return validationResult.Item1;
        }

        private void AddErrorRange(string propertyName, IEnumerable<object> newErrors, bool isWarning = false)
        {
            // An empty error sequence creates no entry and raises no event.
            if (!newErrors.Any()) return;

            if (!Errors.TryGetValue(propertyName ?? "", out var errors))
            {
                errors = [];
                Errors.Add(propertyName ?? "", errors);
            }

            if (isWarning)
            {
                foreach (object newError in newErrors)
                {
                    errors.Add(newError);
                }
            }
            else
            {
                foreach (object newError in newErrors)
                {
                    // Each error is inserted at the front, so the new errors come before older
                    // ones in reverse order. Adding [a, b] to [w] gives [b, a, w].
                    errors.Insert(0, newError);
                }
            }

            OnErrorsChanged(propertyName ?? "");
        }

        /// <summary>
        /// Clears all validation errors associated with a given property.
        /// </summary>
        public bool ClearErrors(string propertyName)
        {
            // The property is also forgotten as attribute-validated. ErrorsChanged fires only if
            // errors actually existed.
            this.ValidatedAttributedProperties.Remove(propertyName ?? "");

            if (Errors.Remove(propertyName ?? ""))
            {
                OnErrorsChanged(propertyName ?? "");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if a specific property has any validation errors.
        /// </summary>
        /// <param name="propertyName">Property name to check.</param>
        /// <returns>True if errors exist for the property; otherwise false.</returns>
        public bool PropertyHasErrors(string propertyName)
        {
            // Unlike the other error methods, a null name is not mapped to "". Dictionary lookup
            // throws ArgumentNullException for it.
            return Errors.TryGetValue(propertyName, out var errors) && errors.Any();
        }

        /// <summary>
        /// Occurs when validation errors have changed.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Returns errors for the specified property or an empty list if none.
        /// </summary>
        /// <param name="propertyName">Property name to get errors for.</param>
        /// <returns>Collection of validation errors.</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            // A null or blank name returns an empty list, so errors stored under "" are never
            // returned here.
            if (string.IsNullOrWhiteSpace(propertyName))
                return new List<object>();

            if (Errors.TryGetValue(propertyName, out var errorsForName))
                return errorsForName;
            else
                return new List<object>();
        }

        /// <summary>
        /// Indicates whether there are any validation errors in the entire view model.
        /// </summary>
        public bool HasErrors => Errors.Any();

        /// <summary>
        /// Notifies subscribers about changes in validation errors.
        /// </summary>
        /// <param name="propertyName">Property name with changed errors.</param>
        protected virtual void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Command handler for dropping parameter nodes onto the values text input.
        /// </summary>
        private void ValuesTextOnDrop(DragEventArgs a_DragEventArgs)
        {
            // Only the first data format offered by the drag source is inspected.
            object dragObject = a_DragEventArgs.Data.GetData(a_DragEventArgs.Data.GetFormats()[0]);
            if (dragObject == null) return;

            // Only a list of tree nodes is handled. Other payloads are left unhandled for the
            // default drop behaviour.
            if (dragObject is List<IBaseTreeNode> baseTreeNodes)
            {
                // The leading space separates the IDs from existing text. Trim removes it when the
                // expression was empty.
                string sParameterIds = " " + getParameterIdsText(baseTreeNodes);
                addTextToExpression(sParameterIds);

                MouseOverlayText = "";
                a_DragEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Converts a list of parameter tree nodes into comma separated hexadecimal id text.
        /// </summary>
        private string getParameterIdsText(List<IBaseTreeNode> baseTreeNodes)
        {
            // IDs are hexadecimal and the whole token is lower-cased. Ids 26 and 255 give "&0x1a,
            // &0xff".
            return string.Join(", ", baseTreeNodes.Select(node => $"&0x{node.treeItemParameter.id:X}".ToLower()));
        }

        /// <summary>
        /// Command handler for drag-over events to support drag-and-drop of parameter nodes.
        /// </summary>
        private void ValuesTextOnDragOver(DragEventArgs a_DragEventArgs)
        {
            if (a_DragEventArgs.Data.GetDataPresent(a_DragEventArgs.Data.GetFormats()[0]))
            {
                object dragObject = a_DragEventArgs.Data.GetData(a_DragEventArgs.Data.GetFormats()[0]);
                if (dragObject == null) return;

                if (dragObject is List<IBaseTreeNode> baseTreeNodes)
                {
                    // Only tree-node lists get the copy effect and an overlay previewing the text
                    // that a drop would insert.
                    a_DragEventArgs.Effects = DragDropEffects.Copy;
                    MouseOverlayText = "Drop Parameters here to insert their ID's: "
                                       + getParameterIdsText(baseTreeNodes);
                    a_DragEventArgs.Handled = true;
                    return;
                }

                // Any other payload clears the overlay left by an earlier tree-node drag.
                MouseOverlayText = "";
            }
        }

        public void Dispose()
        {
        }
    }
}
