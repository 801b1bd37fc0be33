using Xunit;

namespace EvnoMex.Tests
{
    /// <summary>
    /// Interpolation rules on a 2 x 3 grid (rows by columns) whose cell (1,2) holds no data (-1)
    /// </summary>
    public class MathTests
    {
        private static readonly float[] Grid = { 0, 1, 2, 10, 11, -1 };

        private static float[] Sample(bool bilinear, float[] ys, float[] xs)
        {
            return bilinear
                ? Math2D.Bilinear(Grid, 2, 3, 0f, 1f, 0f, 1f, -1f, ys.Length, ys, xs, -9f)
                : Math2D.NearestNeighbor(Grid, 2, 3, 0f, 1f, 0f, 1f, -1f, ys.Length, ys, xs, -9f);
        }

        [Fact]
        public void NearestNeighbourTakesTheRoundedCell()
        {
            // rounded cell (1,1); no-data cell (1,2); row -1 and column 3 off the grid
            Assert.Equal(new float[] { 11, -9, -9, -9 }, Sample(false, new[] { 0.6f, 1.2f, -0.6f, 0f }, new[] { 1.4f, 1.7f, 0f, 2.6f }));
        }

        [Fact]
        public void BilinearWeighsTheFourCellsAndLeavesOutNoData()
        {
            float[] v = Sample(true, new[] { 0.5f, 0.5f, -0.2f, 1f, 0f }, new[] { 0.5f, 1.5f, 0f, 2f, -0.6f });
            Assert.Equal((0 + 1 + 10 + 11) / 4f, v[0], 4); // four cells, equal weights
            Assert.Equal((1 + 2 + 11) / 3f, v[1], 4);       // cell (1,2) left out, the others rescaled
            Assert.Equal(0f, v[2], 4);                      // row -0.2 rounds into the grid, kept inside
            Assert.Equal(-9f, v[3]);                        // only the no-data cell
            Assert.Equal(-9f, v[4]);                        // column -0.6 rounds off the grid
        }
    }
}
