using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Services;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A base class for activities that are part of export processes.
    /// </summary>
    public class ExportActivityGroup : CActivityGroup, IExportActivity
    {
        /// <summary>
        /// Gets the <see cref="IDataManagerService"/>.
        /// </summary>
        public IDataManagerService DataManagerService { get; }

        /// <summary>
        /// Gets the <see cref="ITrovisViewModuleService"/>.
        /// </summary>
        public ITrovisViewModuleService TrovisViewModuleService { get; }

        /// <summary>
        /// Gets or sets a flag to indicate whether the activity was cancelled by 
        /// user interaction or not.
        /// </summary>
        public virtual bool IsCancelledByUserInteraction { get; set; }

        /// <summary>
        /// Initializes the <see cref="ExportActivityGroup"/> instance using the 
        /// given parameters.
        /// </summary>
        /// <param name="a_dataManagerService"> 
        /// The <see cref="IDataManagerService"/>-Instance to use.
        /// </param>
        /// <param name="a_trovisViewModuleService"> 
        /// The <see cref="ITrovisViewModuleService"/>-Instance to use.
        /// </param>
        /// <param name="a_getNameFunc"> The function that provides the name to use.</param>
        public ExportActivityGroup(IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService,
            Func<string> a_getNameFunc) : base(a_getNameFunc.Invoke())
        {
            // Both services are required; null fails construction.
            this.DataManagerService = a_dataManagerService ??
                throw new ArgumentNullException("The IDataManagerService argument may not be null!");
            this.TrovisViewModuleService = a_trovisViewModuleService ??
                throw new ArgumentNullException("The ITrovisViewModuleService argument may not be null!");

            // Cleared at each start so an earlier cancel does not carry over.
            this.Executing += (sender, e) =>
            {
                this.IsCancelledByUserInteraction = false;
            };

            // The name function is stored in this handler and invoked again on each language
            // change.
            this.TrovisViewModuleService.Database.languageChangedEvent += (sender, e) =>
            {
                // Re-evaluating the function yields the name in the new language.
                this.name = a_getNameFunc.Invoke();
                this.raisePropertyChangedEvent(nameof(this.name));
            };
        }
    }
}
