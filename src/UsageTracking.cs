using System;
using System.Globalization;
using System.IO;

namespace EvnoMex
{
    /// <summary>
    /// Local record of the tool's use; nothing is sent anywhere
    /// </summary>
    public class UsageTracking
    {
        public int nExecutions;
        private readonly string _macAddress;
        private readonly string _toolName;
        private readonly string _path;

        public UsageTracking(string macAddress, string toolName, string path)
        {
            _macAddress = macAddress;
            _toolName = toolName;
            _path = path;
        }

        /// <summary>
        /// Append one line (date, address, tool, executions) to the usage file
        /// </summary>
        public void Record()
        {
            string line = string.Join(",", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), _macAddress, _toolName, nExecutions.ToString());
            File.AppendAllText(Path.Combine(_path, "UsageTracking.csv"), line + Environment.NewLine);
        }
    }
}
