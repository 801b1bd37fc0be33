using System;
using System.Diagnostics;
using System.IO;

namespace EvnoMex
{
    /// <summary>
    /// Log file of a run, kept beside the grid file; every line is written at once, so the log
    /// is whole even when the form is disposed without closing it (command-line runs)
    /// </summary>
    public class Log
    {
        private StreamWriter _writer;
        private string _fileName;

        /// <summary>
        /// Open the log file of the grid file name in folder path, replacing an earlier one, and write the header
        /// </summary>
        public void Open(string path, string name, string header)
        {
            Close(false);
            _fileName = Path.Combine(path, name + ".log");
            _writer = new StreamWriter(_fileName, false) { AutoFlush = true };
            _writer.WriteLine(header);
            _writer.WriteLine(DateTime.Now.ToString());
        }

        /// <summary>
        /// Write a line; lines written while no log is open are not kept
        /// </summary>
        public void WriteLine(string line)
        {
            _writer?.WriteLine(line);
        }

        public void Flush()
        {
            _writer?.Flush();
        }

        /// <summary>
        /// Show the log file to the user
        /// </summary>
        public void Display()
        {
            Flush();
            Process.Start("notepad", "\"" + _fileName + "\"");
        }

        /// <summary>
        /// Close the log file
        /// </summary>
        /// <param name="okDisplay">Show it once closed</param>
        public void Close(bool okDisplay)
        {
            _writer?.Close();
            _writer = null;
            if (okDisplay) Display();
        }
    }
}
