using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using DHI.Generic.MikeZero.DFS;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvnoMex.Tests
{
    /// <summary>
    /// Inputs written in a temporary folder, and the form reached as Program creates it
    /// </summary>
    public abstract class TestFiles : IDisposable
    {
        public const string Wgs84 = "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";
        public const string Utm32N = "PROJCS[\"WGS_1984_UTM_Zone_32N\"," + Wgs84 + ",PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",9.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "shp23_" + Guid.NewGuid().ToString("N"));

        static TestFiles()
        {
            // The toolbox data folder (registration code, usage file) of the tests is their own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "shp23_data"));
        }

        protected TestFiles()
        {
            Directory.CreateDirectory(Dir);
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }

        /// <summary>
        /// Point shape file with the fields Name and Layer, and a .prj when prj is given
        /// </summary>
        protected string Shape(double x, double y, string name, int layer, string prj = null, string folder = null)
        {
            var table = new AttributesTable { { "Name", name }, { "Layer", layer } };
            string path = Path.Combine(folder ?? Dir, "points.shp");
            Shapefile.WriteAllFeatures(new[] { new Feature(new Point(x, y), table) }, path, prj);
            return path;
        }

        /// <summary>
        /// Grid of 4 x 3 cells of 100 m, nZ layers (0 for dfs2), 2 hourly steps and the items
        /// Level and Rain; value = 10000*layer + 1000*item + 100*step + 10*row + col
        /// </summary>
        protected string Grid(int nZ, string projection = "NON-UTM", string origin = "0 0 0", string folder = null)
        {
            var lines = new List<string>
            {
                "DFS stand-in file", "Title: grid", "Projection: " + projection, "Origin: " + origin,
                nZ == 0 ? "Axis: 2 4 3 100 100" : "Axis: 3 4 3 " + nZ + " 100 100 1",
                "Time: 2020-01-01 00:00:00 3600 2", "Delete: -1E-30",
                "Item: Level|eumIWaterLevel|eumUmeter|Instantaneous", "Item: Rain|eumIRainfall|eumUmillimeter|Instantaneous"
            };
            for (int t = 0; t < 2; t++)
                for (int i = 0; i < 2; i++)
                    lines.Add(string.Join(" ", from z in Enumerable.Range(0, Math.Max(nZ, 1)) from r in Enumerable.Range(0, 3) from c in Enumerable.Range(0, 4)
                                               select 10000 * z + 1000 * i + 100 * t + 10 * r + c));
            string path = Path.Combine(folder ?? Dir, nZ == 0 ? "grid.dfs2" : "grid.dfs3");
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Item names, quantities and values (items by steps) of a dfs0 file; its time axis is the grids'
        /// </summary>
        protected static (string[] names, string[] items, float[,] values) ReadDfs0(string path)
        {
            IDfsFile file = DfsFileFactory.DfsGenericOpen(path);
            Assert.Equal(new DateTime(2020, 1, 1), file.FileInfo.TimeAxis.StartDateTime);
            Assert.Equal(3600, file.FileInfo.TimeAxis.TimeStep);
            int nI = file.ItemInfo.Count, nT = file.FileInfo.TimeAxis.NumberOfTimeSteps;
            var values = new float[nI, nT];
            for (int i = 0; i < nI; i++)
                for (int k = 0; k < nT; k++) values[i, k] = file.ReadItemTimeStep(i + 1, k).Data[0];
            return (file.ItemInfo.Select(i => i.Name).ToArray(), file.ItemInfo.Select(i => i.Quantity.Item.ToString()).ToArray(), values);
        }

        /// <summary>
        /// Runs the form's work on a thread of its own; a message box left open fails the test
        /// </summary>
        protected static void OnFormThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() => { try { action(); } catch (Exception e) { error = e; } }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "The form is waiting on a message box.");
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        protected static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Calls a handler of the form; a string argument picks the overload that opens that file
        /// </summary>
        protected static void Call(object form, string name, string file = null)
        {
            Type[] types = file != null ? new[] { typeof(string) } : new[] { typeof(object), typeof(EventArgs) };
            form.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null, types, null)
                .Invoke(form, file != null ? new object[] { file } : new object[] { null, null });
        }

        /// <summary>
        /// Window run: opens the shape and grid files, sets the options, creates the dfs0 file(s)
        /// </summary>
        protected static FormShape_plus_dfs23_to_dfs0 RunWindow(string shape, string grid, Action<FormShape_plus_dfs23_to_dfs0> options = null)
        {
            var form = new FormShape_plus_dfs23_to_dfs0(new string[0]);
            Call(form, "button_ShpFileIn_Click", shape);
            Call(form, "button_Dfs23FileIn_Click", grid);
            options?.Invoke(form);
            Call(form, "button_createDfs0_Click");
            return form;
        }
    }
}
