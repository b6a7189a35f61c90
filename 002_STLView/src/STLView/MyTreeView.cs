using System.Windows.Forms;

namespace STLView
{
    /// <summary>
    /// The model tree's TreeView.
    /// </summary>
    internal class MyTreeView : TreeView
    {
    }
}
