using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvnoMex
{
    /// <summary>
    /// Recent folders of this run
    /// </summary>
    public class FilePathList
    {
        private readonly List<string> _paths = new List<string>();

        /// <summary>
        /// Pixel width of the longest entry in the combo box's font (0 when empty)
        /// </summary>
        public int maxWidth;

        /// <summary>
        /// Add a non-empty folder that is not yet listed; returns the list
        /// </summary>
        public string[] updatePathList(string path)
        {
            if (!string.IsNullOrEmpty(path) && GetIndex(path) < 0)
            {
                _paths.Add(path);
                maxWidth = Math.Max(maxWidth, TextRenderer.MeasureText(path, Control.DefaultFont).Width);
            }
            return _paths.ToArray();
        }

        /// <summary>
        /// Index of the folder in the list, or -1
        /// </summary>
        public int GetIndex(string path)
        {
            return _paths.IndexOf(path);
        }
    }
}
