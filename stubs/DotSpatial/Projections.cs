// Stand-in for DotSpatial.Projections, which NuGet does not serve here. It hands on to ProjNET,
// which reads the ESRI/WKT string; the string itself is kept as given.
using ProjNet.CoordinateSystems;

namespace DotSpatial.Projections
{
    public class ProjectionInfo
    {
        private string _esriString = "";

        internal CoordinateSystem CoordinateSystem { get; private set; }

        /// <summary>Name of the projected coordinate system (PROJCS), or null</summary>
        public string Name { get; private set; }

        public GeographicInfo GeographicInfo { get; } = new GeographicInfo();

        public string ToEsriString()
        {
            return _esriString;
        }

        public static ProjectionInfo FromEsriString(string esriString)
        {
            var info = new ProjectionInfo { _esriString = esriString, CoordinateSystem = new CoordinateSystemFactory().CreateFromWkt(esriString) };
            if (info.CoordinateSystem is ProjectedCoordinateSystem projected)
            {
                info.Name = projected.Name;
                info.GeographicInfo.Name = projected.GeographicCoordinateSystem.Name;
            }
            else info.GeographicInfo.Name = info.CoordinateSystem.Name;
            return info;
        }
    }

    public class GeographicInfo
    {
        /// <summary>Name of the geographic coordinate system (GEOGCS), or null</summary>
        public string Name { get; internal set; }
    }
}
