/*
 * Writes throwaway STL cubes with a chosen side length and x offset, in binary or ASCII form. Each
 * is a new file under the temp folder, and every format gets the same 12 triangles. Normals are
 * written as zero, so readers have to work from the corner order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace STLView.Tests
{
    /// <summary>
    /// Writes small STL files for the tests: an axis-aligned cube with outward corner order.
    /// </summary>
    static class StlFiles
    {
        public static string TempFile()
        {
            // A new GUID makes every call a distinct path. The files are not deleted here.
            return Path.Combine(Path.GetTempPath(), "stlview-" + Guid.NewGuid().ToString("N") + ".stl");
        }

        static IEnumerable<float[][]> CubeTriangles(float size, float x0)
        {
            // Bits of the corner index select the far side on each axis: bit 0 for x, bit 1 for y,
            // bit 2 for z. For example, i = 5 gives (x0 + size, 0, size).
            float[][] c = new float[8][];
            for (int i = 0; i < 8; i++)
                c[i] = new[] { x0 + ((i & 1) != 0 ? size : 0), (i & 2) != 0 ? size : 0, (i & 4) != 0 ? size : 0 };
            // Each quad lists a face's corners counter-clockwise seen from outside and splits into
            // (q0,q1,q2) and (q0,q2,q3): 6 faces give 12 triangles. The bottom face 0,2,3,1 has a
            // cross product pointing along −z.
            int[][] quads = { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } };
            foreach (int[] q in quads)
            {
                yield return new[] { c[q[0]], c[q[1]], c[q[2]] };
                yield return new[] { c[q[0]], c[q[2]], c[q[3]] };
            }
        }

        public static string Cube(float size, float x0 = 0, bool binary = true, string header = "cube")
        {
            string fileName = TempFile();
            if (binary)
            {
                using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
                {
                    // The header is padded with zeros to the 80 bytes binary STL requires, so its
                    // text must fit in 80 bytes.
                    byte[] head = new byte[80];
                    Encoding.ASCII.GetBytes(header).CopyTo(head, 0);
                    writer.Write(head);
                    // An int, so the triangle count takes 4 bytes after the header.
                    writer.Write(12);
                    foreach (float[][] t in CubeTriangles(size, x0))
                    {
                        // Each record is a zero normal, nine corner floats and a 2-byte attribute:
                        // 50 bytes. The file is 84 + 12 × 50 = 684 bytes.
                        for (int i = 0; i < 3; i++) writer.Write(0f);
                        foreach (float[] p in t) foreach (float v in p) writer.Write(v);
                        writer.Write((ushort)0);
                    }
                }
            }
            else
            {
                StringBuilder text = new StringBuilder("solid cube\n");
                foreach (float[][] t in CubeTriangles(size, x0))
                {
                    text.Append(" facet normal 0 0 0\n  outer loop\n");
                    foreach (float[] p in t)
                        text.AppendFormat(CultureInfo.InvariantCulture, "   vertex {0:e} {1:e} {2:e}\n", p[0], p[1], p[2]);
                    text.Append("  endloop\n endfacet\n");
                }
                File.WriteAllText(fileName, text.Append("endsolid cube\n").ToString());
            }
            return fileName;
        }
    }
}
