// Stand-in for DotSpatial.Topology, which NuGet does not serve here: the coordinate of a feature.
namespace DotSpatial.Topology
{
    public class Coordinate
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
