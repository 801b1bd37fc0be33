/*
 * These tests exercise the DFS0, DFS2 and DFS3 wrappers on files that the shared TestFiles helpers
 * write into Dir. The grid tests call ReadHeader first and check its fields. They then choose an
 * item, a time step and a layer through kI, kT and kZ, and read values with ReadMatrix or
 * GetValues. The dfs0 test sets the wrapper's fields, creates and writes the file, closes it and
 * reads it back with ReadDfs0.
 */
using System;
using System.IO;
using DHI.Generic.MikeZero;
using DHI.Generic.MikeZero.DFS;
using Xunit;

namespace EvnoMex.Tests
{
    public class DfsWrapperTests : TestFiles
    {
        [Fact]
        public void Dfs2HeaderAndMatrixAreRead()
        {
            Grid(0, origin: "120 -35 30");
            var dfs2 = new DFS2_2016r { FileName = "grid.dfs2", FilePath = Dir };
            dfs2.ReadHeader(false, false);
            Assert.True(dfs2.OkHeader);
            Assert.Equal(new object[] { "NON-UTM", ProjectionType.Projection, 120.0, -35.0, 30.0, 4, 3, 100.0, 100.0, 2, 3600.0, 2, -1e-30f },
                new object[] { dfs2.ProjName, dfs2.projectionType, dfs2.Easting, dfs2.Northing, dfs2.Rotation, dfs2.nX, dfs2.nY, dfs2.dX, dfs2.dY, dfs2.nT, dfs2.dT, dfs2.nI, dfs2.NoDataValue });
            Assert.Equal(new[] { new DateTime(2020, 1, 1, 0, 0, 0), new DateTime(2020, 1, 1, 1, 0, 0) }, dfs2.T);
            Assert.Equal(new[] { "Level", "Rain" }, dfs2.ListI);
            Assert.Equal(eumItem.eumIRainfall, dfs2.QuantityI[1].Item);
            // kI and kT count from zero, so this picks Rain, the second item, at the second hour.
            dfs2.kI = 1;
            dfs2.kT = 1;
            // ReadMatrix fills Values row by row with nX = 4 values per row, so row 2, column 3
            // sits at 2 * 4 + 3 = 11.
            dfs2.ReadMatrix();
            Assert.Equal(1123f, dfs2.Values[2 * 4 + 3]); // row 2, column 3
            dfs2.Close();
        }

        [Fact]
        public void Dfs3ReadsAStepOnceAndPicksEachLayer()
        {
            Grid(3);
            var dfs3 = new DFS3_2016r { FileName = "grid.dfs3", FilePath = Dir };
            dfs3.ReadHeader(false, false);
            Assert.Equal(3, dfs3.nZ);
            dfs3.kZ = 0;
            // ReadMatrix reads the whole step with all three layers, which is why GetValues can
            // still pick layer 2 after Close.
            dfs3.ReadMatrix();
            dfs3.Close(); // GetValues reads no file
            dfs3.kZ = 2;
            dfs3.GetValues();
            // Values holds a single layer of nX * nY = 4 * 3 = 12 floats, and layer 2 starts at
            // 20000.
            Assert.Equal(new float[] { 20000, 20001, 20002, 20003 }, new ArraySegment<float>(dfs3.Values, 0, 4));
            Assert.Equal(12, dfs3.Values.Length);

            var dfs2 = new DFS2_2016r();
            // Copy carries the header across, file name included, even though the target is a
            // DFS2.
            dfs2.Copy(dfs3);
            Assert.Equal(new object[] { "grid.dfs3", 4, 3, 2, -1e-30f }, new object[] { dfs2.FileName, dfs2.nX, dfs2.nY, dfs2.nI, dfs2.NoDataValue });
        }

        [Fact]
        public void GridOfTheWrongDimensionOrFormatIsNotRead()
        {
            Grid(0);
            File.WriteAllText(Path.Combine(Dir, "bad.dfs2"), "not a dfs file");
            var dfs3 = new DFS3_2016r { FileName = "grid.dfs2", FilePath = Dir };
            // Neither reader throws. A DFS3 reader on a two-dimensional grid and a DFS2 reader on
            // plain text both leave OkHeader false.
            dfs3.ReadHeader(false, false);
            var bad = new DFS2_2016r { FileName = "bad.dfs2", FilePath = Dir };
            bad.ReadHeader(false, false);
            Assert.False(dfs3.OkHeader);
            Assert.False(bad.OkHeader);
        }

        [Fact]
        public void Dfs0RoundTripKeepsOnlyTheFreeItemsInTrial()
        {
            var dfs0 = new DFS0_2019r
            {
                FileName = "out.dfs0", FilePath = Dir, nT = 2, T = new[] { new DateTime(2020, 1, 1) }, TUnit = eumUnit.eumUsec, dT = 3600, nI = 2,
                NameI = new[] { "A", "B" },
                QuantityI = new[] { new eumQuantity(eumItem.eumIWaterLevel, eumUnit.eumUmeter), new eumQuantity(eumItem.eumIRainfall, eumUnit.eumUmillimeter) },
                DataValueTypeI = new[] { DataValueType.Instantaneous, DataValueType.Instantaneous },
                OkValues = true, Values = new float[,] { { 1, 2 }, { 3, 4 } }
            };
            dfs0.CreateEmptyFile("out", "test", 1, true);
            dfs0.WriteMatrix(false, 2, 1);
            dfs0.Close();

            var read = ReadDfs0(Path.Combine(Dir, "out.dfs0"));
            Assert.Equal(new[] { "A", "B" }, read.names);
            Assert.Equal(new[] { "eumIWaterLevel", "eumIRainfall" }, read.items);
            // Row 1, item B, holds the delete value because in trial only the first station keeps
            // its data.
            Assert.Equal(new float[,] { { 1, 2 }, { dfs0.NoDataValue, dfs0.NoDataValue } }, read.values);
        }
    }
}
