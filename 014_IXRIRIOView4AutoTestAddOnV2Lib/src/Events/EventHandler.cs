/*
 * Declares small contracts for the add-on: an event source for language updates and added tree
 * nodes with its language manager, accessors for the test-creation and test-execution view models
 * and control unit, and a command enum.
 */
using System;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Events;

public interface IEventsAutoTestAddOnV2
{
    event Action<UpdateLanguageArgs> OnUpdateLanguage;

    event Action<Object, Object> OnAddTreeNodes;

    CWPFLanguageResourceManager LangManager { get; }
}

public interface IInstanceTestCreation
{
    CTestCreationViewModel CreationViewModel { get; }
}

public interface IInstanceTestExecution
{
    CTestExecutionViewModel ExecutionViewModel { get; }
    CTestExecutionControlUnit ExecutionControlUnit { get; }
}

public interface IProcessCommand
{
    /// <summary>
    /// Explicit values run from 0x00 to 0x04, so Unkown is zero and is the default.
    /// </summary>
    public enum tagCommand
    {
        Unkown        = 0x00,
        SetFocus      = 0x01,
        DevelopMode   = 0x02,
        NormalMode    = 0x03,
        DoOpenTestAsync = 0x04
    }
}
