using System;

namespace MeldeRix.Graphics
{
    /// <summary>
    /// Merges the RedrawRequired events of any number of renderers into one event whose sender is
    /// the broadcaster, not the renderer.
    /// </summary>
    public class RedrawRequiredBroadcaster
    {
        /// <summary>
        /// Registers the specified renderer.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        public void Register(Renderer renderer)
        {
            renderer.RedrawRequired += new EventHandler(renderer_PreparedObjectForRenderingInBackground);
        }


        /// <summary>
        /// Unregisters the specified renderer.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        public void Unregister(Renderer renderer)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // subscription made by Register. For an unregistered renderer it does nothing.
            // Registering a renderer twice makes it notify twice.
            renderer.RedrawRequired -= new EventHandler(renderer_PreparedObjectForRenderingInBackground);
        }


        /// <summary>
        /// Handles the PreparedObjectForRenderingInBackground event of the renderer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void renderer_PreparedObjectForRenderingInBackground(object sender, EventArgs e)
        {
            // With no listeners the notification is dropped.
            if (RedrawRequired != null)
            {
                // Forward notification to listeners.
                RedrawRequired(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when a Renderer requests to refresh its contents.
        /// </summary>
        public event EventHandler RedrawRequired;
    }
}
