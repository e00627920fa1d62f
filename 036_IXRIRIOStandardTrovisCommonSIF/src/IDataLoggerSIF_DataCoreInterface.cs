/*
 * Read-only data logger state for its GUI: parameters, their grouping and Y axes, timing, state,
 * title and comment, plus data cores keyed by integer.
 */
namespace IXRIRIO.StandardTrovisCommonSIF
{
    using IXRIRIO.CoreObjects;
	using IXRIRIO.IGfAllBase;
	using System.Collections.Generic;

    public interface IDataLoggerSIF_DataCore
    {
        int preTriggerTime { get; }

        IList<IBaseParameter> parameters { get; }

        Dictionary<int, int> parameterGroupsDict { get; }
        SortedList<int, CPureAxeCore> groupYAxeList { get; }
        int parameterCount { get; }
        int maxTime { get; }
        DataLoggerState dataLoggerState { get; }
        string title { get; }
        string comment { get; }

        Dictionary<int, IDataCore> dataCoreDict { get; }
    } // IDataLoggerSIF_DataCore

    /// <summary>
    /// Reasons a multi-graphic diagram's data changed; language changes are told apart from updates
    /// without one.
    /// </summary>
    public enum EMultiGraphicDiagramDataChangedReason
    {
        DataModelChanged,
        LanguageChanged,
        LanguageNotChanged,
    } // EMultiGraphicDiagramDataChangedReason
}
