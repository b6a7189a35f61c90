/*
 * Exercises the reading and writing side without the window. STLReader reads binary and ASCII
 * cubes and rejects other content. TransformationData builds its matrix in a fixed order, and a
 * mirrored read keeps the triangles facing outward. ConvertFiles exports several files with their
 * own matrices. Reload re-reads a changed file while keeping appearance, and RegAccess keeps the
 * recent-files list in order.
 */
using System;
using System.IO;
using Xunit;

namespace STLView.Tests
{
    public class ReaderTests
    {
        /// <summary>
        /// The matrix is only assigned when one is given, so the reader otherwise keeps its own
        /// default TransformationMatrix.
        /// </summary>
        static STLReader Read(string fileName, Matrix4 matrix = null)
        {
            STLReader reader = new STLReader();
            if (matrix != null)
                reader.TransformationMatrix = matrix;
            reader.ReadFile(fileName);
            return reader;
        }

        [Fact]
        public void ReadsBinaryAndAsciiFilesAndRefusesOthers()
        {
            // A binary file whose header starts with "solid" is still read as binary, by its size.
            foreach (string fileName in new[] { StlFiles.Cube(20, 5), StlFiles.Cube(20, 5, false), StlFiles.Cube(20, 5, true, "solid cube") })
            {
                // All three variants describe the same cube of 20 starting at x = 5, so x runs
                // from 5 to 25 and z up to 20.
                Mesh mesh = Read(fileName).Mesh;
                Assert.Equal(12, mesh.ModelStats.TriangleCount);
                // GlobalPoints holds three separate points per triangle: 12 × 3 = 36.
                Assert.Equal(36, mesh.GlobalPoints.Length);
                Assert.Equal(5, mesh.MeshMin.X);
                Assert.Equal(25, mesh.MeshMax.X);
                Assert.Equal(20, mesh.MeshMax.Z);
                Assert.Equal(fileName, mesh.FileName);
            }

            string text = StlFiles.TempFile();
            File.WriteAllText(text, "hello world\nthis is no stl\n");
            // Text that is not STL raises IOException, while an ASCII file with a two-coordinate
            // vertex raises ArgumentException.
            Assert.Throws<IOException>(() => Read(text));
            File.WriteAllText(text, "solid broken\n facet normal 0 0 1\n  outer loop\n   vertex 1 2\n   vertex 1 2 3\n   vertex 3 2 1\n");
            Assert.Throws<ArgumentException>(() => Read(text));
        }

        [Fact]
        public void TransformationComposesTranslationRotationMirrorAndScale()
        {
            TransformationData data = new TransformationData();
            // With every step disabled, as on a new instance, the matrix is the identity.
            Assert.True(data.GetTransformationMatrix().IsUnit);

            data.TranslationEnabled = data.RotationEnabled = data.MirroringEnabled = data.ScalingEnabled = true;
            data.TransX = 10;
            data.RotAngle = 90;                 // about Z, the default axis
            data.MirrorAxis = TransformationData.Axis.Y;
            data.MirrorOffset = 5;
            data.ScaleFactor = 2;
            Vector moved = data.GetTransformationMatrix() * new Vector(1, 2, 3);

            // (1,2,3) -> (11,2,3) -> (-2,11,3) -> mirrored at y = 5: (-2,-1,3) -> (-4,-2,6)
            Assert.Equal(-4, moved.X, 4);
            Assert.Equal(-2, moved.Y, 4);
            Assert.Equal(6, moved.Z, 4);

            TransformationData copy = data.Clone();
            copy.TransX = 0;
            // Clone gives an independent copy: changing the copy's TransX leaves the original at
            // 10.
            Assert.Equal(10, data.TransX);
        }

        [Fact]
        public void ReadingWithAMirrorKeepsTheTrianglesFacingOut()
        {
            // MirrorAxis is left at its default. The cube's x range 0 to 10, mirrored at 50,
            // becomes 90 to 100, which is what the asserts and the centre (95, 5, 5) expect.
            TransformationData data = new TransformationData { MirroringEnabled = true, MirrorOffset = 50 };
            Mesh mesh = Read(StlFiles.Cube(10), data.GetTransformationMatrix()).Mesh;

            Assert.Equal(90, mesh.MeshMin.X);
            Vector center = new Vector(95, 5, 5);
            for (int i = 0; i < mesh.GlobalPoints.Length; i += 3)
            {
                Vector a = mesh.GlobalPoints[i], b = mesh.GlobalPoints[i + 1], c = mesh.GlobalPoints[i + 2];
                Vector u = b - a, w = c - a, mid = a - center;
                // This is (u × w) · (a − centre), which is positive when the triangle's winding
                // normal points away from the cube's centre. A mirror reverses winding, so this
                // only holds if reading puts the corners back in outward order.
                float outward = (u.Y * w.Z - u.Z * w.Y) * mid.X + (u.Z * w.X - u.X * w.Z) * mid.Y + (u.X * w.Y - u.Y * w.X) * mid.Z;
                Assert.True(outward > 0, "triangle " + i / 3 + " faces in");
            }
            foreach (Vector corner in mesh.GlobalPoints)
            {
                Vector toCorner = corner - center;
                // Each vertex normal must also point away from the centre.
                Assert.True(toCorner.X * corner.Normal.X + toCorner.Y * corner.Normal.Y + toCorner.Z * corner.Normal.Z > 0);
            }
        }

        [Fact]
        public void ExportWritesEveryTriangleTransformedAndReadsBack()
        {
            string first = StlFiles.Cube(10), second = StlFiles.Cube(4, 20, false);
            Matrix4 moved = new Matrix4();
            // The first cube is moved up 100 to z 100 to 110; the second, 4 wide at x 20, stays at
            // z 0 to 4. Together they span Z from 0 to 110 and reach X 24, with 12 + 12 triangles.
            moved.SetTranslation(0, 0, 100);
            foreach (bool binary in new[] { true, false })
            {
                string output = StlFiles.TempFile();
                STLReader.ConvertFiles(output, binary, new[] { moved, new Matrix4() }, new[] { first, second });

                // ASCII output starts with "solid" and binary output does not, so the flag is tied
                // to the file's start.
                Assert.Equal(binary, File.ReadAllText(output).StartsWith("solid") == false);
                Mesh mesh = Read(output).Mesh;
                Assert.Equal(24, mesh.ModelStats.TriangleCount);
                Assert.Equal(0, mesh.MeshMin.Z);
                Assert.Equal(110, mesh.MeshMax.Z);
                Assert.Equal(24, mesh.MeshMax.X);
            }
        }

        [Fact]
        public void ReloadReadsTheChangedFileAndKeepsColourAndTransparency()
        {
            string fileName = StlFiles.Cube(10);
            STLReader reader = Read(fileName);
            reader.Mesh.MeshColor = System.Drawing.Color.Green;
            reader.Mesh.AlphaChannel = 0.4f;
            File.Copy(StlFiles.Cube(30), fileName, true);
            // Reload applies the reader's current matrix, so the 30 cube moved by 1 ends at x =
            // 31.
            reader.TransformationMatrix.SetTranslation(1, 0, 0);

            reader.Reload();

            Assert.Equal(31, reader.Mesh.MeshMax.X);
            Assert.Equal(System.Drawing.Color.Green, reader.Mesh.MeshColor);
            Assert.Equal(0.4f, reader.Mesh.AlphaChannel);
        }

        [Fact]
        public void RecentFilesComeMostRecentFirstWithoutRepeats()
        {
            string a = StlFiles.TempFile(), b = StlFiles.TempFile();
            // b is added between two adds of a, so a must move back to the front rather than
            // appear twice. Only the first two entries are checked because the list can hold other
            // files.
            RegAccess.AddMRU(a);
            RegAccess.AddMRU(b);
            RegAccess.AddMRU(a);
            string[] files = RegAccess.GetMRU();
            Assert.Equal(new[] { a, b }, new[] { files[0], files[1] });
            Assert.Single(files, f => f == a);
        }
    }
}
