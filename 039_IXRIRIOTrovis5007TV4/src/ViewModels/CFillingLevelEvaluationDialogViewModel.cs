using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisLogic.Services;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
    /// <summary>
    /// Evaluation of the measuring range of a pressure tank: the filling level, volume and filling
    /// of the tank at the differential pressure the device measures.
    /// </summary>
    public class CFillingLevelEvaluationDialogViewModel : CMeasuringRangeViewModelBase
    {
        public CFillingLevelEvaluationDialogViewModel(ITrovisCommunicationService a_service, IList<ITreeItem> a_parameters)
            : base(a_service, a_parameters)
        {
        }

        /// <summary> The level (m) at the measured differential pressure. </summary>
        public double? Level
        {
            get { return DeviceDifferentialPressure.HasValue ? tank.getLevelForDifferentialPressure(DeviceDifferentialPressure.Value) : (double?)null; }
        }

        /// <summary> The volume (m³) up to that level. </summary>
        public double? Volume
        {
            get { return Level.HasValue ? tank.container.getVolumeForLevel(Level.Value) : (double?)null; }
        }

        /// <summary> The volume in percent of the tank's volume. </summary>
        public double? FillingPercent
        {
            get { return Volume.HasValue ? Volume.Value * 100.0 / tank.container.volume : (double?)null; }
        }

        protected override void onDeviceDifferentialPressureChanged()
        {
            raisePropertyChangedEvent(nameof(Level));
            raisePropertyChangedEvent(nameof(Volume));
            raisePropertyChangedEvent(nameof(FillingPercent));
        }
    }
}
