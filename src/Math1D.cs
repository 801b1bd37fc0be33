namespace EvnoMex
{
    /// <summary>
    /// Vector helpers
    /// </summary>
    public static class Math1D
    {
        /// <summary>
        /// Array of n elements, all set to value
        /// </summary>
        public static int[] Uniform(int n, int value)
        {
            var result = new int[n];
            for (int i = 0; i < n; i++) result[i] = value;
            return result;
        }
    }
}
