using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisLogic.Services;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
    /// <summary>
    /// Evaluation of the measuring range of a tank without pressure: the differential pressure the
    /// transmitter must measure at a filling level the user enters, beside the one the device
    /// measures.
    /// </summary>
    public class CDifferentialPressureEvaluationDialogViewModel : CMeasuringRangeViewModelBase
    {
        private double m_fLevel;

        public CDifferentialPressureEvaluationDialogViewModel(ITrovisCommunicationService a_service, IList<ITreeItem> a_parameters)
            : base(a_service, a_parameters)
        {
        }

        /// <summary> The filling level (m) the user enters. </summary>
        public double Level
        {
            get { return m_fLevel; }
            set
            {
                if (setProperty(ref m_fLevel, value))
                {
                    raisePropertyChangedEvent(nameof(DifferentialPressure));
                }
            }
        }

        /// <summary> The differential pressure (mbar) at that level. </summary>
        public double DifferentialPressure
        {
            get { return tank.getDifferentialPressureForLevel(m_fLevel); }
        }
    }
}
