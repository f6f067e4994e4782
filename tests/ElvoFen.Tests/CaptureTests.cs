using System;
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
                box.Select(4, 11);
                C_WindowManager manager = Ui.Get<C_WindowManager>(window, "mWindowManager");
                manager.CurrentWinHandle = C_Capture.GetAncestor(notes.Handle, C_Capture.GetAncestor_Flags.Root);
                window.CaptureText();
                C_CapturedCollection items = Ui.Get<C_CapturedCollection>(window, "mCapturedCollection");
                Assert.Single(items);
                Assert.Equal("Notes.docx", items[0].ItemData.Title);
                Assert.Equal(1, items[0].ItemData.SourceType);
                Assert.Contains("quick brown", frmElvoFen.GetLastText());
                window.Close();
            }
        }
    }
}
