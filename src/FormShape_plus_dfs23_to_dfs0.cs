/*
 * Samples a dfs2 or dfs3 grid at the points of a point shapefile and writes the sampled time
 * series to a csv table and to dfs0 files, either one file per item holding every station or one
 * file per station and item. Loading a shapefile stores the first coordinate of each feature, and
 * loading a grid reads its header, with the shared header values kept in the dfs2 object for both
 * kinds of grid. On create, GetPointIndexes turns the points into fractional cell indexes, the
 * grid is read one time step at a time and interpolated at those indexes, and the collected arrays
 * go to SaveValuesToCsv and SaveDfs0ValuesToDfs0. The flag _okChanging is raised around combo box
 * updates made by the code, so that selection handlers do not reopen file dialogs. _okEscPressed
 * is set by the Escape key and checked between steps to stop a run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DHI.Generic.MikeZero;
using DHI.Generic.MikeZero.DFS;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Topology;
using System.Reflection;

namespace EvnoMex
{
    public partial class FormShape_plus_dfs23_to_dfs0 : System.Windows.Forms.Form
    {
        #region Variables
        /// <summary>
        /// Point feature set last opened by OpenShapeFile; GetPointIndexes opens it again at the
        /// start of each run and may reproject it to the grid projection.
        /// </summary>
        private IFeatureSet _fs;
        /// <summary>
        /// First coordinate of each feature, cast to float and indexed by shape row. A float keeps
        /// about seven significant digits, so a northing near 6,000,000 is held in steps of 0.5.
        /// </summary>
        private float[] _fsX;
        private float[] _fsY;
        /// <summary>
        /// Fractional grid cell index of each station along x, with 0 at the first cell, computed
        /// by GetPointIndexes; the interpolation calls and the csv header read it.
        /// </summary>
        private float[] _fsKX;
        private float[] _fsKY;
        /// <summary>
        /// Number of shape rows, taken from NumRows when the shapefile is opened; it sizes every
        /// per-station array in a run.
        /// </summary>
        private int _nXYfs;
        /// <summary>
        /// Besides dfs2 inputs, this object carries the header of a dfs3 input after Copy, so grid
        /// sizes, time axis, item list, projection and output folder are read from it for both
        /// kinds; its OkHeader tells that a dfs2 is the loaded input.
        /// </summary>
        private DFS2_2016r _dfs2FileIn;
        /// <summary>
        /// Loaded dfs3 input; its OkHeader is cleared whenever a dfs2 is loaded, so it is true only
        /// while a dfs3 is the current input.
        /// </summary>
        private DFS3_2016r _dfs3FileIn;
        /// <summary>
        /// Reused for every dfs0 written; each save call sets its name, time axis and items again
        /// before creating the file.
        /// </summary>
        private DFS0_2019r _dfs0FileOut;
        private EUM_2012r _EUM;
        /// <summary>
        /// Recent folders shared by both path combo boxes; updateComboBox_Path refills the combos
        /// from it.
        /// </summary>
        private FilePathList _pathList;
        /// <summary>
        /// Raised while the code itself changes combo box items or selections, so that the
        /// SelectedIndexChanged handlers leave the user's choices and dialogs alone; each method
        /// that raises it lowers it again at its end.
        /// </summary>
        private bool _okChanging;
        /// <summary>
        /// Its FilePath array holds the folders that seed the file dialogs, and its
        /// OkFullFunctionality decides whether every station or only the first one gets values.
        /// </summary>
        private Registration _currentRegistration;
        /// <summary>
        /// Counts completed runs in nExecutions; the count is recorded when the form closes.
        /// </summary>
        private UsageTracking _UT;
        /// <summary>
        /// Opened in the dfs folder under the dfs file name, written throughout a run and shown at
        /// its end unless the form runs from the command line.
        /// </summary>
        private Log _logfile;
        /// <summary>
        /// Station count shown in the trial notice; the limit applied in the create handler is the
        /// literal 1.
        /// </summary>
        private const int _nMaxFree = 1;
        /// <summary>
        /// True when the form was started with command-line arguments; it suppresses the log
        /// display and the Excel launch.
        /// </summary>
        private bool _quietMode;
        /// <summary>
        /// Set by the Escape key handler and reset at the start of each create run; the long loops
        /// read it through abortOnEscape.
        /// </summary>
        private bool _okEscPressed;

        //Constructor
        static FormShape_plus_dfs23_to_dfs0()
        {
            //One time code to be executed for the class is inserted
            DHI_Version DHI_SDK_Version = new DHI_Version();
            // Runs once, before the first form is built; an SDK version below 2019 only produces a
            // message box, and the form is still constructed.
            if (DHI_SDK_Version.getVersionNumber() < 2019)
            {
                MessageBox.Show(DHI_SDK_Version.getInstallError(17));
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">
        /// Command line arguments:
        /// 0-shapefile
        /// 1-dfs23
        /// If there are arguments in the command line, the form will run with these parameters and close automatically.
        /// </param>
        public FormShape_plus_dfs23_to_dfs0(string[] args)
        {
            // The designer controls must exist before any field or selection below touches them.
            InitializeComponent();
            ActiveControl = button_Dfs23FileIn;
            _fs = null;
            // The input and output objects are created once and reused for every file opened and
            // every run made on this form.
            _dfs2FileIn = new DFS2_2016r();
            _dfs3FileIn = new DFS3_2016r();
            _dfs0FileOut = new DFS0_2019r();
            _EUM = new EUM_2012r();
            // When the unit table cannot be read the form is asked to close, and the remaining
            // constructor lines still run.
            if (!_EUM.okRead) Close();

            //Registration
            _okChanging = true;
            // The flag raised just above keeps the path combo handlers idle while
            // updateComboBox_Path fills the combos further down, so no file dialog opens during
            // construction.
            _currentRegistration = new Registration("Shape_plus_dfs23_to_dfs0");
            _currentRegistration.FilePath = new string[4];
            _currentRegistration.FilePath[0] = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath); //Current Path
            _currentRegistration.FilePath[3] = Registration.GetGartenixToolboxPath(); //Default Path
            // Usage tracking is keyed on the registration's machine address and first tool name,
            // and keeps its data under the default folder.
            _UT = new UsageTracking(_currentRegistration.MacAddress, _currentRegistration.ToolName[0], _currentRegistration.FilePath[3]);
            _currentRegistration.VerifyCodeInFile();

            //Log file
            _logfile = new Log();

            //Initialize parameters
            comboBox_RM.SelectedIndex = 0;
            // Selecting index 0 here, and in the method combo above, runs the selection handlers;
            // with _okChanging raised, the convention handler only sets the range of the default
            // layer box and leaves its value alone.
            comboBox_Convention.SelectedIndex = 0;
            _pathList = new FilePathList();
            // With -1 and no file names loaded yet, both path combos select the default folder.
            updateComboBox_Path(_currentRegistration.FilePath[3], -1);
            _okChanging = false;
            _okEscPressed = false;
            // Any argument switches to a batch run: args[0] is the shapefile path and args[1] the
            // dfs2 or dfs3 path, both passed to the string overloads. The extraction then runs
            // once and the form closes. The assignment inside the condition also stores the quiet
            // flag.
            if (_quietMode = args.Length != 0)
            {
                button_ShpFileIn_Click(args[0]);
                button_Dfs23FileIn_Click(args[1]);
                // Null sender and arguments are passed because the handler reads neither.
                button_createDfs0_Click(null, null);
                Close();
            }
        }
        #endregion

        #region License
        //License Menu
        private void licenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The licence state is read again before the About dialog shows it.
            _currentRegistration.VerifyCodeInFile();
            var frmA = new FormAbout(_currentRegistration, "Tool to create dfs0 files from a shape and dfs2/dfs3 file");
            frmA.ShowDialog();
        }
        #endregion

        #region Shape File

        /// <summary>
        /// Shape file input file selection
        /// </summary>
        private void button_ShpFileIn_Click(object sender, EventArgs e)
        {
            // Raised before the path combo may change, so its SelectedIndexChanged handler does
            // not call back into this method.
            _okChanging = true;
            // The dialog starts in the folder selected in the shape path combo; with no selection
            // it falls back to the default folder, and only when no start folder was set before.
            if (comboBox_ShpPathIn.SelectedIndex >= 0 && comboBox_ShpPathIn.Items.Count > 0)
            {
                openFileDialog_ShpFileIn.InitialDirectory = comboBox_ShpPathIn.Items[comboBox_ShpPathIn.SelectedIndex].ToString();
            }
            else if (openFileDialog_ShpFileIn.InitialDirectory.Length == 0)
            {
                if (_currentRegistration.FilePath[3] != null) //Customized
                {
                    openFileDialog_ShpFileIn.InitialDirectory = _currentRegistration.FilePath[3];
                }
            }
            // A file name loaded before is offered again; otherwise the wildcard makes the dialog
            // list shapefiles.
            openFileDialog_ShpFileIn.FileName = (textBox_ShpNameIn.Text.Length > 0 ? textBox_ShpNameIn.Text : "*.shp");
            
            toolStripStatusLabel1.Text = "Opening shape file ...";
            openFileDialog_ShpFileIn.DefaultExt = ".shp";
            // Any result other than Cancel hands the chosen path to the string overload, which
            // does the opening.
            if (openFileDialog_ShpFileIn.ShowDialog() != DialogResult.Cancel)
            {
                button_ShpFileIn_Click(openFileDialog_ShpFileIn.FileName);
            }
            else
            {
                _logfile.WriteLine("Canceled. Input shape file not entered.");
                toolStripStatusLabel1.Text = "";
            }
            // Creation needs both inputs named; a loaded shapefile with an empty dfs name box
            // keeps the button disabled.
            button_createDfs0.Enabled = (textBox_ShpNameIn.Text.Length > 0 && textBox_Dfs23NameIn.Text.Length > 0);
            _logfile.Flush();
            _okChanging = false;
        }

        /// <summary>
        /// Shape file input file selection
        /// </summary>
        /// <param name="filename"></param>
        private void button_ShpFileIn_Click(string filename)
        {
            //Initial Directory
            _okChanging = true;
            // Same choice of start folder as the dialog handler, so a command-line run also sets
            // where the dialog would open.
            if (comboBox_ShpPathIn.SelectedIndex >= 0 && comboBox_ShpPathIn.Items.Count > 0)
            {
                openFileDialog_ShpFileIn.InitialDirectory = comboBox_ShpPathIn.Items[comboBox_ShpPathIn.SelectedIndex].ToString();
            }
            else if (openFileDialog_ShpFileIn.InitialDirectory.Length == 0)
            {
                if (_currentRegistration.FilePath[3] != null) //Customized
                {
                    openFileDialog_ShpFileIn.InitialDirectory = _currentRegistration.FilePath[3];
                }
            }
            // OpenShapeFile takes the folder from this dialog FileName and the file name from the
            // text box, so both must be set before it is called, here and again when a run starts.
            openFileDialog_ShpFileIn.FileName = filename;
            
            //Open Shape
            if (File.Exists(filename))
            {
                textBox_ShpNameIn.Text = Path.GetFileName(filename);
                string filepath = Path.GetDirectoryName(filename);
                // Slot 1 of FilePath holds the folder of the last shapefile.
                _currentRegistration.FilePath[1] = filepath;
                UpdateInitialDir(filepath);
                // On failure only the progress bar is reset; the text boxes, field combos and
                // coordinate arrays keep what the previous shapefile filled in.
                bool okReopen = OpenShapeFile();
                if (!okReopen)
                {
                    toolStripProgressBar1.Value = 0;
                }
                else
                {
                    toolStripStatusLabel1.Text = "Shape file opened.";
                    toolStripProgressBar1.Value = toolStripProgressBar1.Maximum;
                    // The projection text prefers the projection name, then the geographic name,
                    // else stays empty; an empty text later makes GetPointIndexes treat the
                    // projection as unknown.
                    if (_fs.Projection.Name != null) textBox_ShpProjIn.Text = _fs.Projection.Name;
                    else if (_fs.Projection.GeographicInfo.Name != null) textBox_ShpProjIn.Text = _fs.Projection.GeographicInfo.Name;
                    else textBox_ShpProjIn.Text = "";
                    _nXYfs = _fs.NumRows();
                    textBox_ShpRowsIn.Text = _nXYfs.ToString("0");
                    // The three field combos list the columns in table order, so each selected
                    // index is also a column index into a row's ItemArray in GetFieldsFromShape.
                    comboBox_StationName.Items.Clear();
                    comboBox_dfs0Name.Items.Clear();
                    comboBox_layerIndex.Items.Clear();
                    for (int i = 0; i < _fs.DataTable.Columns.Count; i++)
                    {
                        comboBox_StationName.Items.Add(_fs.DataTable.Columns[i].Caption);
                        comboBox_dfs0Name.Items.Add(_fs.DataTable.Columns[i].Caption);
                        comboBox_layerIndex.Items.Add(_fs.DataTable.Columns[i].Caption);
                    }
                    // Index 0 is picked while _okChanging is raised, so these selections do not
                    // tick the name or layer checkboxes.
                    comboBox_StationName.SelectedIndex = 0;
                    comboBox_dfs0Name.SelectedIndex = 0;
                    comboBox_layerIndex.SelectedIndex = 0;
                    // Coordinates are read here in the shapefile's own projection; GetPointIndexes
                    // reads them again only after a reprojection.
                    GetCoordinatesFromShape();
                    button_createDfs0.Enabled = true;
                }
                // Op 0 moves the shape path combo to this folder while the dfs combo keeps its
                // own.
                updateComboBox_Path(filepath, 0);
            }
            else
            {
                // A path that does not exist, such as a mistyped command-line argument, is only
                // logged; the shape state loaded before stays in place.
                _logfile.WriteLine("Canceled. Input shape file not entered.");
                toolStripStatusLabel1.Text = "";
            }
            button_createDfs0.Enabled = (textBox_ShpNameIn.Text.Length > 0 && textBox_Dfs23NameIn.Text.Length > 0);
            _logfile.Flush();
            _okChanging = false;
        }

        /// <summary>
        /// Open shape file
        /// </summary>
        /// <returns></returns>
        private bool OpenShapeFile()
        {
            bool okOpenShape;
            // Folder from the dialog FileName and name from the text box, as set by the string
            // overload; GetPointIndexes relies on both still holding when a run starts.
            string sDir = System.IO.Path.GetDirectoryName(openFileDialog_ShpFileIn.FileName);
            try
            {
                // A file that opens but is not of point type still replaces _fs; only the returned
                // flag marks it as unusable.
                _fs = FeatureSet.Open(System.IO.Path.Combine(sDir, textBox_ShpNameIn.Text));
                okOpenShape = _fs.FeatureType.Equals(FeatureType.Point);
                if (!okOpenShape)
                {
                    MessageBox.Show("Shape file of type " + _fs.FeatureType.ToString() + Environment.NewLine + "Please select a POINT shape file.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    toolStripStatusLabel1.Text = "Shape file of wrong type.";
                }
            }
            catch (System.Exception)
            {
                // Any exception while opening, such as a missing or unreadable file, gives one
                // message and a false result.
                okOpenShape = false;
                MessageBox.Show("Unable to open shape file", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                toolStripStatusLabel1.Text = "Unable to open shape file.";
            }

            return okOpenShape;
        }

        /// <summary>
        /// Get coordinates from the vector shape file
        /// </summary>
        private void GetCoordinatesFromShape()
        {
            // Only the first vertex of each feature is used; for a point feature that is the point
            // itself, narrowed from double to float.
            _fsX = new float[_nXYfs];
            _fsY = new float[_nXYfs];
            for (int i = 0; i < _nXYfs; i++)
            {
                _fsX[i] = (float)_fs.GetFeature(i).Coordinates[0].X;
                _fsY[i] = (float)_fs.GetFeature(i).Coordinates[0].Y;
            }
        }

        /// <summary>
        /// Get fields from the vector Shape File
        /// </summary>
        /// <returns></returns>
        private string[][] GetFieldsFromShape()
        {
            // Returns three string arrays indexed by shape row: [0] the station-name field, [1]
            // the dfs0-name field and [2] the layer-index field, each chosen by its combo's
            // selected column index.
            DataTable aDataTable = _fs.DataTable;
            string[][] auxString = new string[3][];
            for (int i = 0; i < 3; i++) auxString[i] = new string[aDataTable.Rows.Count];

            for (int i = 0; i < aDataTable.Rows.Count; i++)
            {
                object[] dataArray = aDataTable.Rows[i].ItemArray;
                // ToString turns any column type into text; a DBNull cell becomes an empty string,
                // which makes the dfs0 writers name that item 'Item n'.
                auxString[0][i] = dataArray[comboBox_StationName.SelectedIndex].ToString();
                auxString[1][i] = dataArray[comboBox_dfs0Name.SelectedIndex].ToString();
                // The layer field stays text here and is parsed to an integer in the create
                // handler.
                auxString[2][i] = dataArray[comboBox_layerIndex.SelectedIndex].ToString();
            }

            return auxString;
        }
        #endregion
        
        #region Dfs23 File

        /// <summary>
        /// dfs2/dfs3 input file selection.
        /// </summary>
        private void button_Dfs23FileIn_Click(object sender, EventArgs e)
        {
            // Raised so that path combo changes made while loading do not trigger
            // comboBox_Dfs23PathIn_SelectedIndexChanged.
            _okChanging = true;
            //Initial Directory
            if (comboBox_Dfs23PathIn.SelectedIndex >= 0 && comboBox_Dfs23PathIn.Items.Count > 0)
            {
                openFileDialog_Dfs23FileIn.InitialDirectory = comboBox_Dfs23PathIn.Items[comboBox_Dfs23PathIn.SelectedIndex].ToString();
            }
            else if (openFileDialog_Dfs23FileIn.InitialDirectory.Length == 0)
            {
                if (_currentRegistration.FilePath[3] != null) //Customized
                {
                    openFileDialog_Dfs23FileIn.InitialDirectory = _currentRegistration.FilePath[3];
                }
            }
            // Unlike the shape dialog no wildcard is offered; the filter index decides which dfs
            // kind the dialog lists.
            openFileDialog_Dfs23FileIn.FileName = (textBox_Dfs23NameIn.Text.Length > 0 ? textBox_Dfs23NameIn.Text : "");
            
            toolStripStatusLabel1.Text = "Opening dfs2/dfs3 file ...";
            if (openFileDialog_Dfs23FileIn.ShowDialog() != DialogResult.Cancel)
            {
                button_Dfs23FileIn_Click(openFileDialog_Dfs23FileIn.FileName);
            }
            else
            {
                _logfile.WriteLine("Canceled. Input dfs2/dfs3 file not entered.");
                toolStripStatusLabel1.Text = "";
                toolStripProgressBar1.Value = 0;
            }
            button_createDfs0.Enabled = (textBox_ShpNameIn.Text.Length > 0 && textBox_Dfs23NameIn.Text.Length > 0);
            _logfile.Flush();
            _okChanging = false;
        }

        /// <summary>
        /// dfs2/dfs3 input file selection
        /// </summary>
        /// <param name="filename"></param>
        private void button_Dfs23FileIn_Click(string filename)
        {
            //Initial Directory
            _okChanging = true;
            if (comboBox_Dfs23PathIn.SelectedIndex >= 0 && comboBox_Dfs23PathIn.Items.Count > 0)
            {
                openFileDialog_Dfs23FileIn.InitialDirectory = comboBox_Dfs23PathIn.Items[comboBox_Dfs23PathIn.SelectedIndex].ToString();
            }
            else if (openFileDialog_Dfs23FileIn.InitialDirectory.Length == 0)
            {
                if (_currentRegistration.FilePath[3] != null) //Customized
                {
                    openFileDialog_Dfs23FileIn.InitialDirectory = _currentRegistration.FilePath[3];
                }
            }
            openFileDialog_Dfs23FileIn.FileName = filename;
            
            //Open dfs2/dfs3
            if (File.Exists(filename))
            {
                textBox_Dfs23NameIn.Text = Path.GetFileName(filename);
                string filepath = Path.GetDirectoryName(filename);

                // Slot 2 of FilePath holds the folder of the last dfs file.
                _currentRegistration.FilePath[2] = filepath;
                UpdateInitialDir(filepath);
                // Op 1 moves the dfs path combo to this folder; the shape combo keeps its folder
                // unless no shapefile is loaded.
                updateComboBox_Path(filepath, 1);

                // The log sits beside the dfs file and is named after it; the create handler opens
                // it again with the same folder and name.
                _logfile.Open(filepath, textBox_Dfs23NameIn.Text,"Log file created by Shape_plus_dfs23_to_dfs0.exe");
                _logfile.WriteLine("Dfs2/dfs3 file name: " + textBox_Dfs23NameIn.Text);
                _logfile.WriteLine("File path: " + filepath);

                // k > 0 needs a dot after the first character, so a name without a dot, or one
                // starting with its only dot, has no extension. The extension keeps the dot and is
                // compared case-insensitively, so 'Grid.DFS3' matches '.dfs3'.
                int k = textBox_Dfs23NameIn.Text.LastIndexOf('.');
                bool checkExt = k > 0;
                string logMessage = "";
                if (checkExt)
                {
                    string ext = textBox_Dfs23NameIn.Text.Substring(k);
                    if (ext.Equals(".dfs2", StringComparison.OrdinalIgnoreCase))
                    { 
                        //Read the dfs2 header
                        _dfs2FileIn.FileName = textBox_Dfs23NameIn.Text;
                        _dfs2FileIn.FilePath = filepath;
                        _dfs2FileIn.ReadHeader(true, false);
                        if (_dfs2FileIn.OkHeader)
                        {
                            //Disable the layers from a 3D file
                            textBox_Dfs23ProjIn.Text = _dfs2FileIn.ProjName;
                            checkBox_layerIndex.Checked = false;
                            groupBox_layerIndex.Enabled = false;
                            logMessage = "Input dfs2 file read successfully";
                            toolStripProgressBar1.Value = toolStripProgressBar1.Maximum;
                        }
                        else
                        {
                            textBox_Dfs23ProjIn.Text = "";
                            logMessage = "Input dfs2 file not read";
                            toolStripProgressBar1.Value = 0;
                        }
                        // Clearing the dfs3 flag makes a run take the dfs2 branch even if a dfs3
                        // was loaded before.
                        _dfs3FileIn.OkHeader = false;
                    }
                    else if (ext.Equals(".dfs3", StringComparison.OrdinalIgnoreCase))
                    {
                        //Read the dfs3 header
                        _dfs3FileIn.FileName = textBox_Dfs23NameIn.Text;
                        _dfs3FileIn.FilePath = filepath;
                        _dfs3FileIn.ReadHeader(true, false);
                        if (_dfs3FileIn.OkHeader)
                        {
                            //Fillup Dfs3/Z-Layer Index
                            textBox_Dfs23ProjIn.Text = _dfs3FileIn.ProjName;
                            // With _okChanging raised, the convention handler only resets the
                            // default layer range to this file's nZ, for example 0..9 or 1..10 for
                            // ten layers.
                            groupBox_layerIndex.Enabled = true;
                            comboBox_Convention_SelectedIndexChanged(null, null);
                            logMessage = "Input dfs3 file read successfully";
                            toolStripProgressBar1.Value = toolStripProgressBar1.Maximum;
                        }
                        else
                        {
                            textBox_Dfs23ProjIn.Text = "";
                            logMessage = "Input dfs3 file not read";
                            toolStripProgressBar1.Value = 0;
                        }
                        // From here on the dfs3 header values are read through _dfs2FileIn, and
                        // clearing its OkHeader makes a run take the dfs3 branch.
                        _dfs2FileIn.Copy(_dfs3FileIn);
                        _dfs2FileIn.OkHeader = false;
                    }
                    else checkExt = false;
                    // The item list is built from _dfs2FileIn for either kind and ends in 'All',
                    // which the create handler finds by its text; with 3 items the entries are the
                    // 3 names and then 'All'.
                    if (_dfs2FileIn.OkHeader || _dfs3FileIn.OkHeader)
                    {
                        //Set-up items
                        comboBox_Dfs23Item.Items.Clear();
                        comboBox_Dfs23Item.MaxDropDownItems = 10;
                        // Fewer than ten items size the list to the items plus one for "All".
                        if (_dfs2FileIn.nI < 10) comboBox_Dfs23Item.MaxDropDownItems = _dfs2FileIn.nI + 1;
                        for (int i = 0; i < _dfs2FileIn.nI; i++)
                        {
                            comboBox_Dfs23Item.Items.Add(_dfs2FileIn.ListI[i]);
                        }
                        comboBox_Dfs23Item.Items.Add("All");
                        comboBox_Dfs23Item.SelectedIndex = 0;
                    }
                }
                // Any name without a .dfs2 or .dfs3 extension is rejected with a message box.
                if (!checkExt)
                {
                    logMessage = "File must have a valid (dfs2 or dfs3) extension";
                    MessageBox.Show(logMessage, "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    toolStripProgressBar1.Value = 0;
                }
                _logfile.WriteLine(logMessage);
                this.toolStripStatusLabel1.Text = logMessage;
            }
            else
            {
                // A path that does not exist is only logged; the grid headers loaded before stay
                // as they were.
                _logfile.WriteLine("Canceled. Input dfs2/dfs3 file not entered.");
                toolStripStatusLabel1.Text = "";
                toolStripProgressBar1.Value = 0;
            }
            button_createDfs0.Enabled = (textBox_ShpNameIn.Text.Length > 0 && textBox_Dfs23NameIn.Text.Length > 0);
            _logfile.Flush();
            _okChanging = false;
        }
        #endregion

        #region Spatial Interpolation
        /// <summary>
        /// Create the dfs0 Files
        /// </summary>
        private void button_createDfs0_Click(object sender, EventArgs e)
        {
            // Reset so that an Escape pressed during an earlier run does not stop this one.
            _okEscPressed = false;
            // The tabs are disabled because the DoEvents calls below keep the window responsive
            // during the run; each return further down enables them again.
            tabControl1.Enabled = false;
            // Choosing the last entry 'All' processes every item; any other selection processes
            // only that item.
            bool dfsAll = comboBox_Dfs23Item.Text.Equals("All");
            toolStripProgressBar1.Value = 0;
            // One step per time step and item for reading, plus one per station file or one for
            // the single file. For 24 time steps, 5 stations in separate files and 3 items with
            // 'All': (24 + 5) * 3 = 87 steps.
            toolStripProgressBar1.Maximum = (_dfs2FileIn.nT + (checkBox_dfs0Name.Checked ? _nXYfs : 1)) * (dfsAll ? _dfs2FileIn.nI : 1);
            toolStripStatusLabel1.Text = "Creating dfs0 file";
            if (checkBox_dfs0Name.Checked) toolStripStatusLabel1.Text += "s";
            toolStripStatusLabel1.Text += " ...";
            System.Windows.Forms.Application.DoEvents();

            //Report input parameters in log file
            _logfile.Open(_dfs2FileIn.FilePath, textBox_Dfs23NameIn.Text, "Log file created by Shape_plus_dfs23_to_dfs0");
            _logfile.WriteLine("Input shape file parameters:");
            _logfile.WriteLine(label_ShpNameIn.Text + " " + textBox_ShpNameIn.Text);
            // Indexing by SelectedIndex expects a path to be selected in each combo, which is the
            // case once both files are loaded.
            _logfile.WriteLine(label_ShpPathIn.Text + " " + comboBox_ShpPathIn.Items[comboBox_ShpPathIn.SelectedIndex].ToString());
            _logfile.WriteLine(label_ShpProjIn.Text + " " + textBox_ShpProjIn.Text);
            _logfile.WriteLine(label_ShpRowsIn.Text + " " + textBox_ShpRowsIn.Text);
            _logfile.WriteLine(label_StationName.Text + " <" + comboBox_StationName.Items[comboBox_StationName.SelectedIndex].ToString() + ">");
            if (checkBox_dfs0Name.Checked)
            {
                _logfile.WriteLine(checkBox_dfs0Name.Text + " " + textBox_dfs0NameStart.Text + "<" + comboBox_dfs0Name.Items[comboBox_dfs0Name.SelectedIndex].ToString() + ">" + textBox_dfs0NameEnd.Text);
            }
            if (checkBox_layerIndex.Checked)
            {
                _logfile.WriteLine(checkBox_layerIndex.Text + " <" + comboBox_layerIndex.Items[comboBox_layerIndex.SelectedIndex].ToString() + ">");
            }
            _logfile.WriteLine("Input dfs2/dfs3 file parameters:");
            _logfile.WriteLine(label_Dfs23NameIn.Text + " " + textBox_Dfs23NameIn.Text);
            _logfile.WriteLine(label_Dfs23PathIn.Text + " " + comboBox_Dfs23PathIn.Items[comboBox_Dfs23PathIn.SelectedIndex].ToString());
            // The null-conditional covers an item combo with no selection.
            _logfile.WriteLine(label_Dfs23Item.Text + " " + comboBox_Dfs23Item.SelectedItem?.ToString());
            _logfile.WriteLine(label_Dfs23ProjIn.Text + " " + textBox_Dfs23ProjIn.Text);
            _logfile.WriteLine("Spatial Interpolation:");
            _logfile.WriteLine(label_RM.Text + " " + comboBox_RM.Items[comboBox_RM.SelectedIndex].ToString());
            // Convention and default layer are logged only for a dfs3 input.
            if (_dfs3FileIn.OkHeader)
            {
                _logfile.WriteLine(label_Convention.Text + " " + comboBox_Convention.Items[comboBox_Convention.SelectedIndex].ToString());
                _logfile.WriteLine(label_DefaultLayerIndex.Text + " " + numericUpDown_DefaultLayerIndex.Value.ToString());
            }
            _logfile.Flush();
            string logMessage = "";
            //Get the kx,ky values
            if (GetPointIndexes() < 1)
            {
                _logfile.WriteLine("Processing aborted!");
                if (!_quietMode) _logfile.Display();
                tabControl1.Enabled = true;
                return;
            }
            // This per-station test is wider than the count in GetPointIndexes: it allows indexes
            // up to nX and nY instead of nX - 1 and nY - 1 plus 0.1. With nX = 100 a station at kx
            // = 99.5 gets values but is not counted as inside. Stations failing it keep the
            // no-data value in every output.
            bool[] okKxKy = new bool[_nXYfs];
            for (int i = 0; i < _nXYfs; i++)
            {
                okKxKy[i] = 0.0 <= _fsKX[i] && _fsKX[i] <= _dfs2FileIn.nX && 0.0 <= _fsKY[i] && _fsKY[i] <= _dfs2FileIn.nY;
            }
            //Get string field values
            string[][] auxString = GetFieldsFromShape();
            //Get layer index and flag the layers in use
            int kzDefault = (int)numericUpDown_DefaultLayerIndex.Value;
            // With convention 1 the shown index counts from the top starting at 1, and nZ - value
            // turns it into a zero-based index from the bottom; for nZ = 10, 1 becomes 9 and 10
            // becomes 0.
            if (comboBox_Convention.SelectedIndex == 1) kzDefault = _dfs3FileIn.nZ - kzDefault;
            //Initialize kz for all stations in the shape by the default kz
            int[] kz = Math1D.Uniform(_nXYfs,kzDefault);
            // One flag per layer, true where at least one station uses that layer; the one-element
            // array of a dfs2 run is not read by layer.
            bool[] KZok = new bool[1];
            if (_dfs3FileIn.OkHeader)
            {
                KZok = new bool[_dfs3FileIn.nZ];
                if (checkBox_layerIndex.Checked)
                {
                    //Get kz from dfs3
                    int nOutLimit = 0;
                    int nNoParsed = 0;
                    for (int i = 0; i < _nXYfs; i++)
                    {
                        // An Escape stops the run here; abortOnEscape has already restored the
                        // controls and closed the files.
                        if (abortOnEscape()) return;
                        // The warning text is built for every station but written only when the
                        // value was clamped or could not be parsed.
                        logMessage = "Warning: At station " + auxString[0][i] + ", record (" + i.ToString() + "," + comboBox_layerIndex.SelectedIndex + ")= " + auxString[2][i];
                        bool okParsed = true;
                        try
                        {
                            // int.Parse rejects empty text and decimals such as '2.0'; these fall
                            // into the catch and keep the default layer.
                            kz[i] = int.Parse(auxString[2][i]);
                            if (comboBox_Convention.SelectedIndex == 1) kz[i] = _dfs3FileIn.nZ - kz[i];
                            // Values outside 0..nZ-1 after conversion are clamped to the nearest
                            // layer and counted; with nZ = 10 and convention 0, a field value of
                            // 12 becomes 9.
                            if (kz[i] < 0)
                            {
                                kz[i] = 0;
                                nOutLimit++;
                                okParsed = false;
                            } 
                            else if (kz[i] > (_dfs3FileIn.nZ - 1))
                            {
                                kz[i] = _dfs3FileIn.nZ - 1;
                                nOutLimit++;
                                okParsed = false;
                            }
                            logMessage += " out of range [" + numericUpDown_DefaultLayerIndex.Minimum.ToString() + "," + numericUpDown_DefaultLayerIndex.Maximum.ToString()+ "] => Layer index set as ";
                        }
                        catch
                        {
                            logMessage += " could not be parsed => Layer index set as the default value = ";
                            nNoParsed++;
                            okParsed = false;
                        }
                        // The logged index is already converted to zero-based from the bottom, so
                        // the message names convention 0 whichever convention was chosen.
                        if (!okParsed) _logfile.WriteLine(logMessage + kz[i].ToString() + ", " + label_Convention.Text + " " + comboBox_Convention.Items[0]);
                        // After clamping or falling back to the default, kz[i] lies in 0..nZ-1, so
                        // it is a valid index into KZok.
                        KZok[kz[i]] = true;
                    }
                    // One summary dialog covers all problem stations; answering No stops before
                    // any grid values are read.
                    if (nOutLimit > 0 || nNoParsed > 0)
                    {
                        //Alert of kz parsed values out of range
                        logMessage = "From a total of " + _nXYfs.ToString() + " stations," + Environment.NewLine;
                        if (nOutLimit > 0)
                        {
                            logMessage += " " + nOutLimit.ToString() + " out of range [" + numericUpDown_DefaultLayerIndex.Minimum.ToString() + "," + numericUpDown_DefaultLayerIndex.Maximum.ToString() + "]";
                            logMessage += nNoParsed > 0 ? ", and" + Environment.NewLine : ".";
                        }
                        if (nNoParsed > 0) logMessage += " " + nNoParsed.ToString() + " could not be parsed.";
                        _logfile.WriteLine(logMessage);
                        _logfile.Flush();
                        logMessage +=
                            Environment.NewLine + "See log file for details." + Environment.NewLine +
                            "Do you want to continue the extraction?";
                        if (MessageBox.Show(logMessage, "Warning Message",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            _logfile.WriteLine("Extraction aborted by user.");
                            _logfile.Flush();
                            tabControl1.Enabled = true;
                            return;
                        }
                    }
                }
                else
                {
                    //Use the default layer index for all stations
                    KZok[kzDefault] = true;
                }
            }

            //Check the version status
            _currentRegistration.VerifyCodeInFile();
            //Create xy arrays
            int nListXY = (_nXYfs > 1 && !_currentRegistration.OkFullFunctionality) ? 1 : _nXYfs;
            // nListXY, set just above, is the number of stations that receive values: all of them
            // with full functionality, otherwise only the first when there are several. One
            // stations-by-time-steps array per processed item is collected here for the dfs0
            // writers.
            var dfs0Values = new List<float[,]>();
            // n counts csv records: one per time step and item, times nZ for a dfs3, where every
            // layer gets its own record. For a dfs3 with 24 steps, 2 items under 'All' and 5
            // layers, n = 240. It is also the total behind the remaining-time estimate.
            int n = _dfs2FileIn.nT * (dfsAll ? _dfs2FileIn.nI : 1);
            if (!_dfs2FileIn.OkHeader) n *= _dfs3FileIn.nZ;
            // Stations by records, made with the grid's no-data value; SaveValuesToCsv writes a
            // cell equal to that value as empty.
            var valuesCSV = Math2D.Uniform(_nXYfs, n, _dfs2FileIn.NoDataValue);
            // Item, time step and layer of each record, indexed by kp; the layer array is not
            // written for a dfs2, whose csv has no layer column.
            int[] KICSV = new int[n];
            int[] KTCSV = new int[n];
            int[] KZCSV = new int[n];
            // Record counter shared by both branches; it advances once per time step for a dfs2
            // and once per layer for a dfs3.
            int kp = 0;
            string csvFilename = "";

            if (_dfs2FileIn.OkHeader) //Process dfs2
            {
                _dfs2FileIn.ReadHeader(false, false);
                for (int i = 0; i < (dfsAll ? _dfs2FileIn.nI : 1); i++)
                {
                    // With 'All' the loop index is the item; otherwise it is the selected combo
                    // index, which matches the item order because 'All' is appended after the
                    // items.
                    _dfs2FileIn.kI = dfsAll ? i : comboBox_Dfs23Item.SelectedIndex;

                    float[] values;
                    // Stations by time steps for this item; the dfs0 writers take these arrays
                    // from dfs0Values in item order.
                    var newValuesAll = Math2D.Uniform(_nXYfs, _dfs2FileIn.nT, _dfs2FileIn.NoDataValue);

                    //Start time and starting string
                    DateTime dt = DateTime.Now;
                    for (int k = 0; k < _dfs2FileIn.nT; k++)
                    {
                        if (abortOnEscape()) return;
                        logMessage = "Processing kI=" + (_dfs2FileIn.kI + 1).ToString("0") + (dfsAll ? "/" + _dfs2FileIn.nI.ToString("0") : "") + ", kT=" + (k + 1).ToString("0") + "/" + _dfs2FileIn.nT.ToString("0");
                        // The estimate uses kp records done out of n since dt, and is left out at
                        // the first step.
                        if (k > 0) logMessage += ". Remaining " + Math0D.GetRemainingTime(kp, n, dt);
                        logMessage += "...";
                        toolStripStatusLabel1.Text = logMessage;
                        // DoEvents lets the status text repaint and lets the Escape key reach
                        // KeyDown during the loop.
                        System.Windows.Forms.Application.DoEvents();
                        _logfile.WriteLine(logMessage);

                        //Read the non-missing data on the dfs2
                        _dfs2FileIn.kT = k;
                        _dfs2FileIn.ReadMatrix();

                        // Both routines get the grid with origin 0 and cell size 1, so the station
                        // positions passed are the fractional cell indexes from GetPointIndexes
                        // rather than map coordinates; rows are y and columns x.
                        if (comboBox_RM.SelectedIndex == 0) //Nearest Neighbour
                        {
                            values = Math2D.NearestNeighbor(
                                //Missing Data Array
                                _dfs2FileIn.Values,
                                //Grid data: rows, cols
                                _dfs2FileIn.nY, _dfs2FileIn.nX,
                                //Grid localization and dimensions
                                0f, 1f, 0f, 1f, _dfs2FileIn.NoDataValue,
                                //Point data (row-oriented in a single dimension array): numberPoints, yPoints, xPoints
                                _nXYfs, _fsKY, _fsKX,
                                //No data value in output
                                _dfs2FileIn.NoDataValue
                            );
                        }
                        else //Bilinear Interpolation
                        {
                            values = Math2D.Bilinear(
                                //Missing Data Array
                                _dfs2FileIn.Values,
                                //Grid data: rows, cols
                                _dfs2FileIn.nY, _dfs2FileIn.nX,
                                //Grid localization and dimensions
                                0f, 1f, 0f, 1f, _dfs2FileIn.NoDataValue,
                                //Point data (row-oriented in a single dimension array): numberPoints, yPoints, xPoints
                                _nXYfs, _fsKY, _fsKX,
                                //No data value in output
                                _dfs2FileIn.NoDataValue
                            );
                        }

                        // Only stations below nListXY that pass the wide grid test receive the
                        // value, in both the dfs0 array and the csv record.
                        for (int j = 0; j < nListXY; j++) if (okKxKy[j])
                        {
                            newValuesAll[j, k] = values[j];
                            valuesCSV[j, kp] = values[j];
                        }
                        KTCSV[kp] = k;
                        KICSV[kp] = _dfs2FileIn.kI;
                        kp++;
                        toolStripProgressBar1.Value++;
                    }
                    dfs0Values.Add(newValuesAll);
                }
                _dfs2FileIn.Close();
                // The csv name is the dfs file name, extension included, plus '_all' or the
                // one-based item number, such as 'grid.dfs2_2' for the second item; the single
                // dfs0 file reuses it.
                csvFilename = _dfs2FileIn.FileName + "_" + ((dfsAll) ? "all" : (_dfs2FileIn.kI + 1).ToString());
                //Save to csv file
                SaveValuesToCsv(
                    csvFilename,
                    auxString[0],
                    kz, KICSV, KTCSV, KZCSV,
                    valuesCSV,
                    _dfs2FileIn.NoDataValue
                );
            }
            else //Process dfs3
            {
                _dfs3FileIn.ReadHeader(false, false);
                for (int j2 = 0; j2 < (dfsAll ? _dfs2FileIn.nI : 1); j2++)
                {
                    // Both objects get the item index, because the dfs0 writers read the quantity
                    // through _dfs2FileIn.kI.
                    _dfs2FileIn.kI = _dfs3FileIn.kI = dfsAll ? j2 : comboBox_Dfs23Item.SelectedIndex;

                    float[] values;
                    var newValuesAll = Math2D.Uniform(_nXYfs, _dfs2FileIn.nT, _dfs2FileIn.NoDataValue);

                    //Start time and starting string
                    DateTime dt = DateTime.Now;
                    for (int k = 0; k < _dfs3FileIn.nT; k++)
                    {
                        logMessage = "Processing kI=" + (_dfs2FileIn.kI + 1).ToString("0") + (dfsAll ? "/" + _dfs3FileIn.nI.ToString("0") : "") + ", kT=" + (k + 1).ToString("0") + "/" + _dfs3FileIn.nT.ToString("0");
                        if (k > 0) logMessage += ". Remaining " + Math0D.GetRemainingTime(kp, n, dt);
                        logMessage += "...";
                        toolStripStatusLabel1.Text = logMessage;
                        _logfile.WriteLine(logMessage);
                        System.Windows.Forms.Application.DoEvents();
                        //Read the non-missing data on the dfs3
                        _dfs3FileIn.kT = k;
                        // ReadMatrix is called once per time step with the default layer set; the
                        // loop below then sets kZ for each layer and calls GetValues.
                        _dfs3FileIn.kZ = kzDefault;
                        _dfs3FileIn.ReadMatrix();
                        // Layers run from the top (nZ - 1) down to 0, so the csv records of one
                        // time step list the top layer first.
                        for (int kk = _dfs3FileIn.nZ - 1; kk >=0; kk--)
                        {
                            if (abortOnEscape()) return;
                            _dfs3FileIn.kZ = kk;
                            _dfs3FileIn.GetValues();

                            if (comboBox_RM.SelectedIndex == 0) //Nearest Neighbour
                            {
                                values = Math2D.NearestNeighbor(
                                    //Missing Data Array
                                    _dfs3FileIn.Values,
                                    //Grid data: rows, cols
                                    _dfs3FileIn.nY, _dfs3FileIn.nX,
                                    //Grid localization and dimensions
                                    0f, 1f, 0f, 1f, _dfs3FileIn.NoDataValue,
                                    //Point data (row-oriented in a single dimension array): numberPoints, yPoints, xPoints
                                    _nXYfs, _fsKY, _fsKX,
                                    //No data value in output
                                    _dfs3FileIn.NoDataValue
                                );
                            }
                            else //Bilinear Interpolation
                            {
                                values = Math2D.Bilinear(
                                    //Missing Data Array
                                    _dfs3FileIn.Values,
                                    //Grid data: rows, cols
                                    _dfs3FileIn.nY, _dfs3FileIn.nX,
                                    //Grid localization and dimensions
                                    0f, 1f, 0f, 1f, _dfs3FileIn.NoDataValue,
                                    //Point data (row-oriented in a single dimension array): numberPoints, yPoints, xPoints
                                    _nXYfs, _fsKY, _fsKX,
                                    //No data value in output
                                    _dfs3FileIn.NoDataValue
                                );
                            }

                            for (int i = 0; i < nListXY; i++) if (okKxKy[i])
                            {
                                // The dfs0 series keeps only the layer assigned to the station,
                                // while the csv gets every layer; a station with kz = 2 in a
                                // 5-layer file adds one dfs0 value and five csv values per time
                                // step.
                                if (KZok[kk] && kz[i] == kk) newValuesAll[i, k] = values[i];
                                valuesCSV[i, kp] = values[i];
                            }
                            KTCSV[kp] = k;
                            KICSV[kp] = _dfs3FileIn.kI;
                            KZCSV[kp] = kk;
                            kp++;
                        }
                        // The progress bar advances per time step, not per layer, matching the nT
                        // term of its maximum.
                        toolStripProgressBar1.Value++;
                    }
                    dfs0Values.Add(newValuesAll);
                }
                _dfs3FileIn.Close();
                csvFilename = _dfs3FileIn.FileName + "_" + ((dfsAll) ? "all" : (_dfs3FileIn.kI + 1).ToString());
                //Save to csv file
                SaveValuesToCsv(
                    csvFilename,
                    auxString[0],
                    kz, KICSV, KTCSV, KZCSV,
                    valuesCSV,
                    _dfs3FileIn.NoDataValue
                );
            }

            //Create output file (s)
            int r = 1;
            // With the name box ticked one file is written per station and item; otherwise one
            // file per item holds every station.
            if (checkBox_dfs0Name.Checked)
            {
                //Multiples Files
                foreach (float[,] dfs0Value in dfs0Values)
                {
                    // Items are numbered r from 1 in the order of dfs0Values; with 'All', kI is
                    // set to r - 1 so each file takes the quantity of its own item.
                    if (dfsAll) _dfs2FileIn.kI = r - 1; //Item of this dfs0 value set
                    for (int p = 0; p < nListXY; p++)
                    {
                        if (abortOnEscape()) return;
                        logMessage = "Writing dfs0 file for station " + auxString[0][p] + " ...";
                        toolStripStatusLabel1.Text = logMessage;
                        System.Windows.Forms.Application.DoEvents();
                        _logfile.WriteLine(logMessage);
                        // The name is the prefix, the station's name field, the suffix without its
                        // extension and the item number, and the writer adds '.dfs0'. With prefix
                        // 'st_', field 'A12' and suffix '_wl.dfs0', item 1 gives
                        // 'st_A12_wl_1.dfs0'; the default suffix '.dfs0' adds nothing.
                        SaveDfs0ValuesToDfs0(
                            textBox_dfs0NameStart.Text + auxString[1][p] + Path.GetFileNameWithoutExtension(textBox_dfs0NameEnd.Text) + "_" + r.ToString(),
                            auxString[0],
                            dfs0Value,
                            _dfs2FileIn.NoDataValue,
                            p
                        );
                        toolStripProgressBar1.Value++;
                    }
                    r++;
                    toolStripStatusLabel1.Text = nListXY.ToString() + " dfs0 files created.";
                }
            }
            else
            {
                //Only one file
                foreach (float[,] dfs0Value in dfs0Values)
                {
                    if (dfsAll) _dfs2FileIn.kI = r - 1; //Item of this dfs0 value set
                    if (abortOnEscape()) return;
                    logMessage = "Writing dfs0 file ...";
                    toolStripStatusLabel1.Text = logMessage;
                    System.Windows.Forms.Application.DoEvents();
                    // The two calls differ only in whose no-data value marks missing entries; the
                    // name adds the item number to the csv root, for example 'grid.dfs2_all_1'.
                    if (_dfs2FileIn.OkHeader)
                        SaveDfs0ValuesToDfs0(
                            csvFilename + "_" + r.ToString(),
                            auxString[0],
                            dfs0Value,
                            _dfs2FileIn.NoDataValue
                        );
                    else
                        SaveDfs0ValuesToDfs0(
                            csvFilename + "_" + r.ToString(),
                            auxString[0],
                            dfs0Value,
                            _dfs3FileIn.NoDataValue
                        );
                    r++;
                    toolStripProgressBar1.Value++;
                    toolStripStatusLabel1.Text = "dfs0 file created.";
                }
            }

            // nListXY is below the station count only in limited mode with more than one station.
            if (nListXY < _nXYfs)
            {
                MessageBox.Show("Only the first " + _nMaxFree.ToString("0") + " station data is saved.", "Trial version notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            if (!_quietMode) _logfile.Display();
            tabControl1.Enabled = true;
            // Counted only when the run gets this far; aborted or declined runs return earlier.
            _UT.nExecutions++;
        }

        /// <summary>
        /// Get PointIndexes (kx and ky) based in the shape coordinates (x,y) and the spatial reference of the dfs2 file
        /// </summary>
        /// <returns>number of points inside the grid area</returns>
        private int GetPointIndexes()
        {
            // The feature set is opened again from the dialog path and the text box name before
            // its projection is compared with the grid's.
            bool okShapeOpen = OpenShapeFile();
            if (!okShapeOpen) return -1;

            //Unknown projection case when any projection is missing or undefined
            bool caseA = !(textBox_ShpProjIn.Text.Length != 0 && textBox_Dfs23ProjIn.Text.Length != 0 && _dfs2FileIn.projectionType != ProjectionType.Undefined);

            // A grid projection named 'NON-UTM' is also handled as unknown; in that case the index
            // computation below subtracts half a cell.
            if (!caseA && _dfs2FileIn.ProjName.Equals("NON-UTM", StringComparison.OrdinalIgnoreCase)) caseA = true;
            if (caseA) _logfile.WriteLine("Unknown projection case => No reprojection of the points.");

            // caseB compares the grid projection name, ignoring case, with the shape projection
            // name and with the shape's full ESRI string; a match skips reprojection.
            bool caseB = !caseA && (
                    _dfs2FileIn.ProjName.Equals(textBox_ShpProjIn.Text, StringComparison.OrdinalIgnoreCase) ||
                    _dfs2FileIn.ProjName.Equals(_fs.Projection.ToEsriString(), StringComparison.OrdinalIgnoreCase)
                );
            if (caseB)
                _logfile.WriteLine("Shape file projection assumed equal as projection in output dfs file grid => No reprojections of the points.");
            else
            {
                if (!caseA)
                {
                    _logfile.WriteLine("Shape file projection assumed different from projection in output dfs file grid => Points reprojected to dfs projection.");
                    // Without reprojection support the user may go on as if both projections were
                    // equal; No returns -1 and aborts the run.
                    if (!_fs.CanReproject)
                    {
                        string reprojectMessage = ".CanReproject = false, which indicates that DotSpatial.Projections is not loaded.";
                        _logfile.WriteLine("Error: " + reprojectMessage);
                        if (MessageBox.Show(reprojectMessage + Environment.NewLine + "Do you still want to continue the processing as equal projections?", "Warning Message",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) return -1;
                    }
                    else //reproject
                    {
                        // The grid projection name is parsed as an ESRI projection string, the
                        // feature set is reprojected to it, and the float coordinates are read
                        // again from the reprojected points.
                        var p = ProjectionInfo.FromEsriString(_dfs2FileIn.ProjName);
                        _fs.Reproject(p);
                        GetCoordinatesFromShape();
                    }
                }
            }

            //compute kx & ky
            _fsKX = new float[_nXYfs];
            _fsKY = new float[_nXYfs];
            int countPointIn = 0;
            // Tolerance in cells for counting a point as inside: with nX = 50, any kx from -0.1 to
            // 49.1 counts.
            float percentage = 0.1f;
            _logfile.WriteLine("Dfs2/dfs3 Origin");
            _logfile.WriteLine("Easting: " + _dfs2FileIn.Easting.ToString());
            _logfile.WriteLine("Northing: " + _dfs2FileIn.Northing.ToString());
            _logfile.WriteLine("List of point coordinates in dfs projection and equivalent gridcell indexes:");
            _logfile.WriteLine("Point Index, Easting, Northing, x, y, kx, ky");
            
            for (int i = 0; i < _nXYfs; i++)
            {
                double SIx, SIy;
                // Offsets of the point from the grid origin, in map units.
                double KXd = _fsX[i] - _dfs2FileIn.Easting;
                double KYd = _fsY[i] - _dfs2FileIn.Northing;
                //Rotating from global to local coordinates
                double radians = _dfs2FileIn.Rotation / 180 * Math.PI;
                // Rotation is in degrees, and the offsets are turned into the grid's own axes;
                // with Rotation = 90 an offset of (10, 0) becomes (0, 10).
                double cosPhi = Math.Cos(radians);
                double sinPhi = Math.Sin(radians);
                SIx =   KXd * cosPhi - KYd * sinPhi;
                SIy =   KYd * cosPhi + KXd * sinPhi;

                // Dividing by the cell size gives fractional cell indexes, shifted by half a cell
                // only in the unknown-projection case. Origin (1000, 2000), dX = dY = 10, no
                // rotation and point (1055, 2032) give kx = 5.5, ky = 3.2, or 5.0 and 2.7 with the
                // shift.
                _fsKX[i] = (float)(SIx / _dfs2FileIn.dX - (caseA ? 0.5f : 0.0f)); //In met base
                _fsKY[i] = (float)(SIy / _dfs2FileIn.dY - (caseA ? 0.5f : 0.0f)); //In met base
                _logfile.WriteLine(i.ToString("0") + ", " + _fsX[i].ToString("0.00") + ", " + _fsY[i].ToString("0.00") + ", " + SIx.ToString("0.00") + ", " + SIy.ToString("0.00") + ", " + _fsKX[i].ToString("0.00") + ", " + _fsKY[i].ToString("0.00"));

                if (0.0 <= _fsKX[i] + percentage && _fsKX[i] <= (_dfs2FileIn.nX - 1) + percentage &&
                    0.0 <= _fsKY[i] + percentage && _fsKY[i] <= (_dfs2FileIn.nY - 1) + percentage)
                {
                    countPointIn++;
                }
            }
            string logMessage = "Number of points inside the grid area = " + countPointIn.ToString() + " out of " + _nXYfs.ToString();
            // No point inside is an error with no prompt; fewer than half inside asks whether to
            // continue, and No turns the result into -1; otherwise only a warning is logged. With
            // 10 stations, 4 inside prompts and 6 inside does not.
            if (countPointIn < _nXYfs)
            {
                if (countPointIn == 0)
                {
                    logMessage = "Error: " + logMessage + ".";
                    _logfile.WriteLine(logMessage);
                    MessageBox.Show(logMessage + Environment.NewLine + "Processing aborted!", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    _logfile.WriteLine("Warning: " + logMessage);
                    if (countPointIn < 0.5 * _nXYfs && MessageBox.Show(logMessage + Environment.NewLine + "Do you still want to continue the processing?", "Warning Message",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) countPointIn = -1;
                }
            }
            else
            {
                _logfile.WriteLine(logMessage);
            }
            return countPointIn;
        }
        #endregion

        #region Save Files

        /// <summary>
        /// Save the interpolated values into a csv file
        /// </summary>
        /// <param name="rootName">Root-file name</param>
        /// <param name="header">Header=StationName</param>
        /// <param name="KZp"></param>
        /// <param name="KI"></param>
        /// <param name="KT"></param>
        /// <param name="KZ"></param>
        /// <param name="valuesCSV">values to be saved</param>
        /// <param name="NoData0">No data value</param>
        /// <returns></returns>
        private bool SaveValuesToCsv(string rootName, string[] header, int[] KZp, int[] KI, int[] KT, int[] KZ, float[,] valuesCSV, float NoData0)
        {
            // The csv goes into the dfs folder as rootName plus '.csv'. Row one gives each
            // station's grid position, row two the column names and station names, then one row
            // per record with its time step, date, item and, for a dfs3, layer.
            string csvFilename = rootName + ".csv";
            string logMessage = "Writing " + csvFilename + " ...";
            _logfile.WriteLine(logMessage);
            toolStripStatusLabel1.Text = logMessage;
            System.Windows.Forms.Application.DoEvents();
            try
            {
                var writer = new StreamWriter(System.IO.Path.Combine(_dfs2FileIn.FilePath, csvFilename), false);
                //First header line
                logMessage = ",,," + (_dfs2FileIn.OkHeader ? "": ",") + "(kx;ky" + ( _dfs2FileIn.OkHeader ? "" : ";kz") + ")->";
                // Three empty cells, or four for a dfs3, line the position header up with the kT,
                // Date, kI, Item and kZ columns of the rows below.
                for (long i = 0; i < header.Length; i++)
                {
                    // Nearest neighbour shows whole cell indexes and bilinear shows two decimals,
                    // matching how each method reads the grid; numbers keep a decimal point.
                    string xs = comboBox_RM.SelectedIndex == 0 ? Math.Round(_fsKX[i]).ToString("0") : Math.Round(_fsKX[i], 2).ToString("0.00", CultureInfo.InvariantCulture);
                    // Math.Round rounds halves to even here, so 2.5 shows as 2 and 3.5 as 4.
                    string ys = comboBox_RM.SelectedIndex == 0 ? Math.Round(_fsKY[i]).ToString("0") : Math.Round(_fsKY[i], 2).ToString("0.00", CultureInfo.InvariantCulture);
                    // The third part of the dfs3 header is the station's layer index (kz, passed
                    // as KZp).
                    logMessage += ",(" + xs + ";" + ys + ( _dfs2FileIn.OkHeader ? "" : ";" + KZp[i]) + ")";
                }
                writer.WriteLine(logMessage);

                //Second header line
                logMessage = "kT,Date,kI,Item" + (_dfs2FileIn.OkHeader ? "" : ",kZ");
                for (long i = 0; i < header.Length; i++)
                {
                    // Commas inside names become semicolons so that they do not split csv columns;
                    // item names get the same treatment below.
                    logMessage += "," + header[i].Replace(',', ';');
                }
                writer.WriteLine(logMessage);
                //Records
                for (long j = 0; j < KT.Length; j++)
                {
                    int kt = KT[j];
                    int kiR = KI[j];
                    int kzR = KZ[j];
                    // Dates follow the current culture, while values use the invariant culture and
                    // so have a point as decimal separator.
                    logMessage = kt.ToString() + "," +
                         _dfs2FileIn.T[kt].ToString(CultureInfo.CurrentCulture) + "," +
                         kiR.ToString() + "," +
                         _dfs2FileIn.ListI[kiR].Replace(',', ';');
                    if (!_dfs2FileIn.OkHeader) logMessage += "," + kzR.ToString();
                    for (long i = 0; i < header.Length; i++)
                    {
                        logMessage += ",";
                        // A value equal to the no-data value leaves its cell empty.
                        if (valuesCSV[i, j] != NoData0) logMessage += valuesCSV[i, j].ToString(CultureInfo.InvariantCulture);
                    }
                    writer.WriteLine(logMessage);
                }
                writer.Close();
                string quote = "\"";
                // Excel is opened on the result only in interactive runs, with the path quoted so
                // spaces survive; the file stays written when Excel cannot be started.
                try
                {
                    if (!_quietMode) Process.Start("excel", quote + Path.Combine(_dfs2FileIn.FilePath, csvFilename) + quote);
                }
                catch
                {
                    _logfile.WriteLine("  written, but not opened in Excel.");
                }
            }
            catch
            {
                // Any failure while writing logs 'not written' and returns false.
                _logfile.WriteLine("  not written.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save the values of all stations into a dfs0 file
        /// </summary>
        /// <param name="rootName">Root-file name</param>
        /// <param name="header">Header</param>
        /// <param name="valuesDfs0"></param>
        /// <param name="NoData0">No data value</param>
        /// <returns></returns>
        private bool SaveDfs0ValuesToDfs0(string rootName, string[] header, float[,] valuesDfs0, float NoData0)
        {
            // Writes one dfs0 file into the dfs folder with one item per station, named after the
            // station field, or 'Item i' when that is empty.
            _dfs0FileOut.FileName = rootName + ".dfs0";
            _dfs0FileOut.FilePath = _dfs2FileIn.FilePath;

            string logMessage = "Writing " + _dfs0FileOut.FileName + " ...";
            _logfile.WriteLine(logMessage);
            toolStripStatusLabel1.Text = logMessage;
            System.Windows.Forms.Application.DoEvents();

            // The time axis is copied from the grid header, with T0 at 0, seconds as unit and a
            // calendar equidistant axis.
            _dfs0FileOut.nT = _dfs2FileIn.nT;
            _dfs0FileOut.T0 = 0;
            _dfs0FileOut.T = _dfs2FileIn.T;
            _dfs0FileOut.TUnit = eumUnit.eumUsec;
            _dfs0FileOut.dT = _dfs2FileIn.dT;
            _dfs0FileOut.TType = TimeAxisType.CalendarEquidistant;
            // nI equals the number of stations because header is the station-name array, which
            // matches the first dimension of valuesDfs0.
            _dfs0FileOut.nI = header.Length;
            _dfs0FileOut.NameI = new string[_dfs0FileOut.nI];
            _dfs0FileOut.QuantityI = new eumQuantity[_dfs0FileOut.nI];
            _dfs0FileOut.DataValueTypeI = new DataValueType[_dfs0FileOut.nI];
            for (int i = 0; i < _dfs0FileOut.nI; i++)
            {
                _dfs0FileOut.NameI[i] = (header[i] == null || header[i] == "") ? "Item " + i.ToString() : header[i];
                // Every item takes the quantity of the grid item kI that the values come from.
                _dfs0FileOut.QuantityI[i] = _dfs2FileIn.QuantityI[_dfs2FileIn.kI];
                _dfs0FileOut.DataValueTypeI[i] = DataValueType.Instantaneous;
            }

            //Create dfs0 file
            _dfs0FileOut.CreateEmptyFile(rootName, "Shape_plus_dfs23_to_dfs0", 1, true);

            _dfs0FileOut.OkDouble = false;
            _dfs0FileOut.OkValues = true;
            // Entries equal to the grid's no-data value are swapped for the dfs0 file's own
            // no-data value; rows are stations and columns are time steps.
            _dfs0FileOut.Values = new float[_dfs0FileOut.nI, _dfs0FileOut.nT];
            for (int i = 0; i < _dfs0FileOut.nI; i++)
            {
                for (int k = 0; k < _dfs0FileOut.nT; k++)
                {
                    _dfs0FileOut.Values[i, k] = valuesDfs0[i, k] == NoData0 ? _dfs0FileOut.NoDataValue : valuesDfs0[i, k];
                }
            }

            // The registration's full-functionality flag is passed to the writer, and the file is
            // closed right after writing.
            _dfs0FileOut.WriteMatrix(_currentRegistration.OkFullFunctionality, _dfs0FileOut.nI, 1);
            _dfs0FileOut.Dfs0File.Close();

            return true;
        }

        /// <summary>
        /// Save the values of one station into a dfs0 file
        /// </summary>
        /// <param name="rootName">Root-file name</param>
        /// <param name="header">Header</param>
        /// <param name="valuesDfs0"></param>
        /// <param name="NoData0">No data value</param>
        /// <param name="kr">Station index</param>
        /// <returns></returns>
        private bool SaveDfs0ValuesToDfs0(string rootName, string[] header, float[,] valuesDfs0, float NoData0, int kr)
        {
            // Same set-up as the all-stations writer, but only station kr is written, as the
            // single item.
            _dfs0FileOut.FileName = rootName + ".dfs0";
            _dfs0FileOut.FilePath = _dfs2FileIn.FilePath;

            string logMessage = "Writing " + _dfs0FileOut.FileName + " ...";
            _logfile.WriteLine(logMessage);
            toolStripStatusLabel1.Text = logMessage;
            System.Windows.Forms.Application.DoEvents();

            _dfs0FileOut.nT = _dfs2FileIn.nT;
            _dfs0FileOut.T0 = 0;
            _dfs0FileOut.T = _dfs2FileIn.T;
            _dfs0FileOut.TUnit = eumUnit.eumUsec;
            _dfs0FileOut.dT = _dfs2FileIn.dT;
            _dfs0FileOut.TType = TimeAxisType.CalendarEquidistant;

            _dfs0FileOut.nI = 1;
            _dfs0FileOut.NameI = new string[_dfs0FileOut.nI];
            _dfs0FileOut.QuantityI = new eumQuantity[_dfs0FileOut.nI];
            _dfs0FileOut.DataValueTypeI = new DataValueType[_dfs0FileOut.nI];
            _dfs0FileOut.NameI[0] = (header[kr] == null || header[kr] == "") ? "Item " + kr.ToString() : header[kr];
            _dfs0FileOut.QuantityI[0] = _dfs2FileIn.QuantityI[_dfs2FileIn.kI];
            _dfs0FileOut.DataValueTypeI[0] = DataValueType.Instantaneous;

            //Create dfs0 file
            _dfs0FileOut.CreateEmptyFile(rootName, "Shape_plus_dfs23_to_dfs0", 1, true);

            _dfs0FileOut.OkDouble = false;
            _dfs0FileOut.OkValues = true;
            _dfs0FileOut.Values = new float[_dfs0FileOut.nI, _dfs0FileOut.nT];
            for (int k = 0; k < _dfs0FileOut.nT; k++)
            {
                // Row kr of the stations-by-time array becomes the series of the only item.
                _dfs0FileOut.Values[0, k] = valuesDfs0[kr, k] == NoData0 ? _dfs0FileOut.NoDataValue : valuesDfs0[kr, k];
            }

            _dfs0FileOut.WriteMatrix(_currentRegistration.OkFullFunctionality, _dfs0FileOut.nI, 1);
            _dfs0FileOut.Dfs0File.Close();

            return true;
        }
        #endregion

        #region Secondary methods
        /// <summary>
        /// Action for Tab Index changing event
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching tabs clears the progress and status left from the last action.
            toolStripProgressBar1.Value = 0;
            toolStripStatusLabel1.Text = "";
        }

        /// <summary>
        /// Update Initial Directory
        /// </summary>
        /// <param name="sDir"></param>
        private void UpdateInitialDir(string sDir)
        {
            // Only an empty dialog start folder is filled, so a folder set from a path combo is
            // not overwritten.
            if (!string.IsNullOrEmpty(sDir))
            {
                if (openFileDialog_ShpFileIn.InitialDirectory.Length == 0)
                    openFileDialog_ShpFileIn.InitialDirectory = sDir;

                if (openFileDialog_Dfs23FileIn.InitialDirectory.Length == 0)
                    openFileDialog_Dfs23FileIn.InitialDirectory = sDir;
            }
        }

        /// <summary>
        /// Update Path Combo Box
        /// </summary>
        /// <param name="filePath">file path to be updated</param>
        /// <param name="op">operation: 0=update shape, 1=update dfs2, -1= update both</param>
        private void updateComboBox_Path(string filePath, int op)
        {

            //Update Path
            var currentPathList = _pathList.updatePathList(filePath);
            // The list returned after adding filePath fills both combos; each combo then selects
            // either the new folder or the one it showed before.
            if (currentPathList.Length != 0)
            {
                string aux = "";
                // The shape combo follows the new folder when op is 0 or no shapefile is loaded;
                // otherwise it keeps its previous selection, or none if it had none. With op -1
                // and no files loaded both combos select the new folder.
                if (op == 0 || textBox_ShpNameIn.Text.Length == 0) aux = filePath;
                else aux = comboBox_ShpPathIn.SelectedIndex == -1 ? "" : comboBox_ShpPathIn.Items[comboBox_ShpPathIn.SelectedIndex].ToString();
                // Clearing and selecting again fires SelectedIndexChanged; callers raise
                // _okChanging first so those handlers do nothing.
                comboBox_ShpPathIn.Items.Clear();
                comboBox_ShpPathIn.Items.AddRange(currentPathList);
                // The drop-down widens to the longest path whenever the list reports a positive
                // width.
                if (_pathList.maxWidth > 0) comboBox_ShpPathIn.DropDownWidth = _pathList.maxWidth;
                comboBox_ShpPathIn.SelectedIndex = _pathList.GetIndex(aux);

                if (op == 1 || textBox_Dfs23NameIn.Text.Length == 0) aux = filePath;
                else aux = comboBox_Dfs23PathIn.SelectedIndex == -1 ? "" : comboBox_Dfs23PathIn.Items[comboBox_Dfs23PathIn.SelectedIndex].ToString();
                comboBox_Dfs23PathIn.Items.Clear();
                comboBox_Dfs23PathIn.Items.AddRange(currentPathList);
                if (_pathList.maxWidth > 0) comboBox_Dfs23PathIn.DropDownWidth = _pathList.maxWidth;
                comboBox_Dfs23PathIn.SelectedIndex = _pathList.GetIndex(aux);
            }
            else
            {
                // An empty list leaves both combos with no items and no selection.
                comboBox_ShpPathIn.Items.Clear();
                comboBox_Dfs23PathIn.Items.Clear();
            }
        }

        /// <summary>
        /// Action for Input Shape Path Combobox Selection
        /// </summary>
        private void comboBox_ShpPathIn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the user picks another folder, the file name is cleared and the dialog opens in
            // that folder.
            if (!_okChanging)
            {
                textBox_ShpNameIn.Text = "";
                button_ShpFileIn_Click(null, null);
            }
        }

        /// <summary>
        /// Action for Input dfs23 Path Combobox Selection
        /// </summary>
        private void comboBox_Dfs23PathIn_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_okChanging)
            {
                textBox_Dfs23NameIn.Text = "";
                button_Dfs23FileIn_Click(null, null);
            }
        }

        /// <summary>
        /// Action for Spatial interpolation method Combobox Selection
        /// </summary>
        private void comboBox_RM_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 and 1 follow the two designer entries, nearest neighbour and bilinear, and
            // the text shown says when each suits the data.
            if (comboBox_RM.SelectedIndex == 0) //Nearest Neighbour
            {
                textBox_RM_Description.Text = "Note: The Nearest Neighbor Method copies the existing values of neighbor cells. Thus, " +
                                          "this method is recommended when the values are discrete.  An example is when the values represent classification codes.";
            }
            else if (comboBox_RM.SelectedIndex == 1) //Bilinear Interpolation
            {
                textBox_RM_Description.Text = "Note: The Bilinear Method uses a quadratic interpolation (linear in both directions) from the values of neighbor cells. " +
                                          "Thus, this method is recommended when the values vary continuously. ";
            }
        }

        /// <summary>
        /// Do not create dfs0 files per column
        /// </summary>
        private void checkBox_dfs0Name_CheckedChanged(object sender, EventArgs e)
        {
            // The button text turns plural when one file per station will be written.
            button_createDfs0.Text = "Create the dfs0 file";
            if (checkBox_dfs0Name.Checked) button_createDfs0.Text += "s";
        }

        /// <summary>
        /// Index Changed dfs0 File Name
        /// </summary>
        private void comboBox_dfs0Name_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking a name field by hand ticks the per-station checkbox; loading a shapefile
            // selects with _okChanging raised and leaves it unticked.
            if (!_okChanging) checkBox_dfs0Name.Checked = true;
        }
        
        /// <summary>
        /// kz from Shape field
        /// </summary>
        private void comboBox_layerIndex_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking a layer field by hand ticks the layer checkbox, so that layers are read from
            // the shapefile.
            if (!_okChanging) checkBox_layerIndex.Checked = true;
        }

        /// <summary>
        /// Index Z-Layer field
        /// </summary>
        private void comboBox_Convention_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the user switches convention the shown default index is converted to point at
            // the same layer, as nZ minus the value; with nZ = 10, 0 (bottom, convention 0)
            // becomes 10 (bottom, convention 1), and 10 goes back to 0.
            decimal value = 0;
            if (!_okChanging)
            {
                // The converted value is taken before the range changes, since setting Minimum or
                // Maximum clamps the current Value; moving to range 1..10 would first lift 0 to 1.
                value = _dfs3FileIn.nZ - numericUpDown_DefaultLayerIndex.Value;
            }
            if (comboBox_Convention.SelectedIndex == 0)
            {
                // Convention 0 allows 0..nZ-1 and convention 1 allows 1..nZ, both covering nZ
                // layers.
                numericUpDown_DefaultLayerIndex.Minimum = 0;
                numericUpDown_DefaultLayerIndex.Maximum = _dfs3FileIn.nZ - 1;
            }
            else
            {
                numericUpDown_DefaultLayerIndex.Minimum = 1;
                numericUpDown_DefaultLayerIndex.Maximum = _dfs3FileIn.nZ;
            }
            // When called while a file loads, only the range is updated and the value is left as
            // the new limits allow.
            if (!_okChanging)
            {
                numericUpDown_DefaultLayerIndex.Value = value;
            }
        }

        /// <summary>
        /// Layer Index from Shape field
        /// </summary>
        private void checkBox_layerIndex_CheckedChanged(object sender, EventArgs e)
        {
            // Filter entries are 1-based: 1 lists dfs2 and 2 lists dfs3 files, so reading layers
            // from the shapefile points the dialog at dfs3 files.
            openFileDialog_Dfs23FileIn.FilterIndex = checkBox_layerIndex.Checked ? 2 : 1;
        }

        /// <summary>
        /// Saves recent acitivites and user engagement before closing the the main form.
        /// </summary>
        private void FormShape_plus_dfs23_to_dfs0_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // On closing, the log and both inputs are closed and the usage record with its run
            // count is saved.
            _logfile.Close(false);
            _dfs2FileIn.Close();
            _dfs3FileIn.Close();
            _UT.Record();
        }

        /// <summary>
        /// Abort on escape
        /// </summary>
        private bool abortOnEscape()
        {
            // Checked inside the long loops; on Escape it restores the controls, logs the abort
            // and closes the grid and dfs0 objects, and the caller returns at once.
            if (_okEscPressed)
            {
                toolStripStatusLabel1.Text = "Process aborted by user...";
                this.Enabled = true;
                tabControl1.Enabled = true;
                _logfile.WriteLine("Process aborted by user...");
                CloseFiles();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Close files
        /// </summary>
        private void CloseFiles()
        {
            _dfs2FileIn.Close();
            _dfs3FileIn.Close();
            _dfs0FileOut.Close();
        }

        /// <summary>
        /// Key down event to handle escape
        /// </summary>
        private void FormShape_plus_dfs23_to_dfs0_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // The form sees Escape before its child controls because KeyPreview is set in the
            // designer; the flag is read only by abortOnEscape.
            if (e.KeyCode == Keys.Escape)
            {
                _okEscPressed = true;
            }
        }
        #endregion
    }
}
