/*
 * Holds one triangle mesh in two forms and draws it through OpenGL buffer objects: shared vertices
 * addressed by a triangle index array, and a flat list in which every triangle's three corners
 * appear in turn. The constructor keeps both forms and computes the axis-aligned bounds from the
 * shared vertices. The first Draw builds all buffers, so it needs a current GL context, and the
 * static FlatShadingEnabled switch, common to all meshes, picks which buffers are drawn and
 * counted. DrawNormals adds line segments along each shared vertex's normal once buffers exist,
 * and CleanUp hands the buffer ids back to the caller.
 */
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace STLView
{
    internal class Mesh
    {
        /// <summary>
        /// Starting front-face color; it also differs from the empty default in meshColor, so the
        /// constructor's MeshColor assignment runs the setter.
        /// </summary>
        public static readonly Color DEFAULTCOLOR = Color.FromArgb(102, 127, 255);

        /// <summary>
        /// Shared vertices, each carrying its own normal; indices refer to positions in this array,
        /// and the bounds and normal lines come from it alone.
        /// </summary>
        private Vector[] points;            // array of points
        /// <summary>
        /// Filled from the constructor's list and read only by Prepare to build the flat-shading
        /// buffers.
        /// </summary>
        private Vector[] globalPoints;      // array of points (global)
        private Vector meshMin;             // MeshExtremum each coordinate
        private Vector meshMax;             // MeshExtremum each coordinate
        /// <summary>
        /// Three entries per triangle; the indexed draw and the indexed triangle count both use its
        /// full length.
        /// </summary>
        private int[] indices;              // array of indices of points forming tirangles
        private int[] globalIndices;        // array of indices of points forming tirangles (global)
        /// <summary>
        /// Zero until Prepare runs and again after CleanUp, which keeps DrawNormals from drawing.
        /// </summary>
        private int lineCount;             // vertex count of tirnagles to which normals are connected
        private int vertexCount;           // count of element indices array
        private int globalVertexCount;     // count of element indices array (global)
        /// <summary>
        /// Each VBO id is -1 while no buffer exists; CleanUp returns only ids that are zero or
        /// more.
        /// </summary>
        private int indexVBO;              // element indices array
        private int vertexVBO;             // verticies (x,y,z coordinate) array of verticies
        private int normalVBO;             // vertex normals - same indexinh as verticies
        private int lineVBO;               // vertex pairs array - to draw normals
        private int lineIndexVBO;          // indexing for vertex pairs
        private int globalIndexVBO;        // element indices array (global)
        private int globalVertexVBO;       // verticies (x,y,z coordinate) array of verticies (global)
        private int globalNormalVBO;       // vertex normals - same indexinh as verticies (global)
        private string fileName;            // filename of the mesh

        // status variables
        private static bool showNormals;    // state of normal veictors drawing
        /// <summary>
        /// Static like showNormals, so one switch changes drawing and ModelStats for every mesh at
        /// once.
        /// </summary>
        private static bool flatShading;    // state of flat shadinf selection
        /// <summary>
        /// Set at the end of Prepare so later Draw calls skip rebuilding the buffers.
        /// </summary>
        private bool isPrepared;            // whether VBOs are filled
        private Color meshColor;            // mesh color
        /// <summary>
        /// Four floats R, G, B, A in 0..1, passed as-is to GL.Material for front faces;
        /// CalcComplementColor reads its RGB back.
        /// </summary>
        private float[] meshDiffuse;        // diffuse mesh color;
        /// <summary>
        /// Back-face RGBA; its alpha is reset to 1 on each recalculation, so back faces stay opaque
        /// whatever AlphaChannel holds.
        /// </summary>
        private float[] compDiffuse;        // diffuse complement mesh color

        public static bool ShowNormals
        {
            get
            {
                return showNormals;
            }
            set
            {
                showNormals = value;
            }
        }

        public static bool FlatShadingEnabled
        {
            get
            {
                return flatShading;
            }
            set
            {
                flatShading = value;
            }
        }

        public Vector MeshMin
        {
            get
            {
                return meshMin;
            }
            private set
            {
                meshMin = value;
            }
        }

        public Vector MeshMax
        {
            get
            {
                return meshMax;
            }

            private set
            {
                meshMax = value;
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }

            set
            {
                fileName = value;
            }
        }

        public Color MeshColor
        {
            get
            {
                return meshColor;
            }

            set
            {
                // An equal color is ignored, leaving both diffuse arrays untouched.
                if (value != meshColor)
                {
                    meshColor = value;
                    // Channels are scaled from 0..255 to the 0..1 floats GL.Material takes, e.g.
                    // 102 becomes 0.4.
                    meshDiffuse[0] = value.R / 255.0f;
                    meshDiffuse[1] = value.G / 255.0f;
                    meshDiffuse[2] = value.B / 255.0f;
                    // Must follow the three writes, since the complement is computed from
                    // meshDiffuse rather than from value.
                    CalcComplementColor();
                }
            }
        }

        /// <summary>
        /// The opacity of the front faces, 0 to 1.
        /// </summary>
        public float AlphaChannel
        {
            get
            {
                return meshDiffuse[3];
            }

            set
            {
                // No clamping is done; the value goes straight into the front-face diffuse alpha.
                meshDiffuse[3] = value;
            }
        }

        /// <summary>
        /// Every triangle's three corners in turn.
        /// </summary>
        public Vector[] GlobalPoints
        {
            get
            {
                return globalPoints;
            }
        }

        public ModelStats ModelStats
        {
            get
            {
                ModelStats stats = new ModelStats();
                // Counts follow the active shading mode; e.g. a cube with 8 shared points and 36
                // indices reports 8 vertices and 12 triangles, and with flat shading 36 corners
                // and 12 triangles. The vertex counts, and the flat triangle count, are zero until
                // the first Draw has run Prepare.
                if (!FlatShadingEnabled)
                {
                    stats.VertexCount = vertexCount;
                    stats.TriangleCount = indices.Length / 3;
                }
                else
                {
                    stats.VertexCount = globalVertexCount;
                    stats.TriangleCount = globalVertexCount / 3;
                }

                return stats;
            }
        }

        /// <summary>
        /// Initializes meh with triangle array and indices array
        /// </summary>
        public Mesh(Vector[] points, int[] indices, List<Vector> globalPoints)
        {
            // Alpha starts at 1.0; MeshColor writes only the RGB channels, AlphaChannel the alpha.
            meshDiffuse = new float[] { DEFAULTCOLOR.R / 255.0f, DEFAULTCOLOR.G / 255.0f, DEFAULTCOLOR.B / 255.0f, 1.0f };
            // Replaced by CalcComplementColor during the MeshColor assignment below.
            compDiffuse = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };

            // meshDiffuse must already exist here because the setter writes into it.
            MeshColor = DEFAULTCOLOR;
            CalcComplementColor();

            // Any real coordinate lowers the minimum and raises the maximum; with no points both
            // keep these extremes.
            this.meshMin = new Vector(float.MaxValue, float.MaxValue, float.MaxValue);
            this.meshMax = new Vector(float.MinValue, float.MinValue, float.MinValue);

            this.points = points;

            // Copied into an array once; the caller's list is not kept.
            this.globalPoints = globalPoints.ToArray();

            this.indices = indices;

            // -1 marks a buffer not yet generated, which CleanUp relies on.
            this.indexVBO = -1;
            this.vertexVBO = -1;
            this.normalVBO = -1;
            this.lineVBO = -1;
            this.lineIndexVBO = -1;

            this.globalIndexVBO = -1;
            this.globalVertexVBO = -1;
            this.globalNormalVBO = -1;

            // Bounds come from the shared points only; the flat corners are not checked.
            foreach (Vector vertex in this.points)
                CheckVertex(vertex);
        }

        ~Mesh()
        {
        }

        /// <summary>
        /// Releases VBOs
        /// </summary>
        public List<int> CleanUp()
        {
            // Gathers only generated ids, in a fixed order, and returns them; no GL call is made
            // here, so deleting the buffers is up to the caller.
            List<int> indexes = new List<int>();
            if (indexVBO >= 0) indexes.Add(indexVBO);
            if (vertexVBO >= 0) indexes.Add(vertexVBO);
            if (normalVBO >= 0) indexes.Add(normalVBO);
            if (lineIndexVBO >= 0) indexes.Add(lineIndexVBO);
            if (lineVBO >= 0) indexes.Add(lineVBO);
            if (globalIndexVBO >= 0) indexes.Add(globalIndexVBO);
            if (globalVertexVBO >= 0) indexes.Add(globalVertexVBO);
            if (globalNormalVBO >= 0) indexes.Add(globalNormalVBO);

            // Resetting to -1 keeps a second CleanUp from returning the same ids again.
            indexVBO = -1;
            vertexVBO = -1;
            normalVBO = -1;
            lineVBO = -1;
            lineIndexVBO = -1;
            vertexCount = -1;

            globalIndexVBO = -1;
            globalVertexVBO = -1;
            globalNormalVBO = -1;

            // A zero lineCount stops DrawNormals from using the released line buffers.
            lineCount = 0;
            vertexCount = 0;

            return indexes;
        }

        /// <summary>
        /// Draws mesh; a metallic mesh takes its look from the texture the caller has bound.
        /// </summary>
        public void Draw(bool metallic)
        {
            // Buffers are built on the first draw, so a GL context must be current; this also
            // fills globalIndices, which the flat branch reads.
            if (!isPrepared) Prepare();

            // Front faces get the mesh color with its alpha, back faces the opaque complement.
            GL.Material(MaterialFace.Front, MaterialParameter.Diffuse, meshDiffuse);
            GL.Material(MaterialFace.Back, MaterialParameter.Diffuse, compDiffuse);

            GL.EnableClientState(ArrayCap.VertexArray);
            GL.EnableClientState(ArrayCap.NormalArray);
            // No per-vertex colors are read; appearance comes from the materials set above.
            GL.DisableClientState(ArrayCap.ColorArray);

            // The indexed path shares one normal per vertex across its triangles; the flat path
            // has a separate normal for each triangle corner.
            if (!FlatShadingEnabled)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, vertexVBO);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);

                GL.BindBuffer(BufferTarget.ArrayBuffer, normalVBO);
                GL.NormalPointer(NormalPointerType.Float, 0, 0);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexVBO);

                // The count is the length of the CPU-side indices array, three per triangle.
                GL.DrawElements(BeginMode.Triangles, indices.Length, DrawElementsType.UnsignedInt, 0);
            }
            else
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, globalVertexVBO);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);

                GL.BindBuffer(BufferTarget.ArrayBuffer, globalNormalVBO);
                GL.NormalPointer(NormalPointerType.Float, 0, 0);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, globalIndexVBO);

                GL.DrawElements(BeginMode.Triangles, globalIndices.Length, DrawElementsType.UnsignedInt, 0);
            }

            // Binding 0 again leaves later pointer calls elsewhere reading client memory instead
            // of these buffers.
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
        }

        /// <summary>
        /// Draws normal vectors
        /// </summary>
        public void DrawNormals()
        {
            // lineCount is nonzero only after Prepare, so normals appear once Draw has run; the
            // static ShowNormals applies to all meshes.
            if (ShowNormals && (lineCount > 0))
            {
                // Lighting is off so the plain green from Color3 is used; it is switched back on
                // afterwards whatever its earlier state.
                GL.Disable(EnableCap.Lighting);

                GL.EnableClientState(ArrayCap.VertexArray);
                GL.DisableClientState(ArrayCap.NormalArray);
                GL.Color3(Color.Green);

                GL.BindBuffer(BufferTarget.ArrayBuffer, lineVBO);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, lineIndexVBO);
                // lineCount counts endpoints, two per segment.
                GL.DrawElements(BeginMode.Lines, lineCount, DrawElementsType.UnsignedInt, 0);

                GL.Enable(EnableCap.Lighting);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Fills VBOs
        /// </summary>
        private void Prepare()
        {
            if (isPrepared)
                return;

            float length = 0.035f * (this.meshMax - this.meshMin).Length;

            GL.GenBuffers(1, out lineIndexVBO);
            GL.GenBuffers(1, out lineVBO);

            // Six floats per point: the point, then the point moved along its normal by length;
            // e.g. 4 points give 24 floats, lineCount 8 and 4 segments.
            float[] linepoints = new float[points.Length * 6];
            int i = 0;
            int j = 0;
            Vector tempVec;
            for (; i < points.Length; ++i)
            {
                tempVec = points[i];
                linepoints[j++] = tempVec.X;
                linepoints[j++] = tempVec.Y;
                linepoints[j++] = tempVec.Z;

                linepoints[j++] = tempVec.X + tempVec.Normal.X * length;
                linepoints[j++] = tempVec.Y + tempVec.Normal.Y * length;
                linepoints[j++] = tempVec.Z + tempVec.Normal.Z * length;
            }

            lineCount = linepoints.Length / 3;
            int[] lineindices = new int[lineCount];
            // Endpoints are already in drawing order, so the indices are just 0, 1, 2, ...
            for (i = 0; i < lineindices.Length; ++i) lineindices[i] = i;

            GL.BindBuffer(BufferTarget.ElementArrayBuffer, lineIndexVBO);
            GL.BufferData<int>(BufferTarget.ElementArrayBuffer, new IntPtr(lineindices.Length * sizeof(int)), lineindices, BufferUsageHint.StaticCopy);

            GL.BindBuffer(BufferTarget.ArrayBuffer, lineVBO);
            GL.BufferData<float>(BufferTarget.ArrayBuffer, new IntPtr(linepoints.Length * sizeof(float)), linepoints, BufferUsageHint.StaticCopy);

            // Create element array
            GL.GenBuffers(1, out indexVBO);

            GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexVBO);
            // The caller's indices are uploaded unchanged, so each entry must be a valid position
            // in points.
            GL.BufferData<int>(BufferTarget.ElementArrayBuffer, new IntPtr(indices.Length * sizeof(int)), indices, BufferUsageHint.StaticCopy);

            // Create VERTEXES/NORMALS arrays

            GL.GenBuffers(1, out vertexVBO);
            GL.GenBuffers(1, out normalVBO);

            // Positions and normals go into separate buffers in the same order, so index k selects
            // both for point k.
            float[] vertexes = new float[points.Length * 3];
            float[] normals = new float[points.Length * 3];

            i = 0;
            j = 0;

            for (; i < points.Length; ++i, j += 3)
            {
                tempVec = points[i];
                vertexes[j] = tempVec.X;
                vertexes[j + 1] = tempVec.Y;
                vertexes[j + 2] = tempVec.Z;

                normals[j] = tempVec.Normal.X;
                normals[j + 1] = tempVec.Normal.Y;
                normals[j + 2] = tempVec.Normal.Z;
            }

            // Equals points.Length.
            vertexCount = vertexes.Length / 3;

            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexVBO);
            GL.BufferData<float>(BufferTarget.ArrayBuffer, new IntPtr(vertexes.Length * sizeof(float)), vertexes, BufferUsageHint.StaticCopy);

            GL.BindBuffer(BufferTarget.ArrayBuffer, normalVBO);
            GL.BufferData<float>(BufferTarget.ArrayBuffer, new IntPtr(normals.Length * sizeof(float)), normals, BufferUsageHint.StaticCopy);

            // GLOBAL

            GL.GenBuffers(1, out globalIndexVBO);
            GL.GenBuffers(1, out globalVertexVBO);
            GL.GenBuffers(1, out globalNormalVBO);

            // Index i is corner i, so each run of three consecutive corners forms one triangle.
            globalIndices = new int[globalPoints.Length];
            float[] globalVertexes = new float[globalPoints.Length * 3];
            float[] globalNormals = new float[globalPoints.Length * 3];

            for (i = 0; i < globalIndices.Length; i++)
            {
                globalIndices[i] = i;
            }

            i = 0;
            j = 0;

            for (; i < globalPoints.Length; ++i, j += 3)
            {
                tempVec = globalPoints[i];
                globalVertexes[j] = tempVec.X;
                globalVertexes[j + 1] = tempVec.Y;
                globalVertexes[j + 2] = tempVec.Z;

                globalNormals[j] = tempVec.Normal.X;
                globalNormals[j + 1] = tempVec.Normal.Y;
                globalNormals[j + 2] = tempVec.Normal.Z;
            }

            // Equals globalPoints.Length; ModelStats divides it by 3 for the triangle count.
            globalVertexCount = globalVertexes.Length / 3;

            GL.BindBuffer(BufferTarget.ElementArrayBuffer, globalIndexVBO);
            GL.BufferData<int>(BufferTarget.ElementArrayBuffer, new IntPtr(globalIndices.Length * sizeof(int)), globalIndices, BufferUsageHint.StaticCopy);

            GL.BindBuffer(BufferTarget.ArrayBuffer, globalVertexVBO);
            GL.BufferData<float>(BufferTarget.ArrayBuffer, new IntPtr(globalVertexes.Length * sizeof(float)), globalVertexes, BufferUsageHint.StaticCopy);

            GL.BindBuffer(BufferTarget.ArrayBuffer, globalNormalVBO);
            GL.BufferData<float>(BufferTarget.ArrayBuffer, new IntPtr(globalNormals.Length * sizeof(float)), globalNormals, BufferUsageHint.StaticCopy);

            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

            // Finalize

            GC.Collect();

            // Set only after every buffer is filled.
            isPrepared = true;
        }

        /// <summary>
        /// Calculates extremums for bound box
        /// </summary>
        private void CheckVertex(Vector v)
        {
            // Each axis is handled separately, giving an axis-aligned box; e.g. points (1,5,0) and
            // (3,2,0) give min (1,2,0) and max (3,5,0).
            if (v.X < this.meshMin.X) this.meshMin.X = v.X;
            if (v.Y < this.meshMin.Y) this.meshMin.Y = v.Y;
            if (v.Z < this.meshMin.Z) this.meshMin.Z = v.Z;

            if (v.X > this.meshMax.X) this.meshMax.X = v.X;
            if (v.Y > this.meshMax.Y) this.meshMax.Y = v.Y;
            if (v.Z > this.meshMax.Z) this.meshMax.Z = v.Z;
        }

        /// <summary>
        /// Calcs complement color
        /// </summary>
        private void CalcComplementColor()
        {
            // Rounding undoes the division by 255, giving back the byte channels.
            byte Red = (byte)Math.Round(meshDiffuse[0] * 255);
            byte Green = (byte)Math.Round(meshDiffuse[1] * 255);
            byte Blue = (byte)Math.Round(meshDiffuse[2] * 255);

            // Grays map to white below 127 and to black from 127 up; e.g. (127,127,127) gives
            // black.
            if ((Red == Green) && (Red == Blue))
            {
                if (Red < 127)
                {
                    Blue = Green = Red = 255;
                }
                else
                {
                    Blue = Green = Red = 0;
                }
            }
            else
            {
                // Other colors are inverted per channel; the default (102,127,255) gives
                // (153,128,0).
                Red = (byte)(255 - Red);
                Green = (byte)(255 - Green);
                Blue = (byte)(255 - Blue);
            }

            compDiffuse[0] = Red / 255.0f;
            compDiffuse[1] = Green / 255.0f;
            compDiffuse[2] = Blue / 255.0f;
            // Back faces stay fully opaque.
            compDiffuse[3] = 1.0f;
        }
    }
}
