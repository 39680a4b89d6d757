/*
 * A window with one PictureBox scaled to fit. Setting an image file updates the title and shows
 * the window. When the user closes it, it is hidden instead, so it can be shown again.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SeeDeR
{
    // Shows the images the AX.25 decoder receives; closing it only hides it.
    public class ImageViewerForm : Form
    {
        PictureBox pictureBox = new PictureBox();

        public ImageViewerForm()
        {
            Text = "SeeDeR Image Viewer";
            ClientSize = new Size(640, 480);
            pictureBox.Dock = DockStyle.Fill;
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            Controls.Add(pictureBox);
        }

        public void SetImageFile(string filename)
        {
            Text = "SeeDeR Image Viewer - " + filename;
            // Reading the file into memory first keeps the Bitmap from holding the file open.
            pictureBox.Image = new Bitmap(new MemoryStream(File.ReadAllBytes(filename)));
            Show();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing for any other reason, such as application exit, goes ahead.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
