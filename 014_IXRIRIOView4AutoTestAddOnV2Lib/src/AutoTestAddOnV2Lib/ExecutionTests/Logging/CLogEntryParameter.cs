/*
 * Represents one pass or fail log record about a test execution parameter. Its expected, actual,
 * title and message texts are built lazily from translation keys and placeholder templates. Each
 * text getter fills its cache through logTemplate, which translates the key through
 * makeLogOrInitialMessage and then substitutes the parameter's identity, its values and any
 * additional messages. A language change empties the caches, so the next read rebuilds the texts
 * in the new language. Entries are written as table rows by WriteToDataSet and rebuilt either by
 * LoadFromDataSet or by the static factory, both choosing the concrete subclass from the stored
 * parameter source.
 */
using Newtonsoft.Json;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using System.ComponentModel;
using System.Text;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging
{
    /// <summary>
    /// Log entry to indicate success / failure of a parameter, base class
    /// </summary>
    public class CLogEntryParameter : CLogEntryBase, IDisposable
    {
        /// <summary>
        /// Origin of the logged values; it is persisted by name and selects which subclass the
        /// loaders construct.
        /// </summary>
        public enum EParameterSource { Config, Pre, Start, Active, Expected }

        /// <summary>
        /// Translation key for the expected value in this log entry
        /// </summary>
        protected string m_ExpectedTranslationKey;
        /// <summary>
        /// Translation key for the actual value in this log entry
        /// </summary>
        protected string m_ActualTranslationKey;
        /// <summary>
        /// Translation key for the title of the log entry
        /// </summary>
        protected string m_TitleTranslationKey;
        /// <summary>
        /// Translation key for the message of the log entry
        /// </summary>
        protected string m_MessageTranslationKey;
        /// <summary>
        /// Additional messages added to the log entry
        /// </summary>
        protected Dictionary<string, string> m_AdditionalMessages { get; set; }

        /// <summary>
        /// Constructor for log log entry
        /// </summary>
        /// <param name="a_Level">The level of the log entry</param>
        /// <param name="a_Timestamp">The timestamp of the log entry</param>
        /// <param name="a_Parent">The test execution parameter which belongs to this log entry</param>
        /// <param name="a_ExpectedTranslationKey">Expected value translation key</param>
        /// <param name="a_ActualTranslationKey">Actual value translation key</param>
        /// <param name="a_TitleTranslationKey">Title translation key</param>
        /// <param name="a_MessageTranslationKey">Message translation key</param>
        /// <param name="a_Source">The source of the values in this log entry. If no value is provided, it is determined from the parent parameter</param>
        /// <param name="a_AdditionalMessages">Additional Messages to add. Used to provide context dependent messages.</param>
        public CLogEntryParameter(
            ELogLevel a_Level,
            DateTime a_Timestamp,
            CExecutionParameterBase a_Parent,
            string a_ExpectedTranslationKey,
            string a_ActualTranslationKey,
            string a_TitleTranslationKey,
            string a_MessageTranslationKey,
            EParameterSource? a_Source = null,
            Dictionary<string, string>? a_AdditionalMessages = null) : base(a_Level, a_Timestamp, a_Parent)
        {
            m_ExpectedTranslationKey = a_ExpectedTranslationKey;
            m_ActualTranslationKey = a_ActualTranslationKey;
            m_TitleTranslationKey = a_TitleTranslationKey;
            m_MessageTranslationKey = a_MessageTranslationKey;
            m_AdditionalMessages = a_AdditionalMessages;
            // Runs after the key fields are stored; when no source is passed, GetSource derives it
            // from the parameter item type, which ParameterItem reads by casting m_Parent.
            ParameterSource = GetSource(a_Source);
            // The subscription is made only if a language manager exists at construction time;
            // Dispose removes it, and until then the manager's event holds a reference to this
            // entry.
            if (CSingletonData.Instance.LanguageManager != null)
            {
                CSingletonData.Instance.LanguageManager.languageChangedEvent += LanguageManager_languageChangedEvent;
            }
        }
        /// <summary>
        /// On language change invalidate message / value cache
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void LanguageManager_languageChangedEvent(object? sender, EventArgs e)
        {
            // Clearing the caches raises no PropertyChanged here; each getter raises it when it
            // rebuilds its text on the next read.
            m_Expected = null;
            m_Actual = null;
            m_Title = null;
            m_Message = null;
        }

        /// <summary>
        /// Determines the origin of the value in this log entry.
        /// Called by constructor. If an override explicitly passes a source, this is performed there.
        /// </summary>
        /// <param name="a_Source">Explicitly set parameter source. If not null, no detection is performed.</param>
        /// <returns>Detected or passed parameter source origin</returns>
        public EParameterSource GetSource(EParameterSource? a_Source)
        {
            // Example: with no explicit source, a configuration item gives Config, a start item
            // gives Start, and any other item type falls through to Expected.
            if (a_Source == null)
            {
                if (ParameterItem is CConfigurationParameterItem)
                {
                    return EParameterSource.Config;
                }
                else if (ParameterItem is CStartParameterItem)
                {
                    return EParameterSource.Start;
                }
                return EParameterSource.Expected;
            }
            // An explicitly passed source always wins, even if it disagrees with the item type.
            return a_Source.Value;
        }
        /// <summary>
        /// Test execution parameter of the logged information
        /// </summary>
        public CExecutionParameterBase ExecutionParameter => (CExecutionParameterBase)m_Parent;
        /// <summary>
        /// Auto-Test-Basis information of the logged infomation
        /// </summary>
        public CAutoTestBasisParameter ParameterItem => ExecutionParameter.ParameterItem;
        /// <summary>
        /// Source for the values / log information of the parameter
        /// </summary>
        public EParameterSource ParameterSource { get; protected set; }
        /// <summary>
        /// Current expected value of the parmeter
        /// </summary>
        public override string Expected
        {
            get
            {
                // The cache is filled on first read after construction or after a language change,
                // and PropertyChanged is raised then; later reads return the cached text without
                // calling logTemplate.
                if (m_Expected == null)
                {
                    // While logTemplate runs, m_Expected is still null, so an {expected}
                    // placeholder inside the expected template itself is removed rather than
                    // substituted.
                    m_Expected = logTemplate(m_ExpectedTranslationKey);
                    OnPropertyChanged(nameof(Expected));
                }
                return m_Expected ?? "";
            }
            protected set
            {
                // The assigned value is ignored; the setter recomputes the text from the
                // translation key and raises PropertyChanged only when the rebuilt text differs
                // from the cache.
                var new_Expected = logTemplate(m_ExpectedTranslationKey);
                if (m_Expected != new_Expected)
                {
                    m_Expected = new_Expected;
                    OnPropertyChanged(nameof(Expected));
                }
            }
        }

        /// <summary>
        /// Current actual / recorded value of the parameter
        /// </summary>
        public override string Actual
        {
            get
            {
                if (m_Actual == null)
                {
                    // Same lazy pattern as Expected; because {expected} is substituted from
                    // m_Expected, an actual template referring to it shows the expected text only
                    // if Expected was read first.
                    m_Actual = logTemplate(m_ActualTranslationKey);
                    OnPropertyChanged(nameof(Actual));
                }
                return m_Actual ?? "";
            }
            protected set
            {
                var new_Actual = logTemplate(m_ActualTranslationKey);
                if (m_Actual != new_Actual)
                {
                    m_Actual = new_Actual;
                    OnPropertyChanged(nameof(Actual));
                }
            }
        }

        /// <summary>
        /// Title for thislog message
        /// </summary>
        public override string Title
        {
            get
            {
                if (m_Title == null)
                {
                    // {expected} and {actual} in the title template resolve only to texts already
                    // cached at this moment, otherwise they are removed.
                    m_Title = logTemplate(m_TitleTranslationKey);
                    OnPropertyChanged(nameof(Title));
                }
                return m_Title ?? "";
            }
            protected set
            {
                var new_Title = logTemplate(m_TitleTranslationKey);
                if (m_Title != new_Title)
                {
                    m_Title = new_Title;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Message for log entry. Issued to distinct if log case was triggered.
        /// </summary>
        public override string Message
        {
            get
            {
                if (m_Message == null)
                {
                    // As with the title, {expected} and {actual} here take whatever is cached;
                    // reading Expected and Actual before Message makes them appear.
                    m_Message = logTemplate(m_MessageTranslationKey);
                    OnPropertyChanged(nameof(Message));
                }
                return m_Message ?? "";
            }
            protected set
            {
                var new_Message = logTemplate(m_MessageTranslationKey);
                if (m_Message != new_Message)
                {
                    m_Message = new_Message;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }

        /// <summary>
        /// Unlike Message, this getter rebuilds on every read from m_SerialNumberConnectionProblem,
        /// overwrites the Message cache with the result and raises the change notification for
        /// Message.
        /// </summary>
        public string ConnectionProblemMessage
        {
            get
            {
                m_Message = logTemplate(m_SerialNumberConnectionProblem);
                OnPropertyChanged(nameof(Message));
                return m_Message ?? "";
            }
            protected set
            {
                var new_Message = logTemplate(m_SerialNumberConnectionProblem);
                OnPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// Additional messages to distinguish cases
        /// </summary>
        public Dictionary<string, string>? AdditionalMessages => m_AdditionalMessages;

        /// <summary>
        /// Translation key of the title of the log entry
        /// </summary>
        public string TitleTranslationKey => m_TitleTranslationKey;
        /// <summary>
        /// Translation key of the message of the log entry
        /// </summary>
        public string MessageTranslationKey => m_MessageTranslationKey;

        /// <summary>
        /// Provide a string representation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reading Title, Expected, Actual and Message fills any empty caches in that order, so
            // the expected text is available to the Actual and Message templates but not to the
            // title.
            return $"{base.ToString()} '{Title}': Expected: {Expected}, Actual: {Actual}, " +
                $"Message: {Message})";
        }

        /// <summary>
        /// Helper method for provding a string builder from a translation key, replacing a template defined as 'string.Empty' with 
        /// a passed string.
        /// 
        /// The generation of the translation key pattern can be overridden
        /// </summary>
        protected StringBuilder makeLogOrInitialMessage(string? translationKeyTemplate, string? initialMessage = null)
        {
            StringBuilder message_s;
            // A non-null initialMessage bypasses translation and is used directly as the template
            // text.
            if (initialMessage == null)
            {
                var error_s = translationKeyTemplate;
                // An empty key skips the lookup; an unknown key or a missing language manager
                // leaves the key itself as the template text, so an untranslated key "MyKey"
                // appears literally as "MyKey".
                if (translationKeyTemplate != string.Empty)
                {
                    if (CSingletonData.Instance.LanguageManager?.containsString(translationKeyTemplate) ?? false)
                    {
                        error_s = CSingletonData.Instance.LanguageManager.getString(translationKeyTemplate);
                    }
                }
                message_s = new StringBuilder(error_s);
            }
            else
            {
                message_s = new StringBuilder(initialMessage);
            }

            return message_s;
        }

        /// <summary>
        /// Method for providing the standard value tags of ID, name, value and preValue, activeValue and expectedValue (replaced if present).
        /// 
        /// The generation of the translation key pattern can be overridden.
        /// </summary>
        protected virtual string logTemplate(string? translationKeyTemplate, string? initialMessage = null)
        {
            // Looks the parameter up by tree id in the current tree table; nodeItem is null when
            // any link of this chain is missing or the id is absent, and then the name falls back
            // to translatedParameterName and processed values become "-".
            var nodeItem = CSingletonData.Instance?.Database?.currentTreeTable?.nodeDictionary.GetValueOrDefault(ParameterItem.treeId)?.treeItemParameter;
            var parameterName_s = nodeItem?.name ?? ParameterItem.translatedParameterName;
            var treeId_s = ParameterItem.treeId.ToString();
            // X8 gives eight upper-case hex digits, so tree id 42 becomes 0x0000002A.
            var treeIdHex_s = $"0x{ParameterItem.treeId:X8}";
            var parameterId_s = ParameterItem.itemId.ToString();
            var parameterIdHex_s = $"0x{ParameterItem.itemId:X8}";

            var message_s = makeLogOrInitialMessage(translationKeyTemplate, initialMessage);
            // Additional messages are substituted first, so their values may themselves contain
            // standard placeholders such as {treeId}, which the replacements below then fill; a
            // null value is written as "-".
            if(AdditionalMessages != null)
            {
                foreach(var message in AdditionalMessages)
                {
                    message_s.Replace("{" + message.Key + "}", message.Value != null ? message.Value : "-");
                }
            }

            message_s.Replace("{treeId}", treeId_s);
            message_s.Replace("{treeIdHex}", treeIdHex_s);
            message_s.Replace("{parameterId}", parameterId_s);
            message_s.Replace("{parameterIdHex}", parameterIdHex_s);
            message_s.Replace("{parameterName}", parameterName_s);
            message_s.Replace("{parameterType}", ParameterItem.ParameterType);

            string valueProcessed_s = "";
            string valueRaw_s = "";
            string preValuesProcessed_s = "";
            string preValuesRaw_s = "";
            string activeValuesProcessed_s = "";
            string activeValuesRaw_s = "";
            string expectedValuesProcessed_s = "";
            string expectedValuesRaw_s = "";

            // Only configuration, start and watch items supply values; for any other item type all
            // value strings stay empty, so their placeholders are replaced by empty text.
            switch (ParameterItem)
            {
                case CConfigurationParameterItem configurationParameter:
                    // Configuration and start items fill only the single-value placeholders,
                    // leaving the pre, active and expected sets empty.
                    valueProcessed_s = nodeItem != null ? (string)nodeItem.getProcessedFromRaw(configurationParameter.rawValue) : "-";
                    valueRaw_s = configurationParameter.rawValue;
                    break;

                case CStartParameterItem startParameter:
                    valueProcessed_s = nodeItem != null ? (string)nodeItem.getProcessedFromRaw(startParameter.rawValue) : "-";
                    valueRaw_s = startParameter.rawValue;
                    break;

                case CWatchParameterItem watchParameter:
                    // Watch items fill the pre, active and expected sets, passing each item's
                    // processed string through the node's getProcessedFromRaw, and leave the
                    // single-value placeholders empty.
                    preValuesProcessed_s = nodeItem != null ? (string)nodeItem.getProcessedFromRaw(watchParameter.PreValuesStrProcessed) : "-";
                    preValuesRaw_s = watchParameter.PreValuesStr;

                    activeValuesProcessed_s = nodeItem != null ? (string)nodeItem.getProcessedFromRaw(watchParameter.ActiveValuesStrProcessed) : "-";
                    activeValuesRaw_s = watchParameter.ActiveValuesStr;

                    expectedValuesProcessed_s = nodeItem != null ? (string)nodeItem.getProcessedFromRaw(watchParameter.ExpectedValuesStrProcessed) : "-";
                    expectedValuesRaw_s = watchParameter.ExpectedValuesStr;

                    break;
                default:
                    break;
            }

            message_s.Replace("{parameterValueRaw}", valueRaw_s);
            message_s.Replace("{parameterValue}", valueProcessed_s);
            message_s.Replace("{parameterValueRaw}", valueRaw_s);

            message_s.Replace("{preValues}", preValuesProcessed_s);
            message_s.Replace("{preValuesRaw}", preValuesRaw_s);

            message_s.Replace("{activeValues}", activeValuesProcessed_s);
            message_s.Replace("{activeValuesRaw}", activeValuesRaw_s);

            message_s.Replace("{expectedValues}", expectedValuesProcessed_s);
            message_s.Replace("{expectedValuesRaw}", expectedValuesRaw_s);

            // These use the cached texts as they are now; a still-null cache makes
            // StringBuilder.Replace remove the placeholder.
            message_s.Replace("{expected}", m_Expected);
            message_s.Replace("{actual}", m_Actual);

            return message_s.ToString();
        }

        /// <summary>
        /// Generate a CTurboDataTable from this log entry class
        /// </summary>
        /// <remarks>
        /// NOTE: Unfortunately the CTurboDataTable implementation uses an array in ctor which does
        /// not support readonly or get only properties.
        /// </remarks>
        /// <param name="ds"></param>
        /// <returns></returns>
        public override CTurboDataTable CreateDataSetTable(CTurboDataSet ds)
        {
            // The six columns appended here must stay in the same order as the last six values of
            // the row built in WriteToDataSet.
            var table = base.CreateDataSetTable(ds);
            table.addColumn("ExpectedTranslationKey");
            table.addColumn("ActualTranslationKey");
            table.addColumn("TitleTranslationKey");
            table.addColumn("MessageTranslationKey");
            table.addColumn("AdditionalMessages");
            table.addColumn("ParameterSource");
            return table;
        }
        /// <summary>
        /// Name of the entries in the column of the DataTable
        /// </summary>
        public override string TABLE_NAME => typeof(CLogEntryParameter).Name;

        public override int WriteToDataSet(CTurboDataSet ds)
        {
            // idx is the row count before adding, which is the new row's zero-based index (3 for a
            // table already holding three rows); it is both stored in the first column and
            // returned.
            var table = this.createOrGetTable(ds);
            var idx = table.getRowCount();
            // Reading Expected, Actual, Title and Message here builds any empty caches. The
            // timestamp uses the round-trip "o" format so the loaders' DateTime.TryParse can read
            // it back. Null additional messages are written as "{}", which loads back as an empty
            // dictionary rather than null.
            string[] dataLine = [idx.ToString(), Level.ToString(), Timestamp.ToString("o"), Parent?.GetType().Name.ToString() ?? "",
                Expected,Actual,
                Title, Message,
                m_ExpectedTranslationKey, m_ActualTranslationKey, m_TitleTranslationKey, m_MessageTranslationKey,
                AdditionalMessages != null ? JsonConvert.SerializeObject(AdditionalMessages, Formatting.Indented) : "{}",
                ParameterSource.ToString()];

            table.addRow(dataLine);
            return idx;
        }

        /// <summary>
        /// Factory method for loading log entries from a saved log file
        /// </summary>
        /// <param name="executionParameterParent">The parent execution parameter for this log entry</param>
        /// <param name="loadedLogEntriesData">List of the loaded log entries</param>
        /// <param name="index">Index of the log entry which should be constructed</param>
        /// <exception cref="InvalidEnumArgumentException">If the enumeration eParameterSource value is not known</exception>
        /// <returns>The new log entry</returns>
        public static CLogEntryParameter? LogEntryParameterFactory(CExecutionParameterBase executionParameterParent, List<CLogEntryParameterData> loadedLogEntriesData, int index)
        {
            // Searches by stored Idx rather than list position because Load skips rows it cannot
            // read; with duplicate Idx values the first match wins, and no match returns null.
            var data = loadedLogEntriesData.FirstOrDefault(l => l.Idx == index);
            if (data == null) { return null; }

            // A missing level or timestamp falls back to NOTSET or DateTime.MinValue; an
            // unparsable level is left at the enum's zero value by TryParse, and an unparsable
            // timestamp at DateTime.MinValue.
            ELogLevel level = ELogLevel.NOTSET;
            if (data.Level != null)
            {
                Enum.TryParse(data.Level, out level);
            }

            DateTime timeStamp = DateTime.MinValue;
            if (data.Timestamp != null)
            {
                DateTime.TryParse(data.Timestamp, out timeStamp);
            }

            // A missing source defaults to Pre, but a present unparsable one throws; a numeric
            // string such as "9" parses even when undefined and then reaches the default branch's
            // NotImplementedException.
            EParameterSource eParameterSource = EParameterSource.Pre;
            if (data.ParameterSource != null)
            {
                if (!Enum.TryParse<EParameterSource>(data.ParameterSource, out eParameterSource))
                {
                    throw new InvalidEnumArgumentException("Unknown Parmeter Source " + data.ParameterSource + " for log entry");
                }
            }

            // Malformed JSON in this column makes DeserializeObject throw out of the factory.
            var additonalMessages = data.AdditionalMessages != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(data.AdditionalMessages) : null;

            var evaluatedExpression = data.EvaluatedExpression ?? "";

            // Each case first checks that the parent is the execution parameter kind that fits the
            // source and throws ArgumentException otherwise, then builds the matching subclass
            // with null keys replaced by empty strings.
            switch (eParameterSource)
            {
                case EParameterSource.Start:
                    if (executionParameterParent is not CExecutionStartParameter)
                    {
                        throw new ArgumentException("Parent parameter has the wrong type, expected start, is: " + executionParameterParent.GetType().Name);
                    }
                    return new CLogEntryStartParameter(level,
                        timeStamp,
                        executionParameterParent,
                        data.ExpectedTranslationKey ?? "",
                        data.ActualTranslationKey ?? "",
                        data.TitleTranslationKey ?? "",
                        data.MessageTranslationKey ?? "",
                        eParameterSource,
                        additonalMessages
                        );
                case EParameterSource.Config:

                    if (executionParameterParent is not CExecutionConfigureParameter)
                    {
                        throw new ArgumentException("Parent parameter has the wrong type, expected config, is: " + executionParameterParent.GetType().Name);
                    }
                    return new CLogEntryConfigParameter(level,
                        timeStamp,
                        executionParameterParent,
                        data.ExpectedTranslationKey ?? "",
                        data.ActualTranslationKey ?? "",
                        data.TitleTranslationKey ?? "",
                        data.MessageTranslationKey ?? "",
                        eParameterSource,
                        additonalMessages
                        );
                case EParameterSource.Active:
                    if (executionParameterParent is not CExecutionWatchParameter)
                    {
                        throw new ArgumentException("Parent parameter has the wrong type, expected watch, is: " + executionParameterParent.GetType().Name);
                    }
                    // The record holds only one actual string, so it is used as both the raw and
                    // the processed value.
                    return new CLogEntryWatchActiveParameter(level,
                        timeStamp,
                        executionParameterParent,
                        data.ExpectedTranslationKey ?? "",
                        data.ActualTranslationKey ?? "",
                        data.TitleTranslationKey ?? "",
                        data.MessageTranslationKey ?? "",
                        new RParameterValueResult
                        {
                            RawValue = data.Actual,
                            ProcessedValue = data.Actual
                        },
                        eParameterSource,
                        additonalMessages,
                        evaluatedExpression
                        );
                case EParameterSource.Expected:
                    if (executionParameterParent is not CExecutionWatchParameter)
                    {
                        throw new ArgumentException("Parent parameter has the wrong type, expected watch, is: " + executionParameterParent.GetType().Name);
                    }
                    // Expected and Pre entries take no value result, only the keys, source,
                    // additional messages and evaluated expression.
                    return new CLogEntryWatchExpectedParameter(level,
                        timeStamp,
                        executionParameterParent,
                        data.ExpectedTranslationKey ?? "",
                        data.ActualTranslationKey ?? "",
                        data.TitleTranslationKey ?? "",
                        data.MessageTranslationKey ?? "",
                        eParameterSource,
                        additonalMessages,
                        evaluatedExpression
                        );
                case EParameterSource.Pre:
                    if (executionParameterParent is not CExecutionWatchParameter)
                    {
                        throw new ArgumentException("Parent parameter has the wrong type, expected watch, is: " + executionParameterParent.GetType().Name);
                    }
                    return new CLogEntryWatchPreParameter(level,
                        timeStamp,
                        executionParameterParent,
                        data.ExpectedTranslationKey ?? "",
                        data.ActualTranslationKey ?? "",
                        data.TitleTranslationKey ?? "",
                        data.MessageTranslationKey ?? "",
                        eParameterSource,
                        additonalMessages,
                        evaluatedExpression
                        );
                default:
                    throw new NotImplementedException($"Unknown parameter source {eParameterSource}");
            }

        }
        /// <summary>
        /// Unlike the factory, this reads the row by rowIdx, does not check the parent's concrete
        /// type and returns null instead of throwing when level, timestamp or source is missing or
        /// unparsable.
        /// </summary>
        public override CLogEntryBase? LoadFromDataSet(CTurboDataTable table, int rowIdx, object parent)
        {
            var executionParameterParent = parent as CExecutionParameterBase;
            // An empty table, or a parent that is not an execution parameter, yields null.
            if (table.getRowCount() == 0 || executionParameterParent == null) { return null; }

            var levelStr = table.containsColumn("Level") ? table.getItem("Level", rowIdx) : null;
            var timestampStr = table.containsColumn("Timestamp") ? table.getItem("Timestamp", rowIdx) : null;

            // A missing column gives a null string, which TryParse rejects, so Level, Timestamp
            // and ParameterSource are required columns for a row to load.
            if (!Enum.TryParse<ELogLevel>(levelStr, out var level))
            {
                return null;
            }

            if (!DateTime.TryParse(timestampStr, out var timeStamp))
            {
                return null;
            }

            var parameterSourceStr = table.containsColumn("ParameterSource") ? table.getItem("ParameterSource", rowIdx) : null;
            if (!Enum.TryParse<EParameterSource>(parameterSourceStr, out var eParameterSource))
            {
                return null;
            }

            var expectedTranslationKey = table.containsColumn("ExpectedTranslationKey") ? table.getItem("ExpectedTranslationKey", rowIdx) : null;
            var actualTranslationKey = table.containsColumn("ActualTranslationKey") ? table.getItem("ActualTranslationKey", rowIdx) : null;
            var titleTranslationKey = table.containsColumn("TitleTranslationKey") ? table.getItem("TitleTranslationKey", rowIdx) : null;
            var messageTranslationKey = table.containsColumn("MessageTranslationKey") ? table.getItem("MessageTranslationKey", rowIdx) : null;
            var additionalMessagesLine = table.containsColumn("AdditionalMessages") ? table.getItem("AdditionalMessages", rowIdx) : null;
            // JSON parsing can still throw here on a malformed AdditionalMessages cell, despite
            // the null returns above.
            var additonalMessages = additionalMessagesLine != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(additionalMessagesLine) : null;

            var actualValue = table.containsColumn("Actual") ? table.getItem("Actual", rowIdx) : null;
            var expectedValue = table.containsColumn("Expected") ? table.getItem("Expected", rowIdx) : null;

            // Defaults to empty text when the table has no EvaluatedExpression column.
            var evaluatedExpression = table.containsColumn("EvaluatedExpression") ? table.getItem("EvaluatedExpression", rowIdx) : "";

            switch (eParameterSource)
            {
                
                // Start and Config rows both become CLogEntryConfigParameter in this loader.
                case EParameterSource.Start:
                case EParameterSource.Config:
                    return new CLogEntryConfigParameter(level,
                        timeStamp,
                        executionParameterParent,
                        expectedTranslationKey ?? "",
                        actualTranslationKey ?? "",
                        titleTranslationKey ?? "",
                        messageTranslationKey ?? "",
                        eParameterSource,
                        additonalMessages
                        );
                case EParameterSource.Active:
                   
                    // As in the factory, the stored Actual cell serves as both the raw and the
                    // processed value.
                    return new CLogEntryWatchActiveParameter(level,
                        timeStamp,
                        executionParameterParent,
                        expectedTranslationKey ?? "",
                        actualTranslationKey ?? "",
                        titleTranslationKey ?? "",
                        messageTranslationKey ?? "",
                        new RParameterValueResult { RawValue = actualValue, ProcessedValue = actualValue },
                        eParameterSource,
                        additonalMessages,
                        evaluatedExpression
                        );
                case EParameterSource.Expected:
                    
                    return new CLogEntryWatchExpectedParameter(level,
                        timeStamp,
                        executionParameterParent,
                        expectedTranslationKey ?? "",
                        actualTranslationKey ?? "",
                        titleTranslationKey ?? "",
                        messageTranslationKey ?? "",
                        eParameterSource,
                        additonalMessages,
                        evaluatedExpression
                        );
                    
                case EParameterSource.Pre:
                    
                    return new CLogEntryWatchPreParameter(level,
                        timeStamp,
                        executionParameterParent,
                        expectedTranslationKey ?? "",
                        actualTranslationKey ?? "",
                        titleTranslationKey ?? "",
                        messageTranslationKey ?? "",
                        eParameterSource,
                        additonalMessages,
                        evaluatedExpression
                        );
                // Reached only by a numeric source outside the defined names, since TryParse
                // accepts numbers.
                default:
                    return null;
            }
        }
        /// <summary>
        /// Remove reference to parent and detach the languae changed event
        /// </summary>
        public override void Dispose()
        {
            // After this, ExecutionParameter and ParameterItem have no parent to read, so any
            // later read that rebuilds a text would dereference a null parent.
            m_Parent = null;
            // Mirrors the constructor: if no manager existed at construction, nothing was
            // subscribed and nothing is removed.
            if (CSingletonData.Instance.LanguageManager != null)
            {
                CSingletonData.Instance.LanguageManager.languageChangedEvent -= LanguageManager_languageChangedEvent;
            }
        }

        /// <summary>
        /// Wrapper for the data structure. Required until the new CSV format is used, sheets based files cannot use the
        /// exchange tool currently.
        /// </summary>
        [Description("Tab=CLogEntryParameter")]
        public record CLogEntryParameterData
        {
            /// <summary>
            /// The Col= names correspond to the column names the loaders read; Idx is what the
            /// factory matches against its index argument.
            /// </summary>
            [Description("Col=Idx")]
            public int? Idx { get; set; }
            [Description("Col=Level")]
            public string? Level { get; set; }
            [Description("Col=Timestamp")]
            public string? Timestamp { get; set; }
            [Description("Col=Parent")]
            public string? Parent { get; set; }
            [Description("Col=Expected")]
            public string? Expected { get; set; }
            [Description("Col=Actual")]
            public string? Actual { get; set; }
            /// <summary>
            /// Feeds the evaluated expression of the watch entries; the factory turns null into
            /// empty text.
            /// </summary>
            [Description("Col=EvaluatedExpression\tDefUndef=")]
            public string? EvaluatedExpression { get; set; }
            [Description("Col=Title")]
            public string? Title { get; set; }
            [Description("Col=Message")]
            public string? Message { get; set; }
            [Description("Col=ExpectedTranslationKey")]
            public string? ExpectedTranslationKey { get; set; }
            [Description("Col=ActualTranslationKey")]
            public string? ActualTranslationKey { get; set; }
            [Description("Col=TitleTranslationKey")]
            public string? TitleTranslationKey { get; set; }
            [Description("Col=MessageTranslationKey")]
            public string? MessageTranslationKey { get; set; }
            [Description("Col=AdditionalMessages")]
            public string? AdditionalMessages { get; set; }
            [Description("Col=ParameterSource")]
            public string? ParameterSource { get; set; }

            /// <summary>
            /// Returns an empty list when the table named after CLogEntryParameter is missing or
            /// has no rows; rows the helper cannot read are skipped, so list positions need not
            /// equal Idx.
            /// </summary>
            public static List<CLogEntryParameterData> Load(CTurboDataSet ds)
            {

                var logEntrysData = new List<CLogEntryParameterData>();
                var tableCLogEntryBase = ds.getTable(typeof(CLogEntryParameter).Name);
                if (tableCLogEntryBase == null || tableCLogEntryBase.rowCount == 0)
                {
                    return logEntrysData;
                }
                for (int i = 0; i < tableCLogEntryBase.rowCount; i++)
                {
                    var data = new CLogEntryParameterData();
                    if (CTurboDataSetHelper.ReadLineFromTurboDataTable(i, data, tableCLogEntryBase))
                    {
                        logEntrysData.Add(data);
                    }
                }
                return logEntrysData;
            }
        }
    }
}
