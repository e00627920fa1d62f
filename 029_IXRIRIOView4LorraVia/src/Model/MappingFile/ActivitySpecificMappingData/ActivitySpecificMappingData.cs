using System;
using System.Linq;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData
{
    /// <summary>
    /// A base class for all classes that encapsulate activity specific mapping data.
    /// </summary>
    public abstract class ActivitySpecificMappingData
    {
        /// <summary>
        /// Loads the activity specific mapping data from the given <see cref="CTurboDataSet"/>-Object.
        /// </summary>
        /// <param name="a_turboDataSet">
        /// The <see cref="CTurboDataSet"/>-Object to load the data from.
        /// </param>
        public abstract void LoadFromTurboDataSet(CTurboDataSet a_turboDataSet);

        /// <summary>
        /// Gets the TrovisView module version that is used the export process definded by this
        /// mapping file.
        /// </summary>
        public int TrovisViewModuleVersion { get; internal set; }
    }
}
