using System.Windows.Forms;

namespace STLView
{
    /// <summary>
    /// The model tree's TreeView. A right click selects the node under the mouse, so the context
    /// menu acts on that node.
    /// </summary>
    internal class MyTreeView : TreeView
    {
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode node = GetNodeAt(e.Location);
                if (node != null)
                    SelectedNode = node;
            }
            base.OnMouseDown(e);
        }
    }
}
