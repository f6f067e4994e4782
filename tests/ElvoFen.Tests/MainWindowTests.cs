/*
 * Starts the built program under Mono and expects it to exit by itself, with code 0, within 30
 * seconds. Also checks that a window with one item joins its parts and shows English texts under
 * both an English and a French culture.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ElvoFen.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void StartEndsAtTheDemoCheck()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "ElvoFen.exe")
                { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false };
            using (Process program = Process.Start(start))
            {
                Assert.True(program.WaitForExit(30000));
                Assert.Equal(0, program.ExitCode);
            }
        }

        [Theory]
        [InlineData("en-GB")]
        [InlineData("fr-FR")]
        public void WindowJoinsItsPartsInTheTranslatedLanguage(string culture)
        {
            // The thread's culture is saved here and restored in finally, so later tests on this
            // thread keep theirs.
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                using (frmElvoFen window = Ui.WindowWithItems("A"))
                {
                    CaptureItem item = Ui.Items(window)[0];
                    // The item's parent is expected to be the window's item table, and the
                    // exporter to share the window's collection.
                    Assert.Same(Ui.Get<C_TableLayoutPanel>(window, "tblItems"), item.Parent);
                    Assert.Equal("Move item", Ui.Get<ToolStripMenuItem>(item, "tsMMoveItem").Text);
                    Assert.Same(Ui.Items(window), Ui.Get<C_Export>(window, "mExport").ItemList);
                    Assert.Equal("ElvoFen - Untitled", window.Text);
                    window.Close();
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }
    }
}
