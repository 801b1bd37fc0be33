using System.Reflection;
using DHI.Generic.MikeZero.DFS;

namespace EvnoMex
{
    /// <summary>
    /// Release of the DHI SDK loaded
    /// </summary>
    public class DHI_Version
    {
        /// <summary>
        /// Release year of the DHI SDK, from the major version of DHI.Generic.MikeZero.DFS (17 is 2019)
        /// </summary>
        public int getVersionNumber()
        {
            return Assembly.GetAssembly(typeof(IDfsFile)).GetName().Version.Major + 2002;
        }

        /// <summary>
        /// Message telling which SDK release must be installed
        /// </summary>
        public string getInstallError(int major)
        {
            return "The DHI MIKE SDK " + (major + 2002).ToString() + " (DHI.Generic.MikeZero.DFS version " + major.ToString() + ") or later must be installed.";
        }
    }
}
