/*
 * Describes one kind of test step: its display text, icon and preview image, plus the six types
 * the manager creates by reflection to load, run, edit and preview it, and the error types the
 * step may report.
 */
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps;

public abstract class CTestStepBase
{
    public abstract string Name { get; }
    public abstract string Description { get; }
    public abstract string Icon { get; }
    public abstract System.Windows.Media.Imaging.BitmapImage PreviewImage { get; }

    /// <summary>
    /// Simple class name without namespace; the manager uses it as the key of its step registry.
    /// </summary>
    public string UniqueName => GetType().Name;

    public abstract Type Model { get; }
    public abstract Type ExecutionModel { get; }
    public abstract Type MainViewModel { get; }
    public abstract Type MainView { get; }
    public abstract Type PreviewViewModel { get; }
    public abstract Type PreviewView { get; }
    
    public abstract IEnumerable<CTestStepBaseErrorType> ErrorTypes { get; }
}
