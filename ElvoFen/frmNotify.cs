/*
 * The small borderless notice CaptureItem shows at the drop point while a dropped file is added.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElvoFen
{
    public class frmNotify : Form
    {
        public frmNotify()
        {
            Label lblNotify = new Label();
            lblNotify.Dock = DockStyle.Fill;
            lblNotify.TextAlign = ContentAlignment.MiddleCenter;
            lblNotify.Text = "...";
            this.Controls.Add(lblNotify);
            this.BackColor = SystemColors.GradientActiveCaption;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Size = new Size(40, 20);
        }
    }
}
