/*
 * These tests drive the FormShape_plus_dfs23_to_dfs0 window end to end. Each test writes a point
 * shape file and a dfs2 or dfs3 grid with the TestFiles helpers. It runs the extraction through
 * Program.Main, the form constructor or RunWindow on a form thread, then checks the csv, dfs0 and
 * log files left in Dir. Most setups change one control, found by name through Field, before the
 * run. The expected values follow the grid's digits of layer, item, step, row and column: 11 is
 * row 1, column 1 at step 0, and 111 is the same cell one step later.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace EvnoMex.Tests
{
    /// <summary>
    /// The jobs of the form. The point (150, 120) without projection falls at kx = 1.0, ky = 0.7
    /// of the grid (half a cell is taken off), so the nearest cell is row 1, column 1.
    /// </summary>
    public class FormTests : TestFiles
    {
        [Fact]
        public void CommandLineRunInTheDataFolderWritesCsvAndDfs0WithNearestNeighbourAndCloses()
        {
            Shape(150, 120, "S1", 0);
            Grid(0);
            string current = Environment.CurrentDirectory;
            // Main gets relative file names, so the process-wide current directory moves to Dir
            // and is restored in finally even if Main throws.
            Environment.CurrentDirectory = Dir;
            try
            {
                // Program.Main returns only once the form has closed itself.
                MethodInfo main = typeof(FormShape_plus_dfs23_to_dfs0).Assembly.GetType("EvnoMex.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                // Main is non-public and static, so it is reached through reflection with the
                // shape path first and the grid path second.
                OnFormThread(() => main.Invoke(null, new object[] { new[] { "points.shp", "grid.dfs2" } }));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }

            string[] csv = File.ReadAllLines(Path.Combine(Dir, "grid.dfs2_1.csv"));
            Assert.Equal("kT,Date,kI,Item,S1", csv[1]);
            // Row 0 of the csv is the (kx;ky) header, row 1 the column names, then one row per
            // step; field 1, the date, is left out of the compare.
            Assert.Equal(new[] { "0", "0", "Level", "11" }, csv[2].Split(',').Where((f, i) => i != 1));
            Assert.Equal(new[] { "1", "0", "Level", "111" }, csv[3].Split(',').Where((f, i) => i != 1));
            // Nearest neighbour takes cell(1,1): 11 at step 0 and 111 at step 1.
            var dfs0 = ReadDfs0(Path.Combine(Dir, "grid.dfs2_1_1.dfs0"));
            Assert.Equal(new[] { "S1" }, dfs0.names);
            Assert.Equal(new[] { "eumIWaterLevel" }, dfs0.items);
            Assert.Equal(new float[,] { { 11, 111 } }, dfs0.values);
            Assert.Contains("Writing grid.dfs2_1_1.dfs0 ...", File.ReadAllLines(Path.Combine(Dir, "grid.dfs2.log")));
        }

        [Fact]
        public void BilinearWeighsTheCellsAroundThePointAndKeepsTheCsvFieldsUnderADecimalComma()
        {
            string shape = Shape(160, 120, "S1", 0), grid = Grid(0);
            OnFormThread(() =>
            {
                // The culture is set on the thread the form runs on, so a culture with a decimal
                // comma applies during the extraction.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                RunWindow(shape, grid, form => Field<ComboBox>(form, "comboBox_RM").SelectedIndex = 1);
            });

            // kx = 1.1, ky = 0.7: 0.3 * (0.9 * cell(0,1) + 0.1 * cell(0,2)) + 0.7 * (0.9 * cell(1,1) + 0.1 * cell(1,2))
            float[,] values = ReadDfs0(Path.Combine(Dir, "grid.dfs2_1_1.dfs0")).values;
            // kx = 160 / 100 - 0.5 = 1.1. With cells 1, 2, 11 and 12 this gives 0.3 * (0.9 + 0.2)
            // + 0.7 * (9.9 + 1.2) = 0.33 + 7.77 = 8.1, and step 1 adds 100 to every cell, giving
            // 108.1.
            Assert.Equal(8.1, values[0, 0], 4);
            Assert.Equal(108.1, values[0, 1], 4);
            string[] csv = File.ReadAllLines(Path.Combine(Dir, "grid.dfs2_1.csv"));
            // The coordinates keep decimal points and use a semicolon, so the commas still split
            // the csv fields.
            Assert.Equal(",,,(kx;ky)->,(1.10;0.70)", csv[0]);
            Assert.Equal(new[] { "0", "0", "Level", "8.1" }, csv[2].Split(',').Where((f, i) => i != 1));
        }

        [Fact]
        public void OneDfs0FilePerStationIsNamedPrefixFieldSuffix()
        {
            string shape = Shape(150, 120, "S1", 0), grid = Grid(0);
            OnFormThread(() => RunWindow(shape, grid, form =>
            {
                // Prefix P_, then the shape field value S1 (because the checkbox is on), then _1
                // gives P_S1_1.dfs0.
                Field<TextBox>(form, "textBox_dfs0NameStart").Text = "P_";
                Field<CheckBox>(form, "checkBox_dfs0Name").Checked = true;
            }));

            var dfs0 = ReadDfs0(Path.Combine(Dir, "P_S1_1.dfs0"));
            Assert.Equal(new[] { "S1" }, dfs0.names);
            Assert.Equal(new float[,] { { 11, 111 } }, dfs0.values);
        }

        [Fact]
        public void AllItemsGiveOneDfs0PerItemWithItsOwnValuesAndQuantity()
        {
            string shape = Shape(150, 120, "S1", 0), grid = Grid(0);
            // Index 2 of the item combo takes every item: grid.dfs2_all_1 holds Level and
            // grid.dfs2_all_2 holds Rain, each with its own quantity.
            OnFormThread(() => RunWindow(shape, grid, form => Field<ComboBox>(form, "comboBox_Dfs23Item").SelectedIndex = 2));

            var level = ReadDfs0(Path.Combine(Dir, "grid.dfs2_all_1.dfs0"));
            var rain = ReadDfs0(Path.Combine(Dir, "grid.dfs2_all_2.dfs0"));
            Assert.Equal(new[] { "eumIWaterLevel" }, level.items);
            Assert.Equal(new float[,] { { 11, 111 } }, level.values);
            Assert.Equal(new[] { "eumIRainfall" }, rain.items);
            // Rain is item 1, so cell(1,1) reads 1011 at step 0 and 1111 at step 1.
            Assert.Equal(new float[,] { { 1011, 1111 } }, rain.values);
        }

        [Theory]
        [InlineData(true, 0, 21011)] // field value 2, bottom-based: layer 2
        [InlineData(true, 1, 11011)] // field value 2, top-based: layer 3 - 2 = 1
        [InlineData(false, 0, 1011)] // default layer 0
        public void Dfs3TakesTheLayerOfTheShapeFieldOrTheDefault(bool fromField, int convention, float value)
        {
            // The shape's layer field is 2 (the last argument), and it is used only when
            // comboBox_layerIndex is set to 1.
            string shape = Shape(150, 120, "S1", 2), grid = Grid(3);
            string projection = null;
            OnFormThread(() => RunWindow(shape, grid, form =>
            {
                projection = Field<TextBox>(form, "textBox_Dfs23ProjIn").Text;
                Field<ComboBox>(form, "comboBox_Dfs23Item").SelectedIndex = 1;
                Field<ComboBox>(form, "comboBox_Convention").SelectedIndex = convention;
                if (fromField) Field<ComboBox>(form, "comboBox_layerIndex").SelectedIndex = 1;
            }));

            // A grid whose projection string is NON-UTM shows that string as its input projection.
            Assert.Equal("NON-UTM", projection);
            Assert.Contains("Convention: Index = " + convention + " corresponds to " + (convention == 0 ? "bottom" : "top") + " layer", File.ReadAllLines(Path.Combine(Dir, "grid.dfs3.log")));
            var dfs0 = ReadDfs0(Path.Combine(Dir, "grid.dfs3_2_1.dfs0"));
            Assert.Equal(new[] { "eumIRainfall" }, dfs0.items);
            // value + 100 is the same cell one time step later.
            Assert.Equal(new float[,] { { value, value + 100 } }, dfs0.values);
        }

        [Fact]
        public void EscapeAbortsTheExtractionBeforeAnyDfs0File()
        {
            string shape = Shape(150, 120, "S1", 0), grid = Grid(0);
            OnFormThread(() => RunWindow(shape, grid, form =>
            {
                // Queued on the form's handle; runs at the first DoEvents of the Create handler, after it has reset the flag.
                _ = form.Handle;
                // The KeyDown handler is private, so reflection calls it as the form itself would
                // on Escape.
                MethodInfo keyDown = form.GetType().GetMethod("FormShape_plus_dfs23_to_dfs0_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                form.BeginInvoke(new Action(() => keyDown.Invoke(form, new object[] { form, new KeyEventArgs(Keys.Escape) })));
            }));

            // The abort leaves its message as the last log line and writes no dfs0 file at all.
            Assert.Equal("Process aborted by user...", File.ReadLines(Path.Combine(Dir, "grid.dfs2.log")).Last());
            Assert.Empty(Directory.GetFiles(Dir, "*.dfs0"));
        }

        [Fact]
        public void PointsAreReprojectedIntoTheGridProjection()
        {
            // The grid origin (9E, 55N) lies on the central meridian of UTM 32N; 0.0018 degrees
            // further north is 0.0018 * 111300 m * 0.9996 = 200 m, so row 2 of 100 m cells, column 0.
            string shape = Shape(9, 55.0018, "S1", 0, Wgs84), grid = Grid(0, Utm32N, "9 55 0");
            // Given both paths, the constructor runs the whole job without RunWindow.
            OnFormThread(() => new FormShape_plus_dfs23_to_dfs0(new[] { shape, grid }));

            // 20 and 120 are row 2, column 0 at steps 0 and 1.
            Assert.Equal(new float[,] { { 20, 120 } }, ReadDfs0(Path.Combine(Dir, "grid.dfs2_1_1.dfs0")).values);
        }

        [Fact]
        public void RotatedGridPutsThePointsInTheRightCells()
        {
            // Orientation 90: the grid's x runs south and its y east, so (120, -150) is at 150 m
            // along x and 120 m along y, the point of the other tests.
            string shape = Shape(120, -150, "S1", 0), grid = Grid(0, origin: "0 0 90");
            OnFormThread(() => new FormShape_plus_dfs23_to_dfs0(new[] { shape, grid }));

            Assert.Equal(new float[,] { { 11, 111 } }, ReadDfs0(Path.Combine(Dir, "grid.dfs2_1_1.dfs0")).values);
        }

        [Fact]
        public void RecentPathCombosListAndSelectTheFoldersOfBothFiles()
        {
            // Separate folders let the assertions tell the shape's folder from the grid's.
            string shapeDir = Directory.CreateDirectory(Path.Combine(Dir, "shp")).FullName, gridDir = Directory.CreateDirectory(Path.Combine(Dir, "grid")).FullName;
            string shape = Shape(150, 120, "S1", 0, folder: shapeDir), grid = Grid(0, folder: gridDir);
            OnFormThread(() =>
            {
                var form = new FormShape_plus_dfs23_to_dfs0(new string[0]);
                Call(form, "button_ShpFileIn_Click", shape);
                Call(form, "button_Dfs23FileIn_Click", grid);
                ComboBox shpPaths = Field<ComboBox>(form, "comboBox_ShpPathIn"), gridPaths = Field<ComboBox>(form, "comboBox_Dfs23PathIn");
                // The shape combo lists both folders after the toolbox path, so the recent-path
                // list is shared; each combo still selects its own file's folder.
                Assert.Equal(new[] { Registration.GetGartenixToolboxPath(), shapeDir, gridDir }, shpPaths.Items.Cast<string>());
                Assert.Equal(shapeDir, shpPaths.SelectedItem);
                Assert.Equal(gridDir, gridPaths.SelectedItem);
            });
        }

        [Fact]
        public void ClosingTheWindowWritesTheUsageLine()
        {
            string shape = Shape(150, 120, "S1", 0), grid = Grid(0);
            OnFormThread(() =>
            {
                var form = RunWindow(shape, grid);
                // Show creates the handle so that Close runs the form's closing path; a form that
                // was never shown is only disposed by Close.
                form.Show();
                form.Close();
            });

            string usage = File.ReadLines(Path.Combine(Registration.GetGartenixToolboxPath(), "UsageTracking.csv")).Last();
            Assert.EndsWith(",Shape_plus_dfs23_to_dfs0,1", usage);
        }
    }
}
