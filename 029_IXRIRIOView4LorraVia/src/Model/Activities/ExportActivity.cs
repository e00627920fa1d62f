using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Services;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A base class for activities that are part of export processes.
    /// </summary>
    public abstract class ExportActivity : CActivity, IExportActivity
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
        /// Initializes the <see cref="ExportActivity"/> instance using the 
        /// given parameters.
        /// </summary>
        /// <param name="a_dataManagerService"> 
        /// The <see cref="IDataManagerService"/>-Instance to use.
        /// </param>
        /// <param name="a_trovisViewModuleService"> 
        /// The <see cref="ITrovisViewModuleService"/>-Instance to use.
        /// </param>
        /// <param name="a_name"> The name to use.</param>
        public ExportActivity(IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService,
            string a_name) : base(a_name)
        {
            // Both services are required; a null argument fails construction at once.
            this.DataManagerService = a_dataManagerService ??
                throw new ArgumentNullException("The IDataManagerService argument may not be null!");
            this.TrovisViewModuleService = a_trovisViewModuleService ??
                throw new ArgumentNullException("The ITrovisViewModuleService argument may not be null!");

            // The cancel flag is cleared at each start so a cancel from an earlier run does not
            // carry over.
            this.Executing += (sender, e) =>
            {
                this.IsCancelledByUserInteraction = false;
            };

            // Every activity subscribes to the database's language event and is never
            // unsubscribed, so the database keeps the activity alive.
            this.TrovisViewModuleService.Database.languageChangedEvent += (sender, e) =>
            {
                this.OnLanguageChanged();
                // Raised after OnLanguageChanged so bound views read the already updated name.
                this.raisePropertyChangedEvent(nameof(this.name));
            };
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected abstract void OnLanguageChanged();
    }
}
