using System;
using DHI.Generic.MikeZero.DFS;

namespace EvnoMex
{
    /// <summary>
    /// Reader of a dfs3 file through the DHI SDK: the dfs2 header plus the layers
    /// </summary>
    public class DFS3_2016r : DFS2_2016r
    {
        public int nZ;
        public int kZ;
        private float[] _step;

        protected override int Dimension => 3;

        protected override void ReadAxis(DfsAxisEq axis)
        {
            base.ReadAxis(axis);
            nZ = axis.ZCount;
        }

        /// <summary>
        /// Read the whole time step kT of item kI and set Values to layer kZ
        /// </summary>
        public override void ReadMatrix()
        {
            base.ReadMatrix();
            _step = Values;
            GetValues();
        }

        /// <summary>
        /// Set Values to layer kZ of the step last read
        /// </summary>
        public void GetValues()
        {
            Values = new float[nX * nY];
            Array.Copy(_step, kZ * nX * nY, Values, 0, nX * nY);
        }
    }
}
