/*
 * Loads an STL file, binary or ASCII, into a Mesh, and writes several files into one combined STL
 * file. ReadFile picks the format from the file's size and first bytes. ReadASCIIFile or
 * ReadBinaryFile then put each triangle into three reused corner vectors, move them by
 * TransformationMatrix, compute a face normal and pass them to AddVectors. AddVectors keeps an
 * unmerged copy of every corner and merges equal corners through a dictionary, summing their
 * normals; MergePoints then averages those normals and orders the merged vertices by index. The
 * transform and mirror fields are set at the start of ReadFile and are read by every later
 * TransformTriangle and TransformNormal call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace STLView
{
    /// <summary>
    /// Holds the last mesh read; one instance can read several files in turn, and each ReadFile
    /// call replaces Mesh.
    /// </summary>
    internal class STLReader
    {
        public Mesh Mesh { get; private set; }

        public string FileName { get; private set; }

        /// <summary>
        /// Applied to every corner while reading.
        /// </summary>
        public Matrix4 TransformationMatrix { get; set; } = new Matrix4();

        private bool transform;       // whether TransformationMatrix moves anything
        private bool mirror;          // whether it turns the triangles inside out

        public STLReader()
        {
        }

        public void ReadFile(String fileName)
        {
            // Mesh is cleared first so that, if reading throws, it is null rather than the
            // previous file's mesh; Reload puts the old mesh back itself.
            this.Mesh = null;
            this.FileName = fileName;
            // Both flags are fixed here for the whole read, so a change to TransformationMatrix
            // takes effect only on the next ReadFile. A negative determinant means the matrix
            // reverses orientation, for example a scale of -1 on one axis.
            transform = !TransformationMatrix.IsUnit;
            mirror = TransformationMatrix.Determinant < 0;
            FormMain.ReportProgress("Reading STL File");

            using (FileStream fileStr = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                byte[] firstBytes = new byte[10];
                int numRead = fileStr.Read(firstBytes, 0, firstBytes.Length);
                // numRead can be fewer than 10 on a very short file, so only the bytes actually
                // read are decoded.
                string possSolid = System.Text.Encoding.ASCII.GetString(firstBytes, 0, numRead);
                bool isASCII = false;
                // Binary STL is an 80-byte header, a 4-byte triangle count and 50 bytes per
                // triangle; a count of 2 gives 84 + 100 = 184 bytes. isASCII is set true when the
                // file length matches that size exactly.
                if (fileStr.Length > 84)
                {
                    fileStr.Seek(80, SeekOrigin.Begin);
                    byte[] numTriangles = new byte[4];
                    fileStr.Read(numTriangles, 0, numTriangles.Length);
                    int numTri = BitConverter.ToInt32(numTriangles, 0);
                    int expectedBinaryFileSize = 84 + numTri * 50;

                    int realFileSize = (int)fileStr.Length;
                    isASCII = expectedBinaryFileSize == realFileSize;
                }
                // Both readers expect the stream to start at its beginning.
                fileStr.Seek(0, SeekOrigin.Begin);

                // A file goes to the ASCII reader only when its length does not match the binary
                // layout and it begins with "solid" in any letter case. Everything else is read as
                // binary, including a file that begins with "solid" but whose length matches the
                // binary size.
                if (!isASCII && possSolid.ToLower().StartsWith("solid"))
                {
                    this.Mesh = ReadASCIIFile(fileStr, fileName);
                }
                else
                {
                    this.Mesh = ReadBinaryFile(fileStr, fileName);
                }
            }
        }

        /// <summary>
        /// Reads FileName again with the current TransformationMatrix; the new mesh keeps the
        /// colour and transparency of the old one.
        /// </summary>
        public void Reload()
        {
            Mesh oldMesh = this.Mesh;
            try
            {
                ReadFile(FileName);
            }
            catch
            {
                // A failed reload keeps the old mesh, so the next one still finds its colour.
                this.Mesh = oldMesh;
                // Rethrows with the original stack, so the caller still sees the failure after the
                // old mesh is restored.
                throw;
            }
            // oldMesh is null when nothing was read before, so there is no colour to carry over.
            if (oldMesh != null)
            {
                this.Mesh.MeshColor = oldMesh.MeshColor;
                this.Mesh.AlphaChannel = oldMesh.AlphaChannel;
            }
        }

        /// <summary>
        /// Writes the triangles of all files, each with its matrix applied, into one binary or
        /// ASCII STL file.
        /// </summary>
        public static void ConvertFiles(string outFileName, bool binary, Matrix4[] matrices, string[] fileNames)
        {
            // Collects Mesh.GlobalPoints of every file in turn; the writing loops below treat each
            // run of three entries as one triangle.
            List<Vector> corners = new List<Vector>();
            STLReader reader = new STLReader();
            for (int i = 0; i < fileNames.Length; i++)
            {
                // matrices is indexed in step with fileNames, so it needs at least as many
                // entries.
                reader.TransformationMatrix = matrices[i];
                reader.ReadFile(fileNames[i]);
                corners.AddRange(reader.Mesh.GlobalPoints);
            }

            FormMain.ReportProgress("Writing STL File");
            // Integer division: entries beyond the last full group of three are not written.
            int triangleCount = corners.Count / 3;
            Vector normal = new Vector();
            using (FileStream fileStr = File.Create(outFileName))
            {
                if (binary)
                {
                    // Each triangle is written as 12 floats (normal, then three corners) plus a
                    // 2-byte zero attribute, 50 bytes in all, which matches the size test in
                    // ReadFile.
                    BinaryWriter writer = new BinaryWriter(fileStr);
                    // The header text is padded with zero bytes to exactly 80 bytes.
                    byte[] header = new byte[80];
                    Encoding.ASCII.GetBytes("Binary STL written by STLView").CopyTo(header, 0);
                    writer.Write(header);
                    writer.Write(triangleCount);
                    for (int i = 0; i < triangleCount; i++)
                    {
                        // The normal is recomputed from the corner order, not taken from the
                        // source files, and the one normal object is reused for every triangle.
                        reader.CalcNormal(corners[3 * i], corners[3 * i + 1], corners[3 * i + 2], normal);
                        foreach (Vector v in new[] { normal, corners[3 * i], corners[3 * i + 1], corners[3 * i + 2] })
                        {
                            writer.Write(v.X);
                            writer.Write(v.Y);
                            writer.Write(v.Z);
                        }
                        writer.Write((ushort)0);
                    }
                    writer.Flush();
                }
                else
                {
                    StreamWriter writer = new StreamWriter(fileStr, Encoding.ASCII);
                    writer.WriteLine("solid STLView");
                    for (int i = 0; i < triangleCount; i++)
                    {
                        reader.CalcNormal(corners[3 * i], corners[3 * i + 1], corners[3 * i + 2], normal);
                        writer.WriteLine("facet normal " + FormatVector(normal));
                        writer.WriteLine("  outer loop");
                        for (int j = 0; j < 3; j++)
                            writer.WriteLine("    vertex " + FormatVector(corners[3 * i + j]));
                        writer.WriteLine("  endloop");
                        writer.WriteLine("endfacet");
                    }
                    writer.WriteLine("endsolid STLView");
                    writer.Flush();
                }
            }
            FormMain.ProgressFinished();
        }

        private static string FormatVector(Vector v)
        {
            // InvariantCulture keeps '.' as the decimal separator whatever the system locale,
            // matching the InvariantCulture parsing in ParseVector.
            return string.Format(CultureInfo.InvariantCulture, "{0:e6} {1:e6} {2:e6}", v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Moves the triangle's corners by TransformationMatrix. Where the matrix mirrors, two
        /// corners swap places, so the corner order and the normal taken from it still face out.
        /// </summary>
        private void TransformTriangle(Vector[] corners)
        {
            // transform is false for a unit matrix, so the corners are left as read.
            if (!transform)
                return;

            // The corners are changed in place because the readers pass the same array to
            // CalcNormal and AddVectors afterwards.
            foreach (Vector corner in corners)
            {
                Vector moved = TransformationMatrix * corner;
                corner.X = moved.X;
                corner.Y = moved.Y;
                corner.Z = moved.Z;
            }
            // Swapping corners 1 and 2 reverses the winding, so (a, b, c) becomes (a, c, b), and
            // the sign of CalcNormal's cross product flips back.
            if (mirror)
            {
                // The copy keeps corner 1's old coordinates while they are overwritten.
                Vector swap = new Vector(corners[1]);
                corners[1].X = corners[2].X;
                corners[1].Y = corners[2].Y;
                corners[1].Z = corners[2].Z;
                corners[2].X = swap.X;
                corners[2].Y = swap.Y;
                corners[2].Z = swap.Z;
            }
        }

        /// <summary>
        /// Turns a normal read from the file as the matrix turns the corners.
        /// </summary>
        private void TransformNormal(Vector normal)
        {
            if (!transform)
                return;

            // Only called for a normal taken from the file, which has not been through
            // TransformTriangle. It is turned by GetRotationMatrix rather than by the full matrix
            // used on the corners.
            Vector turned = TransformationMatrix.GetRotationMatrix() * normal;
            normal.X = turned.X;
            normal.Y = turned.Y;
            normal.Z = turned.Z;
        }

        public void ConvertFile(string inFileName, string outFileName)
        {

            using (FileStream fileStr = File.Open(inFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {

            }
        }

        /// <summary>
        /// Parses the text line by line. Every line containing "normal" loads the file's normal
        /// into the shared normal vector. A line starting with "vertex" is taken together with the
        /// next two lines as the triangle's corners, so the three vertex lines must follow each
        /// other directly.
        /// </summary>
        private Mesh ReadASCIIFile(FileStream fileStr, String fileName)
        {
            long fileLength = fileStr.Length;

            List<int> indices = new List<int>();
            // Maps each distinct corner, by Vector's own equality, to its merged index; the keys
            // become the merged vertices.
            Dictionary<Vector, int> map = new Dictionary<Vector, int>();
            List<Vector> globalVectors = new List<Vector>(); // all not merged vectors

            int faceCnt = 0;
            int charError = 0;

            // The three corners and the normal are reused for every triangle, and AddVectors
            // stores copies. All three corners refer to the one normal, whose Index starts at 1
            // and is later used to count contributions.
            Vector vec1 = new Vector();
            Vector vec2 = new Vector();
            Vector vec3 = new Vector();
            Vector normal = new Vector();
            normal.Index = 1;
            vec1.Normal = normal;
            vec2.Normal = normal;
            vec3.Normal = normal;
            Vector[] cashedVecs = { vec1, vec2, vec3 };

            using (StreamReader sr = new StreamReader(fileStr))
            {
                while (!sr.EndOfStream)
                {
                    if (FormMain.CancelFlagSet)
                        throw new OperationCanceledException();

                    string line = sr.ReadLine();
                    if (string.IsNullOrEmpty(line))
                        continue;

                    // Counts characters consumed to drive the progress percentage; one is added
                    // for the line break that ReadLine strips.
                    charError += line.Length + 1; // + LF
                    line = line.Trim();

                    if (line.StartsWith("facet")) faceCnt++;

                    // Matches "facet normal" lines; the text after "normal" must hold exactly
                    // three numbers or the read fails.
                    int idx = line.IndexOf("normal");
                    if (idx >= 0)
                    {
                        if (!ParseVector(normal, line.Substring(idx + 6))) throw new ArgumentException("Could not parse normal!");
                    }

                    if (line.StartsWith("vertex"))
                    {
                        //facet normal -7.071100e-01 -1.582877e-01 -6.896305e-01
                        //    outer loop
                        //        vertex 1.038418e+01 4.687500e+01 0.000000e+00
                        //        vertex 9.978702e+00 4.687500e+01 -7.215328e-01
                        //        vertex 8.430398e+00 4.687500e+01 0.000000e+00
                        //    endloop
                        //endfacet
                        string v1 = line.Substring(6);
                        // After trimming, Substring(6) drops the word "vertex"; the next two lines
                        // are read straight away as the second and third corners.
                        line = sr.ReadLine();
                        charError += line.Length + 1;
                        line = line.Trim();
                        string v2 = line.Substring(6);
                        line = sr.ReadLine();
                        charError += line.Length + 1;
                        line = line.Trim();
                        string v3 = line.Substring(6);
                        if (!ParseVector(vec1, v1)) throw new ArgumentException("Could not parse vector 1!");
                        if (!ParseVector(vec2, v2)) throw new ArgumentException("Could not parse vector 2!");
                        if (!ParseVector(vec3, v3)) throw new ArgumentException("Could not parse vector 3!");

                        // The corners are transformed first and the normal is computed from the
                        // moved corners. Only for a degenerate triangle is the normal parsed from
                        // the file kept, and it is then turned to match.
                        TransformTriangle(cashedVecs);
                        if (!CalcNormal(vec1, vec2, vec3, normal))
                            TransformNormal(normal);

                        AddVectors(map, indices, globalVectors, cashedVecs);
                    }

                    // For example, 5000 characters read from a 20000-byte file reports 25.
                    int procent = (int)(((float)charError / fileLength) * 100);
                    FormMain.ReportProgress(procent);
                }
            }

            FormMain.ReportProgress("Merging Data");
            FormMain.ReportProgress(0);

            Vector[] vertices = MergePoints(map);
            FormMain.ProgressFinished();

            // The mesh gets the merged vertices, three merged indices per triangle, and the
            // unmerged corners.
            Mesh _retStlData = new Mesh(vertices, indices.ToArray(), globalVectors) { FileName = fileName };
            return _retStlData;
        }

        private bool ParseVector(Vector v, string text)
        {
            // Tabs become spaces and empty entries are dropped, so any run of spaces or tabs
            // separates the numbers. Anything other than three tokens returns false, while a token
            // that is not a number makes float.Parse throw.
            string[] parts = text.Trim().Replace('\t', ' ').Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3)
                return false;

            v.X = float.Parse(parts[0], CultureInfo.InvariantCulture);
            v.Y = float.Parse(parts[1], CultureInfo.InvariantCulture);
            v.Z = float.Parse(parts[2], CultureInfo.InvariantCulture);

            return true;
        }

        /// <summary>
        /// Same parsing as above, but it returns a new Vector, or null when the text does not hold
        /// three tokens.
        /// </summary>
        private Vector ParseVector(string text)
        {
            string[] parts = text.Trim().Replace('\t', ' ').Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3)
                return null;

            Vector ret = new Vector(float.Parse(parts[0], CultureInfo.InvariantCulture),
                                           float.Parse(parts[1], CultureInfo.InvariantCulture),
                                           float.Parse(parts[2], CultureInfo.InvariantCulture));

            return ret;
        }

        private unsafe Mesh ReadBinaryFile(FileStream fileStr, string fileName)
        {
            // The whole file is read into memory at once.
            byte[] fileData = new byte[fileStr.Length];
            int readBytes = fileStr.Read(fileData, 0, fileData.Length);
            if (readBytes != fileData.Length)
                throw new IOException("Error reading file!");

            // At least the 80-byte header and the 4-byte count must be present.
            if (fileData.Length < 84)
                throw new IOException("Error reading file!");

            int offset = 80; //skip initial 80 header
            int numTriangles;
            fixed (byte* pfileData = &fileData[0])
            {
                // Reads the count as a 32-bit int at byte 80, in the machine's byte order.
                numTriangles = *(int*)(pfileData + offset);
                offset += 4;
            }

            // Each triangle takes 50 bytes, but the last one's 2-byte attribute may be missing
            // because it is never read; a count of 2 needs at least 98 bytes after the header. The
            // long cast keeps a huge count from overflowing int.
            if (numTriangles < 0 || (long)numTriangles * 50 - 2 > fileData.Length - offset)
                throw new IOException("Invalid triangle count!");

            List<int> indices = new List<int>(3 * numTriangles);
            Dictionary<Vector, int> map = new Dictionary<Vector, int>();
            List<Vector> globalVectors = new List<Vector>(); // all not merged vectors

            int onePercent = numTriangles / 50;
            if (onePercent < 0) onePercent = 1;
            int oldPerc = 0;

            Vector vec1 = new Vector();
            Vector vec2 = new Vector();
            Vector vec3 = new Vector();
            Vector normal = new Vector();
            normal.Index = 1;
            vec1.Normal = normal;
            vec2.Normal = normal;
            vec3.Normal = normal;
            Vector[] cashedVecs = { vec1, vec2, vec3 };

            for (int i = 0; i < numTriangles; i++)
            {
                if (FormMain.CancelFlagSet)
                    throw new OperationCanceledException();

                // Per triangle, the stored normal takes 12 bytes at startPos, then come three
                // corners of 12 bytes each, then 2 attribute bytes that are skipped.
                int startPos = offset;
                offset += 12;
                vec1.Load(fileData, offset);
                offset += 12;
                vec2.Load(fileData, offset);
                offset += 12;
                vec3.Load(fileData, offset);
                offset += 12;
                TransformTriangle(cashedVecs);

                // The normal computed from the transformed corners wins. The stored normal is
                // loaded only when the triangle is degenerate, and it is then turned to match.
                if (!CalcNormal(vec1, vec2, vec3, normal))
                {
                    normal.Load(fileData, startPos); // if wrong normal, use the read one
                    TransformNormal(normal);
                }

                AddVectors(map, indices, globalVectors, cashedVecs);

                offset += 2;

                // Gives the percentage of bytes consumed. It is reported only when it rises, so
                // the form is not updated for every triangle.
                int procent = (int)Math.Round((double)(offset * 100f / fileStr.Length));
                if (procent > oldPerc)
                {
                    oldPerc = procent;
                    FormMain.ReportProgress(procent);
                }
            }

            FormMain.ReportProgress("Merging Data");
            FormMain.ReportProgress(0);
            Vector[] vertices = MergePoints(map);
            FormMain.ProgressFinished();

            Mesh _retStlData = new Mesh(vertices, indices.ToArray(), globalVectors) { FileName = fileName };
            return _retStlData;
        }

        /// <summary>
        /// Takes the cross product of (v2 - v1) and (v3 - v1) and scales it to unit length;
        /// (0,0,0), (1,0,0), (0,1,0) give (0,0,1). It returns false and leaves normal untouched for
        /// a zero-area triangle (squared length not above float.Epsilon) or a NaN result, so
        /// callers can fall back to the file's normal.
        /// </summary>
        private bool CalcNormal(Vector v1, Vector v2, Vector v3, Vector normal)
        {
            bool ret = false;
            float ax = v2.X - v1.X;
            float ay = v2.Y - v1.Y;
            float az = v2.Z - v1.Z;
            float bx = v3.X - v1.X;
            float by = v3.Y - v1.Y;
            float bz = v3.Z - v1.Z;

            float nx = ay * bz - az * by;
            float ny = az * bx - ax * bz;
            float nz = ax * by - ay * bx;

            float len = nx * nx + ny * ny + nz * nz;
            if (len > float.Epsilon)
            {
                float invLen = (float)(1d / Math.Sqrt(len));
                nx *= invLen;
                ny *= invLen;
                nz *= invLen;
                if (!float.IsNaN(nx) && !float.IsNaN(ny) && !float.IsNaN(nz))
                {
                    normal.X = nx;
                    normal.Y = ny;
                    normal.Z = nz;
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Each corner is stored as an unmerged copy in globalVectors and, the first time an equal
        /// corner appears, as a copy used as a dictionary key whose Index is the next free number.
        /// indices receives the merged index of each corner in order, three per triangle.
        /// </summary>
        private void AddVectors(Dictionary<Vector, int> map, List<int> indices, List<Vector> globalVectors, params Vector[] vectors)
        {
            foreach (Vector v in vectors)
            {
                Vector gv = new Vector(v);
                // A copy of its own, so the normals summed into the merged vertex below leave the
                // flat-shading corner with its face's normal.
                globalVectors.Add(new Vector(v));

                int idx;
                if (!map.TryGetValue(v, out idx))
                {
                    gv.Index = map.Count;
                    map[gv] = gv.Index;
                    indices.Add(gv.Index);
                }
                else
                {
                    indices.Add(idx);
                    // For a corner already present, its normal is summed onto Vector.LastV1's
                    // normal, or onto Vector.LastV2's when LastV1 is v itself. That normal's Index
                    // counts the contributions for MergePoints.
                    if (!object.ReferenceEquals(v, Vector.LastV1))
                    {
                        Vector.LastV1.Normal.AddThis(v.Normal);
                        Vector.LastV1.Normal.Index++;
                    }
                    else
                    {
                        Vector.LastV2.Normal.AddThis(v.Normal);
                        Vector.LastV2.Normal.Index++;
                    }
                }
            }
        }

        /// <summary>
        /// Each merged vertex's summed normal is divided by its count and then normalized; a vertex
        /// shared by three faces has Index 3 and is scaled by 1/3.
        /// </summary>
        private Vector[] MergePoints(Dictionary<Vector, int> map)
        {
            Vector[] vertices = new Vector[map.Count];
            int idx = 0;
            foreach (Vector v in map.Keys)
            {
                if (v.Normal.Index > 1) // we added the same vertex multiple times
                {
                    v.Normal.MultiplyThis(1.0f / v.Normal.Index);
                }
                v.Normal.Normalize();
                vertices[idx++] = v;
            }

            // Dictionary key order is not relied on: sorting by Index puts each vertex at the
            // array position that indices refers to.
            Array.Sort(vertices, (_v1, _v2) => 
            {
                if (_v1.Index == _v2.Index) return 0;
                return (_v1.Index < _v2.Index) ? -1 : 1;
            });

            return vertices;
        }
    }
}
