using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.View;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel
{
    /// <summary>
    /// Base class of the main view models of the test steps.
    /// </summary>
    public abstract class CTestStepBaseMainViewModel : INotifyPropertyChanged
    {
        #region protected member

        /// <summary>
        /// The cached view.
        /// </summary>
        protected CTestStepBaseMainView? m_CachedView;

        #endregion protected member
        #region Properties

        /// <summary>
        /// Gets the execution model base.
        /// </summary>
        /// <value>
        /// The execution model base.
        /// </value>
        public CTestStepBaseExecutionModel ExecutionModelBase { get; init; }
        /// <summary>
        /// Gets the test step.
        /// </summary>
        /// <value>
        /// The test step.
        /// </value>
        public CTestStepBase TestStepBase { get; init; }

        /// <summary>
        /// Gets the view.
        /// </summary>
        public virtual CTestStepBaseMainView View
        {
            get
            {
                // The view is built on first access rather than in the base constructor. Subclass
                // constructors have therefore already set Model and ExecutionModel before
                // createView runs. Every later read returns the same view instance.
                if (m_CachedView == null)
                {
                    m_CachedView = createView();
                }
                return m_CachedView;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CTestStepBaseMainViewModel"/> class.
        /// </summary>
        /// <param name="a_TestStepBase">The a_ test step.</param>
        /// <param name="a_ExecutionModelBase">The a_ execution model base.</param>
        public CTestStepBaseMainViewModel(CTestStepBase a_TestStepBase, CTestStepBaseExecutionModel a_ExecutionModelBase)
        {
            TestStepBase = a_TestStepBase;
            ExecutionModelBase = a_ExecutionModelBase;
        }
        #endregion Constructor

        #region PrivateMethods

        /// <summary>
        /// Creates the view.
        /// </summary>
        protected abstract CTestStepBaseMainView createView();

        #endregion PrivateMethods

        #region INotifyPropertyChanged
        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Called when [property value changed]. (now with the value)
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyValueChanged(Object? value, [CallerMemberName] string? propertyName = null)
        {
            // Listeners receive this view model as sender, so bindings keyed on it are refreshed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged
    }
}
