/*
 * Presents one watched parameter of a test instruction as a list row that can be edited and
 * validated. Preparation, activation and expected values are kept on the wrapped
 * CWatchParameterItem both as raw lists and as processed strings, and setting a raw list converts
 * it through the tree node's parameter into the processed form. Most display and conversion
 * members branch on whether a tree node was supplied, falling back to empty results or the base
 * name when it is null. Validation errors are kept in a per-property dictionary and reported
 * through INotifyDataErrorInfo, and Dispose releases the variable dictionary and the three
 * parameter-info view models before the base cleanup.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;

using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    public class CMonitoringListViewEntry : CAutoTestAddOnBaseListViewEntry, IAutoTestAddOnListViewEntry, INotifyDataErrorInfo
    {
        #region private vars

        bool m_StateDispose = false;
        /// <summary>
        /// The three OR flags start true and are held only on this object; they are not stored on
        /// the monitoring parameter.
        /// </summary>
        bool m_PreIsOrExpression = true;
        bool m_ActiveIsOrExpression = true;
        bool m_ExpectedIsOrExpression = true;

        // parameter
        private CWatchParameterItem m_monitoringParameter;

        // utilities
        private CVariableDict<object> m_VariableDict;

        // parser devices
        private CBoolParser m_PreValuesParser;
        private CBoolParser m_ActiveValuesParser;
        private CBoolParser m_ExpectedValuesParser;

        #endregion // private vars

        #region public properties


        /// <inheritdoc cref="CAutoTestAddOnBaseListViewEntry.GetParameterName"/>
        protected override string GetParameterName
        {
            get
            {
                // Adds " / unit" only when a non-empty unit exists; name "Speed" with unit "km/h"
                // gives "Speed / km/h", and with no unit just "Speed".
                string appendUnit(string tempName) 
                {
                    if (unit != null && unit != "") return tempName + " / " + unit;
                    return tempName;
                }

                
                // Lookup order: the tree node's parameter entry whose id matches the base
                // parameter's itemId, then the main tree item's name, and without a tree node the
                // base class name.
                if (isTreeNodeValid)
                {
                    // Any exception from the lookup is swallowed so the row still gets the main
                    // tree item's name below.
                    try
                    {
                        // try taking tree item parameters name
                        var items = treeNode.treeItemParameters;
                        if (items != null)
                        {
                            var treeItemParameter = items.FirstOrDefault(p => p.id == this.baseParameter.itemId);
                            // SpecialParameterName is only used once a matching entry is found;
                            // without a match it is ignored.
                            if (treeItemParameter != null)
                            {
                                // if special parameter is used, return this
                                if (this.baseParameter.SpecialParameterName != null)
                                    return appendUnit(this.baseParameter.SpecialParameterName);

                                return appendUnit(treeItemParameter.name);
                            }
                        }
                    }
                    catch { }

                    // in worst case take name from main tree item
                    return appendUnit(treeNode.treeItemParameter.name);
                }

                return appendUnit(base.GetParameterName);
            }
        }

        /// <returns>true if valid</returns>
        public bool isTreeNodeValid
        {
            get
            {
                // A null tree node marks the entry as disabled; the background, error text, cell
                // template, parameter name and both value conversions branch on this check.
                return this.treeNode != null;
            }
        }

        /// <summary>
        /// Gets a certain background color in case the add on entry is disabled by checking the tree nodes validity.
        /// </summary>
        public Brush backGroundColor
        {
            get
            {
                // A new brush is built on every read for an invalid node; valid rows get the
                // shared transparent brush.
                if (!isTreeNodeValid)
                    return new SolidColorBrush(Color.FromArgb(128, 255, 133, 133));
                else
                    return Brushes.Transparent;
            }
        }

        /// <summary>
        /// Error info for item.
        /// </summary>
        public string errInfo
        {
            get
            {
                // Returns null when the node is valid, so a binding shows no message.
                if (!isTreeNodeValid)
                    return "ungültiger TreeNode => Eintrag disabled";

                return null;
            }
        }              

        /// <summary>
        /// Created in the constructor over the test instruction's variable dictionary; Dispose
        /// cleans up whatever instance is held here at that time.
        /// </summary>
        public CVariableDict<object> VariableDict
        {
            get { return m_VariableDict; }
            set { m_VariableDict = value; }
        }
        #region expression functions

        /// <summary>
        /// Determines whether a boolean expression contains an and concatenation somewhere, by using a recursion function.
        /// </summary>
        /// <returns>True if boolean expression is or exclusive.</returns>
        private bool boolExpressionContainsOnlyOr(CBoolTreeNode boolExpression)
        {
            // Returns true for an empty tree and false as soon as any node in it is an AND,
            // checking both subtrees recursively; A OR (B AND C) gives false because of the inner
            // AND, while A OR B gives true.
            return (boolExpression == null || 
                (boolExpression.TokenType != BoolTokenType.AND &&
                ((boolExpression.Left == null || boolExpressionContainsOnlyOr(boolExpression.Left)) &&
                (boolExpression.Right == null || boolExpressionContainsOnlyOr(boolExpression.Right)))));
        }
        #endregion // expression functions

        #region expression accessors

        /// <summary>
        /// indicates if values are in OR-expression
        /// </summary>
        public bool PreIsOrExpression
        {
            get { return m_PreIsOrExpression; }
            set
            {
                // Notifies only when the flag actually changes; the same guard is used by the
                // other two flags.
                if (m_PreIsOrExpression != value)
                {
                    m_PreIsOrExpression = value;
                    OnPropertyChanged(nameof(this.PreIsOrExpression));
                }
            }
        }

        /// <summary>
        /// The values for preparation
        /// </summary>
        public string PreValues
        {
            get { return m_monitoringParameter.PreValuesStr; }
            set
            {
                // The string is kept on the monitoring parameter, and the comparison avoids a
                // notification when the same text is assigned again.
                if (m_monitoringParameter.PreValuesStr != value)
                {
                    m_monitoringParameter.PreValuesStr = value;
                    OnPropertyChanged(nameof(this.PreValues));
                }
            }
        }

        /// <summary>
        /// indicates if activated values are in OR-expression.
        /// </summary>
        public bool ActiveIsOrExpression
        {
            get { return m_ActiveIsOrExpression; }
            set
            {
                if (m_ActiveIsOrExpression != value)
                {
                    m_ActiveIsOrExpression = value;
                    OnPropertyChanged(nameof(this.ActiveIsOrExpression));
                }
            }
        }

        /// <summary>
        /// The values for activation
        /// </summary>
        public string ActiveValues
        {
            get { return m_monitoringParameter.ActiveValuesStr; }
            set
            {
                if (m_monitoringParameter.ActiveValuesStr != value)
                {
                    m_monitoringParameter.ActiveValuesStr = value;
                    OnPropertyChanged(nameof(this.ActiveValues));
                }
            }
        }

        /// <summary>
        /// indicates if expeced values are in OR-expression.
        /// </summary>
        public bool ExpectedIsOrExpression
        {
            get { return m_ExpectedIsOrExpression; }
            set
            {
                if (m_ExpectedIsOrExpression != value)
                {
                    m_ExpectedIsOrExpression = value;
                    OnPropertyChanged(nameof(this.ExpectedIsOrExpression));
                }
            }
        }

        /// <summary>
        /// The values for expecting
        /// </summary>
        public string ExpectedValues
        {
            get { return m_monitoringParameter.ExpectedValuesStr; }
            set
            {
                if (m_monitoringParameter.ExpectedValuesStr != value)
                {
                    m_monitoringParameter.ExpectedValuesStr = value;

                    OnPropertyChanged(nameof(this.ExpectedValues));
                }
            }
        }

        /// <summary>
        /// Parameter values formatted as list
        /// </summary>
        public IList<string> rawActiveValues
        {
            get
            {
                return m_monitoringParameter.activeValues;
            }
            set
            {
                // The processed string is written first and then the list itself, so the two stay
                // paired; no change notification is raised. Without a tree node the processed
                // string becomes empty while the list is still stored.
                m_monitoringParameter.ActiveValuesStr = getProcessedStringFromRawList(value);
                m_monitoringParameter.activeValues = value;
            }
        }

        /// <summary>
        /// Parameter values formatted as list
        /// </summary>
        public IList<string> rawExpectedValues
        {
            get
            {
                return m_monitoringParameter.expectedValues;
            }
            set
            {
                // Same pairing of processed string and list as rawActiveValues, for the expected
                // values.
                m_monitoringParameter.ExpectedValuesStr = getProcessedStringFromRawList(value);
                m_monitoringParameter.expectedValues = value;
            }
        }

        /// <summary>
        /// Parameter values formatted as list
        /// </summary>
        public IList<string> rawPreValues
        {
            get
            {
                return m_monitoringParameter.preValues;
            }
            set
            {
                // Same pairing of processed string and list as rawActiveValues, for the
                // preparation values.
                m_monitoringParameter.PreValuesStr = getProcessedStringFromRawList(value);
                m_monitoringParameter.preValues = value;
            }
        }

        /// <summary>
        /// timeOut value formatted as string
        /// </summary>
        public string timeOut
        {
            get
            {
                return m_monitoringParameter.timeOut.ToString();
            }
            set
            {
                // Empty text means no timeout and is stored as 0; any other text must parse as an
                // integer, otherwise Int32.Parse throws before anything is stored.
                this.m_monitoringParameter.timeOut = value != "" ? Int32.Parse(value): 0;
                // Warns, without rejecting the value, when a zero timeout comes with at least one
                // active value.
                if (m_monitoringParameter.timeOut == 0 && m_monitoringParameter.activeValues.Count != 0)
                {
                    var msg = "Warning:Please insert a timeout, otherwise the test may get stuck in the active values.";
                    var caption = "Warning - timeout";
                    MessageBox.Show(msg, caption);

                }
            }
        }

        /// <summary>
        /// comment
        /// </summary>
        public string comment
        {
            get
            {
                return m_monitoringParameter.comment;
            }
            set
            {
                m_monitoringParameter.comment = value;
            }
        }

        /// <summary>
        /// Each of the three view models is built in the constructor over the same monitoring
        /// parameter and its matching pre, active or expected parameter info.
        /// </summary>
        public CWatchParameterInfoViewModel WatchParameterInfosPreViewModel { get; set; }
        public CWatchParameterInfoViewModel WatchParameterInfosActiveViewModel { get; set; }
        public CWatchParameterInfoViewModel WatchParameterInfosExpectedViewModel { get; set; }

        #endregion // expression accessors

        /// <summary>
        /// Indicates whether the entry has been disposed
        /// </summary>
        public bool StateDispose
        {
            get { return m_StateDispose; }
        }
        #endregion // public properties

        #region Constructor

        /// <summary>
        /// Ctor
        /// </summary>
        public CMonitoringListViewEntry(IBaseTreeNode a_treeNode, CWatchParameterItem a_monitoringParameter)
            : base(a_monitoringParameter)
        {
            this.m_StateDispose = false;
            this.treeNode = a_treeNode;
            this.m_monitoringParameter = a_monitoringParameter;

            // Links the dictionary to this entry and to the test instruction's dictionary, so the
            // parameter must already carry its test instruction when the entry is created.
            this.m_VariableDict = new CVariableDict<object>(this, m_monitoringParameter.TestInstruction.VariableDict);
            this.m_VariableDict.SetParameterValue(0, 0, 0);

            this.WatchParameterInfosPreViewModel = new CWatchParameterInfoViewModel(m_monitoringParameter, m_monitoringParameter.ParameterInfoPre);
            this.WatchParameterInfosActiveViewModel = new CWatchParameterInfoViewModel(m_monitoringParameter, m_monitoringParameter.ParameterInfoActive);
            this.WatchParameterInfosExpectedViewModel = new CWatchParameterInfoViewModel(m_monitoringParameter, m_monitoringParameter.ParameterInfoExpected);

            this.m_PreValuesParser = new CBoolParser("");
            this.m_ActiveValuesParser = new CBoolParser("");
            this.m_ExpectedValuesParser = new CBoolParser("");

        }

        #endregion // Constructor



        #region IAutoTestAddOnListViewEntry

        public FrameworkElement frameworkElement { get; set; }
        /// <summary>
        /// Returns the base parameter handed to the constructor.
        /// </summary>
        public IAutoTestAddOnParameter parameter { get { return this.baseParameter; } }

        public IBaseTreeNode treeNode { get; private set; }

        /// <summary>
        /// The entry's value is its expected values: raw values separated by commas.
        /// </summary>
        public string rawValue
        {
            // Joins the expected raw list with commas; the setter splits on commas and drops empty
            // pieces, so "1,,2" becomes ["1","2"], and then goes through rawExpectedValues, which
            // also rebuilds the processed string.
            get { return string.Join(",", rawExpectedValues); }
            set { rawExpectedValues = value.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList(); }
        }

        public string processedValue
        {
            // Reads and writes the expected processed string directly, without the change
            // notification that ExpectedValues raises.
            get { return m_monitoringParameter.ExpectedValuesStr; }
            set { m_monitoringParameter.ExpectedValuesStr = value; }
        }

        /// <summary>
        /// Combo cells show the same processed string as text cells.
        /// </summary>
        public string processedComboValue => processedValue;

        /// <summary>
        /// The entry can be checked only while its tree node is valid.
        /// </summary>
        public bool hasValidEntries => isTreeNodeValid;

        public EAutoTestAddOnEntryCellTemplateType determineCellTemplateType()
        {
            // Combo parameters get a combo box, every other parameter type a text box, and an
            // entry without a tree node an empty cell.
            if (isTreeNodeValid)
            {
                if (this.treeNode.treeItemParameter is CComboParameter)
                    return EAutoTestAddOnEntryCellTemplateType.ComboBox;
                else
                    return EAutoTestAddOnEntryCellTemplateType.TextBox;
            }

            return EAutoTestAddOnEntryCellTemplateType.Empty;
        }

        #endregion // IAutoTestAddOnListViewEntry

        #region converstion


        /// <summary>
        /// converts a list of raw values to a processed string
        /// </summary>
        private string getProcessedStringFromRawList(IList<string> a_rawValues)
        {
            var processedList = new List<string>();
            

            string[] values = new string[] { };
            string symbol = string.Empty;
            string to_compare = string.Empty;

            // Without a tree node nothing can be converted, so the result is an empty string.
            if (!isTreeNodeValid) return "";

            foreach (var s in a_rawValues)
            {
                // A value that splits into exactly two parts around ".." is a range, and each
                // bound is converted on its own: "1..5" becomes the processed form of "1", then
                // "..", then that of "5".
                values = s.Split(new[] { ".." }, StringSplitOptions.None);

                if (values.Length == 2)
                {
                    processedList.Add((string)treeNode.treeItemParameter.getProcessedFromRaw(values[0]) + ".."
                                     + (string)treeNode.treeItemParameter.getProcessedFromRaw(values[1]));
                }
                else
                {
                    symbol = string.Empty;
                    // ">" is checked after "<", so it wins if both appear; the symbol is stripped
                    // before conversion and put back in front, so "<10" becomes "<" plus the
                    // processed form of "10".
                    if (s.Contains("<")) symbol = "<";
                    if (s.Contains(">")) symbol = ">";

                    // there are no double processed values, so only proceed when not empty
                    if (!string.IsNullOrEmpty(s))
                    {
                        to_compare = (symbol != string.Empty) ? s.Replace(symbol, string.Empty) : s;
                        to_compare = (string)treeNode.treeItemParameter.getProcessedFromRaw(to_compare);
                        processedList.Add(symbol + to_compare);
                    }
                }

            }

            // Converted entries are joined with commas; empty raw entries were skipped, so they
            // leave no empty slot.
            return string.Join(",", processedList);
        }



        /// <summary>
        /// converts a processed string into a raw list
        /// </summary>
        private IList<string> getRawListFromProcessedString(string a_strProcessedValues)
        {
            var rawList = new List<string>();
            // Parsed before the node check, so a call without a tree node still parses the input
            // but returns an empty list.
            var processedList = CInstructionWatchParam.DeserializeRawValues(a_strProcessedValues).ToList();
            if (!isTreeNodeValid) return rawList;
            // Combo values are refused with an ArgumentException rather than returned unconverted.
            if (treeNode.treeItemParameter is CComboParameter) throw new ArgumentException("ComboBox processed values can not be converted!");

            if (treeNode.treeItemParameter is CStringParameter)
            {
                // String parameters need no conversion, so the parsed list is used as the raw
                // list.
                rawList = processedList;
            }

            string[] values = new string[] { };
            string symbol = string.Empty;
            string to_compare = string.Empty;

            try
            {

                if (treeNode.treeItemParameter is CValueParameter)
                {
                    foreach (var s in processedList)
                    {
                        values = s.Split(new[] { ".." }, StringSplitOptions.None);

                        if (values.Length == 2)
                        {
                            // Trimmed bounds are converted only when both are non-empty; a range
                            // missing a bound, such as "5..", is dropped.
                            var leftBound = values[0].Trim();
                            var rightBound = values[1].Trim();
                            // bounds should not be null-String
                            if (!string.IsNullOrEmpty(leftBound) && !string.IsNullOrEmpty(rightBound))
                            {

                                rawList.Add(treeNode.treeItemParameter.getRawFromProcessed(leftBound) + ".."
                                             + treeNode.treeItemParameter.getRawFromProcessed(rightBound));
                            }
                        }
                        else
                        {
                            symbol = string.Empty;
                            if (s.Contains("<")) symbol = "<";
                            if (s.Contains(">")) symbol = ">";
                            to_compare = (symbol != string.Empty) ? s.Replace(symbol, string.Empty) : s;

                            // A value with a colon is normalised to one part before a dot and
                            // three colon-separated parts after it, padding missing parts with 0:
                            // "1.2:3" splits into 1, 2 and 3 and becomes "1.2:3:0"; parts beyond
                            // the fourth are dropped.
                            if (to_compare.Contains(":"))
                            {
                                values = to_compare.Split(new[] { '.', ':' }, StringSplitOptions.RemoveEmptyEntries);
                                to_compare = values[0] + ".";
                                for(var i = 1; i<4; i++)
                                {
                                    if (i < values.Length)
                                        to_compare += values[i] + ":";
                                    else
                                        to_compare += "0:";
                                }
                                to_compare = to_compare.Remove(to_compare.Length - 1); // remove last ":"
                            }
                            
                            // A trailing dot is removed, so "5." is converted as "5"; values that
                            // end up empty or blank are skipped.
                            to_compare = to_compare.TrimEnd('.');
                            // there are no double processed values, so only proceed when not empty
                            if (!string.IsNullOrEmpty(to_compare.TrimEnd()))
                            {
                                to_compare = treeNode.treeItemParameter.getRawFromProcessed(to_compare);
                                rawList.Add(symbol + to_compare);
                            }
                        }

                    }
                }

            }
            catch (NotSupportedException e)
            {
                // When the parameter cannot convert a value, the user is told and the whole
                // original processed string is added as one entry after any entries already
                // converted; the same happens in the handler below.
                var caption = "Can not get raw value from processed " + a_strProcessedValues + "! The processed value will be saved instedt. " +  "Exception: " + e.Message;             
                MessageBox.Show(caption);
                rawList.Add(a_strProcessedValues);
            }
            catch (NotImplementedException e)
            {
                var caption = "Can not get raw value from processed " + a_strProcessedValues + "! The processed value will be saved instedt. " + "Exception: " + e.Message;
                MessageBox.Show(caption);
                rawList.Add(a_strProcessedValues);
            }

            return rawList;
        }

        #endregion // converstion

        #region Validation

        /// <summary>
        /// Clears the property's earlier errors first, so each call replaces them rather than
        /// adding to them; a null delegate counts as valid. The property name defaults to the
        /// calling member's name via CallerMemberName.
        /// </summary>
        public bool IsPropertyValid<TValue>(TValue value, Func<TValue, (bool, IEnumerable<object>)> validationDelegate, [CallerMemberName] string propertyName = null)
        {
            ClearErrors(propertyName);
            var validationResult = validationDelegate is null ? (true, Enumerable.Empty<object>()) : validationDelegate(value);
            if (!validationResult.Item1)
                AddErrorRange(propertyName, validationResult.Item2);

            return validationResult.Item1;
        }

        private void AddErrorRange(string propertyName, IEnumerable<object> newErrors, bool isWarning = false)
        {
            // An empty error list changes nothing and raises no event, so a stored list is never
            // empty.
            if (!newErrors.Any())
            {
                return;
            }

            // A null property name is stored under the empty-string key.
            if (!Errors.TryGetValue(propertyName ?? "", out var errors))
            {
                errors = new List<object>();
                Errors.Add(propertyName ?? "", errors);
            }

            // Warnings are appended at the end, while errors are each inserted at the front, which
            // reverses their order: adding errors e1 and e2 to an existing [w] gives [e2, e1, w].
            if (isWarning)
            {
                foreach (var item in newErrors)
                {
                    errors.Add(item);
                }
            }
            else
            {
                foreach (var item in newErrors)
                {
                    errors.Insert(0, item);
                }
            }


            OnErrorsChanged(propertyName ?? "");
        }

        public bool ClearErrors(string propertyName)
        {
            // Also drops the property from the validated set; ErrorsChanged is raised only if
            // errors were actually removed.
            ValidatedAttributedProperties.Remove(propertyName ?? "");
            if (Errors.Remove(propertyName ?? ""))
            {
                OnErrorsChanged(propertyName ?? "");
                return true;
            }
            return false;
        }

        public bool PropertyHasErrors(string propertyName)
        {
            // True only when the property has a stored list with at least one entry.
            return Errors.TryGetValue(propertyName, out var errors) && errors.Any();
        }

        private HashSet<string> ValidatedAttributedProperties = new HashSet<string>();
        private Dictionary<string, IList<object>> Errors { get; } = new Dictionary<string, IList<object>>();

        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            // Null or blank names always get a new empty list.
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return new List<object>(); ;
            }
            else if (Errors.TryGetValue(propertyName, out var errors))
            {
                return errors;
            }
            else
            {
                return new List<object>();
            }
        }

        /// <summary>
        /// True when any property has errors; since empty lists are never stored, any key counts.
        /// </summary>
        public bool HasErrors => Errors.Any();

        protected virtual void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }


        #endregion validation


        #region IDisposable

        /// <inheritdoc cref="CAutoTestAddOnBaseListViewEntry.Dispose"/>
        public override void Dispose()
        {
            // Releases the variable dictionary and the three info view models, drops the view
            // reference and marks the entry disposed before the base cleanup runs; the null checks
            // let this run when those members were never set.
            this.m_VariableDict?.CleanUp();
            this.m_VariableDict?.Clear();

            this.WatchParameterInfosPreViewModel?.Dispose();
            this.WatchParameterInfosActiveViewModel?.Dispose();
            this.WatchParameterInfosExpectedViewModel?.Dispose();

            this.frameworkElement = null;
            this.m_StateDispose = true;
            base.Dispose();
        }

        #endregion // IDisposable
    }
}
