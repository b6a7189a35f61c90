/*
 * Holds one loaded model's mesh, reader, file name, display flags and transformation; IsVisible
 * starts false, so the renderer skips the model until it is set.
 */
namespace STLView;

class Model
{
    public Model()
    {
        Transformation = new TransformationData();
    }

    public Mesh Mesh { get; set; }
    public STLReader Reader { get; set; }
    public string FileName { get; set; }
    public bool ShowNormals { get; set; }
    public bool Metallic { get; set; }
    public bool IsVisible { get; set; }
    public TransformationData Transformation { get; set; }
}
