/*
 * Describes one kind of test step to the framework. It supplies the display name, description,
 * icon and preview image, plus the Types that are instantiated for the model, execution model and
 * main and preview views with their view models. It also gives the step's error type definitions
 * and search fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.Core
{
    /// <summary>
    /// Class representing a test step in the AutoTestAddOnV2 module.
    /// </summary>
    public abstract class CTestStep
    {
        public abstract string Name { get; }
        public abstract string Description { get; }

        public abstract string Icon { get; }
        public abstract BitmapImage PreviewImage { get; }

        /// <summary>
        /// Taken from the runtime class name, so a CWriteParameterStep instance yields
        /// "CWriteParameterStep". Subclasses with equal class names in different namespaces would
        /// share it.
        /// </summary>
        public string UniqueName => GetType().Name;

        public abstract Type Model { get; }
        public abstract Type ExecutionModel { get; }
        public abstract Type ViewModelMain { get; }
        public abstract Type ViewMain { get; }

        // Might be null if there is not preview
        public abstract bool HasPreviewView { get; }
        public abstract Type ViewModelPreview { get; }
        public abstract Type ViewPreview { get; }


        public abstract IEnumerable<CErrorTypeDefinition> ErrorTypeDefinitions { get; }


        public abstract IEnumerable<Search.RTestStepSearchField> SearchFields { get; }

        /// <summary>
        /// Supplies the choices offered for a select-type search field of this step.
        /// </summary>
        public abstract List<Search.RSearchFieldSelectEntry> GetSelectionForSearchField(Search.RTestStepSearchFieldSelect a_SearchField);
    }
}
