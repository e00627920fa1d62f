using System;
using IXRIRIO.Common.Controls.Mvvm;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// The add-on's command of a view model method that takes the command parameter.
/// </summary>
public class RelayCommand : CRelayCommand<object>
{
    public RelayCommand(Action<object> a_execute, Predicate<object> a_canExecute = null) : base(a_execute, a_canExecute)
    {
    }
}
