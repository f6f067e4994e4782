using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;

namespace ElvoFen.Tests
{
    public class ProjectAndAudioTests
    {
        private static string Record(frmElvoFen window, CaptureItem item, int milliseconds)
        {
            Ui.Click(item, "tsMRecord");
            Form recording = Ui.Get<Form>(window, "mFrmRecording");
            Assert.True(recording.Visible);
            System.Threading.Thread.Sleep(milliseconds);
            Ui.Click(recording, "btnStop");
            return item.ItemData.AudioNote;
        }

        [Fact]
        public void RecordingBecomesTheItemsNoteAndDeleteRemovesIt()
        {
            using (frmElvoFen window = Ui.WindowWithItems("A", "B"))
            {
                CaptureItem item = Ui.Items(window)[1];
                string note = Record(window, item, 1500);
                Assert.True(item.HasCurrentAudioNote);
                Assert.EndsWith("1.wav", note);
                byte[] wav = File.ReadAllBytes(note);
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
                double seconds = BitConverter.ToInt32(wav, 40) / (double)BitConverter.ToInt32(wav, 28);
                Assert.InRange(seconds, 1.3, 2.5);

                Ui.Click(item, "tsMDeleteAudio");
                Assert.False(item.HasCurrentAudioNote);
                Assert.False(File.Exists(note));
                window.Close();
            }
        }

        [Fact]
        public void SavedProjectOpensWithOrderIndentAndNote()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ccp");
            using (frmElvoFen window = Ui.WindowWithItems("A", "B", "C"))
            {
                C_CapturedCollection items = Ui.Items(window);
                Ui.Click(items[1], "tsMIndent");
                Record(window, items[2], 300);
                Ui.Click(items[2], "tsMToTop");
                // What the save dialog gives: the file and the project's new name.
                items.SavePath = path;
                typeof(frmElvoFen).GetField("mProjectName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(window, Path.GetFileNameWithoutExtension(path));
                Assert.True(window.SaveProject(false));
                window.Close();
            }
            using (ZipFile zip = ZipFile.Read(path))
                Assert.Equal(new[] { "0.rtf", "0.wav", "1.rtf", "2.rtf", "config.ini" }, zip.EntryFileNames.OrderBy(n => n));

            using (frmElvoFen window = new frmElvoFen(path))
            {
                window.Show();
                Ui.Pump();
                C_CapturedCollection items = Ui.Items(window);
                Assert.Equal(new[] { "C", "A", "B" }, items.Cast<CaptureItem>().Select(i => i.ItemData.Title));
                Assert.True(items[2].Indented);
                Assert.True(items[0].HasCurrentAudioNote && File.Exists(items[0].ItemData.AudioNote));
                Assert.Equal("ElvoFen - " + Path.GetFileNameWithoutExtension(path), window.Text);

                // A file that is not a project leaves the open one as it was.
                window.OpenProjectFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElvoFen.lang.xml"));
                Assert.Equal(3, items.Count);
                window.Close();
            }
            File.Delete(path);
        }
    }
}
