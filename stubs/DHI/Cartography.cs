// Stand-in for the DHI MIKE SDK's projection class (DHI.Projections), which NuGet does not serve
// here. It hands on to ProjNET; for a string ProjNET cannot read, such as NON-UTM, or a
// geographic one, coordinates are taken as given.
using System;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace DHI.Projections
{
    public class Cartography
    {
        private readonly ICoordinateTransformation _geoToProj;

        public Cartography(string projectionString)
        {
            try
            {
                if (new CoordinateSystemFactory().CreateFromWkt(projectionString) is ProjectedCoordinateSystem projection)
                    _geoToProj = new CoordinateTransformationFactory().CreateFromCoordinateSystems(projection.GeographicCoordinateSystem, projection);
            }
            catch (Exception) { }
        }

        /// <summary>Longitude/latitude into the projection's easting/northing</summary>
        public void Geo2Proj(double lon, double lat, out double east, out double north)
        {
            east = lon;
            north = lat;
            if (_geoToProj != null) (east, north) = _geoToProj.MathTransform.Transform(lon, lat);
        }
    }
}
