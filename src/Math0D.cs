using System;

namespace EvnoMex
{
    /// <summary>
    /// Scalar helpers
    /// </summary>
    public static class Math0D
    {
        /// <summary>
        /// Remaining time as text, from the time since start and the share k/n done
        /// </summary>
        public static string GetRemainingTime(int k, int n, DateTime start)
        {
            double elapsed = (DateTime.Now - start).TotalSeconds;
            TimeSpan remaining = TimeSpan.FromSeconds(Math.Round(elapsed * (n - k) / k));
            return remaining.ToString(@"hh\:mm\:ss");
        }
    }
}
