/*
 * The main window's toolbar type; C_ToolStripRenderer recognises it by type and paints its
 * gradient background.
 */
using System.Windows.Forms;

namespace ElvoFen
{
    public class C_CaptureToolStrip : ToolStrip
    {
    }
}
