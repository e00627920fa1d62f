using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
    /// <summary>
    /// The tank of a hook's parameters: container, characteristic, container system and medium,
    /// read one block after the other from the offset and worked out as the device does.
    /// </summary>
    public class CTankModel
    {
        public CTankModel(IList<ITreeItem> a_parameters, int a_nOffset)
        {
            container = CMediaFactory.createContainerFromData(a_parameters, ref a_nOffset);
            characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref a_nOffset);
            containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref a_nOffset);
            medium = CMediaFactory.createMediumFromData(a_parameters, ref a_nOffset, EMediumFlags.NONE);
            container.init(characteristic.gridPoints);
            medium.init(container, containerSystem);
        }

        public CContainer container { get; }

        public CCharacteristic characteristic { get; }

        public CContainerSystem containerSystem { get; }

        public CMedium medium { get; }

        /// <summary>
        /// The differential pressure (mbar) at the level (m), as the transmitter measures it.
        /// </summary>
        public double getDifferentialPressureForLevel(double a_fLevel)
        {
            return containerSystem.calculateDifferentialPressure(a_fLevel, container, medium);
        }

        /// <summary>
        /// The level (m) at which the transmitter measures the differential pressure (mbar): the
        /// inverse of <see cref="getDifferentialPressureForLevel"/>.
        /// </summary>
        public double getLevelForDifferentialPressure(double a_fDifferentialPressure)
        {
            double fOffset = getDifferentialPressureForLevel(0);
            double fPerMeter = getDifferentialPressureForLevel(1) - fOffset;
            return (a_fDifferentialPressure - fOffset) / fPerMeter;
        }
    }
}
