/*
 * Renders a list of Model meshes inside an OpenGLViewer by handling its DrawCustom event, in one
 * of four polygon display modes. Each draw uploads the reflection texture once, deletes GPU
 * buffers queued by RemoveModels and then draws the visible models. Metallic models are textured
 * with a sphere map, and normals are drawn last where requested. Adding models recomputes the
 * scene bounding box and resets the camera, while removing them only queues cleanup and redraws.
 * All GL work happens in the draw handler; the public methods change only lists and viewer state.
 */
namespace STLView;

using MeldeRix.Graphics.OpenGL;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using MeldeRix;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using STLView.Properties;
using System.Windows.Forms;

class MeshRenderer
{
    private OpenGLViewer viewer = null;

    /// <summary>
    /// Drawn in list order; only models with IsVisible set are drawn or counted in the bounding
    /// box.
    /// </summary>
    public List<Model> Models { get; private set; } = null;

    public PolygonDisplayMode DisplayMode { get; set; } = PolygonDisplayMode.Solid;

    /// <summary>
    /// Summed with ModelStats' + operator over every model, visible or not; with no models the
    /// result is a fresh ModelStats.
    /// </summary>
    public ModelStats ModelStats
    {
        get
        {
            var stats = new ModelStats();
            foreach (var model in Models)
            {
                stats += model.Mesh.ModelStats;
            }
            return stats;
        }
    }

    /// <summary>
    /// Guards LoadTextures so the texture is uploaded only on the first draw, when the viewer is
    /// issuing GL calls.
    /// </summary>
    private bool textureLoaded = false;

    /// <summary>
    /// Nothing is drawn until the viewer raises DrawCustom; nothing in this class detaches the
    /// handler afterwards.
    /// </summary>
    public MeshRenderer(OpenGLViewer viewer)
    {
        Models = new List<Model>();

        DisplayMode = PolygonDisplayMode.Solid;

        this.viewer = viewer;

        // Register for draw event.
        this.viewer.DrawCustom += new OpenGLViewer.DrawHandler(viewer_DrawCustom);
    }

    private void viewer_DrawCustom(object sender, OpenGLViewer.DrawHandlerEventArgs args)
    {
        if (!textureLoaded)
        {
            LoadTextures();
            textureLoaded = true;
        }

        // Buffer ids queued by RemoveModels are deleted here, inside the draw callback. tempId
        // exists because a foreach variable can't be passed by ref.
        if (unusedVBOs.Count > 0)
        {
            foreach (var meshId in unusedVBOs)
            {
                var tempId = meshId;
                GL.DeleteBuffers(1, ref tempId);
            }
            unusedVBOs.Clear();
        }

        // A picking pass always draws filled polygons, whatever mode the user chose.
        var mode = args.Picking ? PolygonDisplayMode.Solid : this.DisplayMode;

        if (mode == PolygonDisplayMode.SolidWireframe)
        {
            // In this mode black wireframes are drawn on top of the colored polygons.
            // Create the wireframes here and render the polygons in color later.

            // Black wireframe
            GL.Disable(EnableCap.Lighting);
            // With lighting off, the black set by Color3 is used directly rather than lit shading.
            GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Line);
            foreach (var model in Models)
            {
                if (model.IsVisible)
                {
                    if (model.Metallic)
                    {
                        BeginTextures();
                    }

                    // For metallic models MeshColor is swapped to white during Draw and restored
                    // afterwards, so the stored color survives the pass.
                    GL.Color3(System.Drawing.Color.Black);
                    if (model.Mesh != null)
                    {
                        var meshColor = model.Mesh.MeshColor;
                        if (model.Metallic)
                        {
                            model.Mesh.MeshColor = Color.White;
                        }
                        model.Mesh.Draw(model.Metallic);

                        model.Mesh.MeshColor = meshColor;
                    }

                    if (model.Metallic)
                    {
                        EndTextures();
                    }
                }
            }
            GL.Enable(EnableCap.Lighting);

            // Polygon offset pushes the filled faces slightly back in depth, so the lines drawn in
            // the first pass stay visible instead of fighting them.
            GL.Enable(EnableCap.PolygonOffsetFill);
            GL.PolygonOffset(1, 1);
            GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);

            // Polygons in color
            foreach (var model in Models)
            {
                if (model.IsVisible)
                {
                    if (model.Metallic)
                    {
                        BeginTextures();
                    }
                    if (model.Mesh != null)
                    {
                        var meshColor = model.Mesh.MeshColor;
                        if (model.Metallic)
                        {
                            model.Mesh.MeshColor = Color.White;
                        }
                        model.Mesh.Draw(model.Metallic);
                        model.Mesh.MeshColor = meshColor;
                    }

                    if (model.Metallic)
                    {
                        EndTextures();
                    }
                }
            }
            // Offset is switched off again so later drawing, such as normals, isn't shifted.
            GL.Disable(EnableCap.PolygonOffsetFill);
            GL.PolygonOffset(0, 0);
        }

        else
        {
            // Set the polygon mode.
            switch (mode)
            {
                case PolygonDisplayMode.Solid:
                    GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
                    break;
                case PolygonDisplayMode.Wireframe:
                    GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Line);
                    break;
                case PolygonDisplayMode.Point:
                    GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Point);
                    break;
                // SolidWireframe is handled above, so any value reaching here trips the assert in
                // debug builds and otherwise leaves the polygon mode unchanged.
                default:
                    Debug.Assert(false);
                    break;
            }

            // Enable blending.
            GL.Enable(EnableCap.Blend);
            // Specify blending function.
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            // If we are not drawing solid, we must turn off lights to ensure the correct color.
            if (mode != PolygonDisplayMode.Solid)
            {
                GL.Disable(EnableCap.Lighting);
            }
            foreach (var model in Models)
            {
                if (model.IsVisible)
                {
                    if (model.Metallic)
                    {
                        BeginTextures();
                    }

                    // Non-solid modes draw unlit, so the mesh color is made the current color.
                    if (mode != PolygonDisplayMode.Solid)
                    {
                        GL.Color3(model.Mesh.MeshColor);
                    }
                    if (model.Mesh != null)
                    {
                        var meshColor = model.Mesh.MeshColor;
                        if (model.Metallic)
                        {
                            model.Mesh.MeshColor = Color.White;
                        }
                        model.Mesh.Draw(model.Metallic);
                        model.Mesh.MeshColor = meshColor;
                    }
                    if (model.Metallic)
                    {
                        EndTextures();
                    }
                }
            }
        }
        // Clean up OpenGL state.
        GL.Disable(EnableCap.Blend);
        // Restores fill mode, line width 1 and lighting for every non-solid mode, SolidWireframe
        // included, so later drawing starts from these defaults.
        if (mode != PolygonDisplayMode.Solid)
        {
            GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
            GL.LineWidth(1.0f);
            GL.Enable(EnableCap.Lighting);
        }

        // Normals come last, after the polygon state is reset, so they are drawn in fill mode with
        // lighting on.
        foreach (var model in Models)
        {
            if (model.IsVisible)
            {
                if (model.ShowNormals)
                {
                    if (model.Mesh != null)
                        model.Mesh.DrawNormals();
                }
            }
        }
    }

    /// <summary>
    /// Solid is 0 and the rest follow in order; the draw handler asserts on any other value.
    /// </summary>
    public enum PolygonDisplayMode
    {
        Solid = 0,
        Wireframe,
        Point,
        SolidWireframe
    }

    /// <summary>
    /// Texture name bound by BeginTextures for metallic models.
    /// </summary>
    private int textureId = 1;

    /// <summary>
    /// Sphere-map generation derives S and T from eye-space normals, so metallic meshes get an
    /// environment reflection without stored texture coordinates. The mipmapped min filter relies
    /// on the levels built in LoadTextures.
    /// </summary>
    private void BeginTextures()
    {
        GL.BindTexture(TextureTarget.Texture2D, textureId);
        GL.Enable(EnableCap.Texture2D);
        GL.Enable(EnableCap.TextureGenS);
        GL.Enable(EnableCap.TextureGenT);

        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.LinearMipmapLinear);
        GL.TexGen(TextureCoordName.S, TextureGenParameter.TextureGenMode, (int)All.SphereMap);
        GL.TexGen(TextureCoordName.T, TextureGenParameter.TextureGenMode, (int)All.SphereMap);
    }

    /// <summary>
    /// Undoes BeginTextures so the next non-metallic model draws untextured; each call here follows
    /// a BeginTextures for the same model.
    /// </summary>
    private void EndTextures()
    {
        GL.BindTexture(TextureTarget.Texture2D, 0);
        GL.Disable(EnableCap.Texture2D);
        GL.Disable(EnableCap.TextureGenS);
        GL.Disable(EnableCap.TextureGenT);
    }

    /// <summary>
    /// Buffer ids from removed meshes, held until the next draw deletes them.
    /// </summary>
    private List<int> unusedVBOs = new List<int>();

    /// <summary>
    /// Appends without checking for duplicates, then ResetCamera refits the view to the new set.
    /// </summary>
    public void LoadModels(params Model[] models)
    {
        Models.AddRange(models);
        ResetCamera();
    }

    /// <summary>
    /// The CleanUp ids of each mesh are queued rather than deleted, because deletion waits for the
    /// draw handler, which Invalidate triggers. The camera is not refitted.
    /// </summary>
    public void RemoveModels(params Model[] models)
    {
        foreach (var model in models)
        {
            Models.Remove(model);
            unusedVBOs.AddRange(model.Mesh.CleanUp());
        }
        viewer.Invalidate();
    }

    /// <summary>
    /// Starts from an inverted box so the first visible mesh's extent replaces each side; with
    /// exactly one model the Count test forces the copy. Example: visible meshes with minimum x of
    /// 0 and -3 give a lower-left x of -3.
    /// </summary>
    public void UpdateBoundingBox()
    {
        var boundingBox = new BoundingBoxf(Vectorf.Max, Vectorf.Min);
        foreach (var model in Models)
        {
            if (model.IsVisible)
            {
                var mesh = model.Mesh;
                for (int i = 0; i < 3; i++)
                {
                    if (mesh.MeshMin[i] < boundingBox.LowerLeft[i] || Models.Count == 1)
                    {
                        boundingBox.LowerLeft[i] = mesh.MeshMin[i];
                    }
                }
                for (int i = 0; i < 3; i++)
                {
                    if (mesh.MeshMax[i] > boundingBox.UpperRight[i] || Models.Count == 1)
                    {
                        boundingBox.UpperRight[i] = mesh.MeshMax[i];
                    }
                }

            }
        }
        // Any axis still holding float.MaxValue or float.MinValue, as when no model is visible,
        // falls back to the range -25 to 25.
        for (int i = 0; i < 3; i++)
        {
            if (boundingBox.LowerLeft[i] == float.MaxValue)
                boundingBox.LowerLeft[i] = -25;
            if (boundingBox.UpperRight[i] == float.MinValue)
                boundingBox.UpperRight[i] = 25;
        }
        // Invalidate makes the viewer redraw with the new box.
        viewer.CompleteSceneBoundingBox = boundingBox;
        viewer.Invalidate();
    }

    /// <summary>
    /// Refits the box before changing the camera, so the mode is applied to the current models'
    /// extent.
    /// </summary>
    public void ResetCamera()
    {
        UpdateBoundingBox();
        // this value (24) can change (3, 4, 7, 16, or 24): these values are hardcoded into Viewer
        this.viewer.SetCameraMode((OpenGLViewer.CameraModes)24, true);
        this.viewer.Invalidate();
    }

    /// <summary>
    /// Same steps as ResetCamera but passes false to SetCameraMode.
    /// </summary>
    public void ResetCameraFast()
    {
        UpdateBoundingBox();
        this.viewer.SetCameraMode((OpenGLViewer.CameraModes)24, false);
        this.viewer.Invalidate();
    }

    /// <summary>
    /// Uploads each bitmap in the array, here the single MyReflection5 resource, as a 2D texture.
    /// </summary>
    private void LoadTextures()
    {
        Bitmap[] textureArray =
        {
            Resources.MyReflection5
        };

        int texture;
        for (int i = 0; i < textureArray.Length; i++)
        {
            GL.GenTextures(1, out texture);
            GL.BindTexture(TextureTarget.Texture2D, texture);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.LinearMipmapLinear);
            GL.TexGen(TextureCoordName.S, TextureGenParameter.TextureGenMode, (int)All.SphereMap);
            GL.TexGen(TextureCoordName.T, TextureGenParameter.TextureGenMode, (int)All.SphereMap);
            Bitmap bitmap = textureArray[i];
            // GDI+ Format24bppRgb lays out bytes as blue, green, red, which is why the upload uses
            // PixelFormat.Bgr. Its rows are padded to four bytes, which matches OpenGL's default
            // unpack alignment.
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Must be set before TexImage2D so that the mipmap levels needed by the
            // LinearMipmapLinear min filter are built during the upload.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.GenerateMipmap, 1);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba8,
                        data.Width, data.Height, 0,
                        OpenTK.Graphics.OpenGL.PixelFormat.Bgr, PixelType.UnsignedByte, data.Scan0);

            bitmap.UnlockBits(data);
            // Disposed after the upload, because GL now holds its own copy of the pixels.
            bitmap.Dispose();
            GL.GetError();
            GL.Enable(EnableCap.TextureGenS);
            GL.Enable(EnableCap.TextureGenT);
        }
    }
}
