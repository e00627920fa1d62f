/*
 * Holds vehicle and payload settings and computes the differential pressure of a medium in a
 * container.
 */
using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  public class CContainerSystem
  {
    /// <summary>
    /// Static, so setting maxPayload on one instance changes it for every instance.
    /// </summary>
    private static int m_maxPayload;
    public bool isVehicle { get; set; }
    public int maxPayload
    {
      get
      {
        return m_maxPayload;
      }

      set
      {
        m_maxPayload = value;
      }
    }
    public ENominalCapacity nominalCapacity { get; set; }
    public int permissibleTotalWeight { get; set; }
    public int vehicleWeight { get; set; }
    /// <summary>
    /// Each term is a height times a density difference: the relative fill height, the measuring
    /// line height and the container's static column. Their sum is scaled by gravity and the
    /// medium's shrink factor, then divided by 100.
    /// </summary>
    public double calculateDifferentialPressure(double a_fRelativHeight, CContainer a_container, CMedium a_medium)
    {
      double h1 = a_fRelativHeight * (a_medium.rhoFluid - a_medium.rhoContainer);
      double h2 = a_container.measuringLineHeight * (a_medium.rhoFluid - a_medium.rhoMeasuringLine);
      double h3 = a_container.staticColumn * (a_medium.rhoContainer - a_medium.rhoMeasuringLine);

      return (h1 + h2 + h3) * CTrovis5007Constants.GRAVITY * a_medium.shrinkFactor / 100;
    }
  }
}
