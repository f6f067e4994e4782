/*
 * Grabs the whole primary screen into a bitmap. With scale set, the grab is resized from device
 * pixels to 96 dpi logical pixels, so a 144 dpi screen of 1920 pixels gives 1280.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElvoFen
{
    public class ScreenCapture
    {
        public Image CaptureScreen(bool scale)
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            Bitmap screen = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(screen))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                if (!scale || g.DpiX == 96f)
                    return screen;
                Bitmap scaled = new Bitmap(screen, (int)(bounds.Width * 96f / g.DpiX), (int)(bounds.Height * 96f / g.DpiY));
                screen.Dispose();
                return scaled;
            }
        }
    }
}
