namespace STLView
{
	partial class ModelManager
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.treeView = new MyTreeView();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiModelColor = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiTransparency = new System.Windows.Forms.ToolStripMenuItem();
			this.tsTrackBar = new ToolStripTraceBarItem();
			this.tsmiTransparencyValue = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiTransform = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiShowNormals = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiMetallic = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiExportSTL = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiRemove = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiShowAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiHideAll = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.groupBox1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.treeView);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(502, 773);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Model Tree";
			// 
			// treeView
			// 
			this.treeView.CheckBoxes = true;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.treeView.Location = new System.Drawing.Point(3, 18);
			this.treeView.Name = "treeView";
			this.treeView.ShowNodeToolTips = true;
			this.treeView.Size = new System.Drawing.Size(496, 752);
			this.treeView.TabIndex = 0;
			this.treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
			this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsmiModelColor,
			this.tsmiTransparency,
			this.toolStripSeparator3,
			this.tsmiTransform,
			this.tsmiShowNormals,
			this.tsmiMetallic,
			this.toolStripSeparator1,
			this.tsmiExportSTL,
			this.toolStripSeparator2,
			this.tsmiRemove,
			this.tsmiShowAll,
			this.tsmiHideAll});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(153, 220);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// tsmiModelColor
			// 
			this.tsmiModelColor.Image = global::STLView.Properties.Resources.material_mode_hot;
			this.tsmiModelColor.Name = "tsmiModelColor";
			this.tsmiModelColor.Size = new System.Drawing.Size(152, 22);
			this.tsmiModelColor.Text = "Model Color...";
			this.tsmiModelColor.Click += new System.EventHandler(this.tsmiModelColor_Click);
			// 
			// tsmiTransparency
			// 
			this.tsmiTransparency.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsTrackBar,
			this.tsmiTransparencyValue});
			this.tsmiTransparency.Name = "tsmiTransparency";
			this.tsmiTransparency.Size = new System.Drawing.Size(152, 22);
			this.tsmiTransparency.Text = "Transparency";
			// 
			// tsTrackBar
			// 
			this.tsTrackBar.Name = "tsTrackBar";
			this.tsTrackBar.Size = new System.Drawing.Size(121, 45);
			// 
			// tsmiTransparencyValue
			// 
			this.tsmiTransparencyValue.Enabled = false;
			this.tsmiTransparencyValue.Name = "tsmiTransparencyValue";
			this.tsmiTransparencyValue.Size = new System.Drawing.Size(197, 22);
			this.tsmiTransparencyValue.Text = "tsmiTransparencyValue";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(149, 6);
			// 
			// tsmiTransform
			// 
			this.tsmiTransform.Image = global::STLView.Properties.Resources.Pan_2_24_n_p;
			this.tsmiTransform.Name = "tsmiTransform";
			this.tsmiTransform.Size = new System.Drawing.Size(152, 22);
			this.tsmiTransform.Text = "Transform...";
			this.tsmiTransform.Click += new System.EventHandler(this.tsmiTransform_Click);
			// 
			// tsmiShowNormals
			// 
			this.tsmiShowNormals.CheckOnClick = true;
			this.tsmiShowNormals.Name = "tsmiShowNormals";
			this.tsmiShowNormals.Size = new System.Drawing.Size(152, 22);
			this.tsmiShowNormals.Text = "Show Normals";
			this.tsmiShowNormals.Click += new System.EventHandler(this.tsmiShowNormals_Click);
			// 
			// tsmiMetallic
			// 
			this.tsmiMetallic.CheckOnClick = true;
			this.tsmiMetallic.Name = "tsmiMetallic";
			this.tsmiMetallic.Size = new System.Drawing.Size(152, 22);
			this.tsmiMetallic.Text = "Metallic";
			this.tsmiMetallic.Click += new System.EventHandler(this.tsmiMetallic_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
			// 
			// tsmiExportSTL
			// 
			this.tsmiExportSTL.Image = global::STLView.Properties.Resources.machine_save_hot;
			this.tsmiExportSTL.Name = "tsmiExportSTL";
			this.tsmiExportSTL.Size = new System.Drawing.Size(152, 22);
			this.tsmiExportSTL.Text = "Export as STL...";
			this.tsmiExportSTL.Click += new System.EventHandler(this.tsmiExportSTL_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(149, 6);
			// 
			// tsmiRemove
			// 
			this.tsmiRemove.Image = global::STLView.Properties.Resources.Red_Delete_24_n_p;
			this.tsmiRemove.Name = "tsmiRemove";
			this.tsmiRemove.Size = new System.Drawing.Size(152, 22);
			this.tsmiRemove.Text = "Remove";
			this.tsmiRemove.Click += new System.EventHandler(this.tsmiRemove_Click);
			// 
			// tsmiShowAll
			// 
			this.tsmiShowAll.Image = global::STLView.Properties.Resources.Show_Hide_Machine_Housing_24_h_p;
			this.tsmiShowAll.Name = "tsmiShowAll";
			this.tsmiShowAll.Size = new System.Drawing.Size(152, 22);
			this.tsmiShowAll.Text = "Show All";
			this.tsmiShowAll.Click += new System.EventHandler(this.tsmiShowAll_Click);
			// 
			// tsmiHideAll
			// 
			this.tsmiHideAll.Image = global::STLView.Properties.Resources.Show_Hide_Machine_Housing_24_d_p;
			this.tsmiHideAll.Name = "tsmiHideAll";
			this.tsmiHideAll.Size = new System.Drawing.Size(152, 22);
			this.tsmiHideAll.Text = "Hide All";
			this.tsmiHideAll.Click += new System.EventHandler(this.tsmiHideAll_Click);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ModelManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "ModelManager";
			this.Size = new System.Drawing.Size(502, 773);
			this.groupBox1.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.GroupBox groupBox1;
		private MyTreeView treeView;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem tsmiModelColor;
		private System.Windows.Forms.ToolStripMenuItem tsmiRemove;
		private System.Windows.Forms.ToolStripMenuItem tsmiShowNormals;
		private System.Windows.Forms.ToolStripMenuItem tsmiMetallic;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem tsmiTransform;
		private System.Windows.Forms.ToolStripMenuItem tsmiExportSTL;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolStripMenuItem tsmiShowAll;
		private System.Windows.Forms.ToolStripMenuItem tsmiHideAll;
		private System.Windows.Forms.ToolStripMenuItem tsmiTransparency;
		private ToolStripTraceBarItem tsTrackBar;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem tsmiTransparencyValue;
	}
}
