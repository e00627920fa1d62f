/*
 * Holds the main window for the test-creation view and a preset list of two step view models,
 * Write and then Check. Each step is looked up by name, paired with a step model whose Text is its
 * label, and wrapped in a main view model. The list view model is built last, from the filled
 * collection.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.CheckParameterStep;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
	public class CTestCreationViewModel : NotificationObject
	{
		private AutoTestAddOnV2Window m_AutoTestAddOnV2Window;
		/// <summary>
		/// Init-only, so it is set only by the constructor or an object initializer.
		/// </summary>
		public CTestStepsListViewModel TestStepsListViewModel { get; init; }

		public AutoTestAddOnV2Window MainWindow
		{
			get { return m_AutoTestAddOnV2Window; }
			set { m_AutoTestAddOnV2Window = value; }
		}

		/// <summary>
		/// Initialized empty inline so the constructor can add to it straight away.
		/// </summary>
		public FullyObservableCollection<CTestStepBaseMainViewModel> TestStepViewModels { get; init; } = [];

		public CTestCreationViewModel(AutoTestAddOnV2Window a_AutoTestAddOnV2Window, IBaseDatabase a_Database)
		{
			m_AutoTestAddOnV2Window = a_AutoTestAddOnV2Window;


			// Both steps are fetched by type name: one from a string literal and one from nameof.
			// Each key must match the name CTestStepManager registers that step under.
			CTestStepBase WriteParameterStep = CTestStepManager.GetTestStep("CWriteParameterStep");
			CTestStepBase CheckParameterStep = CTestStepManager.GetTestStep(nameof(CCheckParameterStep));

			// The execution model joins the step definition to its editable data, and the main
			// view model wraps that for display.
			TestStepViewModels.Add(
						CTestStepManager.CreateMainViewModel(
							CTestStepManager.CreateExecutionModel(
								WriteParameterStep,
								new CTestStepWriteParameterModel
								{
									Text = "Write"
								})));

			TestStepViewModels.Add(
					CTestStepManager.CreateMainViewModel(
						CTestStepManager.CreateExecutionModel(
							CheckParameterStep,
							new CTestStepCheckParameterModel
							{
								Text = "Check"
							})));

			// Built only after both steps are added, so it receives the collection already holding
			// Write and then Check.
			TestStepsListViewModel = new(TestStepViewModels);
		}
	}
}
