/*
 * Drives the whole main window through MainWindow.Run, which shows the form, answers or closes
 * modal dialogs, and pumps messages. Input comes from temporary cube files written by StlFiles.
 * The tests load them at startup, through the manager, through Reload and through the recent-files
 * menu. They check the tree's node texts, the status strip, the camera, the recent-files list and
 * pixels read back from the viewer. Most checks wait with Ui.PumpUntil, because loading, reloading
 * and camera moves finish on later message-loop turns.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace STLView.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// A model node's first child holds the details: file name, vertices, triangles and
        /// "Bounding Box", with the X, Y and Z ranges under that last node. Flattening them gives,
        /// for a 10 cube at x 30: file, "Vertices: 8", "Triangles: 12", "Bounding Box", "[30.0000 :
        /// 40.0000]", and then the Y and Z ranges. Index 4 is therefore always the X range.
        /// </summary>
        static string[] DetailTexts(TreeNode modelNode)
        {
            TreeNode details = modelNode.Nodes[0];
            return details.Nodes.Cast<TreeNode>().Select(n => n.Text)
                .Concat(details.Nodes[3].Nodes.Cast<TreeNode>().Select(n => n.Text)).ToArray();
        }

        [Fact]
        public void TheMainWindowLoadsTheFilesTheProgramWasStartedWith()
        {
            string fileName = StlFiles.Cube(10);
            // StartupParameters is static with a non-public setter, so the setter is fetched by
            // reflection and invoked with a null target.
            System.Reflection.MethodInfo setParameters = typeof(Program).GetProperty("StartupParameters").GetSetMethod(true);
            setParameters.Invoke(null, new object[] { new[] { fileName } });
            try
            {
                MainWindow.Run(window =>
                {
                    Assert.True(Ui.PumpUntil(() => window.Root.Nodes.Count == 1));
                    Assert.Equal(fileName, window.ModelOf(0).FileName);
                });
            }
            finally
            {
                // Resetting to null keeps the file from being loaded again by later tests that
                // create a FormMain.
                setParameters.Invoke(null, new object[] { null });
            }
        }

        [Fact]
        public void OpeningFilesFillsTheTreeAndFitsTheCamera()
        {
            // The broken file has text that is neither binary nor ASCII STL; the ASCII cube is 10
            // wide starting at x = 30.
            string binary = StlFiles.Cube(20), ascii = StlFiles.Cube(10, 30, false), broken = StlFiles.TempFile();
            File.WriteAllText(broken, "no stl here");
            MainWindow.Run(window =>
            {
                window.Load(binary, broken, ascii);

                // The broken file yields one message box and no node, so only two models remain.
                Assert.Equal(2, window.Root.Nodes.Count);
                Assert.Equal(1, window.MessageBoxes);
                Assert.Equal(new[] { binary, "Vertices: 8", "Triangles: 12", "Bounding Box", "[30.0000 : 40.0000]", "[0.0000 : 10.0000]", "[0.0000 : 10.0000]" },
                             DetailTexts(window.Root.Nodes[1]).Select(t => t == ascii ? binary : t).ToArray());
                Assert.Equal("[0.0000 : 20.0000]", DetailTexts(window.Root.Nodes[0])[4]);
                // Each model gets its own colour, and its node's ForeColor follows the mesh
                // colour.
                Assert.NotEqual(window.Root.Nodes[0].ForeColor, window.Root.Nodes[1].ForeColor);
                Assert.Equal(window.ModelOf(1).Mesh.MeshColor, window.Root.Nodes[1].ForeColor);
                // The status strip sums both models: 8 + 8 vertices and 12 + 12 triangles.
                Assert.Equal("Vertices: 16  Triangles: 24", window.Stats);

                // Together the models span x 0 to 40 and z 0 to 20, so a camera fitted to both
                // centres on X = 20 and Z = 10.
                Assert.True(Ui.PumpUntil(() => Math.Abs(window.Viewer.CurrentView.CameraCenter.X - 20) < 1e-2
                                               && Math.Abs(window.Viewer.CurrentView.CameraCenter.Z - 10) < 1e-2), "camera fits both");
                // The recent-files list puts the most recent file first: the ASCII file opened
                // last is at index 0 and the binary file is at index 1, with no entry for the
                // broken file between them.
                Assert.Equal(binary, RegAccess.GetMRU()[1]);
                Assert.Equal(ascii, RegAccess.GetMRU()[0]);
            });
        }

        [Fact]
        public void ReloadRecentFilesAndClear()
        {
            string fileName = StlFiles.Cube(10);
            MainWindow.Run(window =>
            {
                window.Load(fileName);
                // The colour is changed before reloading so the test can show that Reload keeps
                // it.
                window.ModelOf(0).Mesh.MeshColor = System.Drawing.Color.Orange;
                File.Copy(StlFiles.Cube(30), fileName, true);

                window.Menu("Reload");
                Assert.True(Ui.PumpUntil(() => DetailTexts(window.Root.Nodes[0])[4] == "[0.0000 : 30.0000]"));
                Assert.Equal(30, window.ModelOf(0).Mesh.MeshMax.Z);
                Assert.Equal(System.Drawing.Color.Orange, window.ModelOf(0).Mesh.MeshColor);

                // A file gone since it was opened: the reload says so, the model stays, and once
                // the file is back it reloads in its colour.
                File.Delete(fileName);
                // The file was deleted just before, so this reload shows exactly one message box
                // and leaves the old mesh in place, still 30 high.
                window.Menu("Reload");
                Assert.True(Ui.PumpUntil(() => window.MessageBoxes == 1));
                Mesh kept = window.ModelOf(0).Mesh;
                Assert.Equal(30, kept.MeshMax.Z);
                File.Copy(StlFiles.Cube(30), fileName);
                window.Menu("Reload");
                // Reference inequality shows that a new mesh was read once the file is back.
                Assert.True(Ui.PumpUntil(() => window.ModelOf(0).Mesh != kept));
                Assert.Equal(System.Drawing.Color.Orange, window.ModelOf(0).Mesh.MeshColor);

                window.Menu("Clear");
                Assert.Empty(window.Root.Nodes);
                Assert.Equal("Vertices: 0  Triangles: 0", window.Stats);

                // Unlike Menu, this lookup compares the raw text, so the '&' stays in the searched
                // name.
                ToolStripMenuItem recent = (ToolStripMenuItem)MainWindow.MenuItems(MainWindow.Find<MenuStrip>(window.Form).Single().Items)
                    .First(i => i.Text == "Recent &Files");
                recent.ShowDropDown();
                recent.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == fileName).PerformClick();
                recent.HideDropDown();
                Assert.True(Ui.PumpUntil(() => window.Root.Nodes.Count == 1));
            });
        }

        [Fact]
        public void ViewsDisplayModesAndFlatShading()
        {
            string fileName = StlFiles.Cube(10);
            MainWindow.Run(window =>
            {
                window.Load(fileName);

                window.Menu("Top");
                // A top view puts the eye above the centre in Z and directly over it in X.
                Assert.True(Ui.PumpUntil(() => window.Viewer.CurrentView.CameraEye.Z > window.Viewer.CurrentView.CameraCenter.Z + 1e-3
                                               && Math.Abs(window.Viewer.CurrentView.CameraEye.X - window.Viewer.CurrentView.CameraCenter.X) < 1e-3), "top view");
                // Waiting lets the camera finish its move before Top is read as the zoom's
                // starting value.
                Ui.Pump(300);
                float top = window.Viewer.CurrentView.Top;
                window.Menu("Zoom In");
                // Zoom In scales Top by 0.8, so a Top of 10 becomes 8.
                Assert.True(Ui.PumpUntil(() => Math.Abs(window.Viewer.CurrentView.Top - top * 0.8f) < 1e-3), "zoomed in");

                // The cube fills the middle of the view when solid, and not as a wireframe.
                // Off the diagonal that splits the top face into two triangles.
                int x = window.Viewer.ClientSize.Width / 2 + window.Viewer.ClientSize.Height / 5, y = window.Viewer.ClientSize.Height / 2;
                window.Viewer.Refresh();
                System.Drawing.Color solid = window.Pixel(x, y);
                // Solid, the point is inside the cube's blue-dominant face; as a wireframe it
                // shows background, where blue and red are close.
                Assert.True(solid.B > solid.R + 50, "solid: " + solid);
                window.Menu("Wireframe");
                window.Viewer.Refresh();
                System.Drawing.Color wire = window.Pixel(x, y);
                Assert.True(Math.Abs(wire.B - wire.R) < 20, "wireframe: " + wire);
                window.Menu("Solid");

                window.Menu("Flat Shading");
                // Flat shading stops triangles from sharing vertices: 12 triangles × 3 gives 36.
                // Turning it off goes back to the cube's 8 shared corners.
                Assert.Equal("Vertices: 36  Triangles: 12", window.Stats);
                Assert.Equal("Vertices: 36", DetailTexts(window.Root.Nodes[0])[1]);
                window.Menu("Flat Shading");
                Assert.Equal("Vertices: 8  Triangles: 12", window.Stats);
            });
        }
    }
}
