/*
 * Declares the enums and interface for the value editor in the creation UI. The enums give which
 * cell template an entry uses and whether the editor is in text or list mode. The interface covers
 * the editor's text, selectable entries, read-only selected indices, watch step, view model and
 * parameter.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.TestSteps;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View
{
    /// <summary>
    /// Values are implicit, so ComboBox is 0 and is the default.
    /// </summary>
    public enum EAutoTestAddOnEntryCellTemplateType
    {
        ComboBox,
        Empty,
        TextBox,
    }

    /// <summary>
    /// Undef is declared first, so it is 0 and is the default value.
    /// </summary>
    public enum StateValueEditCtrl
    {
        Undef,
        Text,
        ListBox,
    }

    /// <summary>
    /// Value editor of the GetSetParameterValues editors in the creation ui.
    ///</summary>
    public interface IValueEditCtrl
    {
        CWatchTestStep.EWatchTestStep WatchTestStep { get; set; }
        CWatchParameterInfoViewModel GetSetParameterValuesViewModel { get; set; }

        // Determines wether this is a text or combo box
        StateValueEditCtrl state { get; }

        object Tag { get; set; }

        String text { get; set; }

        IList<CMultiSelectItem> entries { get; set; }

        IList<int> selectedIndices { get; }

        CAutoTestBasisParameter Parameter { get; set; }
    }
}
