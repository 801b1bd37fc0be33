// Stand-in for DotSpatial.Data, which NuGet does not serve here: a shape file read with
// NetTopologySuite.IO.Esri.Shapefile, its .prj read and its points reprojected with ProjNET.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DotSpatial.Projections;
using DotSpatial.Topology;
using NetTopologySuite.IO.Esri;
using ProjNet.CoordinateSystems.Transformations;

namespace DotSpatial.Data
{
    public enum FeatureType { Unspecified, Point, Line, Polygon, MultiPoint }

    public class Feature
    {
        public IList<Coordinate> Coordinates { get; } = new List<Coordinate>();
    }

    public interface IFeatureSet
    {
        FeatureType FeatureType { get; }
        DataTable DataTable { get; }
        ProjectionInfo Projection { get; }
        bool CanReproject { get; }
        Feature GetFeature(int index);
        int NumRows();
        void Reproject(ProjectionInfo targetProjection);
    }

    public class FeatureSet : IFeatureSet
    {
        private readonly List<Feature> _features = new List<Feature>();

        public FeatureType FeatureType { get; private set; }
        public DataTable DataTable { get; } = new DataTable();
        public ProjectionInfo Projection { get; private set; } = new ProjectionInfo();
        public bool CanReproject => Projection.CoordinateSystem != null;

        public static IFeatureSet Open(string fileName)
        {
            var fs = new FeatureSet();
            using (var reader = Shapefile.OpenRead(fileName))
            {
                string type = reader.ShapeType.ToString();
                fs.FeatureType = type.StartsWith("MultiPoint") ? FeatureType.MultiPoint : type.StartsWith("Point") ? FeatureType.Point
                    : type.StartsWith("PolyLine") ? FeatureType.Line : type.StartsWith("Polygon") ? FeatureType.Polygon : FeatureType.Unspecified;
                // Every dbf column is typed object here, whereas DotSpatial gives each column the
                // type of its dbf field.
                foreach (var field in reader.Fields) fs.DataTable.Columns.Add(field.Name, typeof(object));
                while (reader.Read())
                {
                    var feature = new Feature();
                    foreach (var c in reader.Geometry.Coordinates) feature.Coordinates.Add(new Coordinate { X = c.X, Y = c.Y });
                    fs._features.Add(feature);
                    fs.DataTable.Rows.Add(reader.Fields.Select(f => f.Value).ToArray());
                }
            }
            string prj = Path.ChangeExtension(fileName, ".prj");
            if (File.Exists(prj)) fs.Projection = ProjectionInfo.FromEsriString(File.ReadAllText(prj).Trim());
            return fs;
        }

        public Feature GetFeature(int index)
        {
            return _features[index];
        }

        public int NumRows()
        {
            return _features.Count;
        }

        /// <summary>Transforms every feature's coordinates into the target projection</summary>
        public void Reproject(ProjectionInfo targetProjection)
        {
            var transform = new CoordinateTransformationFactory().CreateFromCoordinateSystems(Projection.CoordinateSystem, targetProjection.CoordinateSystem).MathTransform;
            foreach (var c in _features.SelectMany(f => f.Coordinates))
            {
                (double x, double y) = transform.Transform(c.X, c.Y);
                c.X = x;
                c.Y = y;
            }
            Projection = targetProjection;
        }
    }
}
