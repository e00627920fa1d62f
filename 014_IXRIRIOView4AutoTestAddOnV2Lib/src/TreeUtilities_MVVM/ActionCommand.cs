using System;
using IXRIRIO.Common.Controls.Mvvm;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// The add-on's command of a view model method without parameter.
/// </summary>
public class ActionCommand : CRelayCommand
{
    public ActionCommand(Action a_execute, Func<bool> a_canExecute = null) : base(a_execute, a_canExecute)
    {
    }
}
