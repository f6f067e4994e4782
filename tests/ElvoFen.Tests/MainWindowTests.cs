using System;
using System.Windows.Forms;
using Xunit;

namespace ElvoFen.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void WindowJoinsItsParts()
        {
            using (frmElvoFen window = new frmElvoFen(""))
            {
                window.Show();
                Ui.Pump();
                C_CapturedCollection items = Ui.Get<C_CapturedCollection>(window, "mCapturedCollection");
                var data = new C_CaptureItemData("Title", "some text", DateTime.Now, "src");
                Ui.Get<C_TableLayoutPanel>(window, "tblItems");
                Assert.Equal("ElvoFen - Untitled", window.Text);
                window.Close();
            }
        }
    }
}
