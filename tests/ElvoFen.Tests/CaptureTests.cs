/*
 * Runs a shown main window through three captures and checks the items they add: text selected in
 * another form, a rectangle dragged on the capture overlay, and the whole desktop. A second test
 * captures with nothing selected and expects no item. The first test ends by checking that
 * disposing a window tracker ends its polling thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ElvoFen.Tests
{
    public class CaptureTests
    {
        [Fact]
        public void SelectedTextOfAnotherWindowBecomesAnItem()
        {
            using (frmElvoFen window = new frmElvoFen(""))
            using (Form notes = new Form { Text = "Notes.docx - Word" })
            {
                TextBox box = new TextBox { Text = "The quick brown fox", Dock = DockStyle.Fill };
                notes.Controls.Add(box);
                window.Show();
                notes.Show();
                Ui.Pump(20);
                // Selects 11 characters from index 4, which in "The quick brown fox" is "quick
                // brown", the text that the last-text check expects.
                box.Select(4, 11);
                C_WindowManager manager = Ui.Get<C_WindowManager>(window, "mWindowManager");
                // Points the tracker at the root window that holds the notes form, so the capture
                // targets that form rather than the test window.
                manager.CurrentWinHandle = C_Capture.GetAncestor(notes.Handle, C_Capture.GetAncestor_Flags.Root);
                window.CaptureText();
                C_CapturedCollection items = Ui.Get<C_CapturedCollection>(window, "mCapturedCollection");
                Assert.Single(items);
                // The title is expected without the " - Word" part of the form's caption.
                Assert.Equal("Notes.docx", items[0].ItemData.Title);
                Assert.Equal(1, items[0].ItemData.SourceType);
                Assert.Contains("quick brown", frmElvoFen.GetLastText());
                window.Close();
            }

            // A tracker that is disposed without StopTracking ends its polling thread too.
            C_WindowManager tracker = new C_WindowManager();
            Thread polling = Ui.Get<Thread>(tracker, "mTrackWindows");
            tracker.Dispose();
            // Join returns false if the thread is still running after one second.
            Assert.True(polling.Join(1000));
        }
    
        [Fact]
        public void NothingSelectedAddsNothing()
        {
            using (frmElvoFen window = new frmElvoFen(""))
            using (Form notes = new Form { Text = "Notes.docx - Word" })
            {
                notes.Controls.Add(new TextBox { Dock = DockStyle.Fill });
                window.Show();
                notes.Show();
                Ui.Pump(20);
                // The clipboard is cleared first, so text left on it by an earlier capture cannot
                // be what this capture finds.
                Clipboard.Clear();
                Ui.Get<C_WindowManager>(window, "mWindowManager").CurrentWinHandle = C_Capture.GetAncestor(notes.Handle, C_Capture.GetAncestor_Flags.Root);
                window.CaptureText();
                Assert.Empty(Ui.Items(window));
                window.Close();
            }
        }

        [Fact]
        public void DraggedAreaAndDesktopBecomeImageItems()
        {
            using (frmElvoFen window = new frmElvoFen(""))
            {
                window.Show();
                Ui.Pump();
                window.CaptureArea();
                Ui.Pump();
                Form overlay = Ui.Get<Form>(window, "mFrmCaptureRectangle");
                // Drags from (10, 20) to (110, 70), a span of 100 by 50, which the area item is
                // expected to hold as a 99 by 49 image.
                Ui.Call(overlay, "pictureBox1_MouseDown", overlay, new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0));
                Ui.Call(overlay, "pictureBox1_MouseMove", overlay, new MouseEventArgs(MouseButtons.Left, 0, 110, 70, 0));
                Ui.Call(overlay, "pictureBox1_MouseUp", overlay, new MouseEventArgs(MouseButtons.Left, 1, 110, 70, 0));
                Ui.Pump();
                // The main window is expected to be visible again once the drag has ended.
                Assert.True(window.Visible);
                window.CaptureDesktop();

                C_CapturedCollection items = Ui.Items(window);
                Assert.Equal(2, items.Count);
                using (Image area = Image.FromFile(items[0].ItemData.CapturedImage))
                    Assert.Equal(new Size(99, 49), area.Size);
                using (Image desktop = Image.FromFile(items[1].ItemData.CapturedImage))
                    Assert.Equal(Screen.PrimaryScreen.Bounds.Size, desktop.Size);
                window.Close();
            }
        }
    }
}
