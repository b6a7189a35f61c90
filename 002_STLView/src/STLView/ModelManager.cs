/*
 * Shows loaded STL models in a checkbox tree under one root node, loads and rereads their meshes
 * on thread-pool threads, and edits display settings from one shared context menu. LoadModels
 * reads each file with an STLReader, builds a fixed subtree of detail rows per model, and passes
 * the finished nodes to the UI thread, where ModelsLoaded fires and the nodes join the root. Every
 * node below a model carries that model in its Tag except the bounding-box axis rows. Menu
 * handlers act on the tagged model, or on every model when the Tag is null, as on the root.
 * Changes end in PropertiesChanged or CallTransformationChanged, which rewrite the node texts and
 * then raise ModelPropertiesChanged or TransformationChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using OpenTK;

namespace STLView
{
	partial class ModelManager : UserControl
	{
		/// <summary>
		/// Win32 tree-view values used by HideCheckBox. TVM_SETITEM is TV_FIRST + 63 (0x113F).
		/// Writing zero into the TVIS_STATEIMAGEMASK bits under TVIF_STATE sets an item's state
		/// image index to zero, which removes its checkbox.
		/// </summary>
		public const int TVM_SETITEM = TV_FIRST + 63;
		public const int TV_FIRST = 0x1100;
		public const int TVIF_STATE = 0x8;
		public const int TVIS_STATEIMAGEMASK = 0xF000;

		/// <summary>
		/// Handlers get one or more models through the params array. ModelRemoved passes a single
		/// model. ModelsLoaded passes every model loaded in one batch, which is an empty array when
		/// every file failed.
		/// </summary>
		public delegate void ModelEventHandler(ModelManager sender, params Model[] models);

		public event ModelEventHandler ModelsLoaded;
		public event ModelEventHandler ModelRemoved;
		public event EventHandler ModelPropertiesChanged;
		public event EventHandler TransformationChanged;

		/// <summary>
		/// Its Tag stays null, which the menu handlers read as the all-models case. Each loaded
		/// model becomes a direct child of this node.
		/// </summary>
		TreeNode rootNode = new TreeNode("Models");

		/// <summary>
		/// Used only to send TVM_SETITEM to the native tree-view window.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Owner-drawn text mode is set so DrawNode fires for each node, while DrawDefault still
		/// lets the control paint. Images are added in a fixed order, so indexes 0 to 6 are
		/// geometry, floppy disk, info, measure, X, Y and Z. LoadModels relies on these indexes.
		/// </summary>
		public ModelManager()
		{
			InitializeComponent();

			treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
			treeView.DrawNode += new DrawTreeNodeEventHandler(treeView_DrawNode);
			imageList.Images.Add(Properties.Resources.Geometry_24_n_p);
			imageList.Images.Add(Properties.Resources.FloppyDisk);
			imageList.Images.Add(Properties.Resources.info);
			imageList.Images.Add(Properties.Resources.Measure_24_n_p);
			imageList.Images.Add(Properties.Resources.X);
			imageList.Images.Add(Properties.Resources.Y);
			imageList.Images.Add(Properties.Resources.Z);
			treeView.ImageList = imageList;
			rootNode.ContextMenuStrip = contextMenuStrip1;
			treeView.Nodes.Add(rootNode);
			// The trackbar gives transparency in percent from 0 to 100. Its handler is attached
			// here and detached for a moment in contextMenuStrip1_Opening.
			tsTrackBar.TrackBar.Maximum = 100;
			tsTrackBar.TrackBar.TickFrequency = 10;
			tsTrackBar.TrackBar.ValueChanged += TrackBar_ValueChanged;
			contextMenuStrip1.ImageScalingSize = new Size(30, 30);
		}

		/// <summary>
		/// Raises ModelRemoved once for each model node before the nodes are dropped. With no
		/// subscriber the nodes are only cleared.
		/// </summary>
		public void ClearModels()
		{
			try
			{
				if(this.ModelRemoved != null)
				{
					foreach(TreeNode node in rootNode.Nodes)
					{
						this.ModelRemoved.Invoke(this, node.Tag as Model);
					}
				}

				rootNode.Nodes.Clear();
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// Returns at once, and all work runs on a thread-pool thread. A file that fails is
		/// reported and skipped, so the model and node lists can be shorter than fileNames. A
		/// cancellation stops the loop but keeps the models already read.
		/// </summary>
		public void LoadModels(params string[] fileNames)
		{
			ThreadPool.QueueUserWorkItem(
				x =>
				{
					try
					{
						int max = fileNames.Length;
						Color[] clrClass = new Color[fileNames.Length];

						// One file gets the mesh default color. Several files get hues spread
						// evenly round the wheel at saturation and value 0.87; three files, for
						// example, get hues 0, 120 and 240.
						if(fileNames.Length == 1)
						{
							clrClass[0] = Mesh.DEFAULTCOLOR;
						}
						else
						{
							for(int j = 0; j < max; j++)
							{
								double hue = 360.0 / (max) * j;
								double saturation = 0.87;
								double value = 0.87;

								try
								{
									clrClass[j] = ColorFromHSV(hue, saturation, value);
								}
								catch(Exception exc)
								{
									FormMain.ShowException(exc);
								}
							}
						}

						int i = 0;

						List<Model> modelList = new List<Model>(fileNames.Length);
						List<TreeNode> nodeList = new List<TreeNode>(fileNames.Length);

						foreach(string fileName in fileNames)
						{
							try
							{
								Model model = new Model();
								model.Reader = new STLReader();
								model.Reader.ReadFile(fileName);
								model.Mesh = model.Reader.Mesh;
								model.FileName = fileName;
								model.IsVisible = true;
								// i advances only when a file gets this far, so the file after a
								// failed one takes the failed file's color.
								model.Mesh.MeshColor = clrClass[i++];

								RegAccess.AddMRU(fileName);

								// The model node shows the file name after a leading space. It
								// starts checked because the model starts visible, and its text
								// color is the mesh color. Its Name and tooltip hold the full
								// path.
								TreeNode modelNode = new TreeNode();
								modelNode.Tag = model;
								modelNode.Text = " " + new FileInfo(fileName).Name;
								modelNode.Name = new FileInfo(fileName).FullName;
								modelNode.ToolTipText = new FileInfo(fileName).FullName;
								modelNode.Checked = true;
								modelNode.ContextMenuStrip = contextMenuStrip1;
								modelNode.ForeColor = model.Mesh.MeshColor;

								var font = new Font("Arial", 9.25F, System.Drawing.FontStyle.Regular);
								font = new Font(this.treeView.Font, FontStyle.Regular);
								// Fixed layout that RefreshData indexes into: Details is child [0]
								// and Options child [1]. Under Details come the file row [0],
								// vertex count [1], triangle count [2] and Bounding Box [3], which
								// holds the X, Y and Z rows. The count and axis texts start empty
								// and are filled by RefreshData.
								TreeNode detailsNode = new TreeNode("Details");
								detailsNode.Tag = model;
								detailsNode.NodeFont = font;
								detailsNode.ImageIndex = detailsNode.SelectedImageIndex = 2;
								modelNode.Nodes.Add(detailsNode);

								// Options has no children. treeView_NodeMouseClick opens the menu
								// when it is clicked, and its Tag makes the menu act on this
								// model.
								TreeNode optionsNode = new TreeNode("Options");
								optionsNode.Tag = model;
								optionsNode.NodeFont = new Font(font, FontStyle.Underline);
								modelNode.Nodes.Add(optionsNode);

								TreeNode childNode = new TreeNode(string.Format("File: {0}", fileName));
								childNode.Tag = model;
								childNode.NodeFont = font;
								childNode.ImageIndex = childNode.SelectedImageIndex = 1;
								detailsNode.Nodes.Add(childNode);

								childNode = new TreeNode();
								childNode.Tag = model;
								childNode.NodeFont = font;
								childNode.ImageIndex = childNode.SelectedImageIndex = 2;
								detailsNode.Nodes.Add(childNode);

								childNode = new TreeNode();
								childNode.Tag = model;
								childNode.NodeFont = font;
								childNode.ImageIndex = childNode.SelectedImageIndex = 2;
								detailsNode.Nodes.Add(childNode);

								childNode = new TreeNode("Bounding Box");
								childNode.Tag = model;
								childNode.NodeFont = font;
								childNode.ImageIndex = childNode.SelectedImageIndex = 3;

								// The axis rows carry no Tag, so with one of them selected the
								// menu handlers see a null model and take the all-models branch.
								TreeNode boundingBoxNode = new TreeNode("");
								boundingBoxNode.NodeFont = font;
								boundingBoxNode.ImageIndex = boundingBoxNode.SelectedImageIndex = 4;
								childNode.Nodes.Add(boundingBoxNode);
								boundingBoxNode = new TreeNode("");
								boundingBoxNode.NodeFont = font;
								boundingBoxNode.ImageIndex = boundingBoxNode.SelectedImageIndex = 5;
								childNode.Nodes.Add(boundingBoxNode);
								boundingBoxNode = new TreeNode("");
								boundingBoxNode.NodeFont = font;
								boundingBoxNode.ImageIndex = boundingBoxNode.SelectedImageIndex = 6;
								childNode.Nodes.Add(boundingBoxNode);
								detailsNode.Nodes.Add(childNode);

								modelList.Add(model);
								nodeList.Add(modelNode);
								modelNode.Expand();
							}
							catch(OperationCanceledException)
							{
								FormMain.ProgressFinished();
								break;
							}
							catch(Exception exc)
							{
								FormMain.ShowException(exc);
							}
						}

						// Fills the detail texts while the nodes are not yet part of the tree, so
						// only attaching them runs on the UI thread.
						RefreshData(nodeList);

						// ModelsLoaded fires before the nodes join the tree, and then the last
						// loaded model is selected.
						treeView.BeginInvoke(
							new Action(
								() =>
								{
									try
									{
										if(this.ModelsLoaded != null)
										{
											this.ModelsLoaded.Invoke(this, modelList.ToArray());
										}

										rootNode.Nodes.AddRange(nodeList.ToArray());

										if(nodeList.Count > 0)
											treeView.SelectedNode = nodeList[nodeList.Count - 1];
									}
									catch(Exception exc)
									{
										FormMain.ShowException(exc);
									}
								}));
					}
					catch(OperationCanceledException)
					{
						FormMain.ProgressFinished();
					}
					catch(Exception exc)
					{
						FormMain.ShowException(exc);
					}
					finally
					{
						FormMain.ProgressFinished();
					}
				});
		}

		/// <summary>
		/// Collects the models on the calling thread, then rereads each file on a worker with its
		/// reader's current settings and swaps in the new mesh. The first model that throws stops
		/// the rest. PropertiesChanged is then posted to the UI thread in every case, so the tree
		/// shows whichever meshes are current.
		/// </summary>
		public void ReloadModels()
		{
			List<Model> models = new List<Model>();

			foreach(TreeNode node in rootNode.Nodes)
			{
				Model m = node.Tag as Model;
				models.Add(m);
			}

			ThreadPool.QueueUserWorkItem(
				x =>
				{
					try
					{
						models.ForEach(m =>
						{
							m.Reader.Reload();
							m.Mesh = m.Reader.Mesh;
						});
					}
					catch(OperationCanceledException)
					{
					}
					catch(Exception exc)
					{
						FormMain.ShowException(exc);
					}
					finally
					{
						FormMain.ProgressFinished();
					}

					this.BeginInvoke(new Action(this.PropertiesChanged));
				});
		}

		/// <summary>
		/// Writes each model node's color and detail texts from its model, using the layout built
		/// in LoadModels. Every node passed must be a model node with a Model Tag. The "File: ..."
		/// text is replaced by the bare path. MeshMin.X 1.5 and MeshMax.X 12.25 show as [1.5000 :
		/// 12.2500].
		/// </summary>
		public void RefreshData(List<TreeNode> nodes)
		{
			foreach(TreeNode node in nodes)
			{
				Model model = node.Tag as Model;

				if(node.ForeColor != model.Mesh.MeshColor)
				{
					node.ForeColor = model.Mesh.MeshColor;
				}

				TreeNode detailsNode = node.Nodes[0];
				SetNodeText(detailsNode.Nodes[0], string.Format("{0}", model.FileName));
				SetNodeText(detailsNode.Nodes[1], string.Format("Vertices: {0}", model.Mesh.ModelStats.VertexCount));
				SetNodeText(detailsNode.Nodes[2], string.Format("Triangles: {0}", model.Mesh.ModelStats.TriangleCount));
				SetNodeText(detailsNode.Nodes[3].Nodes[0], string.Format("[{0:0.0000} : {1:0.0000}]", model.Mesh.MeshMin.X, model.Mesh.MeshMax.X));
				SetNodeText(detailsNode.Nodes[3].Nodes[1], string.Format("[{0:0.0000} : {1:0.0000}]", model.Mesh.MeshMin.Y, model.Mesh.MeshMax.Y));
				SetNodeText(detailsNode.Nodes[3].Nodes[2], string.Format("[{0:0.0000} : {1:0.0000}]", model.Mesh.MeshMin.Z, model.Mesh.MeshMax.Z));
			}
		}

		/// <summary>
		/// Refreshes every model node while the tree is hidden and shows the tree again afterwards.
		/// Touches the control, so it must run on the UI thread.
		/// </summary>
		public void RefreshData()
		{
			treeView.Hide();

			List<TreeNode> list = new List<TreeNode>();

			foreach(TreeNode node in rootNode.Nodes)
			{
				list.Add(node);
			}

			RefreshData(list);

			treeView.Show();
		}

		/// <summary>
		/// Assigns only when the text differs, so unchanged rows are not rewritten on every
		/// refresh.
		/// </summary>
		private void SetNodeText(TreeNode node, string text)
		{
			if(node.Text != text)
				node.Text = text;
		}

		/// <summary>
		/// HSV to RGB with hue in degrees and saturation and value from 0 to 1. hi picks the
		/// 60-degree sector and f the position inside it. For hue 120 and s = v = 0.87, value
		/// becomes 221.85, hi = 2 and f = 0, so p = t = 29 and v = 222, which gives RGB (29, 222,
		/// 29).
		/// </summary>
		private static Color ColorFromHSV(double hue, double saturation, double value)
		{
			int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
			double f = hue / 60.0 - Math.Floor(hue / 60.0);

			value = value * 255;
			int v = Convert.ToInt32(value);

			int p = Convert.ToInt32(value * (1 - saturation));
			int q = Convert.ToInt32(value * (1 - f * saturation));
			int t = Convert.ToInt32(value * (1 - (1 - f) * saturation));

			if(hi == 0)
				return Color.FromArgb(255, v, t, p);
			else if(hi == 1)
				return Color.FromArgb(255, q, v, p);
			else if(hi == 2)
				return Color.FromArgb(255, p, v, t);
			else if(hi == 3)
				return Color.FromArgb(255, p, q, v);
			else if(hi == 4)
				return Color.FromArgb(255, t, p, v);
			else
				return Color.FromArgb(255, v, p, q);
		}

		/// <summary>
		/// Each time a node is drawn, the root and the detail rows lose their checkbox, so only
		/// model nodes at level 1 keep one.
		/// </summary>
		private void treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			if(e.Node.Level != 1) // hide checkbox
				HideCheckBox(e.Node);

			e.DrawDefault = true;
		}
		
		#region context menu

		/// <summary>
		/// The dialog opens on the current color, or on the mesh default when no model is tagged.
		/// The chosen color goes to that model, or to every model. Cancel changes nothing.
		/// </summary>
		private void tsmiModelColor_Click(object sender, EventArgs e)
		{
			try
			{
				Model model = treeView.SelectedNode.Tag as Model;
				Color clr = model != null ? model.Mesh.MeshColor : Mesh.DEFAULTCOLOR;
				ColorDialog cd = new ColorDialog();
				cd.Color = clr;
				cd.FullOpen = true;
				cd.AllowFullOpen = true;

				if(cd.ShowDialog(this) == DialogResult.Cancel)
					return;

				if(model != null)
				{
					model.Mesh.MeshColor = cd.Color;
				}
				else
				{
					foreach(TreeNode node in rootNode.Nodes)
					{
						model = node.Tag as Model;
						model.Mesh.MeshColor = cd.Color;
					}
				}

				PropertiesChanged();
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// A trackbar value v becomes alpha v * 0.01, so 40 gives 0.4, for the selected model or
		/// for every model. The percent label is updated first.
		/// </summary>
		private void TrackBar_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				tsmiTransparencyValue.Text = tsTrackBar.TrackBar.Value + "%";

				Model model = treeView.SelectedNode.Tag as Model;

				if(model != null)
				{
					model.Mesh.AlphaChannel = tsTrackBar.TrackBar.Value * 0.01f;
				}
				else
				{
					foreach(TreeNode node in rootNode.Nodes)
					{
						model = node.Tag as Model;
						model.Mesh.AlphaChannel = tsTrackBar.TrackBar.Value * 0.01f;
					}
				}

				PropertiesChanged();
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// For one model the dialog edits the model's live Transformation, so the cloned backup is
		/// put back on Cancel. For all models it edits a fresh TransformationData, and each model
		/// then gets its own clone, which replaces its old transformation. Meshes are reread on a
		/// worker, and CallTransformationChanged is posted back to the UI thread.
		/// </summary>
		private void tsmiTransform_Click(object sender, EventArgs e)
		{
			try
			{
				Model model = treeView.SelectedNode.Tag as Model;
				FormTransformation ft = new FormTransformation();
				TransformationData backupData = model != null ? model.Transformation.Clone() : new TransformationData();
				TransformationData transData = model != null ? model.Transformation : new TransformationData();
				ft.TransformationData = transData;

				if(ft.ShowDialog(this) == DialogResult.Cancel)
				{
					if(model != null)
						model.Transformation = backupData;

					return;
				}

				if(model != null)
				{
					model.Reader.TransformationMatrix = model.Transformation.GetTransformationMatrix();

					ThreadPool.QueueUserWorkItem(
						x =>
						{
							try
							{
								model.Reader.Reload();
								model.Mesh = model.Reader.Mesh;
								this.BeginInvoke(new Action(this.CallTransformationChanged));
							}
							catch(Exception exc)
							{
								FormMain.ShowException(exc);
							}
						});
				}
				else
				{
					List<Model> models = new List<Model>();

					foreach(TreeNode node in rootNode.Nodes)
					{
						model = node.Tag as Model;
						models.Add(model);
					}

					ThreadPool.QueueUserWorkItem(
						x =>
						{
							try
							{
								foreach(Model m in models)
								{
									m.Transformation = transData.Clone();
									m.Reader.TransformationMatrix = m.Transformation.GetTransformationMatrix();
									m.Reader.Reload();
									m.Mesh = m.Reader.Mesh;
								}

								this.BeginInvoke(new Action(this.CallTransformationChanged));
							}
							catch(Exception exc)
							{
								FormMain.ShowException(exc);
							}
						});
				}
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// One model toggles its own flag. For all models the menu item's check state is copied;
		/// Opening sets it only when every model showed normals, and CheckOnClick flips it on this
		/// click.
		/// </summary>
		private void tsmiShowNormals_Click(object sender, EventArgs e)
		{
			try
			{
				Model model = treeView.SelectedNode.Tag as Model;

				if(model != null)
				{
					model.ShowNormals = !model.ShowNormals;
				}
				else
				{
					foreach(TreeNode node in rootNode.Nodes)
					{
						model = node.Tag as Model;
						model.ShowNormals = this.tsmiShowNormals.Checked;
					}
				}

				PropertiesChanged();
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// Same pattern as tsmiShowNormals_Click, for the Metallic flag.
		/// </summary>
		private void tsmiMetallic_Click(object sender, EventArgs e)
		{
			try
			{
				Model model = treeView.SelectedNode.Tag as Model;

				if(model != null)
				{
					model.Metallic = !model.Metallic;
				}
				else
				{
					foreach(TreeNode node in rootNode.Nodes)
					{
						model = node.Tag as Model;
						model.Metallic = this.tsmiMetallic.Checked;
					}
				}

				PropertiesChanged();
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// ModelRemoved gets the selected node's Tag, which on detail rows is the same model. The
		/// loop climbs until the grandparent is null, which means the model node: from Vertices it
		/// moves to Details, then to the model node, whose parent is the root, and removes that
		/// node.
		/// </summary>
		private void tsmiRemove_Click(object sender, EventArgs e)
		{
			try
			{
				if(this.ModelRemoved != null)
					this.ModelRemoved.Invoke(this, treeView.SelectedNode.Tag as Model);

				TreeNode node = treeView.SelectedNode;

				while(node.Parent.Parent != null)
				{
					node = node.Parent;
				}

				node.Remove();
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// Cancels when nothing is selected. On the root, Remove and Transparency are hidden and
		/// Show All and Hide All appear. Metallic and Show Normals are checked there only when
		/// every model has the flag, and both are unchecked when there are no models. On any other
		/// node the items mirror that node's model.
		/// </summary>
		private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
		{
			try
			{
				if(treeView.SelectedNode == null)
				{
					e.Cancel = true;
					return;
				}

				tsmiRemove.Visible = treeView.SelectedNode != rootNode;
				tsmiTransparency.Visible = treeView.SelectedNode != rootNode;
				tsmiShowAll.Visible = tsmiHideAll.Visible = treeView.SelectedNode == rootNode;

				if(treeView.SelectedNode == rootNode)
				{
					bool metallic = rootNode.Nodes.Count > 0;
					bool showNormals = rootNode.Nodes.Count > 0;

					foreach(TreeNode childnode in rootNode.Nodes)
					{
						Model model = childnode.Tag as Model;
						metallic &= model.Metallic;
						showNormals &= model.ShowNormals;
					}

					tsmiMetallic.Checked = metallic;
					tsmiShowNormals.Checked = showNormals;
				}
				else
				{
					Model model = treeView.SelectedNode.Tag as Model;
					tsmiMetallic.Checked = model.Metallic;
					tsmiShowNormals.Checked = model.ShowNormals;

					// The handler is detached while the trackbar takes the model's alpha, so 0.35
					// gives 35. That keeps this sync from writing the value back to models or
					// raising PropertiesChanged.
					tsTrackBar.TrackBar.ValueChanged -= TrackBar_ValueChanged;
					tsTrackBar.TrackBar.Value = (int)Math.Round(model.Mesh.AlphaChannel * 100f);
					tsmiTransparencyValue.Text = tsTrackBar.TrackBar.Value + "%";
					tsTrackBar.TrackBar.ValueChanged += TrackBar_ValueChanged;
				}
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// A model node's check state becomes its model's visibility. For the root no model
		/// changes, but PropertiesChanged still runs.
		/// </summary>
		private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			try
			{
				if(e.Node != rootNode)
				{
					Model model = e.Node.Tag as Model;
					model.IsVisible = e.Node.Checked;
				}

				PropertiesChanged();
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		private void tsmiExportSTL_Click(object sender, EventArgs e)
		{
			try
			{
				SaveFileDialog sfd = new SaveFileDialog();
				// Both entries use *.stl. FilterIndex is 1-based, so sfd.FilterIndex == 1 is true
				// when the first, binary entry was chosen.
				sfd.Filter = "Binary STL File|*.stl|ASCII STL File|*.stl";
				sfd.FilterIndex = 0;

				if(sfd.ShowDialog(this) == DialogResult.Cancel)
					return;

				Model model = treeView.SelectedNode.Tag as Model;

				FileInfo fi = new FileInfo(sfd.FileName);

				if(model != null)
				{
					FileInfo learnDataInfo = new FileInfo(model.FileName);

					// The export target may not be the source file of any model being exported.
					// The ArgumentException reaches the catch below and is shown.
					if(fi.FullName == learnDataInfo.FullName)
						throw new ArgumentException("Can't overwrite input file!");
				}

				List<Model> models = new List<Model>();

				if(model != null)
				{
					models.Add(model);
				}
				else
				{
					foreach(TreeNode node in rootNode.Nodes)
					{
						model = node.Tag as Model;
						FileInfo f = new FileInfo(model.FileName);

						if(fi.FullName == f.FullName)
							throw new ArgumentException("Can't overwrite input file!");

						models.Add(model);
					}
				}

				// Transformation matrices and source paths are gathered on the worker in matching
				// order and passed together to STLReader.ConvertFiles.
				ThreadPool.QueueUserWorkItem(
					x =>
					{
						try
						{
							List<Matrix4> matrices = new List<Matrix4>();
							List<string> files = new List<string>();

							foreach(Model m in models)
							{
								matrices.Add(m.Transformation.GetTransformationMatrix());
								files.Add(m.Reader.FileName);
							}

							STLReader.ConvertFiles(sfd.FileName, sfd.FilterIndex == 1, matrices.ToArray(), files.ToArray());
							FormMain.ShowMessage("STL Export Completed!");
						}
						catch(Exception exc)
						{
							FormMain.ShowException(exc);
						}
					});
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		#endregion

		/// <summary>
		/// Refreshes the tree texts, then raises ModelPropertiesChanged; it must run on the UI
		/// thread.
		/// </summary>
		private void PropertiesChanged()
		{
			RefreshData();

			if(ModelPropertiesChanged != null)
				ModelPropertiesChanged.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Posted through BeginInvoke once the transformed meshes are reread on a worker. It
		/// rewrites the texts, including the new bounds, and then raises TransformationChanged.
		/// </summary>
		private void CallTransformationChanged()
		{
			RefreshData();

			if(TransformationChanged != null)
				TransformationChanged.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Selecting the node on any click makes the right-click menu act on the clicked node. A
		/// click on an Options node also opens the menu at the click point, relative to this
		/// control.
		/// </summary>
		private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			try
			{
				treeView.SelectedNode = e.Node;

				if(e.Node.Text == "Options")
					contextMenuStrip1.Show(this, e.Location);
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// Sends TVM_SETITEM for this single item with its state-image bits set to zero. The TVITEM
		/// is copied into unmanaged memory, which is freed even if SendMessage throws.
		/// </summary>
		private void HideCheckBox(TreeNode node)
		{
			TVITEM tvi = new TVITEM();
			tvi.hItem = node.Handle;
			tvi.mask = TVIF_STATE;
			tvi.stateMask = TVIS_STATEIMAGEMASK;
			tvi.state = 0;
			IntPtr lparam = Marshal.AllocHGlobal(Marshal.SizeOf(tvi));
			try
			{
				Marshal.StructureToPtr(tvi, lparam, false);
				SendMessage(treeView.Handle, TVM_SETITEM, IntPtr.Zero, lparam);
			}
			finally
			{
				Marshal.FreeHGlobal(lparam);
			}
		}

		/// <summary>
		/// Managed copy of the Win32 TVITEM structure. The fields must keep this order so the
		/// marshaled layout matches the native one. Only mask, hItem, state and stateMask are
		/// filled here.
		/// </summary>
		public struct TVITEM
		{
			public int mask;
			public IntPtr hItem;
			public int state;
			public int stateMask;
			[MarshalAs(UnmanagedType.LPTStr)]
			public String lpszText;
			public int cchTextMax;
			public int iImage;
			public int iSelectedImage;
			public int cChildren;
			public IntPtr lParam;
		}

		/// <summary>
		/// Checks every model node and makes its model visible. Setting Checked also raises
		/// AfterCheck for each node, and a final refresh follows.
		/// </summary>
		private void tsmiShowAll_Click(object sender, EventArgs e)
		{
			try
			{
				foreach(TreeNode node in rootNode.Nodes)
				{
					node.Checked = true;
					Model model = node.Tag as Model;
					model.IsVisible = node.Checked;
				}

				PropertiesChanged();
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}

		/// <summary>
		/// Mirror of tsmiShowAll_Click: unchecks every model node and hides its model.
		/// </summary>
		private void tsmiHideAll_Click(object sender, EventArgs e)
		{
			try
			{
				foreach(TreeNode node in rootNode.Nodes)
				{
					node.Checked = false;
					Model model = node.Tag as Model;
					model.IsVisible = node.Checked;
				}

				PropertiesChanged();
			}
			catch(Exception exc)
			{
				FormMain.ShowException(exc);
			}
		}
	}
}
