/*
 * Provides the shared base for export steps and step groups. Both hold the data manager and
 * TrovisView module services and reject null services in their constructors. Both clear the
 * user-cancellation flag whenever execution starts and keep their display name in step with the
 * TrovisView database language. Single activities rebuild the name in a subclass hook, while
 * groups call back a supplied name function.
 */
using System;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public abstract class ExportActivity : CActivity, IExportActivity
    {
        public ExportActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, String a_name) : base(a_name)
        {
            DataManagerService = a_dataManagerService ?? throw new ArgumentNullException("The IDataManagerService argument may not be null!");

            TrovisViewModuleService = a_trovisViewModuleService ?? throw new ArgumentNullException("The ITrovisViewModuleService argument may not be null!");

            // Each start of execution clears the cancellation flag, so a cancel from an earlier
            // run does not mark the new one.
            this.Executing += (sender, e) => IsCancelledByUserInteraction = false;

            // On every database language change the subclass sets the new name first, and only
            // then is a property change for "name" raised, so listeners see the updated value.
            TrovisViewModuleService.Database.languageChangedEvent += (object? sender, EventArgs e) =>
            {
                this.OnLanguageChanged();
                this.raisePropertyChangedEvent("name");
            };
        }



        public IDataManagerService DataManagerService { get; }


        public virtual Boolean IsCancelledByUserInteraction { get; set; }


        public ITrovisViewModuleService TrovisViewModuleService { get; }


        /// <summary>
        /// Must set name to the text for the current language. It is called only from the language
        /// change handler above.
        /// </summary>
        protected abstract void OnLanguageChanged();
    }


    /// <summary>
    /// Group counterpart of ExportActivity with no abstract hook. The name function is invoked once
    /// for the initial name and again on each language change.
    /// </summary>
    public class ExportActivityGroup : CActivityGroup, IExportActivity
    {
        public ExportActivityGroup(IDataManagerService a_dataManagerService,
                                   ITrovisViewModuleService a_trovisViewModuleService,
                                   Func<String> a_getNameFunc) : base(a_getNameFunc.Invoke())
        {
            DataManagerService = a_dataManagerService ?? throw new ArgumentNullException("The IDataManagerService argument may not be null!");

            TrovisViewModuleService = a_trovisViewModuleService ?? throw new ArgumentNullException("The ITrovisViewModuleService argument may not be null!");

            this.Executing += (sender, e) => IsCancelledByUserInteraction = false;

            // The name is reassigned before the change notification, the same order as in
            // ExportActivity.
            TrovisViewModuleService.Database.languageChangedEvent += (object? sender, EventArgs e) => 
            {
                this.name = a_getNameFunc.Invoke();
                this.raisePropertyChangedEvent("name");
            };
        }


        public IDataManagerService DataManagerService { get; }


        public virtual Boolean IsCancelledByUserInteraction { get; set; }


        public ITrovisViewModuleService TrovisViewModuleService { get; }
    }
}
