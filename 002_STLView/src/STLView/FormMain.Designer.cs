using System.Windows.Forms;
using MeldeRix.Graphics.OpenGL;
using STLView.Properties;

namespace STLView
{
    partial class FormMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.tsmiFile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiRecentFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiView = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDisplay = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSolid = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiWireframe = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPoint = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSolidWireframe = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiFlatShading = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.progressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.btnCancel = new System.Windows.Forms.ToolStripButton();
            this.lblStats = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.modelManager = new STLView.ModelManager();
            this.menuStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.tsmiFile.Text = "&File";
            this.tsmiFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            MenuItem("&Open...", Resources.machine_open, this.Open_Click, Keys.Control | Keys.O),
            this.tsmiRecentFiles,
            MenuItem("&Reload", null, this.Reload_Click, Keys.F5),
            MenuItem("&Clear", Resources.Red_Delete_16_n_m, this.Clear_Click, Keys.None),
            new System.Windows.Forms.ToolStripSeparator(),
            MenuItem("E&xit", null, this.Exit_Click, Keys.None)});
            this.tsmiRecentFiles.Text = "Recent &Files";
            this.tsmiRecentFiles.DropDownItems.Add("(empty)");
            this.tsmiRecentFiles.DropDownOpening += new System.EventHandler(this.tsmiRecentFiles_DropDownOpening);
            this.tsmiView.Text = "&View";
            this.tsmiView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            ViewItem("&Front", Resources.Front_24_n_p, OpenGLViewer.CameraModes.ViewFrontAndFit),
            ViewItem("&Back", Resources.back_view_hot_16, OpenGLViewer.CameraModes.ViewBackAndFit),
            ViewItem("&Top", Resources.Top_24_n_p, OpenGLViewer.CameraModes.ViewTopAndFit),
            ViewItem("B&ottom", Resources.bottom_view_hot_16, OpenGLViewer.CameraModes.ViewBottomAndFit),
            ViewItem("&Left", Resources.left_view_hot_16, OpenGLViewer.CameraModes.ViewLeftAndFit),
            ViewItem("&Right", Resources.Right, OpenGLViewer.CameraModes.ViewRightAndFit),
            MenuItem("&Iso", Resources.Iso_24_n_p, this.Iso_Click, Keys.None),
            new System.Windows.Forms.ToolStripSeparator(),
            ViewItem("Fi&t", Resources.machine_focus_hot, OpenGLViewer.CameraModes.ViewFit),
            ViewItem("Zoom &In", Resources.Blue_Plus_24_n_p, OpenGLViewer.CameraModes.ZoomIn),
            ViewItem("Zoom &Out", Resources.Blue_Delete_24_n_p, OpenGLViewer.CameraModes.ZoomOut)});
            this.tsmiDisplay.Text = "&Display";
            this.tsmiDisplay.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSolid,
            this.tsmiWireframe,
            this.tsmiPoint,
            this.tsmiSolidWireframe,
            new System.Windows.Forms.ToolStripSeparator(),
            this.tsmiFlatShading});
            this.tsmiSolid.Text = "&Solid";
            this.tsmiSolid.Checked = true;
            this.tsmiSolid.Tag = MeshRenderer.PolygonDisplayMode.Solid;
            this.tsmiSolid.Click += new System.EventHandler(this.DisplayMode_Click);
            this.tsmiWireframe.Text = "&Wireframe";
            this.tsmiWireframe.Tag = MeshRenderer.PolygonDisplayMode.Wireframe;
            this.tsmiWireframe.Click += new System.EventHandler(this.DisplayMode_Click);
            this.tsmiPoint.Text = "&Point";
            this.tsmiPoint.Tag = MeshRenderer.PolygonDisplayMode.Point;
            this.tsmiPoint.Click += new System.EventHandler(this.DisplayMode_Click);
            this.tsmiSolidWireframe.Text = "Solid with W&ireframe";
            this.tsmiSolidWireframe.Tag = MeshRenderer.PolygonDisplayMode.SolidWireframe;
            this.tsmiSolidWireframe.Click += new System.EventHandler(this.DisplayMode_Click);
            this.tsmiFlatShading.Text = "&Flat Shading";
            this.tsmiFlatShading.CheckOnClick = true;
            this.tsmiFlatShading.Click += new System.EventHandler(this.FlatShading_Click);
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiFile,
            this.tsmiView,
            this.tsmiDisplay});
            this.menuStrip.Name = "menuStrip";
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            ToolButton("Open", Resources.machine_open, this.Open_Click),
            ToolButton("Clear", Resources.Red_Delete_16_n_m, this.Clear_Click),
            new System.Windows.Forms.ToolStripSeparator(),
            ToolButton("Front", Resources.Front_24_n_p, this.View_Click, OpenGLViewer.CameraModes.ViewFrontAndFit),
            ToolButton("Top", Resources.Top_24_n_p, this.View_Click, OpenGLViewer.CameraModes.ViewTopAndFit),
            ToolButton("Right", Resources.Right, this.View_Click, OpenGLViewer.CameraModes.ViewRightAndFit),
            ToolButton("Iso", Resources.Iso_24_n_p, this.Iso_Click),
            ToolButton("Fit", Resources.machine_focus_hot, this.View_Click, OpenGLViewer.CameraModes.ViewFit),
            ToolButton("Zoom In", Resources.Blue_Plus_24_n_p, this.View_Click, OpenGLViewer.CameraModes.ZoomIn),
            ToolButton("Zoom Out", Resources.Blue_Delete_24_n_p, this.View_Click, OpenGLViewer.CameraModes.ZoomOut)});
            this.toolStrip.Name = "toolStrip";
            // 
            // statusStrip
            // 
            this.lblStatus.Spring = true;
            this.lblStatus.Text = "Ready";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.progressBar.Visible = false;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.Cancel_Click);
            this.lblStats.Text = "Vertices: 0  Triangles: 0";
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus,
            this.progressBar,
            this.btnCancel,
            this.lblStats});
            this.statusStrip.Name = "statusStrip";
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.modelManager);
            this.splitContainer.Size = new System.Drawing.Size(1200, 730);
            this.splitContainer.SplitterDistance = 300;
            // 
            // modelManager
            // 
            this.modelManager.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modelManager.Name = "modelManager";
            // 
            // FormMain
            // 
            this.ClientSize = new System.Drawing.Size(1200, 800);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.statusStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FormMain";
            this.Text = "STLView";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static ToolStripMenuItem MenuItem(string text, System.Drawing.Image image, System.EventHandler click, Keys shortcut)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, image, click);
            item.ShortcutKeys = shortcut;
            return item;
        }

        private ToolStripMenuItem ViewItem(string text, System.Drawing.Image image, OpenGLViewer.CameraModes mode)
        {
            ToolStripMenuItem item = MenuItem(text, image, this.View_Click, Keys.None);
            item.Tag = mode;
            return item;
        }

        private static ToolStripButton ToolButton(string text, System.Drawing.Image image, System.EventHandler click, object tag = null)
        {
            ToolStripButton button = new ToolStripButton(text, image, click);
            button.Tag = tag;
            return button;
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem tsmiFile;
        private System.Windows.Forms.ToolStripMenuItem tsmiRecentFiles;
        private System.Windows.Forms.ToolStripMenuItem tsmiView;
        private System.Windows.Forms.ToolStripMenuItem tsmiDisplay;
        private System.Windows.Forms.ToolStripMenuItem tsmiSolid;
        private System.Windows.Forms.ToolStripMenuItem tsmiWireframe;
        private System.Windows.Forms.ToolStripMenuItem tsmiPoint;
        private System.Windows.Forms.ToolStripMenuItem tsmiSolidWireframe;
        private System.Windows.Forms.ToolStripMenuItem tsmiFlatShading;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;
        private System.Windows.Forms.ToolStripProgressBar progressBar;
        private System.Windows.Forms.ToolStripButton btnCancel;
        private System.Windows.Forms.ToolStripStatusLabel lblStats;
        private System.Windows.Forms.SplitContainer splitContainer;
        private ModelManager modelManager;
    }
}
