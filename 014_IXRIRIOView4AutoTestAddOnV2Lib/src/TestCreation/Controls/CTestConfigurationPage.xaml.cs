using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;


namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Page control of the test creation.
    /// </summary>
    public interface IPageControls
    {
        /// <summary>
        /// Raised when the page changes data that others must pick up.
        /// </summary>
        event Action<Object, UpdateArgs> OnUpdate;

        object DataContext { get; }

        /// <summary>
        /// Initializes control.
        /// </summary>
        /// <param name="strTitleRaw">Initial tab title.</param>
        /// <param name="inst">AutoTest addon executable.</param>
        void Initialize(string strTitleRaw, IEventsAutoTestAddOnV2 inst);

        /// <summary>
        /// Clean up control.
        /// </summary>
        /// <param name="inst">AutoTest addon executable.</param>
        void CleanUp(IEventsAutoTestAddOnV2 inst);

        /// <summary>
        /// Apply data from database to control.
        /// </summary>
        /// <param name="database">Database.</param>
        /// <param name="data">Control data.</param>
        /// <returns>Data was applied or not.</returns>
        bool ApplyData(IBaseDatabase database, object data);

        /// <summary>
        /// Calculate invalid aspects from customized controls.
        /// </summary>
        List<int> CalcInvalidTreeNodes();

        /// <summary>
        /// Tab title shown for the page.
        /// </summary>
        string TitlePage { get; }
    }
}
