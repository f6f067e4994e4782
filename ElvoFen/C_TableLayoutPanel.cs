/*
 * Gives a TableLayoutPanel that switches on user painting and double buffering, so the panel and
 * its cells repaint with less flicker.
 */
using System.Windows.Forms;

namespace ElvoFen
{
    public class C_TableLayoutPanel : TableLayoutPanel
    {
        #region Constructor

        public C_TableLayoutPanel()
            : base()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer,
                true);

            DoubleBuffered = true;
        }
        #endregion
    }
}
