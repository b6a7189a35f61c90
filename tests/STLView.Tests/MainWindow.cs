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
        public Action<Form> OnDialog;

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

                    // Modal dialogs are handed to OnDialog, or closed, from inside their own loop.
                    Timer timer = new Timer { Interval = 100 };
                    timer.Tick += (sender, e) =>
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                        {
                            if (open == form || !open.Visible || window.Dialogs.Contains(open.GetHashCode().ToString()))
                                continue;
                            window.Dialogs.Add(open.GetHashCode().ToString());
                            window.Dialogs.Add(open.GetType().Name);
                            if (window.OnDialog != null)
                                window.OnDialog(open);
                            else
                                open.Close();
                        }
                    };
                    timer.Start();
                    Ui.Pump(200);
                    test(window);
                    timer.Stop();
                    form.Close();
                }
            });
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
