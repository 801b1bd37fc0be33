using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DHI.Generic.MikeZero;
using DHI.Generic.MikeZero.DFS;
using DHI.Projections;

namespace EvnoMex
{
    /// <summary>
    /// Reader of a dfs2 file through the DHI SDK: header and one item time step at a time
    /// </summary>
    public class DFS2_2016r
    {
        #region Variables
        public string FileName;
        public string FilePath;
        public bool OkHeader;
        public string ProjName = "";
        public ProjectionType projectionType;
        public double Easting;
        public double Northing;
        public double Rotation;
        public int nX;
        public int nY;
        public double dX;
        public double dY;
        public int nT;
        public DateTime[] T;
        public double dT;
        public int nI;
        public string[] ListI;
        public eumQuantity[] QuantityI;
        public float NoDataValue;
        public int kI;
        public int kT;
        public float[] Values;
        protected IDfsFile _file;
        #endregion

        /// <summary>
        /// Number of spatial dimensions of the file
        /// </summary>
        protected virtual int Dimension => 2;

        /// <summary>
        /// Open FilePath/FileName and read its header
        /// </summary>
        /// <param name="okMessage">Show a message when the file cannot be read</param>
        /// <param name="okClose">Close the file after reading the header</param>
        public void ReadHeader(bool okMessage, bool okClose)
        {
            Close();
            try
            {
                _file = DfsFileFactory.DfsGenericOpen(Path.Combine(FilePath, FileName));
                var axis = _file.ItemInfo[0].SpatialAxis;
                OkHeader = axis.Dimension == Dimension;
                if (!OkHeader) throw new InvalidDataException("The file is not a dfs" + Dimension + " file.");
                var info = _file.FileInfo;
                ProjName = info.Projection.WKTString;
                projectionType = info.Projection.Type;
                new Cartography(ProjName).Geo2Proj(info.Projection.Longitude, info.Projection.Latitude, out Easting, out Northing);
                Rotation = info.Projection.Orientation;
                ReadAxis(axis);
                nT = info.TimeAxis.NumberOfTimeSteps;
                dT = info.TimeAxis.TimeStep;
                T = new DateTime[nT];
                for (int k = 0; k < nT; k++) T[k] = info.TimeAxis.StartDateTime.AddSeconds(k * dT);
                nI = _file.ItemInfo.Count;
                ListI = _file.ItemInfo.Select(item => item.Name).ToArray();
                QuantityI = _file.ItemInfo.Select(item => item.Quantity).ToArray();
                NoDataValue = info.DeleteValueFloat;
            }
            catch (Exception e)
            {
                OkHeader = false;
                if (okMessage) MessageBox.Show("Unable to read " + FileName + Environment.NewLine + e.Message, "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (okClose || !OkHeader) Close();
        }

        /// <summary>
        /// Grid size from the spatial axis
        /// </summary>
        protected virtual void ReadAxis(DfsAxisEq axis)
        {
            nX = axis.XCount;
            nY = axis.YCount;
            dX = axis.Dx;
            dY = axis.Dy;
        }

        /// <summary>
        /// Read item kI at time step kT into Values (index = ky*nX + kx)
        /// </summary>
        public virtual void ReadMatrix()
        {
            Values = _file.ReadItemTimeStep(kI + 1, kT).Data;
        }

        /// <summary>
        /// Take over every header field of a dfs3 reader
        /// </summary>
        public void Copy(DFS3_2016r dfs3)
        {
            FileName = dfs3.FileName;
            FilePath = dfs3.FilePath;
            OkHeader = dfs3.OkHeader;
            ProjName = dfs3.ProjName;
            projectionType = dfs3.projectionType;
            Easting = dfs3.Easting;
            Northing = dfs3.Northing;
            Rotation = dfs3.Rotation;
            nX = dfs3.nX;
            nY = dfs3.nY;
            dX = dfs3.dX;
            dY = dfs3.dY;
            nT = dfs3.nT;
            T = dfs3.T;
            dT = dfs3.dT;
            nI = dfs3.nI;
            ListI = dfs3.ListI;
            QuantityI = dfs3.QuantityI;
            NoDataValue = dfs3.NoDataValue;
        }

        public void Close()
        {
            _file?.Close();
            _file = null;
        }
    }
}
