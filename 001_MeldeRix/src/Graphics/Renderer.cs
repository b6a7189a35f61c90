using System;

namespace MeldeRix.Graphics
{
    /// <summary>
    /// Something that draws into a viewer and says when its picture has to be drawn again.
    /// </summary>
    public class Renderer
    {
        public event EventHandler RedrawRequired;

        protected virtual void OnRedrawRequired()
        {
            if (RedrawRequired != null)
            {
                RedrawRequired(this, EventArgs.Empty);
            }
        }
    }
}
