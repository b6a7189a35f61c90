/*
 * Tests the tree's context-menu commands on single models and on the root. Dialog handlers are
 * queued before a command runs, because Command blocks while the modal dialog is open;
 * MainWindow's timer feeds them to dialogs in the order they appear and closes any dialog left
 * unanswered. Results are checked through mesh properties, node colours, the status text and
 * pixels read from the viewer.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace STLView.Tests
{
    /// <summary>
    /// The model tree's context menu, on a model's node and on the root, with its dialogs driven.
    /// </summary>
    public class TreeCommandTests
    {
        static void PickBaseColour(Form dialog)
        {
            // The fourth control of type SmallColorControl is clicked. Its protected OnMouseDown,
            // OnMouseUp and OnClick are called by reflection, with a left-button click at (5, 5),
            // because Control offers no public way to raise them. The test only needs the picked
            // colour to differ from the second model's.
            Control swatch = MainWindow.Find<Control>(dialog).Where(c => c.GetType().Name == "SmallColorControl").ElementAt(3);
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            foreach (string handler in new[] { "OnMouseDown", "OnMouseUp", "OnClick" })
                typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(swatch, new object[] { click });
            MainWindow.Click(dialog, "OK");
        }

        [Fact]
        public void ColourOfOneModelAndOfAll()
        {
            MainWindow.Run(window =>
            {
                window.Load(StlFiles.Cube(10), StlFiles.Cube(10, 20));
                System.Drawing.Color second = window.ModelOf(1).Mesh.MeshColor;

                window.DialogHandlers.Enqueue(PickBaseColour);
                window.Command(window.Root.Nodes[0], "Model Color...");
                System.Drawing.Color chosen = window.ModelOf(0).Mesh.MeshColor;
                // The chosen colour differs from the second model's, showing that a colour was
                // picked, and the second model is not affected.
                Assert.NotEqual(second, chosen);
                Assert.Equal(chosen, window.Root.Nodes[0].ForeColor);
                Assert.Equal(second, window.ModelOf(1).Mesh.MeshColor);

                window.DialogHandlers.Enqueue(PickBaseColour);
                // On the root, the picked colour goes to every model.
                window.Command(window.Root, "Model Color...");
                Assert.Equal(chosen, window.ModelOf(1).Mesh.MeshColor);
                Assert.Equal(chosen, window.Root.Nodes[1].ForeColor);
            });
        }

        [Fact]
        public void TransparencyFollowsTheTrackBarAndShowsWhenTheMenuOpens()
        {
            MainWindow.Run(window =>
            {
                window.Load(StlFiles.Cube(10));
                window.Menu("Top");
                Assert.True(Ui.PumpUntil(() => Math.Abs(window.Viewer.CurrentView.CameraEye.X - window.Viewer.CurrentView.CameraCenter.X) < 1e-3));
                Ui.Pump(300);
                // This pixel, 20 to the right of the centre, lies on the cube in the top view.
                int x = window.Viewer.ClientSize.Width / 2 + 20, y = window.Viewer.ClientSize.Height / 2;
                window.Viewer.Refresh();
                System.Drawing.Color opaque = window.Pixel(x, y);

                TreeNode node = window.Root.Nodes[0];
                window.Tree.SelectedNode = node;
                // The node is selected first so that moving the track bar in its context menu
                // changes that model.
                TrackBar trackBar = MainWindow.MenuItems(node.ContextMenuStrip.Items).OfType<ToolStripTraceBarItem>().Single().TrackBar;
                trackBar.Value = 30;
                // The track bar runs in hundredths: a value of 30 gives an alpha of 0.3.
                Assert.Equal(0.3f, window.ModelOf(0).Mesh.AlphaChannel, 3);
                window.Viewer.Refresh();
                System.Drawing.Color seeThrough = window.Pixel(x, y);
                // See-through, the cube's blue lead over red shrinks by more than 40 compared with
                // the opaque pixel.
                Assert.True(seeThrough.B - seeThrough.R < opaque.B - opaque.R - 40, opaque + " then " + seeThrough);

                window.ModelOf(0).Mesh.AlphaChannel = 0.456f;
                node.ContextMenuStrip.Show(window.Tree, 0, 0);
                // Opening the menu sets the track bar from the alpha: 0.456 gives 46, rounded
                // rather than cut to 45.
                Assert.Equal(46, trackBar.Value);
                node.ContextMenuStrip.Close();
            });
        }

        /// <summary>
        /// Any non-null button text clicks CancelButton; null clicks AcceptButton.
        /// </summary>
        static Action<Form> Transform(Action<Form> fill, string button = null)
        {
            return dialog =>
            {
                fill(dialog);
                ((Button)(button == null ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
            };
        }

        /// <summary>
        /// Controls are found by name at any depth. For a check box, "on" checks it and any other
        /// text unchecks it. A radio button is always checked, whatever the text; other controls
        /// take the text.
        /// </summary>
        static void Set(Form dialog, string name, string text)
        {
            Control control = dialog.Controls.Find(name, true).Single();
            if (control is CheckBox box)
                box.Checked = text == "on";
            else if (control is RadioButton radio)
                radio.Checked = true;
            else
                control.Text = text;
        }

        [Fact]
        public void TransformAppliesOnReloadCancelsResetsAndAppliesToAll()
        {
            MainWindow.Run(window =>
            {
                window.Load(StlFiles.Cube(10), StlFiles.Cube(10, 20));
                Model first = window.ModelOf(0), second = window.ModelOf(1);
                System.Drawing.Color colour = first.Mesh.MeshColor;

                // Translate by 5, mirror across x = 0, scale by 2: x runs from -30 to -10.
                window.DialogHandlers.Enqueue(Transform(d =>
                {
                    Set(d, "cbTranslation", "on"); Set(d, "tbTransX", "5");
                    Set(d, "cbMirroring", "on"); Set(d, "rbMirrorX", null); Set(d, "tbMirrorOffset", "0");
                    Set(d, "cbScaling", "on"); Set(d, "tbScaleFactor", "2");
                }));
                window.Command(window.Root.Nodes[0], "Transform...");
                // 0..10 is translated to 5..15, mirrored to -15..-5 and doubled to -30..-10. The
                // transformed mesh comes from re-reading, so the test waits for it.
                Assert.True(Ui.PumpUntil(() => first.Mesh.MeshMin.X == -30));
                Assert.Equal(-10, first.Mesh.MeshMax.X);
                // Scaling applies to every axis, so z 0..10 becomes 0..20; the colour survives the
                // re-read.
                Assert.Equal(20, first.Mesh.MeshMax.Z);
                Assert.Equal(colour, first.Mesh.MeshColor);
                Assert.True(Ui.PumpUntil(() => window.Root.Nodes[0].Nodes[0].Nodes[3].Nodes[0].Text == "[-30.0000 : -10.0000]"));
                Assert.Equal(20, second.Mesh.MeshMin.X);

                // A factor of zero is refused and the dialog stays open; Cancel then keeps all.
                bool stillOpen = false;
                window.DialogHandlers.Enqueue(d =>
                {
                    Set(d, "tbScaleFactor", "0");
                    ((Button)d.AcceptButton).PerformClick();
                    // Visibility is captured after the refused accept and before Cancel closes the
                    // dialog.
                    stillOpen = d.Visible;
                    ((Button)d.CancelButton).PerformClick();
                });
                int boxes = window.MessageBoxes;
                window.Command(window.Root.Nodes[0], "Transform...");
                Assert.True(stillOpen);
                Assert.Equal(boxes + 1, window.MessageBoxes);
                // Cancel leaves the last applied factor of 2 and the mesh as it was.
                Assert.Equal(2, first.Transformation.ScaleFactor);
                Assert.Equal(-30, first.Mesh.MeshMin.X);

                // With every box unchecked the button resets the transformation.
                window.DialogHandlers.Enqueue(Transform(d =>
                {
                    Set(d, "cbTranslation", "off"); Set(d, "cbMirroring", "off"); Set(d, "cbScaling", "off");
                }));
                window.Command(window.Root.Nodes[0], "Transform...");
                Assert.True(Ui.PumpUntil(() => first.Mesh.MeshMin.X == 0));

                // On the root one transformation goes to every model.
                window.DialogHandlers.Enqueue(Transform(d => { Set(d, "cbTranslation", "on"); Set(d, "tbTransZ", "100"); }));
                window.Command(window.Root, "Transform...");
                // Only translation is enabled, so both models rise to z 100 while the second keeps
                // its x of 20.
                Assert.True(Ui.PumpUntil(() => first.Mesh.MeshMin.Z == 100 && second.Mesh.MeshMin.Z == 100));
                Assert.Equal(20, second.Mesh.MeshMin.X);
            });
        }

        [Fact]
        public void NormalsMetallicVisibilityAndRemove()
        {
            MainWindow.Run(window =>
            {
                window.Load(StlFiles.Cube(10), StlFiles.Cube(10, 20));
                System.Drawing.Color green = System.Drawing.Color.Green;
                // Green pixels are counted before normals are shown, as a baseline.
                int greenBefore = window.CountPixels(green);
                window.Command(window.Root.Nodes[0], "Show Normals");
                Assert.True(window.ModelOf(0).ShowNormals);
                Assert.True(window.CountPixels(green) > greenBefore + 5, "normals drawn in green");

                // The red cube turns to the grey of the placeholder reflection texture.
                System.Drawing.Color plain = window.ModelOf(0).Mesh.MeshColor;
                window.Viewer.Refresh();
                // The top-face centre of the first cube is projected to window coordinates after a
                // refresh, so the projection uses the current view.
                MeldeRix.Vector2f middle = MeldeRix.Graphics.OpenGL.OpenGLUtilities.Point3dToPoint2d(new MeldeRix.Vectorf(5, 5, 10));
                System.Drawing.Color before = window.Pixel((int)middle.X, (int)middle.Y);
                window.Command(window.Root.Nodes[0], "Metallic");
                Assert.True(window.ModelOf(0).Metallic);
                window.Viewer.Refresh();
                System.Drawing.Color metallic = window.Pixel((int)middle.X, (int)middle.Y);
                // Before, the cube is clearly red; metallic, red and green come within 20 of each
                // other, a grey.
                Assert.True(before.R > before.G + 60 && Math.Abs(metallic.R - metallic.G) < 20, before + " then " + metallic);
                // Metallic changes only the look, not MeshColor.
                Assert.Equal(plain, window.ModelOf(0).Mesh.MeshColor);
                window.Command(window.Root, "Metallic");
                Assert.True(window.ModelOf(1).Metallic);

                // Unchecking a model's node hides that model.
                window.Root.Nodes[0].Checked = false;
                Assert.False(window.ModelOf(0).IsVisible);
                window.Command(window.Root, "Hide All");
                Assert.False(window.ModelOf(1).IsVisible);
                window.Command(window.Root, "Show All");
                Assert.True(window.ModelOf(0).IsVisible && window.ModelOf(1).IsVisible);

                window.Command(window.Root.Nodes[1], "Remove");
                Assert.Single(window.Root.Nodes);
                // Removing the second model leaves one cube's counts in the status strip.
                Assert.Equal("Vertices: 8  Triangles: 12", window.Stats);
            });
        }

        [Fact]
        public void ExportWritesTransformedModelsAndRefusesAnInputFile()
        {
            string first = StlFiles.Cube(10), second = StlFiles.Cube(10, 20, false);
            string binary = StlFiles.TempFile(), ascii = StlFiles.TempFile();
            MainWindow.Run(window =>
            {
                window.Load(first, second);
                // The transformation is set directly rather than through the dialog; export still
                // applies it, so the first cube lands at z 50..60.
                window.ModelOf(0).Transformation.TranslationEnabled = true;
                window.ModelOf(0).Transformation.TransZ = 50;

                // Type index 0 saves binary and 1 saves ASCII, as the checks after Run confirm.
                window.DialogHandlers.Enqueue(d => MainWindow.SaveAs(d, binary, 0));
                window.Command(window.Root, "Export as STL...");
                // Each export ends with a message box, which the default handler closes.
                Assert.True(Ui.PumpUntil(() => window.Dialogs.Count(n => n == "MessageBoxForm") == 1));
                window.DialogHandlers.Enqueue(d => MainWindow.SaveAs(d, ascii, 1));
                window.Command(window.Root.Nodes[0], "Export as STL...");
                Assert.True(Ui.PumpUntil(() => window.Dialogs.Count(n => n == "MessageBoxForm") == 2));

                // Saving onto a loaded file: the dialog asks to overwrite, then the export refuses.
                window.DialogHandlers.Enqueue(d => MainWindow.SaveAs(d, second, 0));
                window.DialogHandlers.Enqueue(d => MainWindow.Click(d, "OK"));
                window.Command(window.Root, "Export as STL...");
                Assert.True(Ui.PumpUntil(() => window.Dialogs.Count(n => n == "MessageBoxForm") == 4));
            });

            STLReader reader = new STLReader();
            reader.ReadFile(binary);
            Assert.Equal(24, reader.Mesh.ModelStats.TriangleCount);
            // The binary export holds both cubes: 24 triangles, z up to 60 from the moved first
            // cube, x up to 30 from the second.
            Assert.Equal(60, reader.Mesh.MeshMax.Z);
            Assert.Equal(30, reader.Mesh.MeshMax.X);

            Assert.StartsWith("solid", File.ReadAllText(ascii));
            reader.ReadFile(ascii);
            // Exported from a model node, the ASCII file holds only the first, moved cube.
            Assert.Equal(12, reader.Mesh.ModelStats.TriangleCount);
            Assert.Equal(50, reader.Mesh.MeshMin.Z);
            // The refused export left the second input file unchanged.
            Assert.StartsWith("solid cube", File.ReadAllText(second));
        }
    }
}
