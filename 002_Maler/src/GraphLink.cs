/*
 * Plain data holder for a link between two node ids, with points, a one-way flag and a road class.
 */
using GeoClasses;

namespace Maler
{
    internal class GraphLink
    {
        internal int Node1;
        internal int Node2;
        internal int Ves;
        internal PointDouble[] grafsvjazlnglat;
        internal bool OneWayTraffic;
        internal int ClassOfRoad;
        public GraphLink()
        {
        }
    }
}
