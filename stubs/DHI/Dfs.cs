// Stand-in for the dfs file API of the DHI MIKE SDK (DHI.Generic.MikeZero.DFS), which NuGet does
// not serve here, with only the members that the project calls. It does not rebuild the dfs
// binary format: it reads and writes a plain text format of its own, numbers in the invariant
// culture, time in seconds:
//   DFS stand-in file
//   Title: <title>
//   Projection: <WKT string, or NON-UTM>
//   Origin: <longitude> <latitude> <orientation in degrees>
//   Axis: <0 | 2 nX nY dX dY | 3 nX nY nZ dX dY dZ>
//   Time: <yyyy-MM-dd HH:mm:ss> <time step in seconds> <number of time steps>
//   Delete: <delete value>
//   Item: <name>|<eumItem>|<eumUnit>|<DataValueType>      (one line per item)
// then one line per time step and item, time step first: that item's values at that step,
// x fastest, then y, then z, separated by spaces.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DHI.Generic.MikeZero.DFS
{
    public enum DataValueType { Instantaneous }

    public enum TimeAxisType { CalendarEquidistant }

    public enum ProjectionType { Undefined, Projection }

    public class DfsProjection
    {
        public string WKTString { get; internal set; }
        public double Longitude { get; internal set; }
        public double Latitude { get; internal set; }
        public double Orientation { get; internal set; }
        public ProjectionType Type => string.IsNullOrEmpty(WKTString) ? ProjectionType.Undefined : ProjectionType.Projection;
    }

    public class DfsEqCalendarAxis
    {
        public DateTime StartDateTime { get; internal set; }
        public double TimeStep { get; internal set; }
        public int NumberOfTimeSteps { get; internal set; }
    }

    /// <summary>Equidistant spatial axis of dimension 0, 2 or 3, as the numbers of its Axis line</summary>
    public class DfsAxisEq
    {
        private readonly double[] _numbers;

        internal DfsAxisEq(double[] numbers)
        {
            _numbers = numbers;
        }

        public int Dimension => (int)_numbers[0];
        public int XCount => Dimension > 0 ? (int)_numbers[1] : 1;
        public int YCount => Dimension > 0 ? (int)_numbers[2] : 1;
        public int ZCount => Dimension == 3 ? (int)_numbers[3] : 1;
        public double Dx => Dimension > 0 ? _numbers[Dimension + 1] : 0;
        public double Dy => Dimension > 0 ? _numbers[Dimension + 2] : 0;

        public override string ToString()
        {
            return string.Join(" ", _numbers.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }
    }

    public class DfsFileInfo
    {
        internal string FileTitle { get; set; }
        public DfsProjection Projection { get; internal set; }
        public DfsEqCalendarAxis TimeAxis { get; internal set; }
        public float DeleteValueFloat { get; internal set; }
    }

    public class DfsDynamicItemInfo
    {
        public string Name { get; internal set; }
        public eumQuantity Quantity { get; internal set; }
        internal DataValueType ValueType { get; set; }
        public DfsAxisEq SpatialAxis { get; internal set; }
    }

    public class DfsItemData
    {
        public float[] Data { get; internal set; }
    }

    public interface IDfsFile
    {
        DfsFileInfo FileInfo { get; }
        IList<DfsDynamicItemInfo> ItemInfo { get; }
        /// <summary>Values of item itemNumber (1-based) at time step timestepIndex (0-based)</summary>
        DfsItemData ReadItemTimeStep(int itemNumber, int timestepIndex);
        /// <summary>Appends the values of the next item and time step, items fastest</summary>
        void WriteItemTimeStepNext(double time, float[] data);
        void Close();
    }

    public static class DfsFileFactory
    {
        public static IDfsFile DfsGenericOpen(string fileName)
        {
            return DfsFile.Read(fileName);
        }
    }

    public class DfsFactory
    {
        public DfsProjection CreateProjectionGeoOrigin(string wktProjectionString, double lon0, double lat0, double orientation)
        {
            return new DfsProjection { WKTString = wktProjectionString, Longitude = lon0, Latitude = lat0, Orientation = orientation };
        }

        /// <summary>Equidistant calendar axis; the stand-in keeps times in seconds (eumUsec)</summary>
        public DfsEqCalendarAxis CreateTemporalEqCalendarAxis(eumUnit timeUnit, DateTime startDateTime, double startTimeOffset, double timeStep)
        {
            // timeUnit is ignored and startTimeOffset is always added as seconds, while the DHI
            // axis keeps the given unit and reads its offset and step in that unit.
            return new DfsEqCalendarAxis { StartDateTime = startDateTime.AddSeconds(startTimeOffset), TimeStep = timeStep };
        }

        public DfsAxisEq CreateAxisEqD0()
        {
            return new DfsAxisEq(new double[] { 0 });
        }
    }

    public class DfsBuilder
    {
        private readonly DfsFileInfo _info = new DfsFileInfo();
        private readonly List<DfsDynamicItemInfo> _items = new List<DfsDynamicItemInfo>();
        private DfsFile _file;

        public static DfsBuilder Create(string fileTitle, string applicationTitle, int applicationVersion)
        {
            // applicationTitle and applicationVersion are dropped and never written, whereas DHI
            // keeps both in the file info.
            var builder = new DfsBuilder();
            builder._info.FileTitle = fileTitle;
            return builder;
        }

        public float DeleteValueFloat { set { _info.DeleteValueFloat = value; } }

        public void SetGeographicalProjection(DfsProjection projection) { _info.Projection = projection; }

        public void SetTemporalAxis(DfsEqCalendarAxis timeAxis) { _info.TimeAxis = timeAxis; }

        public DfsDynamicItemBuilder CreateDynamicItemBuilder() { return new DfsDynamicItemBuilder(); }

        public void AddDynamicItem(DfsDynamicItemInfo item) { _items.Add(item); }

        public void CreateFile(string fileName)
        {
            _file = new DfsFile(_info, _items, new List<string>(), fileName);
            _file.Save();
        }

        public IDfsFile GetFile() { return _file; }
    }

    public class DfsDynamicItemBuilder
    {
        private readonly DfsDynamicItemInfo _item = new DfsDynamicItemInfo();

        public void Set(string name, eumQuantity quantity)
        {
            _item.Name = name;
            _item.Quantity = quantity;
        }

        public void SetValueType(DataValueType valueType) { _item.ValueType = valueType; }

        public void SetAxis(DfsAxisEq axis) { _item.SpatialAxis = axis; }

        public DfsDynamicItemInfo GetDynamicItemInfo() { return _item; }
    }

    internal class DfsFile : IDfsFile
    {
        private const string FirstLine = "DFS stand-in file";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly List<string> _data;
        private string _writePath;

        internal DfsFile(DfsFileInfo info, IList<DfsDynamicItemInfo> items, List<string> data, string writePath)
        {
            FileInfo = info;
            ItemInfo = items;
            _data = data;
            _writePath = writePath;
        }

        public DfsFileInfo FileInfo { get; }
        public IList<DfsDynamicItemInfo> ItemInfo { get; }

        internal static DfsFile Read(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            // Only this text format opens: a binary dfs file, which DfsGenericOpen in DHI would
            // read, fails this check with an IOException.
            if (lines.Length < 7 || lines[0] != FirstLine) throw new IOException(fileName + " is not a dfs stand-in file.");
            string Value(int i, string key)
            {
                if (!lines[i].StartsWith(key + ": ")) throw new IOException(fileName + ", line " + (i + 1) + ": " + key + " expected.");
                return lines[i].Substring(key.Length + 2);
            }
            double[] origin = Numbers(Value(3, "Origin"));
            string[] time = Value(5, "Time").Split(' ');
            var info = new DfsFileInfo
            {
                FileTitle = Value(1, "Title"),
                Projection = new DfsProjection { WKTString = Value(2, "Projection"), Longitude = origin[0], Latitude = origin[1], Orientation = origin[2] },
                TimeAxis = new DfsEqCalendarAxis
                {
                    StartDateTime = DateTime.ParseExact(time[0] + " " + time[1], "yyyy-MM-dd HH:mm:ss", Inv),
                    TimeStep = double.Parse(time[2], Inv),
                    NumberOfTimeSteps = int.Parse(time[3], Inv)
                },
                DeleteValueFloat = float.Parse(Value(6, "Delete"), Inv)
            };
            // Every item shares the one DfsAxisEq read from the Axis line, whereas a DHI file
            // keeps a spatial axis for each item.
            var axis = new DfsAxisEq(Numbers(Value(4, "Axis")));
            var items = new List<DfsDynamicItemInfo>();
            int n = 7;
            for (; n < lines.Length && lines[n].StartsWith("Item: "); n++)
            {
                string[] p = Value(n, "Item").Split('|');
                items.Add(new DfsDynamicItemInfo
                {
                    Name = p[0],
                    Quantity = new eumQuantity((eumItem)Enum.Parse(typeof(eumItem), p[1]), (eumUnit)Enum.Parse(typeof(eumUnit), p[2])),
                    ValueType = (DataValueType)Enum.Parse(typeof(DataValueType), p[3]),
                    SpatialAxis = axis
                });
            }
            if (lines.Length - n < info.TimeAxis.NumberOfTimeSteps * items.Count) throw new IOException(fileName + ": fewer value lines than time steps times items.");
            return new DfsFile(info, items, lines.Skip(n).ToList(), null);
        }

        private static double[] Numbers(string text)
        {
            return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, Inv)).ToArray();
        }

        public DfsItemData ReadItemTimeStep(int itemNumber, int timestepIndex)
        {
            string line = _data[timestepIndex * ItemInfo.Count + itemNumber - 1];
            return new DfsItemData { Data = Numbers(line).Select(v => (float)v).ToArray() };
        }

        public void WriteItemTimeStepNext(double time, float[] data)
        {
            _data.Add(string.Join(" ", data.Select(v => v.ToString("R", Inv))));
        }

        public void Close()
        {
            if (_writePath != null) Save();
            _writePath = null;
        }

        internal void Save()
        {
            DfsProjection p = FileInfo.Projection;
            DfsEqCalendarAxis t = FileInfo.TimeAxis;
            t.NumberOfTimeSteps = _data.Count / ItemInfo.Count;
            var text = new List<string>
            {
                FirstLine,
                "Title: " + FileInfo.FileTitle,
                "Projection: " + p.WKTString,
                string.Format(Inv, "Origin: {0:R} {1:R} {2:R}", p.Longitude, p.Latitude, p.Orientation),
                "Axis: " + ItemInfo[0].SpatialAxis,
                string.Format(Inv, "Time: {0:yyyy-MM-dd HH:mm:ss} {1:R} {2}", t.StartDateTime, t.TimeStep, t.NumberOfTimeSteps),
                "Delete: " + FileInfo.DeleteValueFloat.ToString("R", Inv)
            };
            text.AddRange(ItemInfo.Select(i => "Item: " + i.Name + "|" + i.Quantity.Item + "|" + i.Quantity.Unit + "|" + i.ValueType));
            text.AddRange(_data);
            File.WriteAllLines(_writePath, text);
        }
    }
}
