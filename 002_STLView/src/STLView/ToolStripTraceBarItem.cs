using System.Windows.Forms;

namespace STLView
{
    /// <summary>
    /// A TrackBar hosted in a menu.
    /// </summary>
    internal class ToolStripTraceBarItem : ToolStripControlHost
    {
        public ToolStripTraceBarItem() : base(new TrackBar())
        {
        }

        public TrackBar TrackBar
        {
            get { return (TrackBar)Control; }
        }
    }
}
