/*
 * Builds a borderless, centred splash window with the logo on the left and a two-line title beside
 * it, kept off the taskbar.
 */
using System.Drawing;
using System.Windows.Forms;

namespace STLView
{
    /// <summary>
    /// The splash shown while the main window starts.
    /// </summary>
    internal class FormLoader : Form
    {
        public FormLoader()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 140);
            BackColor = Color.White;

            PictureBox logo = new PictureBox();
            logo.Image = Properties.Resources.mwlogo;
            logo.SizeMode = PictureBoxSizeMode.CenterImage;
            logo.Dock = DockStyle.Left;
            logo.Width = 100;

            Label title = new Label();
            title.Text = "STLView" + "\n" + "Loading...";
            title.Font = new Font("Arial", 16F, FontStyle.Bold);
            title.TextAlign = ContentAlignment.MiddleLeft;
            title.Dock = DockStyle.Fill;

            // Docking runs from the back of the z-order, so the logo, added last, claims its
            // 100-pixel strip before the title fills the rest.
            Controls.Add(title);
            Controls.Add(logo);
        }
    }
}
