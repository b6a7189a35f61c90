/*
 * Hosts the viewer that the constructor adds to the split container's second panel, and keeps the
 * renderer, the model tree and the status bar in step by answering the tree's events. Each load,
 * removal, property change or transformation change reaches the renderer first; then a redraw, a
 * tree refresh and a stats update follow, in that order. The static progress members carry
 * progress from file readers to the status bar: ReportProgress shows the bar and the Cancel
 * button, Cancel sets a flag the readers poll, and ProgressFinished hides both and clears the
 * flag.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using MeldeRix.Graphics.OpenGL;

namespace STLView
{
    /// <summary>
    /// The main window: the model tree beside the viewer, with the commands that act on both. Its
    /// static members may be called from any thread; before the window exists they only write to
    /// the error output.
    /// </summary>
    internal partial class FormMain : Form
    {
        /// <summary>
        /// Set as the constructor's last step, so RunOnWindow finds no window until every control
        /// and handler is in place; a second FormMain would replace it.
        /// </summary>
        private static FormMain instance;
        /// <summary>
        /// volatile because the Cancel button writes it on the window's thread while reading code
        /// may poll it from another thread through CancelFlagSet.
        /// </summary>
        private static volatile bool cancelFlagSet;
        /// <summary>
        /// The last percentage sent to the window; -1 means none yet, so the first
        /// ReportProgress(int) after ReportProgress(string) always gets through, even a 0.
        /// </summary>
        private static int lastPercent = -1;

        private readonly OpenGLViewer viewer;
        private readonly MeshRenderer meshRenderer;

        public FormMain()
        {
            InitializeComponent();

            viewer = new OpenGLViewer();
            viewer.Dock = DockStyle.Fill;
            splitContainer.Panel2.Controls.Add(viewer);
            meshRenderer = new MeshRenderer(viewer);
            // Normals are drawn for each model whose own flag the tree sets.
            Mesh.ShowNormals = true;

            modelManager.ModelsLoaded += modelManager_ModelsLoaded;
            modelManager.ModelRemoved += modelManager_ModelRemoved;
            modelManager.ModelPropertiesChanged += modelManager_ModelPropertiesChanged;
            modelManager.TransformationChanged += modelManager_TransformationChanged;

            instance = this;
        }

        /// <summary>
        /// Set by Cancel while a file is read; the readers stop on it, and ProgressFinished clears
        /// it.
        /// </summary>
        public static bool CancelFlagSet
        {
            get { return cancelFlagSet; }
        }

        public static void ShowException(Exception exc)
        {
            ShowMessage(exc.Message, MessageBoxIcon.Error);
        }

        public static void ShowMessage(string message)
        {
            ShowMessage(message, MessageBoxIcon.Information);
        }

        public static void ReportProgress(string text)
        {
            // Reset so that a new run starting at the same percentage as the previous one still
            // updates the bar.
            Interlocked.Exchange(ref lastPercent, -1);
            RunOnWindow(form =>
            {
                form.lblStatus.Text = text;
                form.progressBar.Value = 0;
                form.progressBar.Visible = form.btnCancel.Visible = true;
            });
        }

        /// <summary>
        /// Only a changed percentage goes to the window, so a reader may report on every line.
        /// </summary>
        public static void ReportProgress(int percent)
        {
            // Clamped because progressBar.Value, left at its default range of 0 to 100, throws
            // outside it: 130 becomes 100 and -5 becomes 0.
            percent = Math.Max(0, Math.Min(100, percent));
            // Exchange stores the new value and returns the old one in one step, so when two
            // threads both report 40 after 30, only one of them posts an update.
            if (Interlocked.Exchange(ref lastPercent, percent) == percent)
                return;

            RunOnWindow(form => form.progressBar.Value = percent);
        }

        public static void ProgressFinished()
        {
            // Cleared directly rather than inside the posted action, so the reset happens even
            // when there is no window to run that action.
            cancelFlagSet = false;
            RunOnWindow(form =>
            {
                form.lblStatus.Text = "Ready";
                form.progressBar.Visible = form.btnCancel.Visible = false;
            });
        }

        private static void ShowMessage(string message, MessageBoxIcon icon)
        {
            // Because RunOnWindow uses BeginInvoke from other threads, a caller off the window's
            // thread returns before the user closes the box.
            if (!RunOnWindow(form => MessageBox.Show(form, message, form.Text, MessageBoxButtons.OK, icon)))
                Console.Error.WriteLine(message);
        }

        /// <summary>
        /// Runs the action on the window's thread, at once when called there; false when there is
        /// no window to run it on.
        /// </summary>
        private static bool RunOnWindow(Action<FormMain> action)
        {
            // Read once into a local so that the checks and the call all use the same reference
            // even if instance changes meanwhile.
            FormMain form = instance;
            // BeginInvoke needs a window handle, so before the handle exists or after disposal the
            // call reports false instead of throwing.
            if (form == null || !form.IsHandleCreated || form.IsDisposed)
                return false;

            if (form.InvokeRequired)
                form.BeginInvoke(action, form);
            else
                action(form);
            return true;
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            viewer.ParentLoaded = true;

            // Command-line files are loaded here rather than in the constructor, because by Load
            // the handle exists and their progress and errors can reach the window.
            if (Program.StartupParameters != null && Program.StartupParameters.Length > 0)
                modelManager.LoadModels(Program.StartupParameters);
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            viewer.Cleanup();
        }

        private void modelManager_ModelsLoaded(ModelManager sender, params Model[] models)
        {
            meshRenderer.LoadModels(models);
            // The tree gets the new nodes right after this event.
            BeginInvoke(new Action(RedrawAndRefresh));
        }

        private void modelManager_ModelRemoved(ModelManager sender, params Model[] models)
        {
            // Unlike loading, removal only updates the counts; no redraw or tree refresh is asked
            // for here.
            meshRenderer.RemoveModels(models);
            UpdateStats();
        }

        private void modelManager_ModelPropertiesChanged(object sender, EventArgs e)
        {
            RedrawAndRefresh();
        }

        private void modelManager_TransformationChanged(object sender, EventArgs e)
        {
            meshRenderer.UpdateBoundingBox();
            RedrawAndRefresh();
        }

        /// <summary>
        /// A mesh counts its vertices once it has been drawn, so the counts are read after a draw.
        /// </summary>
        private void RedrawAndRefresh()
        {
            // Refresh paints at once, where Invalidate would only queue a paint, so the counts
            // read by UpdateStats come from this draw.
            viewer.Refresh();
            modelManager.RefreshData();
            UpdateStats();
        }

        private void UpdateStats()
        {
            ModelStats stats = meshRenderer.ModelStats;
            lblStats.Text = string.Format("Vertices: {0}  Triangles: {1}", stats.VertexCount, stats.TriangleCount);
        }

        private void Open_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "STL Files (*.stl)|*.stl|All Files (*.*)|*.*";
                ofd.Multiselect = true;

                if (ofd.ShowDialog(this) == DialogResult.OK)
                    modelManager.LoadModels(ofd.FileNames);
            }
        }

        private void tsmiRecentFiles_DropDownOpening(object sender, EventArgs e)
        {
            // Rebuilt from the registry each time the menu opens, so the list matches what is
            // stored at that moment.
            tsmiRecentFiles.DropDownItems.Clear();
            foreach (string fileName in RegAccess.GetMRU())
            {
                ToolStripItem item = tsmiRecentFiles.DropDownItems.Add(fileName);
                // fileName is the foreach variable, which C# 5 and later give a fresh copy on each
                // pass, so each item loads its own file.
                item.Click += (s, args) => modelManager.LoadModels(fileName);
            }
            if (tsmiRecentFiles.DropDownItems.Count == 0)
                tsmiRecentFiles.DropDownItems.Add("(empty)").Enabled = false;
        }

        private void Reload_Click(object sender, EventArgs e)
        {
            modelManager.ReloadModels();
        }

        private void Clear_Click(object sender, EventArgs e)
        {
            modelManager.ClearModels();
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            cancelFlagSet = true;
        }

        private void View_Click(object sender, EventArgs e)
        {
            // The CameraModes value comes from the Tag that ViewItem and ToolButton set; an item
            // with no Tag would make this unboxing throw.
            viewer.SetCameraMode((OpenGLViewer.CameraModes)((ToolStripItem)sender).Tag, true);
        }

        private void Iso_Click(object sender, EventArgs e)
        {
            meshRenderer.ResetCamera();
        }

        private void DisplayMode_Click(object sender, EventArgs e)
        {
            meshRenderer.DisplayMode = (MeshRenderer.PolygonDisplayMode)((ToolStripItem)sender).Tag;
            // Leaves Flat Shading alone, since it is a separate toggle, and checks only the
            // clicked one of the four modes.
            foreach (ToolStripMenuItem item in new[] { tsmiSolid, tsmiWireframe, tsmiPoint, tsmiSolidWireframe })
                item.Checked = item == sender;
            viewer.Invalidate();
        }

        private void FlatShading_Click(object sender, EventArgs e)
        {
            // With CheckOnClick, Checked has already flipped before Click is raised, so this reads
            // the new state; the static flag covers every mesh at once.
            Mesh.FlatShadingEnabled = tsmiFlatShading.Checked;
            RedrawAndRefresh();
        }
    }
}
