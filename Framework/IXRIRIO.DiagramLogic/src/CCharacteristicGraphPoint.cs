using System;

namespace IXRIRIO.DiagramLogic
{
    /// <summary>
    /// A point of a characteristic line; a point whose x is locked is moved only up and down.
    /// Two points are equal when they lie on the same spot.
    /// </summary>
    public class CCharacteristicGraphPoint
    {
        public CCharacteristicGraphPoint(double a_fX, double a_fY, CCharacteristicLineGraph a_graph)
        {
            x = a_fX;
            y = a_fY;
            graph = a_graph;
        }

        public double x { get; set; }

        public double y { get; set; }

        public bool isXLocked { get; set; }

        public CCharacteristicLineGraph graph { get; }

        public override bool Equals(object a_other)
        {
            CCharacteristicGraphPoint other = a_other as CCharacteristicGraphPoint;
            return other != null && other.x == x && other.y == y;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }
    }
}
