using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MeldeRix.Graphics.OpenGL;

namespace STLView.Tests
{
    /// <summary>
    /// The program's main window under Xvfb, with its parts found the way a user sees them.
    /// </summary>
    class MainWindow
    {
        public FormMain Form;
        public ModelManager Manager;
        public OpenGLViewer Viewer;
        public TreeView Tree;
        public List<string> Dialogs = new List<string>();
        public Queue<Action<Form>> DialogHandlers = new Queue<Action<Form>>();

        public static void Run(Action<MainWindow> test)
        {
            Ui.Run(() =>
            {
                using (FormMain form = new FormMain())
                {
                    MainWindow window = new MainWindow { Form = form };
                    form.Show();
                    window.Manager = Find<ModelManager>(form).Single();
                    window.Viewer = Find<OpenGLViewer>(form).Single();
                    window.Tree = Find<TreeView>(window.Manager).Single();

                    // Each modal dialog goes to the next handler, or is closed, from inside its own loop.
                    HashSet<Form> seen = new HashSet<Form>();
                    Timer timer = new Timer { Interval = 100 };
                    timer.Tick += (sender, e) =>
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                        {
                            if (open == form || !open.Visible || !seen.Add(open))
                                continue;
                            window.Dialogs.Add(open.GetType().Name);
                            // Run from the dialog's own loop, not from this tick, so that a dialog
                            // the handler opens in turn gets its tick too.
                            Action<Form> handler = window.DialogHandlers.Count > 0 ? window.DialogHandlers.Dequeue() : f => f.Close();
                            open.BeginInvoke(handler, open);
                        }
                    };
                    timer.Start();
                    try
                    {
                        Ui.Pump(200);
                        test(window);
                    }
                    finally
                    {
                        timer.Dispose();
                        form.Close();
                    }
                }
            });
        }

        public static void Click(Form dialog, string text)
        {
            Find<Button>(dialog).First(b => b.Text == text).PerformClick();
        }

        /// <summary>
        /// Fills in and confirms the save dialog.
        /// </summary>
        public static void SaveAs(Form dialog, string fileName, int typeIndex)
        {
            ComboBox[] boxes = Find<ComboBox>(dialog).ToArray();
            boxes[0].SelectedIndex = typeIndex;
            boxes[1].Text = fileName;
            Click(dialog, "Save");
        }

        public System.Drawing.Color Pixel(int x, int y)
        {
            return ViewerTests.FramePixel(Viewer, x, y);
        }

        /// <summary>
        /// Draws the view again and counts the pixels of one colour in it.
        /// </summary>
        public int CountPixels(System.Drawing.Color color)
        {
            Viewer.Refresh();
            Viewer.MakeCurrent();
            int width = Viewer.ClientSize.Width, height = Viewer.ClientSize.Height;
            byte[] pixels = new byte[width * height * 4];
            OpenTK.Graphics.OpenGL.GL.ReadPixels(0, 0, width, height,
                OpenTK.Graphics.OpenGL.PixelFormat.Rgba, OpenTK.Graphics.OpenGL.PixelType.UnsignedByte, pixels);
            int count = 0;
            for (int i = 0; i < pixels.Length; i += 4)
                if (pixels[i] == color.R && pixels[i + 1] == color.G && pixels[i + 2] == color.B)
                    count++;
            return count;
        }

        public static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found)
                    yield return found;
                foreach (T inner in Find<T>(child))
                    yield return inner;
            }
        }

        public TreeNode Root
        {
            get { return Tree.Nodes[0]; }
        }

        public Model ModelOf(int index)
        {
            return (Model)Root.Nodes[index].Tag;
        }

        public string Stats
        {
            get { return Find<StatusStrip>(Form).Single().Items.Cast<ToolStripItem>().Last().Text; }
        }

        public int MessageBoxes
        {
            get { return Dialogs.Count(d => d == "MessageBoxForm"); }
        }

        public void Load(params string[] fileNames)
        {
            int before = Root.Nodes.Count;
            Manager.LoadModels(fileNames);
            Ui.PumpUntil(() => Root.Nodes.Count > before && Stats != "Vertices: 0  Triangles: 0");
            Ui.Pump(800);   // the camera's move to the new models
        }

        /// <summary>
        /// Clicks a menu command of the main window, found by its text without the '&amp;'.
        /// </summary>
        public void Menu(string text)
        {
            MenuItems(Find<MenuStrip>(Form).Single().Items).First(i => i.Text.Replace("&", "") == text).PerformClick();
        }

        /// <summary>
        /// Selects the node and clicks a command of its context menu.
        /// </summary>
        public void Command(TreeNode node, string text)
        {
            Tree.SelectedNode = node;
            ContextMenuStrip menu = node.ContextMenuStrip;
            menu.Show(Tree, 0, 0);
            ToolStripItem item = MenuItems(menu.Items).First(i => i.Text == text);
            menu.Close();
            item.PerformClick();
        }

        public static IEnumerable<ToolStripItem> MenuItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                if (item is ToolStripDropDownItem dropDown)
                    foreach (ToolStripItem inner in MenuItems(dropDown.DropDownItems))
                        yield return inner;
            }
        }
    }
}
