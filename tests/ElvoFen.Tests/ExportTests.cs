/*
 * Checks that a two-item project is handed to Talsatec Ideas when a products list names this
 * folder, and that the button is off for one item once that list is gone. Also checks that Word
 * and PowerPoint are reported missing, with null results from the calls that need them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Talsatec.Internationalisation;
using Xunit;

namespace ElvoFen.Tests
{
    public class ExportTests
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void ProjectIsHandedToTalsatecIdeas()
        {
            string products = Path.Combine(Folder, "msi-products.txt");
            string log = Path.Combine(Folder, "TalsatecIdeas.log");
            // TrimEnd then "/" leaves exactly one trailing slash, so "/x/bin/" becomes "/x/bin"
            // and then "/x/bin/" again.
            File.WriteAllText(products, "{4F6892D4-7D31-40E2-8E44-668C65CC70CB} {74BEA966-153B-4462-9441-731363557062} " + Folder.TrimEnd('/') + "/\n");
            // An old log is removed, so the wait below watches only for the one this click writes.
            File.Delete(log);
            try
            {
                using (frmElvoFen window = Ui.WindowWithItems("A", "B"))
                {
                    Assert.True(Ui.Get<ToolStripButton>(window, "tsbTalsatecIdeas").Enabled);
                    Ui.Click(window, "tsbTalsatecIdeas");
                    // Polls for at most 50 times 100 ms, which is 5 seconds, and then waits a
                    // further 200 ms so that writing can finish.
                    for (int i = 0; i < 50 && !File.Exists(log); i++)
                        System.Threading.Thread.Sleep(100);
                    System.Threading.Thread.Sleep(200);
                    string report = File.ReadAllText(log);
                    // The report is expected to name the untitled project, both item files and the
                    // project's config.ini.
                    Assert.Contains("CI_ElvoFen-Untitled", report);
                    Assert.Contains("0.rtf", report);
                    Assert.Contains("1.rtf", report);
                    Assert.Contains("config.ini", report);
                    window.Close();
                }
            }
            finally
            {
                File.Delete(products);
            }

            using (frmElvoFen window = Ui.WindowWithItems("A"))
            {
                Assert.False(Ui.Get<ToolStripButton>(window, "tsbTalsatecIdeas").Enabled);
                window.Close();
            }
        }

        [Fact]
        public void WordAndPowerPointAreReportedMissing()
        {
            // Loads the en-GB texts from ElvoFen.lang.xml, which lies beside the tests.
            I18N i18n = new I18N(File.OpenRead(Path.Combine(Folder, "ElvoFen.lang.xml")), "en-GB");
            C_Capture capture = new C_Capture(i18n);
            Assert.False(capture.WordIsInstalled());
            Assert.False(capture.PowerPointIsInstalled());
            Assert.Null(capture.CaptureHighlightedText());
            Assert.Null(capture.GetWordApp());
        }
    }
}
