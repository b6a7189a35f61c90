namespace STLView
{
    /// <summary>
    /// Vertex and triangle counts of one mesh or, added up, of several.
    /// </summary>
    internal class ModelStats
    {
        public int VertexCount { get; set; }
        public int TriangleCount { get; set; }

        public static ModelStats operator +(ModelStats a, ModelStats b)
        {
            return new ModelStats
            {
                VertexCount = a.VertexCount + b.VertexCount,
                TriangleCount = a.TriangleCount + b.TriangleCount
            };
        }
    }
}
