using System;

namespace EvnoMex
{
    /// <summary>
    /// Grid helpers. A grid is row-major (index = row*cols + col); a point's row is (y - y0)/dy and
    /// its column (x - x0)/dx, whole numbers being cell centres.
    /// </summary>
    public static class Math2D
    {
        /// <summary>
        /// Matrix of rows by cols, all set to value
        /// </summary>
        public static float[,] Uniform(int rows, int cols, float value)
        {
            var result = new float[rows, cols];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++) result[i, j] = value;
            return result;
        }

        /// <summary>
        /// Value of the cell at each point's rounded row and column
        /// </summary>
        public static float[] NearestNeighbor(float[] values, int rows, int cols, float y0, float dy, float x0, float dx, float noData,
            int nPoints, float[] yPoints, float[] xPoints, float noDataOut)
        {
            var result = new float[nPoints];
            for (int p = 0; p < nPoints; p++)
            {
                int row = (int)Math.Round((yPoints[p] - y0) / dy);
                int col = (int)Math.Round((xPoints[p] - x0) / dx);
                result[p] = noDataOut;
                if (row < 0 || row >= rows || col < 0 || col >= cols) continue;
                float value = values[row * cols + col];
                if (value != noData) result[p] = value;
            }
            return result;
        }

        /// <summary>
        /// Distance-weighted value of the four cells around each point; no-data cells are left out
        /// and the other weights rescaled
        /// </summary>
        public static float[] Bilinear(float[] values, int rows, int cols, float y0, float dy, float x0, float dx, float noData,
            int nPoints, float[] yPoints, float[] xPoints, float noDataOut)
        {
            var result = new float[nPoints];
            for (int p = 0; p < nPoints; p++)
            {
                double r = (yPoints[p] - y0) / dy;
                double c = (xPoints[p] - x0) / dx;
                result[p] = noDataOut;
                if (Math.Round(r) < 0 || Math.Round(r) >= rows || Math.Round(c) < 0 || Math.Round(c) >= cols) continue;
                int r0 = (int)Math.Floor(r);
                int c0 = (int)Math.Floor(c);
                double fr = r - r0;
                double fc = c - c0;
                double sum = 0, weights = 0;
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        int row = Math.Min(Math.Max(r0 + i, 0), rows - 1);
                        int col = Math.Min(Math.Max(c0 + j, 0), cols - 1);
                        double w = (i == 0 ? 1 - fr : fr) * (j == 0 ? 1 - fc : fc);
                        float value = values[row * cols + col];
                        if (value == noData || w == 0) continue;
                        sum += w * value;
                        weights += w;
                    }
                }
                if (weights > 0) result[p] = (float)(sum / weights);
            }
            return result;
        }
    }
}
