using System;
using System.Windows.Forms;

namespace EvnoMex
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// Command line: [points.shp grid.dfs2|grid.dfs3]; with them the form extracts and closes itself.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            args = Array.ConvertAll(args, System.IO.Path.GetFullPath);
            var form = new FormShape_plus_dfs23_to_dfs0(args);
            if (!form.IsDisposed) Application.Run(form);
        }
    }
}
